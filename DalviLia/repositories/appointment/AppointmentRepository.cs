/*
 * Reads and writes appointments, either from SQLite through a new context per call or, in the demo
 * repository, from three fixed appointments built around today. Both filter by period with the
 * shared StartsInPeriod expression: EF Core turns it into a query for the database, and the demo
 * runs it over an in-memory queryable. Update replaces the stored row by removing the tracked
 * entity and adding the passed one, both written in a single SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;

namespace DalviLia.repositories.appointment
{
    public class AppointmentRepository : IAppointmentRepository
    {
        public void Delete(long Id)
        {
            using var dbContext = new PridaRexDbContext();

            // An unknown id gives null, and Delete then returns without touching the database.
            var existing = dbContext.Appointments.FirstOrDefault(x => x.Id == Id);

            if (existing == null)
                return;

            dbContext.Appointments.Remove(existing);

            dbContext.SaveChanges();
        }

        public List<Appointment> GetAll()
        {
            using var dbContext = new PridaRexDbContext();
            return dbContext.Appointments.ToList();
        }

        public List<Appointment> GetAll(DateTime from, DateTime to)
        {
            using var dbContext = new PridaRexDbContext();
            return dbContext.Appointments.Where(StartsInPeriod(from, to))
                .ToList();
        }

        /// <summary>
        /// Covers whole calendar days, both ends included: the times of from and to are dropped and
        /// the upper bound is the midnight after to. Example: from Monday 14:00 and to Wednesday
        /// 09:00 match starts from Monday 00:00 up to, but not including, Thursday 00:00. Only
        /// StartDate is tested, so an appointment that began before from is left out even if it
        /// runs into the period. It is returned as an expression tree so EF Core can translate it.
        /// </summary>
        internal static Expression<Func<Appointment, bool>> StartsInPeriod(DateTime from, DateTime to)
        {
            return x => x.StartDate >= from.Date && x.StartDate < to.Date.AddDays(1);
        }

        public void Insert(Appointment appointment)
        {
            using var dbContext = new PridaRexDbContext();

            // With Id left at 0, the key is generated by the database on SaveChanges and written
            // back into the passed object.
            dbContext.Appointments.Add(appointment);

            dbContext.SaveChanges();
        }

        public void Update(Appointment appointment)
        {
            using var dbContext = new PridaRexDbContext();

            var existing = dbContext.Appointments.FirstOrDefault(x => x.Id == appointment.Id);

            // Swaps in the caller's detached object instead of copying its fields onto the tracked
            // one.
            dbContext.Appointments.Remove(existing);

            dbContext.Appointments.Add(appointment);

            dbContext.SaveChanges();
        }
    }

    /// <summary>
    /// Serves fixed in-memory appointments for reads, without any database.
    /// </summary>
    public class DemoAppointmentRepository : IAppointmentRepository
    {
        public void Delete(long Id)
        {
            throw new NotImplementedException();
        }

        public List<Appointment> GetAll()
        {
            // dt is today's midnight, so each appointment is an offset from it: today 10:00–12:00
            // and 13:00–14:30, and tomorrow 09:30–11:30, since TimeSpan(1, 9, 30, 0) is one day
            // plus 9.5 hours.
            DateTime dt = DateTime.Today;

            return new List<Appointment>()
            {
                new Appointment()
                {
                    Id = 1,
                    Caption = "Install New Router in Dev Room",
                    StartDate = dt + new TimeSpan(10, 00, 0),
                    EndDate = dt + new TimeSpan(12, 00, 0),
                    Label = 6,
                    Status = 1
                },
                new Appointment()
                {
                    Id = 2,
                    Caption = "Upgrade Personal Computers",
                    StartDate = dt + new TimeSpan(13, 00, 0),
                    EndDate = dt + new TimeSpan(14, 30, 0),
                    Label = 1,
                    Status = 1
                },
                new Appointment()
                {
                    Id = 3,
                    Caption = "Website Re-Design Plan",
                    StartDate = dt + new TimeSpan(1, 9, 30, 00),
                    EndDate = dt + new TimeSpan(1, 11, 30, 00),
                    Label = 1,
                    Status = 1
                }
            };
        }

        public List<Appointment> GetAll(DateTime from, DateTime to)
        {
            // AsQueryable lets the same expression tree run over the in-memory list, keeping the
            // demo's filtering identical to the database's.
            return GetAll().AsQueryable().Where(AppointmentRepository.StartsInPeriod(from, to)).ToList();
        }

        public void Insert(Appointment appointment)
        {
            throw new NotImplementedException();
        }

        public void Update(Appointment appointment)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Appointment entity; the Key attribute makes Id the primary key of the Appointments table.
    /// </summary>
    public class Appointment
    {
        public Appointment()
        {
            
        }

        [Key]
        public long Id { get; set; }
        public int AppointmentType { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public int Label { get; set; }
        public int Status { get; set; }
        public bool AllDay { get; set; }
        public string Recurrence { get; set; }
    }
}
