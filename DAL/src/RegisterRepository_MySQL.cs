/*
 * Activates a serial against a MySQL licenses table in a single Register call. Register opens a
 * connection into the shared conn field. CheckSerialNumber, GetRecord and UpdateLicense then each
 * run one parameterised command on that connection, in that order, so they work only while conn is
 * open. Each return path of Register disposes conn and sets it to null, and Dispose releases it if
 * an exception escapes first.
 */
using System;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Linq;
using DAL.Interfaces;
using Models;
using MySql;
using MySql.Data;
using MySql.Data.MySqlClient;

namespace DAL
{
    public class RegisterRepository_MySQL
        : IRegisterRepository, IDisposable
    {
        /// <summary>
        /// Register sets this and the private query methods use it; it is null between calls.
        /// </summary>
        private MySqlConnection conn;
        private string ServerQuery = "";

        public Registration Register(string serialNumber, string registrationKey)
        {
            Registration rec = new Registration();

            string myConnectionString = "server=db-server.example;user id=sampler-user@db-server;password=<PASSWORD>;persistsecurityinfo=False;database=ew_sampler;Connect Timeout=25";

            conn = new MySqlConnection(myConnectionString);
            try
            {
                // If the server cannot be reached, Open throws after the 25-second Connect
                // Timeout, and the catch turns that into a failed record instead of an exception.
                conn.Open();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception" + ex.Message);
                rec.Message = "Unable to connect to database";
                rec.Success = false;

                if (conn != null)
                {
                    conn.Dispose();
                    conn = null;
                }

                return rec;
            }

            // CheckSerialNumber also returns false on a query error, so a failed query is reported
            // as a missing serial.
            bool found = CheckSerialNumber(serialNumber);

            // Check if serial number exists
            if (found == false)
            {
                rec.Message = "The serial number was not found in database.";
                rec.Success = false;

                if (conn != null)
                {
                    conn.Dispose();
                    conn = null;
                }

                return rec;
            }


            // This replaces rec, so any Message set inside GetRecord is overwritten by the
            // branches below.
            rec = GetRecord(serialNumber);


            // Only a row that is both Available and keyed Pending may be bound. For example,
            // Available with key Pending is updated, while Available with any other key falls to
            // the already-registered branch.
            if (rec.Status == "Available" && rec.Key == "Pending")
            {
                // Update the license
                if (UpdateLicense(serialNumber, registrationKey) == true)
                {
                    rec.Message = "Thank you for registering CalneVel Sample-R.";
                    rec.Status = "Registered";
                    rec.Success = true;
                    rec.Key = registrationKey;
                }
                else
                {
                    rec.Message = "Unable to update database record.";
                    rec.Success = false;

                    if (conn != null)
                    {
                        conn.Dispose();
                        conn = null;
                    }
                    return rec;

                }
            }
            else
            {
                // Activating again from the computer whose key is stored succeeds without changing
                // the row.
                if (rec.Status == "Registered" && rec.Key == registrationKey)
                {
                    rec.Message = "This serial number is already registered to this computer";
                    rec.Success = true;

                    if (conn != null)
                    {
                        conn.Dispose();
                        conn = null;
                    }
                    return rec;
                }
                else
                {
                    rec.Message = "This serial number is already registered";
                    rec.Success = false;

                    if (conn != null)
                    {
                        conn.Dispose();
                        conn = null;
                    }
                    return rec;
                }
            }

            // Close connection
            if (conn != null)
            {
                // Only the successful update path reaches this point, because every other branch
                // has already released conn and returned.
                conn.Dispose();
                conn = null;
            }

            return rec;

        }

        private bool CheckSerialNumber(string serialNumber)
        {
            bool found = false;

            ServerQuery = "SELECT COUNT(*) FROM `ew_sampler`.`licenses` WHERE serial_number = @serialNumber";

            MySqlCommand cmd = new MySqlCommand(ServerQuery, conn);

            try
            {
                cmd.Parameters.AddWithValue("@serialNumber", serialNumber);

                // ExecuteScalar returns the count as a 64-bit integer, and any value above zero,
                // duplicates included, counts as found.
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                {
                    found = true;
                }
            }
            catch (Exception ex)
            {
                found = false;
            }
            finally
            {
                cmd.Dispose();
            }


            return found;
        }

        private Registration GetRecord(string serialNumber)
        {
            Registration rec = new Registration();

            ServerQuery = "SELECT * FROM `ew_sampler`.`licenses` WHERE serial_number = @serialNumber";

            MySqlCommand cmd = new MySqlCommand(ServerQuery, conn);

            try
            {
                cmd.Parameters.AddWithValue("@serialNumber", serialNumber);
                MySqlDataReader reader = cmd.ExecuteReader();

                int count = 0;

                // When several rows share the serial, each row overwrites the fields, so the last
                // row read wins.
                while (reader.Read())
                {
                    count++;

                    // A NULL column comes back as DBNull, which fails the string cast and lands in
                    // the catch.
                    rec.Status = (string)reader["status"];
                    rec.Key = (string)reader["key"];
                    rec.Email = (string)reader["email"];
                    rec.FirstName = (string)reader["first_name"];
                    rec.LastName = (string)reader["last_name"];
                }
                // The reader has to be closed before UpdateLicense runs on the same connection,
                // because a MySQL connection allows only one open reader at a time.
                reader.Close();
            }
            catch (Exception ex)
            {
                rec.Message = "Unable to get record from database.";
                rec.Success = false;
                return rec;
            }
            finally
            {
                cmd.Dispose();
            }

            return rec;
        }

        private bool UpdateLicense(string serialNumber, string registrationKey)
        {
            string query = "UPDATE `ew_sampler`.`licenses` SET `key`=@key, `status`=@status, `registered_date`=@registered_date, `registered_time`=@registered_time WHERE `serial_number`=@serial_number;";

            MySqlCommand cmd = new MySqlCommand();
            cmd.Connection = conn;
            cmd.CommandText = query;

            cmd.Parameters.AddWithValue("@key", registrationKey);
            cmd.Parameters.AddWithValue("@status", "Registered");
            // Date and time are stored as text in the current culture's long formats, taken from
            // two separate UtcNow reads.
            cmd.Parameters.AddWithValue("@registered_date", DateTime.UtcNow.ToLongDateString());
            cmd.Parameters.AddWithValue("@registered_time", DateTime.UtcNow.ToLongTimeString());
            cmd.Parameters.AddWithValue("@serial_number", serialNumber);

            // Exceptions from here are not caught, so they propagate out of Register with conn
            // still open until Dispose is called.
            int count = cmd.ExecuteNonQuery();

            cmd.Dispose();

            // Success means exactly one affected row. Zero rows (the serial no longer exists) or
            // several rows (duplicate serials) both return false.
            if (count == 1)
            {
                return true;
            }

            return false;

        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            // After the first call, disposedValue turns later calls into no-ops.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (conn != null)
                    {
                        conn.Dispose();
                        conn = null;
                    }
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            // The class declares no finalizer, so this matters only for a subclass that adds one.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
