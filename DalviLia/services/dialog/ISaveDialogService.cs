/*
 * Asks asynchronously for the path where an Excel file is to be saved.
 */
using System.Threading.Tasks;

namespace DalviLia.services.dialog
{
    public interface ISaveDialogService
    {
        Task<string> OpenSaveDialogExcelAsync();
    }
}
