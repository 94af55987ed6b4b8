/*
 * Reads, counts, saves and deletes the presets of a bank stored in a SQLite presets table. Every
 * method opens a fresh connection through Connect, runs its parameterised commands and disposes
 * the command and connection in a finally block. SavePresets and SavePreset upsert by first asking
 * PresetExists and then choosing InsertPreset or UpdatePreset, always writing the bank ID passed
 * in. The delete methods also clear the map rows tied to the removed presets or bank, and database
 * errors are turned into empty results, zero or false instead of exceptions.
 */
using DAL.Interfaces;
using Models;
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;

namespace DAL
{
    public class PresetRepositorySQLite : IPresetRepository
    {
        /// <summary>
        /// Holds only the connection of the call in progress: Connect reassigns it and each method
        /// disposes it in its finally block, so calls on one instance must run one after another.
        /// </summary>
        private SQLiteConnection _con;

        public ObservableCollection<Preset> GetPresets(long bankID)
        {
            ObservableCollection<Preset> presets = new ObservableCollection<Preset>();
            // A placeholder command so the finally block always has an object to dispose; it is
            // replaced once the connection is open.
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();
                cmd = new SQLiteCommand("SELECT * FROM presets WHERE bank_id = @bankID", _con);
                cmd.Parameters.AddWithValue("@bankID", bankID);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    Preset preset = new Preset();

                    preset.ID = (long)rdr["id"];
                    preset.BankID = (long)rdr["bank_id"];
                    // ToString on the column value turns a stored text into the name and a
                    // database NULL into an empty string, while the int casts unbox and succeed
                    // only if the reader returns Int32 for those columns.
                    preset.CustomName = rdr["custom_name"].ToString();
                    preset.MIDIChannel = (int)rdr["midi_channel"];
                    preset.MIDIProgramNumber = (int)rdr["midi_program_number"];
                    preset.Mode_MonoPoly = (int)rdr["mode_mono_poly"];
                    preset.PresetNumber = (int)rdr["preset_number"];

                    presets.Add(preset);
                }
                rdr.Close();
            }
            catch (SQLiteException)
            {
                // A database error yields an empty collection, the same as a bank without presets.
                return new ObservableCollection<Preset>();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return presets;
        }

        public Preset GetPresetByID(long id, long bankID)
        {
            // The preset is created up front, so when no row has the given ID the caller gets a
            // Preset with default field values rather than null; the lookup is by ID only.
            Preset preset = new Preset();
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();
                cmd = new SQLiteCommand("SELECT * FROM presets WHERE id = @id", _con);
                cmd.Parameters.AddWithValue("@id", id);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                // IDs are the table's lookup key here, so at most one row is expected; if several
                // matched, the last one read would overwrite the earlier values.
                while (rdr.Read())
                {
                    preset.ID = (long)rdr["id"];
                    preset.BankID = (long)rdr["bank_id"];
                    preset.CustomName = rdr["custom_name"].ToString();
                    preset.MIDIChannel = (int)rdr["midi_channel"];
                    preset.MIDIProgramNumber = (int)rdr["midi_program_number"];
                    preset.Mode_MonoPoly = (int)rdr["mode_mono_poly"];
                    preset.PresetNumber = (int)rdr["preset_number"];
                }
                rdr.Close();
            }
            catch (SQLiteException)
            {
                return new Preset();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return preset;
        }

        public Int32 GetNumberOfPresets(long bankID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            Int32 count = 0;

            //Determine how many Presets of the bank are in the DB and return this number
            try
            {
                Connect();
                // COUNT always returns one row, so count ends as the number of presets in the
                // bank, or 0 for an unknown bank.
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM presets WHERE bank_id = @bankID;", _con);
                cmd.Parameters.AddWithValue("@bankID", bankID);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    count = rdr.GetInt32(0);
                }
                rdr.Close();
            }
            catch (SQLiteException)
            {
                // An error also reports 0, indistinguishable from an empty bank.
                return 0;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return count;
        }

        //Determines if a Preset exists in the database
        public Boolean PresetExists(long id)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            Int32 count = 0;

