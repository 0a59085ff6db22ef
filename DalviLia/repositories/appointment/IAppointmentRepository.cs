/*
 * Storage contract for appointments: full or date-range reads, insert, update, and delete by a
 * long id.
 */
using System;
using System.Collections.Generic;

namespace DalviLia.repositories.appointment
{
    public interface IAppointmentRepository
    {
        List<Appointment> GetAll();
        List<Appointment> GetAll(DateTime from, DateTime to);
        void Insert(Appointment appointment);
        void Update(Appointment appointment);
        void Delete(long Id);
    }
}
