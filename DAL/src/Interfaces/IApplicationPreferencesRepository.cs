/*
 * Contract to load ApplicationPreferences and save them, with saving returning a success flag.
 */
using Models;

namespace DAL.Interfaces
{
    public interface IApplicationPreferencesRepository
    {
        ApplicationPreferences GetApplicationPreferences();
        bool SaveApplicationPreferences(ApplicationPreferences applicationPreferences);
    }
}
