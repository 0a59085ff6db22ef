/*
 * Company storage with insert, update, delete by int id, and single or full reads.
 */
using System.Collections.Generic;

namespace DalviLia.repositories.company
{
    public interface ICompanyRepository
    {
        void Insert(Company item);
        void Update(Company item);

        void Delete(int id);
        List<Company> GetAll();
        Company Get(int id);
    }
}
