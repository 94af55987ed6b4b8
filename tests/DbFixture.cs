using System;
using System.Data.SQLite;
using System.IO;
using DAL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts every run from a fresh copy of the program's own database file.</summary>
    public class DbFixture
    {
        public static readonly string DbPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "CalneVel", "SamplePlayer", "Data", "TorriVik.db");

        public bool Created { get; }

        public DbFixture()
        {
            Created = FreshDatabase();
        }

        /// <summary>Deletes the database file and lets the program create its tables again.</summary>
        public static bool FreshDatabase()
        {
            if (File.Exists(DbPath)) File.Delete(DbPath);
            return new SQLiteDBCreateService().CreateTables();
        }

        /// <summary>Runs one scalar query on a connection of its own, closed straight after.</summary>
        public static object Scalar(string sql)
        {
            using (var con = new SQLiteConnection(new SQLiteService().GetConnectionString()))
            using (var cmd = new SQLiteCommand(sql, con) { CommandTimeout = 2 })
            {
                con.Open();
                return cmd.ExecuteScalar();
            }
        }
    }

    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<DbFixture> { }
}
