/*
 * Lets the user choose an export period and write the appointments in that period to an Excel
 * file. On initialization the settings are loaded and their export range is kept. Each edit of
 * ExportFrom or ExportTo writes the whole settings object back. Exporting fetches the appointments
 * between the two dates, sorted by start date, and either asks for a file name through a save
 * dialog when running under Electron or writes to a fixed file name.
 */
using ElectronNET.API;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using DalviLia.export;
using DalviLia.repositories.appointment;
using DalviLia.repositories.settings;
using DalviLia.repositories.settings.models;
using DalviLia.services.dialog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BradaRex.Pages
{

    [Route("/export")]
    public partial class Export
    {
        private SettingsData _settingsData;

        private string status = "";

        /// <summary>
        /// Holds the export range read from the settings on initialization; GetAppointmentsOfPeriod
        /// reads its dates.
        /// </summary>
        private ExportData _exportData;

        [Inject]
        private ISaveDialogService SaveDialogService { get; set; }

        [Inject]
        private IAppointmentRepository AppointmentRepository { get; set; }
        [Inject]
        private IAppointmentExporterExcel AppointmentExporterExcel { get; set; }

        [Inject]
        private ISettingsRepository SettingsRepository { get; set; }

        protected override async Task OnInitializedAsync()
        {
            _settingsData = SettingsRepository.Load();
            _exportData = _settingsData.ExportData;
            status = "Hello World!";
        }

        private void OnItemUpdating(string fieldName, object newValue)
        {
            // Any other field name changes nothing, but the settings are still saved below.
            if(fieldName == "ExportFrom")
            {
                _settingsData.ExportData.ExportFrom = (System.DateTime)newValue;
                
            }
            else if(fieldName == "ExportTo")
            {
                _settingsData.ExportData.ExportTo = (System.DateTime)newValue;
            }
            SettingsRepository.Save(_settingsData);
        }

        private async Task ExportButtonClicked(MouseEventArgs args)
        {
            // Outside Electron no dialog is shown and the file name is fixed; that branch has no
            // status updates and no exception handling, so a failure there is not caught here.
            if (HybridSupport.IsElectronActive)
            {
                await ExportFileAsync();
            }
            else
            {
                AppointmentExporterExcel.Export(GetAppointmentsOfPeriod(), "export.xlsx");
            }
            
        }

        private async Task ExportFileAsync()
        {
            try
            {
                var fileName = await SaveDialogService.OpenSaveDialogExcelAsync();
                // A null or empty name means no file is written, and the status reports it.
                if (!string.IsNullOrEmpty(fileName))
                {
                    UpdateStatusText("Start write file: " + fileName);
                    // The appointments of the chosen period are exported, sorted by start date.
                    AppointmentExporterExcel.Export(GetAppointmentsOfPeriod(), fileName);
                    UpdateStatusText("End write file: " + fileName);
                }
                else
                {
                    UpdateStatusText("Filename is empty");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the dialog or the export is shown in the status text instead
                // of being rethrown.
                UpdateStatusText("ERROR writing: " + ex.Message);
            }

        }

        private List<Appointment> GetAppointmentsOfPeriod()
        {
            // The period bounds are passed straight to the repository, which decides whether they
            // are inclusive; the result is then ordered by StartDate in ascending order.
            return AppointmentRepository.GetAll(_exportData.ExportFrom, _exportData.ExportTo).OrderBy(x => x.StartDate).ToList();
        }

        private void UpdateStatusText(string text)
        {
            status = text;
            // Requests a re-render so the new status text is shown.
            StateHasChanged();
        }
    }
}
