/*
 * Keeps application settings as one database row with Id 1 that holds the settings as a JSON
 * string. SettingsContainer turns that string into SettingsData when it is first read. Load
 * returns defaults when the row is missing. Save serializes the data, deletes any existing row and
 * inserts a new one.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using DalviLia.repositories.settings.models;

namespace DalviLia.repositories.settings
{
    public class SettingsContainer
    {
        /// <summary>
        /// Caches the deserialized object, so JSON is parsed at most once per container.
        /// </summary>
        private SettingsData _settingsData;

        [Key]
        public int Id { get; set; }

        public string JsonSettings { get; set; }

        [NotMapped]
        public SettingsData Settings
        {
            get
            {
                // Empty or null JSON yields a fresh default object on every read, because this
                // branch runs before the cache is checked.
                if (string.IsNullOrEmpty(JsonSettings))
                {
                    _settingsData = new SettingsData();
                }
                else if (_settingsData == null)
                {
                    // After the first read the cached object is returned, so a later change to
                    // JsonSettings on the same container is not picked up.
                    _settingsData = JsonConvert.DeserializeObject<SettingsData>(JsonSettings);
                }

                return _settingsData;
            }
        }
    }

    public class SettingsData
    {
        public int MainWindowWidth { get; set; }
        public int MainWindowHeight { get; set; }
        public int WorkDayStart { get; set; } = 36;
        public int WorkDayEnd { get; set; } = 72;
        public int TimeScale { get; set; } = 15;
        public int LastSelectedCompany { get; set; } = 1;
        public int LastSelectedProject { get; set; } = 1;
        public ExportData ExportData { get; set; } = new ExportData();
    }

    public class SettingsRepository : ISettingsRepository
    {
        public SettingsData Load()
        {
            using var dbContext = new PridaRexDbContext();

            var settings = dbContext.Settings.FirstOrDefault(x => x.Id == 1);

            if(settings == null)
                return new SettingsData();

            var settingsData = settings.Settings;

            // JSON with ExportData set to null would leave it null; callers always get a usable
            // range instead.
            if (settingsData.ExportData == null)
                settingsData.ExportData = new ExportData();

            return settingsData;
        }

        public void Save(SettingsData settingsData)
        {
            using var dbContext = new PridaRexDbContext();

            var settings = new SettingsContainer();

            // Storing null JSON makes the next Load return a default SettingsData through the
            // empty-string branch of the getter.
            if (settingsData == null)
                settings.JsonSettings = null;
            else
            {
                settings.JsonSettings = JsonConvert.SerializeObject(settingsData);
            }

            settings.Id = 1;

            // Only one settings row may exist, so the old row is deleted and the new one inserted
            // in the same SaveChanges.
            var exists = dbContext.Settings.FirstOrDefault(x => x.Id == 1);

            if (exists != null)
                dbContext.Remove(exists);

            dbContext.Add(settings);

            dbContext.SaveChanges();
        }
    }
}