            try
            {
                Connect();
                // Counting matches rather than fetching the row keeps the check cheap; a count of
                // 0 or a database error both report that the preset does not exist.
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM presets WHERE id = @id;", _con);
                cmd.Parameters.AddWithValue("@id", id);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    count = rdr.GetInt32(0);
                }
                rdr.Close();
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
            if (count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Saves a Preset, updating it if it already exists and inserting it otherwise
        public bool SavePreset(Preset preset, long bankID)
        {
            try
            {
                // PresetExists opens and disposes its own connection before the update or insert
                // opens another; when the check errors it returns false and the preset is
                // inserted.
                if (PresetExists(preset.ID))
                {
                    // The bankID argument, not preset.BankID, is what gets written, so saving
                    // under another bank moves the preset there.
                    return UpdatePreset(preset, bankID);
                }
                else
                {
                    return InsertPreset(preset, bankID);
                }
            }
            catch(SQLiteException)
            {
                return false;
            }
        }

        //Saves a collection of Presets
        public bool SavePresets(ObservableCollection<Preset> presets, long bankID)
        {
            bool success = true;
            // Every preset is attempted even after a failure; the result is false if any single
            // save failed.
            foreach (Preset preset in presets)
            {
                if (!SavePreset(preset, bankID))
                {
                    success = false;
                }
            }
            return success;
        }

        //Inserts a new Preset
        private bool InsertPreset(Preset preset, long bankID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool success = false;

            try
            {
                Connect();
                cmd = new SQLiteCommand(_con);
                // The preset's own ID is inserted as the row key, so later exists checks and
                // updates find it by that same ID.
                cmd.CommandText = "INSERT INTO presets (id, bank_id, custom_name, midi_channel, midi_program_number, mode_mono_poly, preset_number) VALUES(@id, @bankID, @customName, @midiChannel, @midiProgramNumber, @modeMonoPoly, @presetNumber)";
                cmd.Parameters.AddWithValue("@id", preset.ID);
                cmd.Parameters.AddWithValue("@bankID", bankID);
                cmd.Parameters.AddWithValue("@customName", preset.CustomName);
                cmd.Parameters.AddWithValue("@midiChannel", preset.MIDIChannel);
                cmd.Parameters.AddWithValue("@midiProgramNumber", preset.MIDIProgramNumber);
                cmd.Parameters.AddWithValue("@modeMonoPoly", preset.Mode_MonoPoly);
                cmd.Parameters.AddWithValue("@presetNumber", preset.PresetNumber);
                cmd.ExecuteNonQuery();
                success = true;
            }
            catch (SQLiteException)
            {
                success = false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return success;
        }

        //Updates an existing Preset
        private bool UpdatePreset(Preset preset, long bankID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool success = false;

            try
            {
                Connect();
                cmd = new SQLiteCommand(_con);
                // Every column except id is overwritten with the preset's current values and the
                // given bank ID.
                cmd.CommandText = "UPDATE presets SET bank_id = @bankID, custom_name = @customName, midi_channel = @midiChannel, midi_program_number = @midiProgramNumber, mode_mono_poly = @modeMonoPoly, preset_number = @presetNumber WHERE id = @id;";
                cmd.Parameters.AddWithValue("@bankID", bankID);
                cmd.Parameters.AddWithValue("@customName", preset.CustomName);
                cmd.Parameters.AddWithValue("@midiChannel", preset.MIDIChannel);
                cmd.Parameters.AddWithValue("@midiProgramNumber", preset.MIDIProgramNumber);
                cmd.Parameters.AddWithValue("@modeMonoPoly", preset.Mode_MonoPoly);
                cmd.Parameters.AddWithValue("@presetNumber", preset.PresetNumber);
                cmd.Parameters.AddWithValue("@id", preset.ID);
                cmd.ExecuteNonQuery();
                success = true;
            }
            catch (SQLiteException)
            {
                success = false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return success;
        }

        public bool DeletePreset(Preset preset, long BankID)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();
                // Deleting by ID alone; the preset's bank is not checked.
                cmd = new SQLiteCommand("DELETE FROM presets WHERE id = @id", _con);
                cmd.Parameters.AddWithValue("@id", preset.ID);
                cmd.ExecuteNonQuery();
                // The first command is disposed before the variable is reassigned, because the
                // finally block only sees and disposes the second one.
                cmd.Dispose();

                //Make sure to remove the SampleButtonMaps for any preset that is deleted
                cmd = new SQLiteCommand("DELETE FROM sampleButtonMaps WHERE preset_id = @presetID;", _con);
                cmd.Parameters.AddWithValue("@presetID", preset.ID);
                cmd.ExecuteNonQuery();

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

        public bool DeletePresets(long bankID)
        {

            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                //Delete all of the presets of the bank ID passed in
                Connect();
                // The deletes for presets and presetMaps use the same bank ID parameter and run
                // one after the other; a failure in the second leaves the presets already removed.
                cmd = new SQLiteCommand("DELETE FROM presets WHERE bank_id = @bankID", _con);
                cmd.Parameters.AddWithValue("@bankID", bankID);
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                //Make sure to remove the PresetMaps of the bank as well
                cmd = new SQLiteCommand("DELETE FROM presetMaps WHERE bank_id = @bankID", _con);
                cmd.Parameters.AddWithValue("@bankID", bankID);
                cmd.ExecuteNonQuery();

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


        //We use this method is open the database connection
        private void Connect()
        {
            // A new SQLiteService supplies the connection string on each call, and the opened
            // connection is kept in the shared field for the calling method to use and then
            // dispose.
            SQLiteService sqliteService = new SQLiteService();

            _con = new SQLiteConnection(sqliteService.GetConnectionString());
            _con.Open();
        }
    }
}
