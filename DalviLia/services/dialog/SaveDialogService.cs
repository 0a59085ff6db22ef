/*
 * Opens the Electron save-file dialog, offering only .xlsx files, and returns the path the user
 * chose.
 */
using System.Linq;
using System.Threading.Tasks;
using ElectronNET.API;
using ElectronNET.API.Entities;

namespace DalviLia.services.dialog
{
    public class SaveDialogService : ISaveDialogService
    {
        public async Task<string> OpenSaveDialogExcelAsync()
        {
            // The dialog is attached to the first window in the Electron window list.
            var window = Electron.WindowManager.BrowserWindows.First();
            var options = new SaveDialogOptions()
            {
                Filters = new FileFilter[] {new FileFilter()
                {
                    Name = "Excel Files", Extensions = new string[] {"xlsx"}}
                }
            };

            return await Electron.Dialog.ShowSaveDialogAsync(window, options);
        }
    }
}
