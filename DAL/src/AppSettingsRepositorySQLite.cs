/*
 * Reads and writes the application settings kept as a row of the appSettings SQLite table. Each
 * public method builds a new connection through Connect, opens it itself, runs one statement and
 * disposes both command and connection in its finally block. SaveAppSettings clears the table
 * through DeleteAppSettings before inserting the new row, so a save replaces the stored contents
 * rather than adding to them. SQLite errors never reach the caller: reading falls back to a
 * default AppSettings and the write methods return false.
 */
using DAL.Interfaces;
using Models;
using System.Data.SQLite;

namespace DAL
{
    /// <summary>
    /// The _con field is replaced by every Connect call, so each method works on its own connection
    /// rather than one shared across calls.
    /// </summary>
    public class AppSettingsRepositorySQLite : IAppSettingsRepository
    {
        //--------------------------------------------------------------
        // Class member declarations
        //--------------------------------------------------------------

        private SQLiteConnection _con;


        /// <summary>
        /// Loads the stored settings. When the table has several rows, each one overwrites the
        /// fields, so the last row read wins. The direct casts unbox, so each column must come back
        /// as exactly int or long; exceptions other than SQLiteException pass to the caller.
        /// </summary>
        public AppSettings GetAppSettings()
        {

            // With an empty table the loop never runs and this default object is returned
            // unchanged.
            AppSettings result = new AppSettings();
            // Created before the try so the finally block has a command to dispose, even when the
            // failure comes before the real command is built.
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                //--------------------------------
                // Connect to the database
                //--------------------------------                
                Connect();


                //--------------------------------
                // Build the query
                //--------------------------------
                string sql = "SELECT * FROM appSettings;";

                // Connect here only builds the connection, so it must be opened before the command
                // runs.
                _con.Open();

                cmd = new SQLiteCommand(sql, _con);


                //--------------------------------
                // Execute query and build DataTable
                //--------------------------------
                SQLiteDataReader rdr = cmd.ExecuteReader();


                //--------------------------------
                // Read and parse the reader
                //--------------------------------
                while (rdr.Read())
                {

                    // Stored flags are integers: any nonzero value gives true, e.g. 1 gives true
                    // and 0 gives false.
                    result.IgnoreMIDIBankChange = ((int)(rdr["ignore_midi_bank_change"])) !=0;


                    // ToString on a database null yields an empty string, so a stored null path
                    // comes back as "" rather than null.
                    result.LastUsed_Audio_OpenLocation = rdr["last_used_audio_open_location"].ToString();
                    result.LastUsed_Audio_SaveLocation = rdr["last_used_audio_save_location"].ToString();

                    result.LastUsed_SelectedBank = ((long)(rdr["last_used_selected_bank"]));
                    result.LastUsed_SelectedCaptureDevice = rdr["last_used_selected_capture_device"].ToString();
                    result.LastUsed_SelectedCaptureDriverType = ((int)(rdr["last_used_selected_capture_device_driver_type"]));
                    result.LastUsed_SelectedPreset = ((long)(rdr["last_used_selected_preset"]));

                    result.LastUsed_SortByName_Bank = ((int)(rdr["last_used_sort_by_name_bank"])) != 0;
                    result.LastUsed_SortByName_Preset = ((int)(rdr["last_used_sort_by_name_preset"])) != 0;
                    result.LastUsed_SortByName_SampleButtons = ((int)(rdr["last_used_sort_by_name_sample_button"])) != 0;

                    result.RecordBufferSize = ((int)(rdr["record_buffer_size"]));
                }
                rdr.Close();

            }
            catch (SQLiteException)
            {
                // A half-filled object from an interrupted read is dropped in favour of defaults.
                result = new AppSettings();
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
        /// Replaces the stored settings with the given object and returns true only when the insert
        /// ran without a SQLite error. It changes the caller's object: null open and save locations
        /// are set to empty strings.
        /// </summary>
        public bool SaveAppSettings(AppSettings AppSettings)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            // Runs outside the try and its result is ignored. It opens and disposes its own
            // connection, so the Connect call below builds a fresh one.
            DeleteAppSettings();

            try
            {
                Connect();
                _con.Open();

                // the string columns are TEXT NOT NULL: a null location or capture device goes in as empty string
                if (AppSettings.LastUsed_Audio_OpenLocation == null)
                {
                    AppSettings.LastUsed_Audio_OpenLocation = "";
                }
                if (AppSettings.LastUsed_Audio_SaveLocation == null)
                {
                    AppSettings.LastUsed_Audio_SaveLocation = "";
                }


                //--------------------------------
                // Build the query
                //--------------------------------
                cmd = new SQLiteCommand(_con);
                cmd.CommandText = "INSERT INTO appSettings (ignore_midi_bank_change, last_used_audio_open_location, last_used_audio_save_location, last_used_selected_bank, last_used_selected_capture_device_driver_type, last_used_selected_capture_device, last_used_selected_preset, last_used_sort_by_name_bank, last_used_sort_by_name_preset, last_used_sort_by_name_sample_button, record_buffer_size) VALUES(@ignoreMIDIBankChange, @lastUsedAudioOpenLocation, @lastUsedAudioSaveLocation, @lastUsedSelectedBank, @lastUsedSelectedCaptureDeviceDriverType, @lastUsedSelectedCaptureDevice, @lastUsedSelectedPreset, @lastUsedSortByNameBank, @lastUsedSortByNamePreset, @lastUsedSortByNameSampleButton, @recordBufferSize)";

                cmd.Parameters.AddWithValue("@ignoreMIDIBankChange", AppSettings.IgnoreMIDIBankChange);

                cmd.Parameters.AddWithValue("@lastUsedAudioOpenLocation", AppSettings.LastUsed_Audio_OpenLocation);
                cmd.Parameters.AddWithValue("@lastUsedAudioSaveLocation", AppSettings.LastUsed_Audio_SaveLocation);

                cmd.Parameters.AddWithValue("@lastUsedSelectedBank", AppSettings.LastUsed_SelectedBank);
                cmd.Parameters.AddWithValue("@lastUsedSelectedCaptureDeviceDriverType", AppSettings.LastUsed_SelectedCaptureDriverType);
                // Unlike the two locations above, a null capture device is swapped for "" only in
                // the parameter, leaving the caller's object as it was.
                cmd.Parameters.AddWithValue("@lastUsedSelectedCaptureDevice", AppSettings.LastUsed_SelectedCaptureDevice ?? "");
                cmd.Parameters.AddWithValue("@lastUsedSelectedPreset", AppSettings.LastUsed_SelectedPreset);

                cmd.Parameters.AddWithValue("@lastUsedSortByNameBank", AppSettings.LastUsed_SortByName_Bank);
                cmd.Parameters.AddWithValue("@lastUsedSortByNamePreset", AppSettings.LastUsed_SortByName_Preset);
                cmd.Parameters.AddWithValue("@lastUsedSortByNameSampleButton", AppSettings.LastUsed_SortByName_SampleButtons);

                cmd.Parameters.AddWithValue("@recordBufferSize", AppSettings.RecordBufferSize);


                // executing the insert statement
                cmd.ExecuteNonQuery();
                // Set only after ExecuteNonQuery returns, so any SQLite failure on the insert
                // leaves false.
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
        /// Fully delete the AppSetting record
        /// </summary>
        public bool DeleteAppSettings()
        {
            // Removes every row of appSettings and returns true even when the table was already
            // empty.
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();

                //--------------------------------
                // Build the query
                //--------------------------------
                string sql = "DELETE FROM appSettings;";

                _con.Open();

                cmd = new SQLiteCommand(sql, _con);


                //--------------------------------
                // Execute query and build DataTable
                //--------------------------------           
                cmd.ExecuteNonQuery();

                // Returning inside try still runs the finally block, so the connection is disposed
                // on both paths.
                return true;
            }
            catch (SQLiteException)
            {
                return false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

        }


        /// <summary>
        /// Connect to the database
        /// </summary>
        private void Connect()
        {
            // Builds the connection without opening it; every caller opens _con itself before
            // running a command.
            SQLiteService databaseService = new SQLiteService();
            _con = new SQLiteConnection(databaseService.GetConnectionString());
        }
    }
}
