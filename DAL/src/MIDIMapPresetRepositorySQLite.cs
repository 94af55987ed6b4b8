/*
 * Keeps a 128-slot map per bank from MIDI value (0–127) to the id stored as owner_id in
 * presetMaps. GetMIDIPresetMaps turns a bank's rows into a long array indexed by MIDI value, with
 * 0 in unmapped slots. SaveMIDIPresetMap looks for an existing row, updates or inserts on the same
 * open connection, and then rereads the whole map. SaveMIDIPresetMaps deletes a bank's rows and
 * writes all 128 afresh. Here Connect only creates the connection, so each public method opens it
 * itself, and the private helpers use the caller's open _con and leave its disposal to the caller.
 */
using DAL.Interfaces;
using Models;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;

namespace DAL
{
    public class MIDIMapPresetRepositorySQLite : IMIDIMapPresetRepository
    {
        /// <summary>
        /// Shared between a public method and the private helpers it calls: Connect sets it, the
        /// public method opens it, and that method's finally block disposes it.
        /// </summary>
        private SQLiteConnection _con;

        public long[] GetMIDIPresetMaps(long bankID)
        {
            /*
             * Retrieve all MIDI to Preset maps from the local database
             */

            long[] presetMaps = new long[128];

            // Each midi_value read is used directly as an array index, so stored values must lie
            // in 0–127; anything else throws IndexOutOfRangeException, which is not a
            // SQLiteException and leaves this method.
            int midiNumber = 0;

            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();

                string strCmd = "SELECT * FROM presetMaps WHERE bank_id = @bankID";

                // Needed because this class's Connect creates the connection without opening it.
                _con.Open();

                cmd = new SQLiteCommand(strCmd, _con);
                cmd.Parameters.AddWithValue("@bankID", bankID);

                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    //set key and val, key corresponds to completeMIDINumber, val is the preset id
                    //that corresponds with the bank

                    midiNumber = (int)rdr["midi_value"];

                    // A row with midi_value 5 and owner_id 42 sets presetMaps[5] = 42; slots with
                    // no row keep 0, and a later row with the same midi_value overwrites an
                    // earlier one.
                    presetMaps[midiNumber] = (long)rdr["owner_id"];
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                // A fresh all-zero map, which looks the same as a bank with no rows.
                return new long[128];
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return presetMaps;
        }

