/*
 * Entity Framework Core context over a SQLite file in the user's application-data folder, with
 * tables for companies, projects, appointments and settings. Each new instance checks for the
 * database on construction, and the repositories here open a fresh context per operation, so that
 * check runs on every call.
 */
using System;
using System.IO;
using Microsoft.EntityFrameworkCore;
using DalviLia.repositories.appointment;
using DalviLia.repositories.company;
using DalviLia.repositories.project;
using DalviLia.repositories.settings;

namespace DalviLia
{
    public class PridaRexDbContext : DbContext
    {
        public DbSet<Company> Companies { get; set; }
        public DbSet<Project> Projects { get; set; }
        public DbSet<Appointment> Appointments { get; set; }
        public DbSet<SettingsContainer> Settings { get; set; }

        public PridaRexDbContext()
        {
            // EnsureCreated builds the schema only when the database is missing; it does not alter
            // the tables of an existing file.
            Database.EnsureCreated();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            var appFolder = Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData);

            // Creates the folder if needed before SQLite opens the file; does nothing when it
            // already exists.
            Directory.CreateDirectory(appFolder);
            options.UseSqlite($"Data Source={Path.Combine(appFolder, "sqlitedemo.db")}");
        }
    }
}
