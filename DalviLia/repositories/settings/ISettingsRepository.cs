/*
 * Loads and saves a single SettingsData object as a whole.
 */
using Newtonsoft.Json;
using DalviLia.repositories;

namespace DalviLia.repositories.settings
{
   public interface ISettingsRepository
    {
        SettingsData Load();
        void Save(SettingsData settingsData);
    }
}
