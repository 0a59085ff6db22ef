/*
 * Shows a native save dialog limited to CSV files on the first Electron window. If a path comes
 * back, it is URL-encoded and that window loads the local saveas route on the bridge web port,
 * carrying the path in the URL.
 */
using ElectronNET.API;
using ElectronNET.API.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace BradaRex.Data
{
    public class Temp
    {
        public async Task OpenDialogAsync()
        {
            var mainWindow = Electron.WindowManager.BrowserWindows.First();
            var options = new SaveDialogOptions
            {
                Filters = new FileFilter[]
                {
                    new FileFilter
                    {
                        Name = "CSV Files",
                        Extensions = new string[] { "csv" }
                    }
                }
            };
            string result = await Electron.Dialog.ShowSaveDialogAsync(mainWindow, options);

            if (!String.IsNullOrEmpty(result))
            {
                // Encoding turns slashes, colons and spaces into escapes, so the whole path fits
                // in one URL segment.
                result = HttpUtility.UrlEncode(result);
                string tempUrlPath = $"http://localhost:{BridgeSettings.WebPort}/saveas/{result}";
                mainWindow.LoadURL(tempUrlPath);
            }
        }
    }
}
