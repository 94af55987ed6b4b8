/*
 * Reads, saves and deletes the MIDI transmit packages attached to a sample button, using a SQLite
 * table called midiTransmitInfoPackages. Every database method opens its own connection through
 * Connect, runs one parameterised command and disposes both command and connection in a finally
 * block, so no connection outlives a call. SaveMIDITransmitInfoPackages is the syncing entry
 * point: it snapshots the button's current rows, upserts each passed package through the private
 * exists/insert/update helpers, then deletes the rows that were not passed in. Database errors are
 * caught and turned into false or an empty array rather than thrown.
 */
using DAL.Interfaces;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;

namespace DAL
{
    public class MIDITransmitInfoRepositorySQLite : IMIDITransmitInfoRepository
    {
        /// <summary>
        /// Replaced by every call to Connect and disposed at the end of the same method, so it only
        /// ever refers to the connection of the call in progress; nested calls such as the exists
        /// check followed by an update work only because each one finishes and disposes before the
        /// next reassigns the field.
        /// </summary>
        private SQLiteConnection _con;

        /// <summary>
        /// Gets the collection of MIDITransmitInfoPackages that are owned by the passed in button ID
        /// </summary>
        /// <param name="sampleButtonID"></param>
        /// <returns></returns>
        public MIDITransmitPackage[] GetMIDITransmitInfoPackages(long sampleButtonID)
        {
            List<MIDITransmitPackage> midiTransmitInfoPackages = new List<MIDITransmitPackage>();
            // This placeholder command gives the finally block something to dispose; it is
            // replaced by the real command once the connection is open.
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();
                cmd = new SQLiteCommand("SELECT * FROM midiTransmitInfoPackages WHERE sample_button_id = @sampleButtonID", _con);
                cmd.Parameters.AddWithValue("@sampleButtonID", sampleButtonID);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    MIDITransmitPackage midiTransmitInfoPackage = new MIDITransmitPackage();

                    // The ID columns are read as long while the rest are unboxed to int, so those
                    // casts succeed only when the reader hands back boxed Int32 values; note that
                    // the value column is mapped onto Index.
                    midiTransmitInfoPackage.ID = (long)rdr["id"];
                    midiTransmitInfoPackage.SampleButtonID = (long)rdr["sample_button_id"];
                    midiTransmitInfoPackage.Channel = (int)rdr["channel"];
                    midiTransmitInfoPackage.Index = (int)rdr["value"];
                    midiTransmitInfoPackage.Number = (int)rdr["number"];
                    midiTransmitInfoPackage.TransmitEventType = (int)rdr["transmit_type"];
                    midiTransmitInfoPackage.Velocity = (int)rdr["velocity"];
                    midiTransmitInfoPackage.Volume = (int)rdr["volume"];

                    midiTransmitInfoPackages.Add(midiTransmitInfoPackage);
                }
                rdr.Close();
            }
            catch (SQLiteException)
            {
                // A database error produces the same empty array as a button with no packages, so
                // callers cannot tell the two apart.
                return new List<MIDITransmitPackage>().ToArray();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return midiTransmitInfoPackages.ToArray();
        }

        //Saves a MIDITransmitInfoPackage, updating it if it already exists and inserting it otherwise
        private bool SaveMIDITransmitInfoPackage(MIDITransmitPackage midiTransmitInfo)
        {
            try
            {
                // The existence check opens and disposes its own connection before the update or
                // insert opens another; if the check itself fails it reports false, so the package
                // is inserted.
                if (MIDITransmitInfoExists(midiTransmitInfo.ID))
                {
                    return UpdateMIDITransmitInfo(midiTransmitInfo);
                }
                else
                {
                    return InsertMIDITransmitInfo(midiTransmitInfo);
                }
            }
            catch (SQLiteException)
            {
                return false;
            }
        }

        //Call this to save the MIDITransmitInformation sent in to the Database
        public bool SaveMIDITransmitInfoPackages(MIDITransmitPackage[] midiTransmitInfoPackages, long sampleButtonID)
        {
            // Only null means leave everything alone; an empty array still runs the loop below and
            // ends up deleting every stored package of the button.
            if (midiTransmitInfoPackages == null)
            {
                return true; //If there are no MIDITransmitPackages, there is nothing to save
            }

            bool success = true;

            // Snapshot of the rows stored before saving; entries are struck off as matching IDs
            // are saved, and whatever remains is deleted afterwards.
            List<MIDITransmitPackage> originalMidiTransmitInfoPackages = GetMIDITransmitInfoPackages(sampleButtonID).ToList();

            foreach (MIDITransmitPackage package in midiTransmitInfoPackages)
            {
                package.SampleButtonID = sampleButtonID;
                // A failed save does not stop the loop, so the remaining packages are still
                // written and the result simply becomes false.
                if (!SaveMIDITransmitInfoPackage(package))
                {
                    success = false;
                }

                foreach (MIDITransmitPackage originalMidiTransmitInfoPackage in originalMidiTransmitInfoPackages)
                {
                    if (package.ID == originalMidiTransmitInfoPackage.ID)
                    {
                        // Breaking right after Remove keeps the foreach from moving on over a list
                        // it has just changed.
                        originalMidiTransmitInfoPackages.Remove(originalMidiTransmitInfoPackage);
                        break;
                    }
                }
            }

            // Example: stored IDs 1, 2 and 3 with passed IDs 2 and 4 updates 2, inserts 4, and
            // leaves 1 and 3 here to be deleted.
            foreach (MIDITransmitPackage originalMidiTransmitInfoPackage in originalMidiTransmitInfoPackages)
            {
                DeleteMIDITransmitInfoPackage(originalMidiTransmitInfoPackage.ID);
            }

            // Only the saves count toward the result; the return value of the deletes above is
            // ignored.
            return success;
        }

