/*
 * Keeps a 128-slot map per preset from MIDI value (0–127) to the sample button id stored as
 * owner_id in sampleButtonMaps. GetMIDISampleButtonMaps builds a long array indexed by MIDI value,
 * with 0 for unmapped slots. SaveMIDISampleButtonMap looks for a row, closes its connection, lets
 * the update or insert helper open its own, and then rereads the map. SaveMIDISampleButtonMaps
 * deletes a preset's rows and writes all 128. Here Connect opens the connection, and each
 * SQLiteException is reported in a modal message box before the method returns its fallback value.
 */
using DAL.Interfaces;
using Models;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;

namespace DAL
{
    public class MIDIMapSampleButtonRepositorySQLite : IMIDIMapSampleButtonRepository
    {
        /// <summary>
        /// Replaced by each Connect call; the helpers called from SaveMIDISampleButtonMap overwrite
        /// it, so afterwards it refers to their connection rather than the caller's.
        /// </summary>
        private SQLiteConnection _con;

        /*
         * Retrieve all MIDI to Preset Button maps from the local database
         * PresetID is the layer 3 index of the map.
         */
        public long[] GetMIDISampleButtonMaps(long presetID)
        {

            long[] sampleButtonMaps = new long[128];
            
            int midiNumber = 0;

            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();

                cmd = new SQLiteCommand("SELECT * FROM sampleButtonMaps WHERE preset_id = @presetID", _con);
                cmd.Parameters.AddWithValue("@presetID", presetID);

                SQLiteDataReader rdr = cmd.ExecuteReader();
                
                while (rdr.Read())
                {
                    //set key and val, key corresponds to completeMIDINumber, val is the preset id
                    //that corresponds with the bank
                    midiNumber = (int)rdr["midi_value"];

                    // A row with midi_value 10 and owner_id 7 sets sampleButtonMaps[10] = 7.
                    // Values outside 0–127 throw IndexOutOfRangeException, which the
                    // SQLiteException catch does not handle.
                    sampleButtonMaps[midiNumber] = (long)rdr["owner_id"];
            
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                // Shows the exception text in a modal box and then returns an all-zero map, which
                // looks the same as a preset with no mappings.
                MessageBox.Show("Error retrieving MIDI Map" + "\n\n" + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return new long[128];
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return sampleButtonMaps;
        }

        public long[] SaveMIDISampleButtonMap(int midiNumber, long sampleButtonID, long presetID)
        {
            /*
             *  Save a sample button MIDI map to the database. 
             *  
             *  SQLite - if a map(long key) already exists in the database, 
             *  update that row with the new value 
             *  Else, insert a new row
             */

            SQLiteCommand cmd = new SQLiteCommand();
            // Becomes 1 on the first matching row; the loop breaks at once, so this acts as a
            // yes/no flag.
            int mapCountInDatabase = 0;

            try
            {

                Connect();

                string cmdStr = "SELECT * FROM sampleButtonMaps WHERE midi_value = @midiValue AND preset_id = @presetID;";
                
                cmd = new SQLiteCommand(cmdStr, _con);
                cmd.Parameters.AddWithValue("@midiValue", midiNumber);
                cmd.Parameters.AddWithValue("@presetID", presetID);

                SQLiteDataReader rdr = cmd.ExecuteReader();
                
                while (rdr.Read())
                {
                    long key = System.Convert.ToInt64(rdr["midi_value"]);

                    mapCountInDatabase++;

                    break;
                }
                rdr.Close();
                // Disposed here because the helper called next runs Connect and replaces _con;
                // otherwise this connection would stay open with no reference left to dispose it.
                _con.Dispose();

                if (mapCountInDatabase > 0)
                {
                    //the map exists
                    UpdateSampleButtonMap(midiNumber, sampleButtonID, presetID);
                }
                else
                {
                    //map doesn't exist, insert new row
                    InsertSampleButtonMap(midiNumber, sampleButtonID, presetID);
                }
            }
            catch (SQLiteException e)
            {
                // Reached only for errors in the lookup, since the helpers catch and report their
                // own; the method still returns the map reread from the database.
                MessageBox.Show("Error saving sample button MIDI map", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                cmd.Dispose();
                // Disposes the connection last stored in _con, which the helper has already
                // disposed.
                _con.Dispose();
            }

            // Rereads on a fresh connection, so the result shows what the save actually stored.
            return GetMIDISampleButtonMaps(presetID);
        }

        private bool InsertSampleButtonMap(int midiNumber, long sampleButtonID, long presetID)
        {
            /*
             * Insert new preset map to database
             */

            SQLiteCommand cmd = new SQLiteCommand();

            bool success = false;

            try
            {
                Connect();

                // Runs on its own connection from Connect and disposes it in finally, so it works
                // whatever state the caller's _con is in.
                cmd = new SQLiteCommand(_con);
                cmd.CommandText = "INSERT INTO sampleButtonMaps (midi_value, owner_id, preset_id) VALUES(@midiValue, @ownerID, @presetID)";
                cmd.Parameters.AddWithValue("@midiValue", midiNumber);
                cmd.Parameters.AddWithValue("@ownerID", sampleButtonID);
                cmd.Parameters.AddWithValue("@presetID", presetID);

                cmd.ExecuteNonQuery();

                success = true;
            }
            catch (SQLiteException e)
            {
                MessageBox.Show("Error saving new MIDI Map" + "\n\n" + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                success = false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }
            
            return success;
        }

        private bool UpdateSampleButtonMap(int midiNumber, long sampleButtonID, long presetID)
        {
            /*
             * Update existing preset map in database
             */

            SQLiteCommand cmd = new SQLiteCommand();

            bool success = false;

            try
            {
                Connect();

                cmd = new SQLiteCommand(_con);
                // preset_id is set to the same value it is matched on, so only owner_id changes,
                // for this MIDI value and preset.
                cmd.CommandText = "UPDATE sampleButtonMaps SET owner_id = @ownerID, preset_id = @presetID WHERE midi_value = @midiValue AND preset_id = @presetID;";
                cmd.Parameters.AddWithValue("@midiValue", midiNumber);
                cmd.Parameters.AddWithValue("@ownerID", sampleButtonID);
                cmd.Parameters.AddWithValue("@presetID", presetID);

                cmd.ExecuteNonQuery();

                success = true;
            }
            catch (SQLiteException e)
            {
                MessageBox.Show("Error updating MIDI Map" + "\n\n" + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                success = false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return success;
        }

        public bool SaveMIDISampleButtonMaps(long[] sampleButtonIDs, long presetID)
        {
            /*
             *  For use only for creating a new preset. 
             *  Insert all maps to database
             */

            SQLiteCommand cmd = new SQLiteCommand();

            bool success = true;

            // Clears the preset's rows on a separate connection before the inserts; its bool
            // result is not checked.
            DeleteMIDISampleButtonMaps(presetID);

            // Called outside the try, so an error while opening goes straight to the caller, with
            // no message box and no false result.
            Connect();

            try
            {
                // sampleButtonIDs needs at least 128 entries, one per MIDI value. Each row is its
                // own INSERT with no transaction, so an error stops the loop and keeps the rows
                // already written.
                for (int i = 0; i < 128; i++)
                {
                    cmd = new SQLiteCommand(_con);
                    cmd.CommandText = "INSERT INTO sampleButtonMaps (midi_value, owner_id, preset_id) VALUES(@midiValue, @ownerID, @presetID)";
                    cmd.Parameters.AddWithValue("@midiValue", i);
                    cmd.Parameters.AddWithValue("@ownerID", sampleButtonIDs[i]);
                    cmd.Parameters.AddWithValue("@presetID", presetID);

                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (SQLiteException e)
            {
                MessageBox.Show("Error saving MIDI Map" + "\n\n" + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                success = false;
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
                _con.Dispose();
            }

            return success;
        }

        public bool DeleteMIDISampleButtonMaps(long presetID)
        {
            /*
             * Deletes all Preset MIDI maps from the database use when editing a bank to remove
             * the old MIDI maps
             */

            SQLiteCommand cmd = new SQLiteCommand();

            bool success = true;

            try
            {
                Connect();

                cmd = new SQLiteCommand("DELETE FROM sampleButtonMaps WHERE preset_id = @presetID", _con);
                cmd.Parameters.AddWithValue("@presetID", presetID);

                // Succeeds and returns true even when no rows matched the preset.
                cmd.ExecuteNonQuery();

                success = true;
            }
            catch (SQLiteException e)
            {
                MessageBox.Show("Error deleting MIDI Map" + "\n\n" + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                success = false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return success;
        }

        private void Connect()
        {
            SQLiteService sqlService = new SQLiteService();
            _con = new SQLiteConnection(sqlService.GetConnectionString());
            _con.Open();
        }
    }
}
