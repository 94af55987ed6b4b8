/*
 * Reads and saves application preferences by passing each call to a new SQLite-backed repository.
 * The service holds no state, so its two calls may come in any order.
 */
using DAL;
using DAL.Interfaces;
using Models;

namespace SamplePlayer.Services.ApplicationPreferencesServices
{
    public class ApplicationPreferencesService
    {
        public ApplicationPreferencesService()
        {
        }

        public ApplicationPreferences GetApplicationPreferences()
        {
            // A new repository is built on every call, so nothing is cached between a read and a
            // later save.
            IApplicationPreferencesRepository repo = new ApplicationPreferencesRepositorySQLite();
            return repo.GetApplicationPreferences();
        }

        public bool SaveApplicationPreferences(ApplicationPreferences applicationPreferences)
        {
            IApplicationPreferencesRepository repo = new ApplicationPreferencesRepositorySQLite();
            return repo.SaveApplicationPreferences(applicationPreferences);
        }
    }
}
