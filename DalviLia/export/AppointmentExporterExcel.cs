/*
 * Writes appointments to an Excel workbook with EPPlus. A "Tasks" sheet lists every appointment
 * with its company and project names, which are looked up through the two repositories. After it
 * come sheets for each label that the project repository resolves, with that project's
 * appointments grouped by calendar day and a totals row per day. Export refuses a locked file and
 * deletes any existing one. It then builds the "Tasks" sheet before the project sheets and saves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
 using System.Linq;
using DalviLia.repositories.appointment;
using DalviLia.repositories.project;
using OfficeOpenXml;
using System.Drawing;
using DalviLia.repositories.company;
using DalviLia.repositories.time;
using DalviLia.repositories.time.models;

namespace DalviLia.export
{
    public class AppointmentExporterExcel : IAppointmentExporterExcel
    {
        /// <summary>
        /// Labels are matched to project ids here, and a project's CompanyId is matched to
        /// companies; companies are read only for the "Tasks" sheet.
        /// </summary>
        private readonly IProjectRepository _projectRepository;
        private readonly ICompanyRepository _companyRepository;

        public AppointmentExporterExcel(ICompanyRepository companyRepository, IProjectRepository projectRepository)
        {
            _companyRepository = companyRepository;
            _projectRepository = projectRepository;
        }

        /// <summary>
        /// Throws a plain Exception when another handle holds the file. The existing file is
        /// deleted before the package is opened, because EPPlus loads an existing file and its old
        /// sheets would otherwise clash with the new ones.
        /// </summary>
        public void Export(IList<Appointment> appointments, string outFile)
        {
            var file = new FileInfo(outFile);
            if (IsFileLocked(outFile))
            {
                throw new Exception("File is locked");
            }

            if (File.Exists(outFile))
            {
                File.Delete(outFile);
            }

            using var excelPackage = new ExcelPackage(file);

            // The "Tasks" sheet is added first, so a project sheet's name is checked against it as
            // well.
            CreateAllWorkSheet(excelPackage, appointments);
            CreateProjectWorksheets(excelPackage, appointments);

            excelPackage.SaveAs(file);
        }

        /// <summary>
        /// Row 1 is the header row and appointment i goes on row 2 + i. Both repositories are read
        /// once per call, not once per appointment. A label with no matching project, or a project
        /// with no matching company, leaves the name cells empty.
        /// </summary>
        private ExcelWorksheet CreateAllWorkSheet(ExcelPackage excelPackage, IList<Appointment> appointments)
        {
            var worksheet = excelPackage.Workbook.Worksheets.Add("Tasks");

            var colIndex = 1;
            var rowIndex = 1;


            worksheet.Cells[rowIndex, colIndex++].Value = "Company";
            worksheet.Cells[rowIndex, colIndex++].Value = "Project";
            worksheet.Cells[rowIndex, colIndex++].Value = "Date";
            worksheet.Cells[rowIndex, colIndex++].Value = "Start Time";
            worksheet.Cells[rowIndex, colIndex++].Value = "End Time";
            worksheet.Cells[rowIndex, colIndex++].Value = "Task";
            worksheet.Cells[rowIndex, colIndex++].Value = "Total Time (h)";
            worksheet.Cells[rowIndex, colIndex++].Value = "Total Time (m)";
            worksheet.Cells[rowIndex, 1, rowIndex, colIndex].Style.Font.Bold = true;

            var companies = _companyRepository.GetAll();
            var projects = _projectRepository.GetAll();

            for (var i = 0; i < appointments.Count(); i++)
            {
                var appointment = appointments[i];
                var project = projects.FirstOrDefault(x => x.Id == appointment.Label);
                var company = project == null ? null : companies.FirstOrDefault(x => x.Id == project.CompanyId);

                colIndex = 1;
                rowIndex = 2 + i;
                worksheet.Cells[rowIndex, colIndex++].Value = company == null ? "" : company.Name;
                worksheet.Cells[rowIndex, colIndex++].Value = project == null ? "" : project.Name;
                // The Date and Start Time columns hold the same StartDate value, shown with the
                // current culture's short date and short time patterns.
                worksheet.Cells[rowIndex, colIndex].Value = appointment.StartDate;
                worksheet.Cells[rowIndex, colIndex++].Style.Numberformat.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                worksheet.Cells[rowIndex, colIndex].Value = appointment.StartDate;
                worksheet.Cells[rowIndex, colIndex++].Style.Numberformat.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                worksheet.Cells[rowIndex, colIndex].Value = appointment.EndDate;
                worksheet.Cells[rowIndex, colIndex++].Style.Numberformat.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                worksheet.Cells[rowIndex, colIndex++].Value = appointment.Caption;
                // For example, 09:00 to 10:30 gives 1.5 hours and 90 minutes.
                worksheet.Cells[rowIndex, colIndex++].Value = (appointment.EndDate - appointment.StartDate).TotalHours;
                worksheet.Cells[rowIndex, colIndex++].Value = (appointment.EndDate - appointment.StartDate).TotalMinutes;
            }

            AutoColumnFit(worksheet);

            return worksheet;
        }

        /// <summary>
        /// Sorting before GroupBy keeps each group in start order. GroupBy yields groups in order
        /// of first appearance, so sheets follow each project's earliest appointment.
        /// </summary>
        private void CreateProjectWorksheets(ExcelPackage excelPackage, IList<Appointment> appointments)
        {
            var groups = appointments.OrderBy(x => x.StartDate).GroupBy(x => x.Label,x => x, (projectId, groupedAppointments) => new {  ProjectId = projectId, Appointments = groupedAppointments });
            foreach (var group in groups)
            {
                // Get is called with the label; a label with no project, such as a deleted one,
                // gets no sheet of its own, and its appointments stay on the "Tasks" sheet.
                var project = _projectRepository.Get(group.ProjectId);
                if (project == null)
                {
                    continue;
                }
                CreateProjectWorksheet(excelPackage, project, group.Appointments.ToList());
            }
        }

        /// <summary>
        /// When a sheet already has the project's name, the id is appended. A project named "Tasks"
        /// with id 7, for example, gets the sheet "Tasks 7".
        /// </summary>
        private ExcelWorksheet CreateProjectWorksheet(ExcelPackage excelPackage, Project project, IList<Appointment> appointments)
        {
            var worksheet = excelPackage.Workbook.Worksheets.FirstOrDefault(x => x.Name == project.Name);
            if (worksheet == null)
            {
                worksheet = excelPackage.Workbook.Worksheets.Add(project.Name);
            }
            else
            {
                worksheet = excelPackage.Workbook.Worksheets.Add($"{project.Name} {project.Id}");
            }

            // Each day is a block: a header row with the date in column A, one row per appointment
            // in columns B to F, then a totals row and one blank row. Two appointments on the
            // first day fill rows 1 to 4, and the next day's header lands on row 6.
            var days = appointments.Where(x => x.Label == project.Id).OrderBy(x => x.StartDate).GroupBy(x => x.StartDate.Date, x => x, (date, appointments) => new { Date = date, Appointments = appointments });
            var rowIndex = 1;

            foreach (var day in days)
            {
                var colIndex = 1;
                worksheet.Cells[rowIndex, colIndex].Value = day.Date;
                worksheet.Cells[rowIndex, colIndex++].Style.Numberformat.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                worksheet.Cells[rowIndex, colIndex++].Value = "Start Time";
                worksheet.Cells[rowIndex, colIndex++].Value = "End Time";
                worksheet.Cells[rowIndex, colIndex++].Value = "Task";
                worksheet.Cells[rowIndex, colIndex++].Value = "Total Time (h)";
                worksheet.Cells[rowIndex, colIndex++].Value = "Total Time (m)";
                worksheet.Cells[rowIndex, 1, rowIndex, colIndex].Style.Font.Bold = true;

                rowIndex++;

                foreach (var appointment in day.Appointments)
                {
                    // Appointment rows start at column B, leaving column A blank under the date.
                    colIndex = 2;
                    worksheet.Cells[rowIndex, colIndex].Value = appointment.StartDate;
                    worksheet.Cells[rowIndex, colIndex++].Style.Numberformat.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                    worksheet.Cells[rowIndex, colIndex].Value = appointment.EndDate;
                    worksheet.Cells[rowIndex, colIndex++].Style.Numberformat.Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                    worksheet.Cells[rowIndex, colIndex++].Value = appointment.Caption;
                    worksheet.Cells[rowIndex, colIndex++].Value = (appointment.EndDate - appointment.StartDate).TotalHours;
                    worksheet.Cells[rowIndex, colIndex++].Value = (appointment.EndDate - appointment.StartDate).TotalMinutes;
                    rowIndex++;
                }

                // The day's totals go in columns E and F, under the per-appointment hours and
                // minutes.
                worksheet.Cells[rowIndex, 5].Value = day.Appointments.Sum(x => (x.EndDate - x.StartDate).TotalHours);
                worksheet.Cells[rowIndex, 5].Style.Font.Bold = true;

                worksheet.Cells[rowIndex, 6].Value = day.Appointments.Sum(x => (x.EndDate - x.StartDate).TotalMinutes);
                worksheet.Cells[rowIndex, 6].Style.Font.Bold = true;
                rowIndex++;
                rowIndex++;
            }

            AutoColumnFit(worksheet);
            return worksheet;
        }

        /// <summary>
        /// Opening for read with FileShare.None fails with an IOException if any other handle is
        /// open, and that case is reported as locked. A missing file counts as unlocked. Other
        /// exceptions, such as UnauthorizedAccessException, are not caught.
        /// </summary>
        private bool IsFileLocked(string file)
        {
            //check if the file exists
            if (!File.Exists(file))
            {
                return false;
            }
            try
            {
                var fileInfo = new FileInfo(file);
                using (var fStream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    fStream.Close();
                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                return true;
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Dimension covers the used range. It is set in both calls here because each sheet has at
        /// least a header row.
        /// </summary>
        private void AutoColumnFit(ExcelWorksheet worksheet)
        {
            worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns();
        }
    }
}
