/*
 * Time choice pairing a numeric id, a duration and a display label.
 */
using System;

namespace DalviLia.repositories.time.models
{
    public class TimeItem
    {
        public int Id { get; set; }
        public TimeSpan TimeSpan { get; set; }
        public string Name { get; set; }
    }
}
