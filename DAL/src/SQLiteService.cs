/*
 * Builds the SQLite connection string for a fixed database file inside a subfolder of the
 * machine-wide CommonApplicationData folder, creating that folder first if it does not exist.
 */
using System;
using System.IO;

namespace DAL
{
    public class SQLiteService
    {
        public string GetConnectionString()
        {       
            var appData = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "CalneVel", "SamplePlayer", "Data");
            if (!Directory.Exists(appData))
            {
                Directory.CreateDirectory(appData);
            }
            string DBPath = Path.Combine(appData, "TorriVik.db");
            return "Data Source = " + DBPath + ";Version=3;";
        }
    }
}
