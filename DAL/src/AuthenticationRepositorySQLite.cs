/*
 * Keeps a registration key and serial number as a row of the authenticationInfo SQLite table.
 * Connect only builds a connection into _con without opening it, so GetAuthenticationInfo and
 * DeleteAuthenticationInfo open it themselves. These methods dispose their commands but leave the
 * connection in _con. SaveAuthenticationInfo deletes every row and then inserts the new pair on
 * the connection that the delete left open, while SQLite errors are swallowed, giving a default
 * object or false.
 */
using DAL.Interfaces;
using Models;
using System.Data.SQLite;

namespace DAL
{
    public class AuthenticationRepositorySQLite : IAuthenticationRepository
    {
        //--------------------------------------------------------------
        // Class member declarations
        //--------------------------------------------------------------

        private SQLiteConnection _con;


        /// <summary>
        /// With several rows the last one read wins; with none, the default object is returned.
        /// </summary>
        public AuthenticationInfo GetAuthenticationInfo()
        {

            AuthenticationInfo result = new AuthenticationInfo();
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
                string sql = "SELECT * FROM authenticationInfo;";

                // Required because Connect here does not open the connection.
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

                    // A database null becomes an empty string through ToString.
                    result.RegistrationKey = rdr["registration_key"].ToString();
                    result.SerialNumber = rdr["serial_number"].ToString();
                }

            }
            catch (SQLiteException)
            {
                result = new AuthenticationInfo();
            }
            finally
            {
                // Only the command is disposed; the open connection stays referenced by _con.
                cmd.Dispose();
            }

            //--------------------------------
            // return the parsed result
            //--------------------------------
            return result;

        }


        public bool SaveAuthenticationInfo(AuthenticationInfo info)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            // This connection is replaced, unopened, by the one DeleteAuthenticationInfo creates
            // next.
            Connect();

            // Runs outside the try with its result ignored; the insert below uses the connection
            // it leaves open in _con.
            DeleteAuthenticationInfo();

            try
            {


                //--------------------------------
                // Build the query
                //--------------------------------
                cmd = new SQLiteCommand(_con);
                cmd.CommandText = "INSERT INTO authenticationInfo (registration_key, serial_number) VALUES(@registrationKey, @serialNumber)";          

                cmd.Parameters.AddWithValue("@registrationKey", info.RegistrationKey);
                cmd.Parameters.AddWithValue("@serialNumber", info.SerialNumber);

                // executing the insert statement
                cmd.ExecuteNonQuery();
                // Set only after the insert ran without a SQLite error.
                result = true;
            }
            catch (SQLiteException)
            {
                result = false;
            }
            finally
            {
                cmd.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Fully delete the Authentication record
        /// </summary>
        public bool DeleteAuthenticationInfo()
        {
            // Removes every row and returns true even when the table was already empty.
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();

                //--------------------------------
                // Build the query
                //--------------------------------
                string sql = "DELETE FROM authenticationInfo;";

                _con.Open();

                cmd = new SQLiteCommand(sql, _con);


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
                // The connection is not disposed here, which is what lets SaveAuthenticationInfo
                // reuse it for its insert.
                cmd.Dispose();
            }

        }



        //--------------------------------------------------------------
        // Helpers
        //--------------------------------------------------------------
        #region"Helpers"

        /// <summary>
        /// Connect to the database
        /// </summary>
        private void Connect()
        {
                        // Builds but does not open the connection, so callers must call Open
                        // before running a command.
                        SQLiteService databaseService = new SQLiteService();
            _con = new SQLiteConnection(databaseService.GetConnectionString());
        }

        #endregion
    }

}