        //Inserts a new MIDITransmitPackage
        private bool InsertMIDITransmitInfo(MIDITransmitPackage midiTransmitInfo)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool success = false;

            try
            {
                Connect();
                cmd = new SQLiteCommand(_con);
                // The ID is written explicitly rather than left for the database to assign, so the
                // package's own ID becomes the row key that later update and exists checks look
                // up.
                cmd.CommandText = "INSERT INTO midiTransmitInfoPackages (id, sample_button_id, channel, value, number, transmit_type, velocity, volume) VALUES(@id, @sampleButtonID, @channel, @value, @number, @transmitType, @velocity, @volume)";
                cmd.Parameters.AddWithValue("@id", midiTransmitInfo.ID);
                cmd.Parameters.AddWithValue("@sampleButtonID", midiTransmitInfo.SampleButtonID);
                cmd.Parameters.AddWithValue("@channel", midiTransmitInfo.Channel);
                cmd.Parameters.AddWithValue("@value", midiTransmitInfo.Index);
                cmd.Parameters.AddWithValue("@number", midiTransmitInfo.Number);
                cmd.Parameters.AddWithValue("@transmitType", midiTransmitInfo.TransmitEventType);
                cmd.Parameters.AddWithValue("@velocity", midiTransmitInfo.Velocity);
                cmd.Parameters.AddWithValue("@volume", midiTransmitInfo.Volume);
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

        //Updates an existing MIDITransmitPackage
        private bool UpdateMIDITransmitInfo(MIDITransmitPackage midiTransmitInfo)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool success = false;

            try
            {
                Connect();
                cmd = new SQLiteCommand(_con);
                // The whole row except id is overwritten, including sample_button_id, which lets
                // an update move a package to the button it was saved under.
                cmd.CommandText = "UPDATE midiTransmitInfoPackages SET sample_button_id = @sampleButtonID, channel = @channel, value = @value, number = @number, transmit_type = @transmitType, velocity = @velocity, volume = @volume WHERE id = @id;";
                cmd.Parameters.AddWithValue("@sampleButtonID", midiTransmitInfo.SampleButtonID);
                cmd.Parameters.AddWithValue("@channel", midiTransmitInfo.Channel);
                cmd.Parameters.AddWithValue("@value", midiTransmitInfo.Index);
                cmd.Parameters.AddWithValue("@number", midiTransmitInfo.Number);
                cmd.Parameters.AddWithValue("@transmitType", midiTransmitInfo.TransmitEventType);
                cmd.Parameters.AddWithValue("@velocity", midiTransmitInfo.Velocity);
                cmd.Parameters.AddWithValue("@volume", midiTransmitInfo.Volume);
                cmd.Parameters.AddWithValue("@id", midiTransmitInfo.ID);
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

        //Delete an individual MIDITransmitPackage
        public bool DeleteMIDITransmitInfoPackage(long id)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();
                // Removes a single row by its ID; an ID with no row still returns true because
                // ExecuteNonQuery does not fail when nothing matches.
                cmd = new SQLiteCommand("DELETE FROM midiTransmitInfoPackages WHERE id = @id", _con);
                cmd.Parameters.AddWithValue("@id", id);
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

        public bool DeleteMIDITransmitInfoPackages(long sampleButtonID)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();
                // Removes every package of the button in one statement, returning true even when
                // the button had none.
                cmd = new SQLiteCommand("DELETE FROM midiTransmitInfoPackages WHERE sample_button_id = @sampleButtonID", _con);
                cmd.Parameters.AddWithValue("@sampleButtonID", sampleButtonID);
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

        //Determines if a MIDITransmitPackage exists in the database
        private Boolean MIDITransmitInfoExists(long midiTransmitInfoPackageID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            Int32 count = 0;

            try
            {
                Connect();
                // COUNT always returns exactly one row, so the loop below runs once and count ends
                // as 0 or the number of rows with that ID.
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM midiTransmitInfoPackages WHERE id = @id;", _con);
                cmd.Parameters.AddWithValue("@id", midiTransmitInfoPackageID);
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

        //We use this method is open the database connection
        private void Connect()
        {
            SQLiteService sqliteService = new SQLiteService();

            // A new SQLiteService is built on each call just to obtain the connection string, and
            // the open connection is stored in the shared field for the calling method to use and
            // dispose.
            _con = new SQLiteConnection(sqliteService.GetConnectionString());
            _con.Open();
        }
    }
}