        public long[] SaveMIDIPresetMap(int midiNumber, long presetID, long bankID)
        {
            /*
             *  Save a preset MIDI map to the database. 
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

                string cmdStr = "SELECT * FROM presetMaps WHERE midi_value = @midiValue AND bank_id = @bankID;";
                
                _con.Open();

                cmd = new SQLiteCommand(cmdStr, _con);
                cmd.Parameters.AddWithValue("@midiValue", midiNumber);
                cmd.Parameters.AddWithValue("@bankID", bankID);

                SQLiteDataReader rdr = cmd.ExecuteReader();
                
                while (rdr.Read())
                {
                    long key = System.Convert.ToInt64(rdr["midi_value"]);

                    mapCountInDatabase++;

                    break;
                }
                rdr.Close();

                // The reader is closed but the connection is still open, and the update or insert
                // helper runs on it; the helper's bool result does not reach this method's caller.
                if (mapCountInDatabase > 0)
                {
                    //the map exists
                    UpdatePresetMap(midiNumber, presetID, bankID);
                }
                else
                {
                    //map doesn't exist, insert new row
                    InsertPresetMap(midiNumber, presetID, bankID);
                }
            }
            catch (SQLiteException e)
            {
                // Shows a modal error box and falls through, so the method still returns the map
                // as currently stored.
                MessageBox.Show("Error saving preset MIDI map", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            // Rereads on a new connection, so the caller gets the stored state; for example, after
            // mapping value 5 to preset 42, slot 5 holds 42.
            return GetMIDIPresetMaps(bankID);
        }

        public bool SaveMIDIPresetMaps(long[] presetIDs, long bankID)
        {
            /*
             *  For use only for creating a new bank. 
             *  Insert all maps to database
             */

            SQLiteCommand cmd = new SQLiteCommand();

            bool success = true;

            //delete all maps from database for specified bank

            DeleteMIDIPresetMaps(bankID);

            // The delete above runs on its own connection, outside this try, and its result is not
            // checked. The rows are then written with one INSERT per MIDI value and no
            // transaction, so an error partway through leaves only the rows already inserted.
            try
            {
                Connect();
                _con.Open();

                // presetIDs must hold at least 128 entries; a shorter array throws
                // IndexOutOfRangeException, which the SQLiteException catch does not handle.
                for (int i = 0; i < 128; i++)
                {
                    cmd = new SQLiteCommand(_con);
                    cmd.CommandText = "INSERT INTO presetMaps (midi_value, owner_id, bank_id) VALUES(@midiValue, @ownerID, @bankID)";
                    cmd.Parameters.AddWithValue("@midiValue", i);
                    cmd.Parameters.AddWithValue("@ownerID", presetIDs[i]);
                    cmd.Parameters.AddWithValue("@bankID", bankID);

                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }

            }
            catch (SQLiteException e)
            {
                success = false; ;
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

        private bool InsertPresetMap (int midiNumber, long presetID, long bankID)
        {
            /*
             * Insert new preset map to database
             */

            SQLiteCommand cmd = new SQLiteCommand();

            bool success = false;

            try
            {
                // Runs on _con as SaveMIDIPresetMap left it open and does not dispose it, so it
                // needs an open _con set by its caller.
                cmd = new SQLiteCommand(_con);
                cmd.CommandText = "INSERT INTO presetMaps (midi_value, owner_id, bank_id) VALUES(@midiValue, @ownerID, @bankID)";
                cmd.Parameters.AddWithValue("@midiValue", midiNumber);
                cmd.Parameters.AddWithValue("@ownerID", presetID);
                cmd.Parameters.AddWithValue("@bankID", bankID);

                cmd.ExecuteNonQuery();

                success = true;
            }
            catch (SQLiteException e)
            {
                success = false;
            }
            finally
            {
                cmd.Dispose();
            }
            
            return success;
        }

        private bool UpdatePresetMap(int midiNumber, long presetID, long bankID)
        {
            /*
             * Update existing preset map in database
             */

            SQLiteCommand cmd = new SQLiteCommand();

            bool success = false;

            try
            {
                cmd = new SQLiteCommand(_con);
                // bank_id is set to the same value it is matched on, so in effect only owner_id
                // changes, for the row with this MIDI value in this bank.
                cmd.CommandText = "UPDATE presetMaps SET owner_id = @ownerID, bank_id = @bankID WHERE midi_value = @midiValue AND bank_id = @bankID;";
                cmd.Parameters.AddWithValue("@midiValue", midiNumber);
                cmd.Parameters.AddWithValue("@ownerID", presetID);
                cmd.Parameters.AddWithValue("@bankID", bankID);

                cmd.ExecuteNonQuery();

                success = true;
            }
            catch (SQLiteException e)
            {
                success = false;
            }
            finally
            {
                cmd.Dispose();
            }

            return success;
        }

        public bool DeleteMIDIPresetMaps(long bankID)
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
                string sqlString = "DELETE FROM presetMaps WHERE bank_id = @bankID";

                // Opened here because this class's Connect does not open the connection.
                _con.Open();

                cmd = new SQLiteCommand(sqlString, _con);
                cmd.Parameters.AddWithValue("@bankID", bankID);

                // Succeeds and returns true even when the bank had no rows to delete.
                cmd.ExecuteNonQuery();

                success = true;
            }
            catch (SQLiteException e)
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

        private void Connect()
        {
            SQLiteService sqlService = new SQLiteService();
            _con = new SQLiteConnection(sqlService.GetConnectionString());
        }
    }
}
