/*
 * Reads and writes the commandInfoPackages rows that belong to a sample button, mapping each row
 * to a SampleButtonCommandInfo. Every database method opens its own connection through Connect,
 * keeps it in _con and disposes it in finally, so chained calls each open a fresh connection
 * rather than sharing one. SaveSampleButtonCommandInfoPackages brings a button's stored rows in
 * line with a given array: it snapshots the existing rows, saves each incoming item by ID (a count
 * query decides between update and insert), then deletes stored rows whose IDs were not supplied.
 * Database errors come back as false or an empty array rather than as exceptions.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace DAL
{
    public class SampleButtonCommandInfoRepositorySQLite : Interfaces.ISampleButtonCommandInfoRepository
    {
        /// <summary>
        /// Replaced by every Connect call and disposed by the method that opened it; nested calls
        /// such as the exists check followed by insert or update overwrite it, so calls on one
        /// instance must not overlap.
        /// </summary>
        private SQLiteConnection _con;

        public SampleButtonCommandInfo[] GetSampleButtonCommandInfoPackages(long sampleButtonID)
        {
            List<SampleButtonCommandInfo> commandInfoPackages = new List<SampleButtonCommandInfo>();
            // Created up front so the finally block has a command to dispose even if Connect
            // throws before the real command is assigned.
            SQLiteCommand cmd = new SQLiteCommand();
            
            try
            {
                Connect();
                // The button ID is a long concatenated into the SQL, so the text it adds is only
                // digits and an optional minus sign.
                cmd = new SQLiteCommand("SELECT * FROM commandInfoPackages WHERE sample_button_id = " + sampleButtonID, _con);
                SQLiteDataReader rdr = cmd.ExecuteReader();



                while (rdr.Read())
                {
                    SampleButtonCommandInfo infoPackage = new SampleButtonCommandInfo();

                    infoPackage.ID = (long)rdr["id"];
                    infoPackage.SampleButtonID = (long)rdr["sample_button_id"];
                    infoPackage.ChildSampleButtonID = (long)rdr["child_sample_button_id"];
                    // Unboxing casts need the reader to return exactly Int32 for this column; any
                    // other CLR type throws InvalidCastException, which the SQLiteException
                    // handler below does not catch.
                    infoPackage.Command = (int)rdr["command"];
                    // The model's Index is stored in the value column.
                    infoPackage.Index = (int)rdr["value"];

                    commandInfoPackages.Add(infoPackage);
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                // A database error yields an empty array, the same result as a button with no
                // stored packages.
                return new List<SampleButtonCommandInfo>().ToArray();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return commandInfoPackages.ToArray();
        }

        private bool SaveSampleButtonCommandInfoPackage(SampleButtonCommandInfo sampleButtonCommandInfo)
        {
            try
            {
                // Saves by ID: a stored row with this ID is overwritten, otherwise a new row is
                // inserted with the caller's ID. If the count query fails, the exists check
                // reports false and an insert is attempted.
                if (SampleButtonCommandInfoExists(sampleButtonCommandInfo.ID))
                {
                    return UpdateSampleButtonCommandInfo(sampleButtonCommandInfo);
                }
                else
                {
                    return InsertSampleButtonCommandInfo(sampleButtonCommandInfo);
                }
            }
            catch (SQLiteException e)
            {
                return false;
            }
        }

        public bool SaveSampleButtonCommandInfoPackages(SampleButtonCommandInfo[] sampleButtonCommandInfo, long sampleButtonID)
        {
            bool success = true;
            // Snapshot taken before any writes; entries are struck off as incoming IDs match,
            // leaving only the rows to delete. Example: stored IDs 1, 2, 3 and incoming 1, 3 leave
            // 2, which is then deleted.
            List<SampleButtonCommandInfo> oldInfoPackages = GetSampleButtonCommandInfoPackages(sampleButtonID).ToList();

            foreach (SampleButtonCommandInfo buttonCommandInfo in sampleButtonCommandInfo)
            {
                // Moves each item onto the target button, replacing whatever SampleButtonID it
                // carried.
                buttonCommandInfo.SampleButtonID = sampleButtonID;
                if (!SaveSampleButtonCommandInfoPackage(buttonCommandInfo))
                {
                    // One failed save does not stop the loop; the remaining items are still saved
                    // and the overall result becomes false.
                    success = false;
                }

                foreach (SampleButtonCommandInfo oldInfoPackage in oldInfoPackages)
                {
                    if (buttonCommandInfo.ID == oldInfoPackage.ID)
                    {
                        // Removing inside the foreach works only because of the immediate break;
                        // continuing the enumeration after Remove would throw.
                        oldInfoPackages.Remove(oldInfoPackage);
                        break;
                    }
                }


            }

            foreach (SampleButtonCommandInfo oldInfoPackage in oldInfoPackages)
            {
                // Delete results are not checked, so a failed delete leaves the returned success
                // value unchanged.
                DeleteSampleButtonCommandInfoPackage(oldInfoPackage.ID);
            }


            return success;
        }


        private bool InsertSampleButtonCommandInfo(SampleButtonCommandInfo sampleButtonCommandInfo)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            try
            {
                Connect();
                cmd = new SQLiteCommand(_con);

                // The caller's ID is written as given rather than one chosen by the database.
                cmd.CommandText = "INSERT INTO commandInfoPackages (id, sample_button_id, child_sample_button_id, command, value) VALUES(@id, @sampleButtonID, @childSampleButtonID, @command, @value)";
                cmd.Parameters.AddWithValue("@id", sampleButtonCommandInfo.ID);
                cmd.Parameters.AddWithValue("@sampleButtonID", sampleButtonCommandInfo.SampleButtonID);
                cmd.Parameters.AddWithValue("@childSampleButtonID", sampleButtonCommandInfo.ChildSampleButtonID);
                cmd.Parameters.AddWithValue("@command", sampleButtonCommandInfo.Command);
                cmd.Parameters.AddWithValue("@value", sampleButtonCommandInfo.Index);

                cmd.ExecuteNonQuery();
                result = true;
            }
            catch (SQLiteException e)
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

        private bool UpdateSampleButtonCommandInfo(SampleButtonCommandInfo sampleButtonCommandInfo)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            try
            {
                Connect();
                cmd = new SQLiteCommand(_con);
                
                // Field values are bound as parameters while the ID is concatenated into the WHERE
                // clause; an ID with no matching row updates nothing and still returns true.
                cmd.CommandText = "UPDATE commandInfoPackages SET sample_button_id = @sampleButtonID, child_sample_button_id = @childSampleButtonID, command = @command, "
                                + "value = @value WHERE id = " + sampleButtonCommandInfo.ID + ";";

                cmd.Parameters.AddWithValue("@sampleButtonID", sampleButtonCommandInfo.SampleButtonID);
                cmd.Parameters.AddWithValue("@childSampleButtonID", sampleButtonCommandInfo.ChildSampleButtonID);
                cmd.Parameters.AddWithValue("@command", sampleButtonCommandInfo.Command);
                cmd.Parameters.AddWithValue("@value", sampleButtonCommandInfo.Index);

                cmd.ExecuteNonQuery();
                result = true;
            }
            catch (SQLiteException e)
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

        public bool DeleteSampleButtonCommandInfoPackage(long id)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                Connect();
                // Returns true even when no row has that ID, since the affected-row count is not
                // checked.
                cmd = new SQLiteCommand("DELETE FROM commandInfoPackages WHERE id = " + id, _con);
                cmd.ExecuteNonQuery();

                return true;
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
        }

        public bool DeleteSampleButtonCommandInfoPackages(long sampleButtonID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                Connect();
                // Removes every package of the button in one statement, returning true even if
                // none existed.
                cmd = new SQLiteCommand("DELETE  FROM commandInfoPackages WHERE sample_button_id = " + sampleButtonID, _con);
                cmd.ExecuteNonQuery();

                return true;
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
        }

        private bool SampleButtonCommandInfoExists(long sampleButtonCommandInfoPackageID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            int numberOfCommandInfoPackages = 0; ;

            try
            {
                Connect();
                // COUNT returns a single row, so the loop reads one value; anything above zero
                // means the ID is stored.
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM commandInfoPackages WHERE id = " + sampleButtonCommandInfoPackageID + ";", _con);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    numberOfCommandInfoPackages = rdr.GetInt32(0);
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

            if (numberOfCommandInfoPackages > 0) { return true; } else { return false; }
        }

        /// <summary>
        /// Builds a connection from SQLiteService's connection string and opens it; the caller must
        /// dispose _con when finished.
        /// </summary>
        private void Connect()
        {
            SQLiteService service = new SQLiteService();
            _con = new SQLiteConnection(service.GetConnectionString());
            _con.Open();
        }
    }
}
