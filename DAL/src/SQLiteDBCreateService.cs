/*
 * Creates the SQLite schema: CreateTables opens one connection from SQLiteService's connection
 * string, runs a CREATE TABLE IF NOT EXISTS statement for each of thirteen tables through private
 * helpers that share that connection, then closes it. Each helper turns a SQLiteException into
 * false, so one failed table does not stop the rest, and CreateTables returns true only if all
 * thirteen succeed. Existing tables are skipped untouched, so a column added to a statement here
 * never reaches a database created earlier.
 */
using System.Data.SQLite;

namespace DAL
{
    public class SQLiteDBCreateService
    {
        /// <summary>
        /// Shared by every CreateTable_ helper; null until CreateTables assigns it, so the helpers
        /// work only while CreateTables holds it open.
        /// </summary>
        private SQLiteConnection _con = null;

        /// <summary>
        /// Failures are collected rather than short-circuited: if only the banks statement fails,
        /// the other twelve still run and the result is false. Exceptions that are not
        /// SQLiteException, including any from Open, are not caught here.
        /// </summary>
        public bool CreateTables()
        {
            // A fresh connection each call replaces any earlier one in the field; SQLiteService
            // creates the data folder before this needs it.
            _con = new SQLiteConnection(this.sqliteService.GetConnectionString());
            var success = true;

            // One open serves all thirteen statements; System.Data.SQLite creates the database
            // file here when it is missing.
            _con.Open();
            // No table declares a REFERENCES clause, so this order does not affect success, and id
            // columns such as presets.bank_id are neither checked nor cascaded by SQLite.
            if (!CreateTable_AppSettings())
                success = false;
            if (!CreateTable_ApplicationPreferences())
                success = false;
            if (!CreateTable_AuthenticationInfo())
                success = false;
            if (!CreateTable_Banks())
                success = false;
            if (!CreateTable_Presets())
                success = false;
            if (!CreateTable_SampleButtons())
                success = false;
            if (!CreateTable_AudioInfoPackages())
                success = false;
            if (!CreateTable_MIDITransmitInfoPackages())
                success = false;
            if (!CreateTable_SampleButtonCommandInfoPackages())
                success = false;
            if (!CreateTable_PresetMaps())
                success = false;
            if (!CreateTable_SampleButtonMaps())
                success = false;
            if (!CreateTable_Soundcard())
                success = false;
            if (!CreateTable_MIDIConfigInfo())
                success = false;
            _con.Close();

            return success;
        }

