/*
 * Persists the AudioInfo entries that belong to a sample button in the audioInfoPackages SQLite
 * table, one row per entry, keyed by its id. GetAudioInfoPackages reads all rows for a button id.
 * SaveAudioInfoPackages makes the table match a given array: it snapshots the rows already stored
 * for the button and saves each entry through SaveAudioInfo. That method updates when
 * AudioInfoExists finds the id and inserts otherwise; afterwards, stored rows whose id was not in
 * the array are deleted. Connect opens a fresh connection into _con for each statement, and SQLite
 * errors are caught per method and turned into false or an empty array.
 */
using DAL.Interfaces;
using Models;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace DAL
{
    /// <summary>
    /// Every helper calls Connect, which overwrites _con, so no method relies on a connection left
    /// behind by an earlier call.
    /// </summary>
    public class AudioInfoRepositorySQLite : IAudioInfoRepository
    {
        //--------------------------------------------------------------
        // Class member declarations
        //--------------------------------------------------------------

        private SQLiteConnection _con;


        #region "Interface implementation"

        //--------------------------------------------------------------
        // Interface implementation
        //--------------------------------------------------------------

       

        
        /// <summary>
        /// Get the Audio info's in an array, pool per bank. from disk
        /// All audio info's are in a pool / no seperation for pool items
        /// </summary>
        public AudioInfo[] GetAudioInfoPackages(long sampleButtonID)
        {
            // Collects one AudioInfo per matching row; an unknown button id gives an empty array.
            List<AudioInfo> results = new List<AudioInfo>();

            // Created up front so the finally block can dispose something even if Connect fails.
            SQLiteCommand cmd = new SQLiteCommand();


            try
            {
                //--------------------------------
                // Connect to the database
                //-------------------------------- 
                Connect();


                //--------------------------------
                // Build the query - select all data
                //--------------------------------
                string sql = "SELECT * FROM audioInfoPackages WHERE sample_button_id = @sampleButtonID";
                // Connect has already opened _con, so the command can run straight away.
                cmd = new SQLiteCommand(sql, _con);
                // The button id is bound as a parameter rather than placed in the SQL text.
                cmd.Parameters.AddWithValue("@sampleButtonID", sampleButtonID);


                //--------------------------------
                // Execute query and build DataTable
                //--------------------------------
                SQLiteDataReader rdr = cmd.ExecuteReader();


                //--------------------------------
                // Read and parse the reader
                //--------------------------------
                while (rdr.Read())
                {

                    AudioInfo result = new AudioInfo();

                    // The direct casts unbox and need the exact stored types: long for the ids,
                    // int for delay, value and is_mono, and double for the mark and duration
                    // columns. An InvalidCastException is not caught below.
                    result.ID = (long)rdr["id"];
                    result.SampleButtonID = (long)rdr["sample_button_id"];

                    result.Delay = ((int)(rdr["delay"]));
                    // The entry's Index lives in the column named value, here and in the insert
                    // and update statements alike.
                    result.Index = ((int)(rdr["value"]));

                    // Any nonzero stored integer becomes true.
                    result.IsMono = ((int)(rdr["is_mono"])) != 0;

                    result.MarkIn_Duration_Left = ((double)(rdr["mark_in_duration_left"]));
                    result.MarkIn_Duration_Right = ((double)(rdr["mark_in_duration_right"]));

                    result.MarkIn_Left = ((double)(rdr["mark_in_left"]));
                    result.MarkIn_Right = ((double)(rdr["mark_in_right"]));

                    result.MarkOut_Duration_Left = ((double)(rdr["mark_out_duration_left"]));
                    result.MarkOut_Duration_Right = ((double)(rdr["mark_out_duration_right"]));

                    result.MarkOut_Left = ((double)(rdr["mark_out_left"]));
                    result.MarkOut_Right = ((double)(rdr["mark_out_right"]));

                    // Convert.ToSingle accepts whatever numeric type the column returns, e.g. a
                    // stored double 0.5 becomes 0.5f, so pan, pitch and volume need no exact type
                    // match.
                    result.Pan = Convert.ToSingle(rdr["pan"]);
                    result.Pitch = Convert.ToSingle(rdr["pitch"]);

                    result.PlayDuration = (double)rdr["play_duration"];

                    // A database null turns into an empty string through ToString.
                    result.SampleFileLocation = rdr["sample_file_location"].ToString();

                    result.Volume = Convert.ToSingle(rdr["volume"]);

                    results.Add(result);

                }
                rdr.Close();
            }
            catch (SQLiteException)
            {
                // A SQLite error yields an empty array, which callers cannot tell apart from a
                // button with no entries.
                return new List<AudioInfo>().ToArray();
            }
            finally
            {
                cmd.Dispose();
                // This method disposes rather than closes; the next Connect builds a new
                // connection in either case.
                _con.Dispose();
            }
            //--------------------------------
            // return the parsed result
            //--------------------------------
            return results.ToArray();
        }

        

        /// <summary>
        /// Save or update the audioinfo
        /// </summary>
        
        private bool SaveAudioInfo(AudioInfo audioInfo)
        {
            // Chooses update or insert by whether a row with the entry's id exists. The helpers
            // catch their own SQLite errors, so this handler only sees one thrown outside them.
            try
            {
                // check first if the record already exist
                if (AudioInfoExists(audioInfo.ID) == true)
                {
                    return UpdateAudioInfo(audioInfo);
                }
                return InsertAudioInfo(audioInfo);
            }
            catch (SQLiteException)
            {
                return false;
            }

        }


        /// <summary>
        /// Save the audioInfoPackages for the sample button - Pool
        /// </summary>
        public bool SaveAudioInfoPackages(AudioInfo[] audioInfoPackages, long sampleButtonID)
        {

            // A null array is refused before anything is read or deleted. An empty array passes
            // and ends with every stored row of the button deleted.
            if (audioInfoPackages == null)
            {
                return false;
            }


            // Stays true unless some save fails; failed deletes below do not affect it.
            bool result = true;
            // Snapshot of the rows stored before any save. Entries inserted in the loop are
            // therefore not in it and cannot be deleted below.
            List<AudioInfo> audioInfoInDatabase = GetAudioInfoPackages(sampleButtonID).ToList();


            foreach (AudioInfo item in audioInfoPackages)
            {
                // Overwrites the caller's object, so an entry carrying another button's id is
                // moved to this one by the update.
                item.SampleButtonID = sampleButtonID;

                // A failed save is recorded, but the loop carries on with the remaining entries.
                if (SaveAudioInfo(item) == false)
                {
                    result = false;
                }


                // remove the item from the ready to delete from database
                foreach (AudioInfo inDatabaseItem in audioInfoInDatabase)
                {
                    // Removes the first stored row with the same id. The break is required because
                    // changing the list inside its own foreach would throw on the next step.
                    if (item.ID == inDatabaseItem.ID)
                    {
                        audioInfoInDatabase.Remove(inDatabaseItem);
                        break;
                    }
                }
            }


            // removing the remained audio info items that got removed by the user.
            foreach (AudioInfo item in audioInfoInDatabase)
            {
                // Whatever is left was stored but absent from the array. Example: stored ids 1, 2,
                // 3 and array ids 2, 4 give an update of 2, an insert of 4, and deletes of 1 and
                // 3. Delete results are ignored.
                DeleteAudioInfo(item.ID);
            }

            return result;
        }

        #endregion


        //--------------------------------------------------------------
        // Supporting methods
        //--------------------------------------------------------------
        #region "Supporting & Helper methods"

        /// <summary>
        /// Inserting Audiofile data from database
        /// </summary>
        private bool InsertAudioInfo(AudioInfo audioInfo)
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
                // The id comes from the entry, so the caller supplies ids. The VALUES placeholders
                // must stay in the same order as the column list they fill.
                cmd.CommandText = "INSERT INTO audioInfoPackages (id, sample_button_id, delay, value, is_mono, mark_in_duration_left, mark_in_duration_right, mark_in_left, mark_in_right, mark_out_duration_left, mark_out_duration_right, mark_out_left, mark_out_right, pan, pitch, play_duration, sample_file_location, volume) VALUES(@id, @sampleButtonID, @delay, @value, @isMono, @markInDurationLeft, @markInDurationRight, @markInLeft, @markInRight, @markOutDurationLeft, @markOutDurationright, @markOutLeft, @markOutRight, @pan, @pitch, @playDuration, @sampleFileLocation, @volume )";

                cmd.Parameters.AddWithValue("@id", audioInfo.ID);
                cmd.Parameters.AddWithValue("@sampleButtonID", audioInfo.SampleButtonID);

                cmd.Parameters.AddWithValue("@delay", audioInfo.Delay);
                cmd.Parameters.AddWithValue("@value", audioInfo.Index);

                // The bool is bound directly; the reader turns the stored value back into a bool
                // by testing for nonzero.
                cmd.Parameters.AddWithValue("@isMono", audioInfo.IsMono);

                cmd.Parameters.AddWithValue("@markInDurationLeft", audioInfo.MarkIn_Duration_Left);
                cmd.Parameters.AddWithValue("@markInDurationRight", audioInfo.MarkIn_Duration_Right);

                cmd.Parameters.AddWithValue("@markInLeft", audioInfo.MarkIn_Left);
                cmd.Parameters.AddWithValue("@markInRight", audioInfo.MarkIn_Right);

                cmd.Parameters.AddWithValue("@markOutDurationLeft", audioInfo.MarkOut_Duration_Left);
                cmd.Parameters.AddWithValue("@markOutDurationright", audioInfo.MarkOut_Duration_Right);

                cmd.Parameters.AddWithValue("@markOutLeft", audioInfo.MarkOut_Left);
                cmd.Parameters.AddWithValue("@markOutRight", audioInfo.MarkOut_Right);

                cmd.Parameters.AddWithValue("@pan", audioInfo.Pan);
                cmd.Parameters.AddWithValue("@pitch", audioInfo.Pitch);

                cmd.Parameters.AddWithValue("@playDuration", audioInfo.PlayDuration);

                cmd.Parameters.AddWithValue("@sampleFileLocation", audioInfo.SampleFileLocation);

                cmd.Parameters.AddWithValue("@volume", audioInfo.Volume);

                // executing the insert statement
                cmd.ExecuteNonQuery();
                // Set only when ExecuteNonQuery finished without a SQLite error.
                result = true;
            }
            catch (SQLiteException)
            {
                result = false;
            }
            finally
            {
                cmd.Dispose();
                // Closes rather than disposes; the next Connect replaces _con with a new
                // connection in any case.
                _con.Close();
            }
            return result;
        }


        /// <summary>
        /// Updating Audiofile data from database
        /// </summary>
        private bool UpdateAudioInfo(AudioInfo audioInfo)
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
                // sample_button_id is rewritten too, so an update can move a row to another
                // button; the row is found by id alone.
                cmd.CommandText = "UPDATE audioInfoPackages SET sample_button_id = @sampleButtonID, delay = @delay, value = @value, is_mono = @isMono, mark_in_duration_left = @markInDurationLeft, mark_in_duration_right = @markInDurationRight, mark_in_left = @markInLeft, mark_in_right = @markInRight, mark_out_duration_left = @markOutDurationLeft, mark_out_duration_right = @markOutDurationRight, mark_out_left = @markOutLeft, mark_out_right = @markOutRight, pan = @pan, pitch = @pitch, play_duration = @playDuration, sample_file_location = @sampleFileLocation, volume = @volume " + " WHERE id = @id;";
                cmd.Parameters.AddWithValue("@id", audioInfo.ID);
                cmd.Parameters.AddWithValue("@sampleButtonID", audioInfo.SampleButtonID);


                cmd.Parameters.AddWithValue("@delay", audioInfo.Delay);
                cmd.Parameters.AddWithValue("@value", audioInfo.Index);

                cmd.Parameters.AddWithValue("@isMono", audioInfo.IsMono);

                cmd.Parameters.AddWithValue("@markInDurationLeft", audioInfo.MarkIn_Duration_Left);
                cmd.Parameters.AddWithValue("@markInDurationRight", audioInfo.MarkIn_Duration_Right);

                cmd.Parameters.AddWithValue("@markInLeft", audioInfo.MarkIn_Left);
                cmd.Parameters.AddWithValue("@markInRight", audioInfo.MarkIn_Right);

                cmd.Parameters.AddWithValue("@markOutDurationLeft", audioInfo.MarkOut_Duration_Left);
                cmd.Parameters.AddWithValue("@markOutDurationRight", audioInfo.MarkOut_Duration_Right);

                cmd.Parameters.AddWithValue("@markOutLeft", audioInfo.MarkOut_Left);
                cmd.Parameters.AddWithValue("@markOutRight", audioInfo.MarkOut_Right);

                cmd.Parameters.AddWithValue("@pan", audioInfo.Pan);
                cmd.Parameters.AddWithValue("@pitch", audioInfo.Pitch);

                cmd.Parameters.AddWithValue("@playDuration", audioInfo.PlayDuration);

                cmd.Parameters.AddWithValue("@sampleFileLocation", audioInfo.SampleFileLocation);

                cmd.Parameters.AddWithValue("@volume", audioInfo.Volume);

                // executing the update statement
                cmd.ExecuteNonQuery();
                // True means the statement ran, even if no row had that id.
                result = true;
            }
            catch (SQLiteException)
            {
                result = false;
            }
            finally
            {
                cmd.Dispose();
                _con.Close();
            }
            return result;
        }


        /// <summary>
        /// Removing A single audio file from the database
        /// </summary>
        public bool DeleteAudioInfo(long id)
        {
            // Deletes by id and returns true even when no row matched.
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();                

                //--------------------------------
                // Build the query
                //--------------------------------
                string sql = "DELETE FROM audioInfoPackages WHERE id = @id";
              
                cmd = new SQLiteCommand(sql, _con);
                cmd.Parameters.AddWithValue("@id", id);


                //--------------------------------
                // Execute query and build DataTable
                //--------------------------------           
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
                _con.Close();
            }

        }


        /// <summary>
        /// Removing Audio files from the database
        /// </summary>
        public bool DeleteAudioInfos(long sampleButtonID)
        {
            // Removes every entry of the given button in one statement.
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();      

                //--------------------------------
                // Build the query
                //--------------------------------
                string sql = "DELETE FROM audioInfoPackages WHERE sample_button_id = @sampleButtonID";
                              

                cmd = new SQLiteCommand(sql, _con);
                cmd.Parameters.AddWithValue("@sampleButtonID", sampleButtonID);


                //--------------------------------
                // Execute query and build DataTable
                //--------------------------------           
                cmd.ExecuteNonQuery();

                // True also when the button had no rows.
                return true;
            }
            catch (SQLiteException)
            {
                return false;
            }
            finally
            {
                cmd.Dispose();
                _con.Close();
            }
        }


        /// <summary>
        /// Checking if a single audioFile already exist in the database
        /// </summary>
        private bool AudioInfoExists(long audioInfoPackageID)
        {
            // Counts rows with the given id; more than zero means the entry exists.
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
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM audioInfoPackages WHERE id = @id;", _con);
                cmd.Parameters.AddWithValue("@id", audioInfoPackageID);


                //--------------------------------
                // Execute query and build DataTable
                //--------------------------------
                SQLiteDataReader rdr = cmd.ExecuteReader();


                //--------------------------------
                // Read and parse the data
                //--------------------------------
                while (rdr.Read())
                {
                    // COUNT always yields one row; e.g. an existing id gives 1 and the method
                    // returns true.
                    recordResult = rdr.GetInt32(0);
                }
                rdr.Close();
            }
            catch (SQLiteException)
            {
                // An error reads as "not found", which makes SaveAudioInfo try an insert.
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
        /// Connect to the database
        /// </summary>
        private void Connect()
        {
            // Builds and opens a new connection on each call and stores it in _con. The previous
            // connection is not released here, so each caller closes or disposes it in its finally
            // block.
            SQLiteService databaseService = new SQLiteService();
            _con = new SQLiteConnection(databaseService.GetConnectionString());
            _con.Open();
        }

        #endregion
    }
}
