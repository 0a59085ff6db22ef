/*
 * Checks that each repository stores data in the folder TestDatabase.Fresh prepares. Insert
 * assigns an Id, Update replaces the whole record so unset fields come back as defaults, and
 * Delete of an id that is not stored must not throw. Settings load with defaults and save back,
 * including the nested export data.
 */
using System.Drawing;
using System.Linq;
using DalviLia.repositories.appointment;
using DalviLia.repositories.color;
using DalviLia.repositories.company;
using DalviLia.repositories.project;
using DalviLia.repositories.settings;
using Xunit;

namespace BradaRex.Tests
{
    public class RepositoryTests
    {
        public RepositoryTests() => TestDatabase.Fresh();

        [Fact]
        public void Company_is_inserted_replaced_and_deleted()
        {
            var repository = new CompanyRepository();
            var company = new Company { Name = "Acme", Description = "Tools" };
            repository.Insert(company);

            // Update replaces the stored record, so the omitted Description reads back as null.
            repository.Update(new Company { Id = company.Id, Name = "Acme Ltd" });
            var stored = repository.Get(company.Id);
            Assert.Equal("Acme Ltd", stored.Name);
            Assert.Null(stored.Description);

            // Deleting an id that is not stored must not throw; only the real id empties the
            // repository.
            repository.Delete(company.Id + 1);
            repository.Delete(company.Id);
            Assert.Empty(repository.GetAll());
        }

        [Fact]
        public void Project_is_inserted_replaced_and_deleted()
        {
            var repository = new ProjectRepository(new ColorRepository());
            var project = new Project { Name = "Website", CompanyId = 1, ColorId = 2 };
            repository.Insert(project);

            repository.Update(new Project { Id = project.Id, Name = "Shop", CompanyId = 3 });
            var stored = repository.Get(project.Id);
            // ColorId was not set in the update, so it comes back as 0.
            Assert.Equal(("Shop", 3, 0), (stored.Name, stored.CompanyId, stored.ColorId));

            repository.Delete(project.Id + 1);
            repository.Delete(project.Id);
            Assert.Empty(repository.GetAll());
        }

        [Fact]
        public void Project_colour_comes_from_the_palette()
        {
            var repository = new ProjectRepository(new ColorRepository());
            repository.Insert(new Project { Name = "none", ColorId = 0 });
            repository.Insert(new Project { Name = "green", ColorId = 2 });
            repository.Insert(new Project { Name = "unknown", ColorId = 99 });

            var colors = repository.GetAll().ToDictionary(x => x.Name, x => x.Color);
            // Colour id 0 gives an empty default Color.
            Assert.Equal(default(Color), colors["none"]);
            Assert.Equal(Color.LightGreen, colors["green"]);
            // An id that is not in the palette falls back to AliceBlue rather than failing.
            Assert.Equal(Color.AliceBlue, colors["unknown"]);
        }

        [Fact]
        public void Appointment_is_inserted_replaced_and_deleted()
        {
            var repository = new AppointmentRepository();
            var appointment = new Appointment { Caption = "Write report", Label = 1, StartDate = new System.DateTime(2026, 12, 1, 10, 0, 0), EndDate = new System.DateTime(2026, 12, 1, 11, 30, 0) };
            repository.Insert(appointment);

            repository.Update(new Appointment { Id = appointment.Id, Caption = "Review", Label = 2 });
            var stored = repository.GetAll().Single();
            // The update carried no dates, so StartDate reads back as the default DateTime.
            Assert.Equal(("Review", 2, default(System.DateTime)), (stored.Caption, stored.Label, stored.StartDate));

            repository.Delete(appointment.Id + 1);
            repository.Delete(appointment.Id);
            Assert.Empty(repository.GetAll());
        }

        [Fact]
        public void Settings_are_saved_and_loaded_back()
        {
            var repository = new SettingsRepository();
            var defaults = repository.Load();
            // Work-day values count quarter hours, so 36 is 09:00 and 72 is 18:00.
            Assert.Equal((36, 72, 15), (defaults.WorkDayStart, defaults.WorkDayEnd, defaults.TimeScale));

            defaults.WorkDayStart = 32;
            // ExportData is nested inside the settings, so this also checks that the nested object
            // survives a save and load.
            defaults.ExportData.ExportFrom = new System.DateTime(2026, 11, 1);
            repository.Save(defaults);

            var loaded = repository.Load();
            Assert.Equal(32, loaded.WorkDayStart);
            Assert.Equal(new System.DateTime(2026, 11, 1), loaded.ExportData.ExportFrom);
        }
    }
}
