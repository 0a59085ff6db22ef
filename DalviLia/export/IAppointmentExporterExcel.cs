/*
 * Contract for writing a list of appointments to an Excel file at a given path.
 */
using System.Collections.Generic;
using DalviLia.repositories.appointment;

namespace DalviLia.export
{
    public interface IAppointmentExporterExcel
    {
        void Export(IList<Appointment> appointments, string outFile);
    }
}
