/*
 * Keeps the selected sound card as a row in the soundcards table. Reading takes the fields of the
 * last row returned, or a default Soundcard when there is none or an error occurs. Saving clears
 * the table and inserts the new card on the same open connection, so at most one row is written
 * per save. Unlike the other repositories, Connect here only builds the connection and each caller
 * opens it.
 */
using Models;
using System.Data.SQLite;

namespace DAL
{
    public class SoundcardRepositorySQLite : Interfaces.ISoundcardRepository
    {
        /// <summary>
        /// Built by Connect without being opened; the method that opens it disposes it in finally.
        /// </summary>
        private SQLiteConnection _con;
        public Soundcard GetSelectedSoundcard()
        {
            Soundcard soundcard = new Soundcard();
            SQLiteCommand cmd = new SQLiteCommand();
            
            try
            {
                Connect();
                string query = "SELECT * FROM soundcards";
                // Opened here because Connect only creates the connection.
                _con.Open();
                cmd = new SQLiteCommand(query, _con);
                SQLiteDataReader rdr = cmd.ExecuteReader();



                // Each row overwrites the same object, so with several rows the last one read
                // wins; with none the default Soundcard is returned.
                while (rdr.Read())
                {
                    soundcard.DriverType = (int)rdr["driver_type"];
                    soundcard.MMDeviceID = rdr["mmdevice_id"].ToString();
                    soundcard.Name = rdr["name"].ToString();
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                // A database error returns a fresh default Soundcard, the same as an empty table.
                return new Soundcard();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return soundcard;
        }

        public bool SaveSelectedSoundcard(Soundcard soundcard)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            // Connect has to run before DeleteSoundcards, which opens _con and leaves it open for
            // the insert below.
            Connect();
            // Runs outside the try and its result is not checked, so the insert is attempted
            // whatever it returns.
            DeleteSoundcards();

            try
            {
                // Reuses the connection DeleteSoundcards opened; it is disposed only in this
                // method's finally.
                cmd = new SQLiteCommand(_con);

                cmd.CommandText = "INSERT INTO soundcards (driver_type, mmdevice_id, name) VALUES(@driverType, @mmdeviceID, @name)";
                cmd.Parameters.AddWithValue("@driverType", soundcard.DriverType);
                cmd.Parameters.AddWithValue("@mmdeviceID", soundcard.MMDeviceID);
                cmd.Parameters.AddWithValue("@name", soundcard.Name);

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

        private bool DeleteSoundcards()
        {
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                // Clears every stored card so the following insert leaves just the new one.
                string query = "DELETE  FROM soundcards;";
                _con.Open();
                cmd = new SQLiteCommand(query, _con);
                cmd.ExecuteNonQuery();

                return true;
            }
            catch (SQLiteException)
            {
                return false;
            }
            finally
            {
                // Only the command is disposed; _con stays open for SaveSelectedSoundcard to
                // reuse.
                cmd.Dispose();
            }
        }

        private void Connect()
        {
            SQLiteService service = new SQLiteService();
            // Does not open the connection; callers must call Open before running commands.
            _con = new SQLiteConnection(service.GetConnectionString());
        }
    }
}
