/*
 * Supplies two lists of time items, one for quarters and one for time scales.
 */
using DalviLia.repositories.time.models;
using System.Collections.Generic;

namespace DalviLia.repositories.time
{
    public interface ITimeRepository
    {
        List<TimeItem> GetQuarters();
        List<TimeItem> GetTimeScales();
    }
}