        /// <summary>
        /// Its three TEXT columns are NOT NULL DEFAULT '', so an insert that omits them stores
        /// empty text while one passing NULL for them fails; the other columns accept NULL.
        /// </summary>
        private bool CreateTable_AppSettings()
        {
            // The same pattern repeats in every helper: result becomes true only after
            // ExecuteNonQuery returns, and a SQLiteException leaves it false.
            var result = false;
            // The command runs on the shared, already open connection and is disposed afterwards;
            // the connection stays open for the next helper.
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    // id as INTEGER PRIMARY KEY aliases the rowid, so an insert that leaves it
                    // null gets the next id automatically; the same holds for every table here.
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS appSettings(id INTEGER PRIMARY KEY," +
                    "ignore_midi_bank_change INT, last_used_audio_open_location TEXT NOT NULL DEFAULT '', last_used_audio_save_location TEXT NOT NULL DEFAULT '', last_used_selected_bank BIGINT, last_used_selected_capture_device_driver_type INT, last_used_selected_capture_device TEXT NOT NULL DEFAULT '', last_used_selected_preset BIGINT, last_used_sort_by_name_bank INT, last_used_sort_by_name_preset INT, last_used_sort_by_name_sample_button INT, record_buffer_size INT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// All eleven data columns are nullable INT with no defaults, so an omitted value reads
        /// back as NULL.
        /// </summary>
        private bool CreateTable_ApplicationPreferences()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS applicationPreferences(id INTEGER PRIMARY KEY, " +
                        "sample_rate INT, bits_per_sample INT, bit_rate INT, audio_format INT, file_format INT, buffer_size INT, channels INT,  " +
                        "bank_inc INT, bank_dec INT, preset_inc INT, preset_dec INT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// No unique or NOT NULL constraint, so the table can hold several rows and rows missing
        /// either value.
        /// </summary>
        private bool CreateTable_AuthenticationInfo()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS authenticationInfo (id INTEGER PRIMARY KEY," +
                        "registration_key TEXT, serial_number TEXT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// bank_number, bank_number_lsb and bank_number_msb are independent INT columns; the schema
        /// does not check that they agree.
        /// </summary>
        private bool CreateTable_Banks()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS banks(id INTEGER PRIMARY KEY," +
                        "bank_number INT, bank_number_lsb INT, bank_number_msb INT, custom_name TEXT, midi_channel INT, midi_value INT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// bank_id is BIGINT while other integers are INT; SQLite gives both integer affinity with
        /// 64-bit storage, so the type names do not change what fits.
        /// </summary>
        private bool CreateTable_Presets()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS presets(id INTEGER PRIMARY KEY," +
                        "bank_id BIGINT, custom_name TEXT, midi_channel INT, midi_program_number INT, mode_mono_poly INT, preset_number INT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Twenty-one data columns: offset and play_duration are REAL, volume is NUMERIC so a whole
        /// value like 1.0 is stored as integer 1, button_color and custom_name are TEXT, the rest
        /// integer. Nothing makes panel_column and panel_row unique within a preset.
        /// </summary>
        private bool CreateTable_SampleButtons()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS sampleButtons(id INTEGER PRIMARY KEY," +
                        "preset_id BIGINT, button_color TEXT, channel INT, constant_pitch INT, custom_name TEXT, is_mono INT, is_placeholder INT," +
                        "load_in_memory INT, loop INT, loop_x INT, midi_base_note_number INT, offset REAL, panel_column INT, panel_row INT," +
                        "play_duration REAL, play_mode INT, play_mode_midi INT, sample_button_number INT, status INT, volume NUMERIC, key_pressed INT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Left and right each get four REAL mark columns, in, out and their durations;
        /// sample_button_id has no index, so lookups by it scan the whole table.
        /// </summary>
        private bool CreateTable_AudioInfoPackages()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS audioInfoPackages(id INTEGER PRIMARY KEY," +
                        "sample_button_id BIGINT, sample_file_location TEXT, mark_in_left REAL,  mark_out_left REAL, mark_in_duration_left REAL, mark_out_duration_left REAL," +
                        "mark_in_right REAL,  mark_out_right REAL, mark_in_duration_right REAL, mark_out_duration_right REAL," +
                        "delay INT, volume REAL, pan REAL, pitch REAL, value INT, is_mono INT, play_duration REAL)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// All eight data columns except display_text have integer affinity; nothing makes
        /// sample_button_id unique, so several rows may share one.
        /// </summary>
        private bool CreateTable_MIDITransmitInfoPackages()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS midiTransmitInfoPackages(id INTEGER PRIMARY KEY," +
                        "sample_button_id BIGINT, value INT, channel INT, number INT, volume INT, velocity INT, transmit_type INT, display_text TEXT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Each row carries two sample-button id columns, sample_button_id and
        /// child_sample_button_id; neither is checked against sampleButtons.
        /// </summary>
        private bool CreateTable_SampleButtonCommandInfoPackages()
        {
            bool result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS commandInfoPackages(id INTEGER PRIMARY KEY," +
                        "sample_button_id BIGINT, child_sample_button_id BIGINT, value INT, command INT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Without a unique constraint on bank_id with midi_value, the table allows the same MIDI
        /// value to appear twice in one bank.
        /// </summary>
        private bool CreateTable_PresetMaps()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS presetMaps(id INTEGER PRIMARY KEY, midi_value INT," +
                        "owner_id BIGINT, bank_id BIGINT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Same layout as presetMaps with preset_id in place of bank_id, and likewise no uniqueness
        /// per preset and midi_value.
        /// </summary>
        private bool CreateTable_SampleButtonMaps()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS sampleButtonMaps(id INTEGER PRIMARY KEY, midi_value INT," +
                        "owner_id BIGINT, preset_id BIGINT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Table name is soundcards; driver_type is INT, mmdevice_id and name are nullable TEXT,
        /// and nothing limits it to one row.
        /// </summary>
        private bool CreateTable_Soundcard()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS soundcards(id INTEGER PRIMARY KEY," +
                        "driver_type INT, mmdevice_id TEXT, name TEXT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Nothing in the schema limits how many rows share one type value.
        /// </summary>
        private bool CreateTable_MIDIConfigInfo()
        {
            var result = false;
            using (var cmd = new SQLiteCommand(this._con))
            {
                try
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS midiConfigInfoPackages(id INTEGER PRIMARY KEY," +
                        "type INT, name TEXT, channel INT, increment INT, decrement INT)";
                    cmd.ExecuteNonQuery();
                    result = true;
                }
                catch (SQLiteException)
                {
                    result = false;
                }
            }

            return result;
        }

        #region Services

        /// <summary>
        /// Field initializers run at construction regardless of their place in the class, so this
        /// is ready before CreateTables calls it.
        /// </summary>
        private SQLiteService sqliteService = new SQLiteService();

        #endregion
    }
}
