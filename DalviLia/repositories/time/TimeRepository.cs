/*
 * Provides time choices: quarter-hour slots covering one day and a fixed list of scale lengths.
 * Both return new lists of TimeItem on each call.
 */
using System;
using System.Collections.Generic;
using DalviLia.repositories.time.models;

namespace DalviLia.repositories.time
{
    public class TimeRepository : ITimeRepository
    {
        public List<TimeItem> GetQuarters()
        {
            DateTime start = DateTime.Now.Date;

            List<TimeItem> times = new List<TimeItem>();

            // 96 slots are 24 hours times four quarters. Id is the slot index, so Id i is i × 15
            // minutes after midnight; Id 38 is 9:30. Name formats today's date plus that offset
            // with the culture's short time pattern "t".
            for (int i = 0; i < 96; i++)
            {
                times.Add(new TimeItem()
                {
                    TimeSpan = TimeSpan.FromMinutes(i * 15),
                    Name = start.AddMinutes(i * 15).ToString("t"),
                    Id = i
                });
            }

            return times;
        }

        public List<TimeItem> GetTimeScales()
        {
            return new List<TimeItem>()
            {
                new TimeItem()
                {
                    // Each Id equals its length in minutes, so a stored minute value can be used
                    // as the Id to look up.
                    Id = 5,
                    TimeSpan = TimeSpan.FromMinutes(5),
                    Name = "5 minutes"
                },
                new TimeItem()
                {
                    Id = 10,
                    TimeSpan = TimeSpan.FromMinutes(10),
                    Name = "10 minutes"
                },
                new TimeItem()
                {
                    Id = 15,
                    TimeSpan = TimeSpan.FromMinutes(15),
                    Name = "15 minutes"
                },
                new TimeItem()
                {
                    Id = 30,
                    TimeSpan = TimeSpan.FromMinutes(30),
                    Name = "30 minutes"
                },
                new TimeItem()
                {
                    Id = 60,
                    TimeSpan = TimeSpan.FromMinutes(60),
                    Name = "60 minutes"
                }
            };
        }
    }
}
