/*
 * Company entity and its SQLite repository. Each method opens and disposes its own context, so
 * returned companies are no longer tracked and edits to them are saved only through Insert or
 * Update. Update replaces the stored row by removing it and adding the passed object in one
 * SaveChanges.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalviLia.repositories.company
{
    public class CompanyRepository : ICompanyRepository
    {
        public void Delete(int id)
        {
            using var dbContext = new PridaRexDbContext();

            // A missing id leaves existing null, and Delete returns without saving anything.
            var company = dbContext.Companies.FirstOrDefault(x => x.Id == id);

            if (company == null)
                return;

            dbContext.Companies.Remove(company);

            dbContext.SaveChanges();
        }

        public Company Get(int id)
        {
            using var dbContext = new PridaRexDbContext();

            // Returns null when no company has this id.
            return dbContext.Companies.FirstOrDefault(x => x.Id == id);
        }

        public List<Company> GetAll()
        {
            using var dbContext = new PridaRexDbContext();

            return dbContext.Companies.ToList();
        }

        public void Insert(Company item)
        {
            using var dbContext = new PridaRexDbContext();

            dbContext.Companies.Add(item);

            dbContext.SaveChanges();
        }

        public void Update(Company item)
        {
            using var dbContext = new PridaRexDbContext();

            var existing = dbContext.Companies.FirstOrDefault(x => x.Id == item.Id);

            dbContext.Companies.Remove(existing);

            dbContext.Companies.Add(item);

            dbContext.SaveChanges();
        }
    }

    public class Company
    {
        /// <summary>
        /// Key marks Id as the primary key of the Companies table.
        /// </summary>
        [Key] public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
