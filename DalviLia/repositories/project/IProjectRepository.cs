/*
 * Project storage; the exporter uses Get and GetAll to match appointment labels to project ids.
 */
using System.Collections.Generic;

namespace DalviLia.repositories.project
{
    public interface IProjectRepository
    {
        void Insert(Project item);
        void Update(Project item);

        void Delete(int id);
        List<Project> GetAll();
        Project Get(int id);
    }
}
