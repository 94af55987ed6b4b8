/*
 * Stores four integer values (BankInc, BankDec, PresetInc, PresetDec) as the row with id 1 of the
 * applicationPreferences SQLite table. Connect both builds and opens a connection, and each method
 * calls it for itself, so every statement runs on its own short-lived connection held in the _con
 * field. SaveApplicationPreferences counts existing rows through ApplicationPreferencesExist and
 * then either updates row 1 or inserts it with id 1. SQLite errors are swallowed: reading yields a
 * default object and writing yields false. Dispose releases whatever connection _con last held.
 */
using DAL.Interfaces;
using Models;
using System;
using System.Data.SQLite;


namespace DAL
{
    public class ApplicationPreferencesRepositorySQLite : IApplicationPreferencesRepository, IDisposable
    {
        //--------------------------------------------------------------
        // Class member declarations
        //--------------------------------------------------------------

        private SQLiteConnection _con;

        /// <summary>
        /// Makes Dispose(bool) act only on its first call; later calls do nothing.
        /// </summary>
        bool disposedValue = false;       // To detect redundant calls


        //--------------------------------------------------------------
        // Interface implementation
        //--------------------------------------------------------------
        #region "Interface implementation"

        /// <summary>
        /// Fetch the Application Preferences, if it exist in the database.
        /// </summary>
        public ApplicationPreferences GetApplicationPreferences()
        {
            // Returned unchanged when the table holds no row. With several rows, the last one read
            // overwrites the fields.
            ApplicationPreferences result = new ApplicationPreferences();
            SQLiteCommand cmd = new SQLiteCommand();


            try
            {
                //--------------------------------
                // Connect to the database
                //--------------------------------
                Connect();


                // No Open call is needed here because this class's Connect has already opened
                // _con.
                cmd = new SQLiteCommand("SELECT * FROM applicationPreferences", _con);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                //--------------------------------
                // Read and parse the reader
                //--------------------------------
                while (rdr.Read())
                {
                    // Direct casts unbox, so each column must come back as exactly an int; an
                    // InvalidCastException is not caught by the SQLiteException handler.
                    result.BankInc = ((int)(rdr["bank_inc"]));
                    result.BankDec = ((int)(rdr["bank_dec"]));

                    result.PresetInc = ((int)(rdr["preset_inc"]));
                    result.PresetDec = ((int)(rdr["preset_dec"]));
                }
                rdr.Close();
            }
            catch (SQLiteException)
            {
                // The finally block still runs before this default object is returned.
                return new ApplicationPreferences();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            //--------------------------------
            // return the parsed result
            //--------------------------------
            return result;
        }


        /// <summary>
        /// Saving the Application preferences
        /// 
        /// CheckFirst (ApplicationPreferencesExist) if the Application data already exist,
        /// if so, update the Application preferences data
        /// if not, insert it
        /// </summary>
        public bool SaveApplicationPreferences(ApplicationPreferences applicationPreferences)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            // A null argument is rejected before any database work, returning false.
            if (applicationPreferences is null)
            {
                return false;
            }

            try
            {
                // ApplicationPreferencesExist returns false on a SQLite error as well as on an
                // empty table, and both lead to an insert.
                if (ApplicationPreferencesExist() == true)
                {
                    return UpdateApplicationPreferences(applicationPreferences);
                }
                return InsertApplicationPreferences(applicationPreferences);

            }
            catch (SQLiteException)
            {
                return false;
            }
            finally
            {
                cmd.Dispose();
                // By now _con holds the connection the last helper created, which that helper's
                // own finally block has already disposed.
                _con.Dispose();
            }
        }


