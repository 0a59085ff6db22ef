/*
 * Each test gets a fresh folder from TestDatabase.Fresh and a new bUnit context, which is disposed
 * after the test. Results are checked by building new repository instances outside the container
 * and reading stored data back, so an assertion only passes if the page actually persisted the
 * change.
 */
using System;
using System.IO;
using System.Linq;
using BradaRex.Pages;
using Bunit;
using DalviLia.repositories.appointment;
using DalviLia.repositories.color;
using DalviLia.repositories.company;
using DalviLia.repositories.project;
using DalviLia.repositories.settings;
using Microsoft.AspNetCore.Components;
using OfficeOpenXml;
using Xunit;

namespace BradaRex.Tests
{
    /// <summary>
    /// Renders the pages with the program's own service registrations and uses them as a user
    /// would, through the stand-in's plain HTML.
    /// </summary>
    public class PageTests : IDisposable
    {
        private readonly BunitContext _context = new BunitContext();

        private readonly string _folder;

        public PageTests()
        {
            _folder = TestDatabase.Fresh();
            Startup.AddAppServices(_context.Services);
        }

        public void Dispose() => _context.Dispose();

        /// <summary>
        /// Matches a button whose whole text equals the given text and clicks the first such
        /// button; First throws if there is none.
        /// </summary>
        private static void Click(IRenderedComponent<IComponent> page, string text) =>
            page.FindAll("button").First(x => x.TextContent == text).Click();

        [Fact]
        public void Companies_grid_inserts_updates_and_deletes()
        {
            var page = _context.Render<Companies>();
            var repository = new CompanyRepository();

            Click(page, "New");
            // Input 0 of the edit row is the name and input 1 is the description, as the assertion
            // below shows.
            page.FindAll("td input")[0].Change("Acme");
            page.FindAll("td input")[1].Change("Tools");
            Click(page, "Save");
            Assert.Equal(("Acme", "Tools"), repository.GetAll().Select(x => (x.Name, x.Description)).Single());

            Click(page, "Edit");
            page.FindAll("td input")[1].Change("Tools and more");
            Click(page, "Save");
            Assert.Equal(("Acme", "Tools and more"), repository.GetAll().Select(x => (x.Name, x.Description)).Single());
            Assert.Contains("Tools and more", page.Markup);

            // The grid has a single row at this point, so the first Delete button is Acme's.
            Click(page, "Delete");
            Assert.Empty(repository.GetAll());
            Assert.DoesNotContain("Acme", page.Markup);
        }

        [Fact]
        public void Projects_grid_inserts_with_the_proposed_company_and_colour()
        {
            var companies = new CompanyRepository();
            companies.Insert(new Company { Name = "Acme" });
            var globex = new Company { Name = "Globex" };
            companies.Insert(globex);
            var settings = new SettingsRepository();
            var settingsData = settings.Load();
            // The stored last company is Globex, so the new project should default to it without
            // the user picking a company.
            settingsData.LastSelectedCompany = globex.Id;
            settings.Save(settingsData);

            var page = _context.Render<Projects>();
            Click(page, "New");
            page.FindAll("td input")[0].Change("Website");
            Click(page, "Save");

            var project = new ProjectRepository(new ColorRepository()).GetAll().Single();
            Assert.Equal(("Website", globex.Id), (project.Name, project.CompanyId));
            // The colour id has to be one of the palette's ids rather than left unset.
            Assert.Contains(new ColorRepository().GetAll(), x => x.Id == project.ColorId);
            Assert.Equal(globex.Id, settings.Load().LastSelectedCompany);
            Assert.Contains("Globex", page.Find("tbody").TextContent);
        }
    
        [Fact]
        public void Calendar_creates_updates_and_deletes_an_appointment()
        {
            new CompanyRepository().Insert(new Company { Name = "Acme" });
            var projects = new ProjectRepository(new ColorRepository());
            projects.Insert(new Project { Name = "Website", CompanyId = 1 });
            var support = new Project { Name = "Support", CompanyId = 1 };
            projects.Insert(support);
            var appointments = new AppointmentRepository();

            var page = _context.Render<Pages.Index>();
            // Clicking the first cell of the 10:00 row opens the form for a new appointment at
            // 10:00 on the shown day. The assertion below expects that day to be today.
            page.FindAll("tbody tr").First(x => x.QuerySelector("th").TextContent == "10:00").QuerySelector("td").Click();
            page.Find(".dxscheduler-form input").Change("Write report");
            // The select's value is the label's index. Website was inserted first and Support
            // second, so "1" picks Support.
            page.Find(".dxscheduler-form select").Change("1");
            Click(page, "Save");

            var stored = appointments.GetAll().Single();
            Assert.Equal(("Write report", support.Id, DateTime.Today.AddHours(10)), (stored.Caption, stored.Label, stored.StartDate));
            // Saving also records the chosen project as the last selected one.
            Assert.Equal(support.Id, new SettingsRepository().Load().LastSelectedProject);

            page.Find(".appointment").Click();
            // The second time input is the end time. TimeSpan parsing accepts "12:00:00", which
            // moves the end from its default to 12:00.
            page.FindAll(".dxscheduler-form input[type=time]")[1].Change("12:00:00");
            Click(page, "Save");
            Assert.Equal(DateTime.Today.AddHours(12), appointments.GetAll().Single().EndDate);
            // The appointment now runs from 10:00 to 12:00, so its block shows 2h.
            Assert.Contains("2h", page.Find(".appointment").TextContent);

            page.Find(".appointment").Click();
            Click(page, "Delete");
            Assert.Empty(appointments.GetAll());
        }
    
        [Fact]
        public void Settings_saves_a_changed_work_day_start()
        {
            var page = _context.Render<Settings>();
            // The quarters list has one entry per 15 minutes, so entry 32 is 08:00.
            page.FindAll("select")[0].Change("32");
            Assert.Equal(32, new SettingsRepository().Load().WorkDayStart);
        }

        [Fact]
        public void Export_outside_electron_writes_the_chosen_period()
        {
            new CompanyRepository().Insert(new Company { Name = "Acme" });
            new ProjectRepository(new ColorRepository()).Insert(new Project { Name = "Website", CompanyId = 1 });
            var appointments = new AppointmentRepository();
            appointments.Insert(new Appointment { Caption = "In", Label = 1, StartDate = new DateTime(2026, 12, 2, 9, 0, 0), EndDate = new DateTime(2026, 12, 2, 10, 0, 0) });
            appointments.Insert(new Appointment { Caption = "Out", Label = 1, StartDate = new DateTime(2026, 11, 2, 9, 0, 0), EndDate = new DateTime(2026, 11, 2, 10, 0, 0) });
            // Outside Electron the page writes export.xlsx to the current directory, which is why
            // the test reads it from this folder.
            Directory.SetCurrentDirectory(_folder);

            var page = _context.Render<Export>();
            page.FindAll("input[type=date]")[0].Change("2026-12-01");
            page.FindAll("input[type=date]")[1].Change("2026-12-31");
            Click(page, "Export");

            // The chosen start date is stored in the settings for the next export.
            Assert.Equal(new DateTime(2026, 12, 1), new SettingsRepository().Load().ExportData.ExportFrom);
            using var package = new ExcelPackage(new FileInfo(Path.Combine(_folder, "export.xlsx")));
            var tasks = package.Workbook.Worksheets["Tasks"];
            Assert.Equal("In", tasks.Cells[2, 6].Value);
            // The November appointment falls outside the period, so the Tasks sheet ends after row
            // 2.
            Assert.Null(tasks.Cells[3, 6].Value);
        }
    }
}
