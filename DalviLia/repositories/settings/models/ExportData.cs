/*
 * Export date range; by default it covers the 31 days before creation.
 */
using System;

namespace DalviLia.repositories.settings.models
{
    public class ExportData
    {
        public DateTime ExportFrom { get; set; } = DateTime.Now.AddDays(-31);
        public DateTime ExportTo { get; set; } = DateTime.Now;
    }
}
