/*
 * Exercises AppointmentExporterExcel end to end. Each test creates hours.xlsx in the folder that
 * TestDatabase.Fresh returns, inserts the company Acme, which the tests expect to get id 1, and
 * then reads the workbook back with EPPlus to check sheet names and cell values. The last test
 * checks AppointmentRepository's period query instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalviLia.export;
using DalviLia.repositories.appointment;
using DalviLia.repositories.color;
using DalviLia.repositories.company;
using DalviLia.repositories.project;
using OfficeOpenXml;
using Xunit;

namespace BradaRex.Tests
{
    public class ExportTests
    {
        private readonly string _file;
        /// <summary>
        /// The exporter gets this same instance, so the projects a test inserts before Export are
        /// the ones it looks up.
        /// </summary>
        private readonly ProjectRepository _projects = new ProjectRepository(new ColorRepository());
        private readonly AppointmentExporterExcel _exporter;

        public ExportTests()
        {
            _file = Path.Combine(TestDatabase.Fresh(), "hours.xlsx");
            var companies = new CompanyRepository();
            companies.Insert(new Company { Name = "Acme" });
            _exporter = new AppointmentExporterExcel(companies, _projects);
        }

        /// <summary>
        /// The label is the project id the exporter resolves, and the appointment starts on the
        /// hour and lasts the given minutes. For example, At(1, 1, 9, 90) runs on 1 December 2026
        /// from 09:00 to 10:30.
        /// </summary>
        private static Appointment At(int label, int day, int hour, int minutes, string caption = "Task") => new Appointment
        {
            Label = label,
            Caption = caption,
            StartDate = new DateTime(2026, 12, day, hour, 0, 0),
            EndDate = new DateTime(2026, 12, day, hour, 0, 0).AddMinutes(minutes)
        };

        [Fact]
        public void Tasks_rows_and_day_blocks_carry_the_totals()
        {
            _projects.Insert(new Project { Name = "Website", CompanyId = 1 });
            _exporter.Export(new List<Appointment> { At(1, 1, 9, 90, "Report"), At(1, 1, 13, 30), At(1, 2, 9, 60) }, _file);

            using var package = new ExcelPackage(new FileInfo(_file));
            var tasks = package.Workbook.Worksheets["Tasks"];
            // Row 2 is the 90-minute Report appointment, giving company, project, caption, 1.5
            // hours in column 7 and 90 minutes in column 8.
            Assert.Equal(new object[] { "Acme", "Website", "Report", 1.5, 90.0 },
                new[] { 1, 2, 6, 7, 8 }.Select(column => tasks.Cells[2, column].Value));
            var website = package.Workbook.Worksheets["Website"];
            // Day 1: header, two rows, the totals row, a blank row; then day 2's header.
            Assert.Equal((2.0, 120.0), (website.Cells[4, 5].Value, website.Cells[4, 6].Value));
            // The date cell holds an OLE Automation double, so it is converted back to a DateTime
            // before comparing.
            Assert.Equal(new DateTime(2026, 12, 2), DateTime.FromOADate((double)website.Cells[6, 1].Value));
        }

        [Fact]
        public void Projects_that_share_a_name_get_sheets_of_their_own()
        {
            _projects.Insert(new Project { Name = "Name", CompanyId = 1 });
            _projects.Insert(new Project { Name = "Name", CompanyId = 1 });
            _exporter.Export(new List<Appointment> { At(1, 1, 9, 60), At(2, 1, 11, 60) }, _file);

            using var package = new ExcelPackage(new FileInfo(_file));
            // The second project with the same name gets the suffix " 2", and both sheets follow
            // the Tasks sheet in insertion order.
            Assert.Equal(new[] { "Tasks", "Name", "Name 2" }, package.Workbook.Worksheets.Select(x => x.Name));
        }

        [Fact]
        public void An_appointment_of_a_deleted_project_stays_on_the_tasks_sheet()
        {
            // No project is inserted, so label 1 resolves to nothing. No project sheet is made,
            // but the caption still appears in column 6 of Tasks.
            _exporter.Export(new List<Appointment> { At(1, 1, 9, 60, "Gone") }, _file);

            using var package = new ExcelPackage(new FileInfo(_file));
            Assert.Equal("Tasks", package.Workbook.Worksheets.Single().Name);
            Assert.Equal("Gone", package.Workbook.Worksheets["Tasks"].Cells[2, 6].Value);
        }

        [Fact]
        public void A_locked_file_is_not_written()
        {
            // FileShare.None holds the file exclusively while the export runs.
            using var locked = new FileStream(_file, FileMode.Create, FileAccess.Write, FileShare.None);
            // Assert.Throws matches the exact type, so the exporter has to throw System.Exception
            // itself, not a subclass.
            var error = Assert.Throws<Exception>(() => _exporter.Export(new List<Appointment>(), _file));
            Assert.Equal("File is locked", error.Message);
        }

        [Fact]
        public void A_period_holds_whole_days_by_start()
        {
            var repository = new AppointmentRepository();
            // Monday 7 December 2026 to Wednesday 9 December.
            foreach (var start in new[] { new DateTime(2026, 12, 6, 23, 59, 0), new DateTime(2026, 12, 7), new DateTime(2026, 12, 9, 23, 59, 0), new DateTime(2026, 12, 10) })
                repository.Insert(new Appointment { StartDate = start, EndDate = start.AddHours(1) });

            // The times of day in both bounds are ignored. The result covers 7 December 00:00
            // through 9 December 23:59 and leaves out the appointments just before and just after.
            var found = repository.GetAll(new DateTime(2026, 12, 7, 14, 0, 0), new DateTime(2026, 12, 9, 9, 0, 0));
            // Sorted because only the set of start times is checked, not the order the repository
            // returns them in.
            Assert.Equal(new[] { new DateTime(2026, 12, 7), new DateTime(2026, 12, 9, 23, 59, 0) }, found.Select(x => x.StartDate).OrderBy(x => x));
        }
    }
}
