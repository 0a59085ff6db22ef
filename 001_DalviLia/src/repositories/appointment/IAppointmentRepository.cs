using System.Collections.Generic;

namespace DalviLia.repositories.appointment
{
    /// <summary>
    /// Storage contract for logged work sessions, identified by long ids.
    /// </summary>
    public interface IAppointmentRepository
    {
        List<Appointment> GetAll();
        void Insert(Appointment appointment);
        void Update(Appointment appointment);
        void Delete(long Id);
    }
}
