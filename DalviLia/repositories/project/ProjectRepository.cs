/*
 * Project entity and its SQLite repository, which also depends on the color palette. Projects
 * store only a ColorId; the Color property is not mapped, and GetAll fills it from the palette
 * after loading. Get and the write methods leave Color alone, so a project returned by Get keeps
 * the default color. Each method uses its own short-lived context, and Update deletes and re-adds
 * the row in one SaveChanges.
 */
using DalviLia.repositories.color;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DalviLia.repositories.project
{
    public class Project
    {
        [Key] public int Id { get; set; }

        public int CompanyId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int ColorId { get; set; }

        /// <summary>
        /// NotMapped keeps Color out of the Projects table; it holds only what AddColors resolved
        /// from ColorId.
        /// </summary>
        [NotMapped] public Color Color { get; set; }
    }

    public class ProjectRepository : IProjectRepository
    {
        /// <summary>
        /// Color source set once by the constructor and read on every GetAll.
        /// </summary>
        private IColorRepository colorRepository;

        public ProjectRepository(IColorRepository colorRepository)
        {
            this.colorRepository = colorRepository;
        }

        public void Delete(int id)
        {
            using var dbContext = new PridaRexDbContext();

            var project = dbContext.Projects.FirstOrDefault(x => x.Id == id);

            if (project == null)
                return;

            dbContext.Projects.Remove(project);

            dbContext.SaveChanges();
        }

        public Project Get(int id)
        {
            using var dbContext = new PridaRexDbContext();

            return dbContext.Projects.FirstOrDefault(x => x.Id == id);
        }

        public List<Project> GetAll()
        {
            using var dbContext = new PridaRexDbContext();

            var result = dbContext.Projects.ToList();

            AddColors(result);
            
            return result;
        }

        /// <summary>
        /// ColorId 0 means no color, and such a project keeps the default Color. Any other id is
        /// looked up in the palette; an id with no match falls back to the first entry, so ColorId
        /// 9 against the ids 1 to 8 gives Alice Blue.
        /// </summary>
        private void AddColors(List<Project> projects)
        {
            // The palette is fetched once for the whole list, not once per project.
            var colors = colorRepository.GetAll();
            foreach (var project in projects)
            {
                if (project.ColorId == 0)
                    continue;

                var color = colors.FirstOrDefault(x => x.Id == project.ColorId);

                if (color == null)
                {
                    color = colors.First();
                }

                project.Color = color.Color;
            }
        }

        public void Insert(Project item)
        {
            using var dbContext = new PridaRexDbContext();

            dbContext.Projects.Add(item);

            dbContext.SaveChanges();
        }

        public void Update(Project item)
        {
            using var dbContext = new PridaRexDbContext();

            var existing = dbContext.Projects.FirstOrDefault(x => x.Id == item.Id);

            dbContext.Projects.Remove(existing);

            dbContext.Projects.Add(item);

            dbContext.SaveChanges();
        }
    }
}