        /// <summary>
        /// Checking if the Application data already exist, if so, return true
        /// </summary>
        private bool ApplicationPreferencesExist()
        {
            // Counts rows in applicationPreferences; the result is true when there is at least one
            // row, whatever its id.
            SQLiteCommand cmd = new SQLiteCommand();
            int recordResult = 0;

            try
            {
                //--------------------------------
                // Connect to the database
                //--------------------------------
                Connect();

                //--------------------------------
                // Build the query
                //--------------------------------
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM applicationPreferences;", _con);

                //--------------------------------
                // Execute query and build DataTable
                //--------------------------------
                SQLiteDataReader rdr = cmd.ExecuteReader();

                //--------------------------------
                // Read and parse the data
                //--------------------------------
                while (rdr.Read())
                {
                    // COUNT returns a single row, so the loop runs once; e.g. one stored row gives
                    // 1 and the method returns true.
                    recordResult = rdr.GetInt32(0);
                }
                rdr.Close();
            }
            catch (SQLiteException)
            {
                // A failed count is reported as "no row", so the caller goes on to insert.
                return false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            if (recordResult > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Insert new Application preferences data
        /// </summary>
        private bool InsertApplicationPreferences(ApplicationPreferences applicationPreferences)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            try
            {
                //--------------------------------
                // Connect to the database
                //--------------------------------
                Connect();


                //--------------------------------
                // Build the query
                //--------------------------------
                cmd = new SQLiteCommand(_con);
                // The id is fixed at 1 so that the UPDATE in UpdateApplicationPreferences, which
                // targets id = 1, finds this row later.
                cmd.CommandText = "INSERT INTO applicationPreferences(id, bank_inc, bank_dec, preset_inc, preset_dec) VALUES(@id, @bankInc, @bankDec, @presetInc, @presetDec)";
                cmd.Parameters.AddWithValue("@id", 1);

                cmd.Parameters.AddWithValue("@bankInc", applicationPreferences.BankInc);
                cmd.Parameters.AddWithValue("@bankDec", applicationPreferences.BankDec);

                cmd.Parameters.AddWithValue("@presetInc", applicationPreferences.PresetInc);
                cmd.Parameters.AddWithValue("@presetDec", applicationPreferences.PresetDec);

                // executing the insert statement
                cmd.ExecuteNonQuery();
                // Set only after ExecuteNonQuery returns without a SQLite error.
                result = true;
            }
            catch (SQLiteException)
            {
                result = false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }
            return result;
        }


        /// <summary>
        /// Update the Application preferences data
        /// </summary>
        private bool UpdateApplicationPreferences(ApplicationPreferences applicationPreferences)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            try
            {
                //--------------------------------
                // Connect to the database
                //--------------------------------
                Connect();


                //--------------------------------
                // Build the query
                //--------------------------------
                cmd = new SQLiteCommand(_con);
                // Only the row with id 1 is changed; the four values are bound from the argument
                // below.
                cmd.CommandText = "UPDATE applicationPreferences SET bank_inc = @bankInc, bank_dec = @bankDec, preset_inc = @presetInc, preset_dec = @presetDec WHERE id = 1;";

                cmd.Parameters.AddWithValue("@bankInc", applicationPreferences.BankInc);
                cmd.Parameters.AddWithValue("@bankDec", applicationPreferences.BankDec);

                cmd.Parameters.AddWithValue("@presetInc", applicationPreferences.PresetInc);
                cmd.Parameters.AddWithValue("@presetDec", applicationPreferences.PresetDec);

                // executing the update statement
                cmd.ExecuteNonQuery();
                // True means the statement ran, not that a row was changed.
                result = true;
            }
            catch (SQLiteException)
            {
                result = false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }
            return result;
        }

        #endregion


        //--------------------------------------------------------------
        // Helpers
        //--------------------------------------------------------------
        #region"Helpers"

        /// <summary>
        /// Connect to the database
        /// </summary>
        private void Connect()
        {
            // Opens the connection as part of connecting, so the methods here never call Open
            // themselves. Each call replaces _con without disposing the previous connection, which
            // is why every caller disposes it in its finally block.
            SQLiteService databaseService = new SQLiteService();
            _con = new SQLiteConnection(databaseService.GetConnectionString());
            _con.Open();
        }

        /// <summary>
        /// Dispose this instance, For IDisposable
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The disposing argument is true when called from Dispose(); only then is the
            // connection released.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // _con stays null until some method has called Connect.
                    if (_con != null)
                        _con.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Passes true so the connection field is released.
            Dispose(true);
        }

        #endregion
    }
}
