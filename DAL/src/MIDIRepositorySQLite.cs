/*
 * Loads and saves MIDI device settings in midiConfigInfoPackages, where the type column tells the
 * input device's row from the output device's row. Each getter reads the row for its type into a
 * MIDIConfig. SaveMIDIConfig asks MIDIConfigExists about the config's type and then calls
 * UpdateMIDIConfig or InsertMIDIConfig. Each database call opens its own connection through
 * Connect and disposes it in finally, and a SQLiteException yields a default MIDIConfig or false
 * instead of an exception.
 */
using DAL.Interfaces;
using Models;
using System;
using System.Data.SQLite;
using static EW.Enums;

namespace DAL
{
    public class MIDIRepositorySQLite : IMIDIRepository
    {
        /// <summary>
        /// Overwritten by each Connect call; it is valid only inside the method that opened it.
        /// </summary>
        private SQLiteConnection _con;

        public MIDIConfig GetMIDIConfig_In()
        {
            MIDIConfig midiConfig = new MIDIConfig();

            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();

                // The filter value is the enum member's integer; GetMIDIConfig_Out differs only in
                // filtering on MIDI_OUT.
                cmd = new SQLiteCommand("SELECT * FROM midiConfigInfoPackages WHERE type = " + (int)MIDI_DEVICE_TYPE.MIDI_IN, _con);

                SQLiteDataReader rdr = cmd.ExecuteReader();

                // If several rows share the type, each overwrites the fields and the last row read
                // wins; with no rows, the default MIDIConfig is returned.
                while (rdr.Read())
                {
                    // These are exact unboxing casts, so the columns must arrive as Int32, or
                    // InvalidCastException leaves the method past the SQLiteException catch.
                    midiConfig.Channel = (int)rdr["channel"];
                    midiConfig.Decrement = (int)rdr["decrement"];
                    midiConfig.Increment = (int)rdr["increment"];
                    midiConfig.Name = rdr["name"].ToString();
                    midiConfig.Type = (int)rdr["type"];
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                // An error and a missing row both produce a default MIDIConfig.
                return new MIDIConfig();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return midiConfig;
        }

        public MIDIConfig GetMIDIConfig_Out()
        {
            MIDIConfig midiConfig = new MIDIConfig();

            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();

                cmd = new SQLiteCommand("SELECT * FROM midiConfigInfoPackages WHERE type = " + (int)MIDI_DEVICE_TYPE.MIDI_OUT, _con);

                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    midiConfig.Channel = (int)rdr["channel"];
                    midiConfig.Decrement = (int)rdr["decrement"];
                    midiConfig.Increment = (int)rdr["increment"];
                    midiConfig.Name = rdr["name"].ToString();
                    midiConfig.Type = (int)rdr["type"];
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                return new MIDIConfig();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return midiConfig;
        }

        public bool SaveMIDIConfig (MIDIConfig midiConfig)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {

                // The existence check and the write each open and dispose their own connection,
                // one after the other.
                if (MIDIConfigExists(midiConfig.Type))
                {
                    return UpdateMIDIConfig(midiConfig);
                }
                else
                {
                    return InsertMIDIConfig(midiConfig);
                }
            }
            catch (SQLiteException e)
            {
                return false;
            }
            finally
            {
                cmd.Dispose();
                // Disposes the connection last stored in _con by the helper, which has already
                // disposed it.
                _con.Dispose();
            }
        }

        private bool InsertMIDIConfig(MIDIConfig midiConfig)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            bool success = false;

            try
            {
                Connect();

                cmd = new SQLiteCommand(_con);
                // type is stored with the row so that later lookups and updates for that device
                // type find it.
                cmd.CommandText = "INSERT INTO midiConfigInfoPackages (channel, decrement, increment, name, type) VALUES(@channel, @decrement, @increment, @name, @type)";
                cmd.Parameters.AddWithValue("@channel", midiConfig.Channel);
                cmd.Parameters.AddWithValue("@decrement", midiConfig.Decrement);
                cmd.Parameters.AddWithValue("@increment", midiConfig.Increment);
                cmd.Parameters.AddWithValue("@name", midiConfig.Name);
                cmd.Parameters.AddWithValue("@type", midiConfig.Type);
                

                cmd.ExecuteNonQuery();

                success = true; ;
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

        private bool UpdateMIDIConfig (MIDIConfig midiConfig)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            bool success = false;

            try
            {
                Connect();

                cmd = new SQLiteCommand(_con);
                // Rows are matched by type alone and type itself is left unchanged, so every row
                // of that type receives the new values.
                cmd.CommandText = "UPDATE midiConfigInfoPackages SET channel = @channel, decrement = @decrement, increment = @increment, name = @name WHERE type = @type;";
                cmd.Parameters.AddWithValue("@channel", midiConfig.Channel);
                cmd.Parameters.AddWithValue("@decrement", midiConfig.Decrement);
                cmd.Parameters.AddWithValue("@increment", midiConfig.Increment);
                cmd.Parameters.AddWithValue("@name", midiConfig.Name);
                cmd.Parameters.AddWithValue("@type", midiConfig.Type);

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

        private bool MIDIConfigExists (int type)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            int infoPackagesCount = 0;

            try
            {
                Connect();

                // The result depends on column 0 of the last row read: a value above zero counts
                // as existing, and no rows at all give false.
                cmd = new SQLiteCommand("SELECT * FROM midiConfigInfoPackages WHERE type = @type", _con);
                cmd.Parameters.AddWithValue("@type", type);

                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    infoPackagesCount = rdr.GetInt32(0);
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                return false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            if (infoPackagesCount > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Builds a fresh connection from SQLiteService's connection string and opens it; the
        /// caller disposes it.
        /// </summary>
        private void Connect()
        {
            SQLiteService sqlService = new SQLiteService();
            _con = new SQLiteConnection(sqlService.GetConnectionString());
            _con.Open();
        }
    }
}
