/*
 * Stores and loads Bank records in the SQLite table banks, using one short-lived connection per
 * database call. Each public method calls Connect, which builds a fresh open connection from
 * SQLiteService and stores it in _con. The method then runs one command and disposes both command
 * and connection in its finally block. SaveBank picks UpdateBank or InsertBank by first asking
 * BankExists, so one save opens two connections in sequence. A SQLiteException is caught and
 * turned into an empty collection, a default Bank, zero or false, so callers cannot tell a
 * database error from an empty result.
 */
using System.Collections.ObjectModel;
using DAL.Interfaces;
using Models;
using System.Data.SQLite;

namespace DAL
{
    public class BankRepositorySQLite : IBankRepository
    {
        /// <summary>
        /// Replaced by every Connect call, so it refers to a live connection only inside the method
        /// that just opened it.
        /// </summary>
        private SQLiteConnection _con;
        
        public ObservableCollection<Bank> GetBanks()
        {
            // Filled row by row; if a SQLiteException occurs, this partly filled list is dropped
            // and a new empty one is returned.
            ObservableCollection<Bank> AllBanks = new ObservableCollection<Bank>();

            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();

                cmd = new SQLiteCommand("SELECT * FROM banks", _con);

                SQLiteDataReader rdr = cmd.ExecuteReader();
                
                while (rdr.Read())
                {
                    // Each column is unboxed with an exact cast, so stored values must arrive as
                    // long for id and int for the numeric columns; any other type throws
                    // InvalidCastException, which the SQLiteException catch does not handle.
                    Bank bank = new Bank
                    {
                        ID = (long)rdr["id"],
                        BankNumber = (int)rdr["bank_number"],
                        BankNumber_LSB = (int)rdr["bank_number_lsb"],
                        BankNumber_MSB = (int)rdr["bank_number_msb"],
                        CustomName = rdr["custom_name"].ToString(),
                        MIDIChannel = (int)rdr["midi_channel"],
                        MIDIValue = (int)rdr["midi_value"],
                    };

                    AllBanks.Add(bank);
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                return new ObservableCollection<Bank>();
            }
            finally
            {
                cmd.Dispose();
                // Runs after the early return in the catch block too, so the connection from
                // Connect is released on each path that got past Connect.
                _con.Dispose();
            }

            return AllBanks;
        }

        public Bank GetBankByID(long id)
        {
            // Stays a default Bank when no row matches, so a missing id and a database error give
            // the same result.
            Bank newBank = new Bank();

            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();

                cmd = new SQLiteCommand("SELECT * FROM banks WHERE id = @id", _con);
                cmd.Parameters.AddWithValue("@id", id);

                SQLiteDataReader rdr = cmd.ExecuteReader();

                // If several rows carried this id, each would overwrite newBank and the last row
                // read would be returned.
                while (rdr.Read())
                {
                    Bank bank = new Bank
                    {
                        ID = (long)rdr["id"],
                        BankNumber = (int)rdr["bank_number"],
                        BankNumber_LSB = (int)rdr["bank_number_lsb"],
                        BankNumber_MSB = (int)rdr["bank_number_msb"],
                        CustomName = rdr["custom_name"].ToString(),
                        MIDIChannel = (int)rdr["midi_channel"],
                        MIDIValue = (int)rdr["midi_value"],
                    };
                    newBank = bank;
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                return new Bank();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return newBank;
        }

        public int GetNumberOfBanks()
        {
            SQLiteCommand cmd = new SQLiteCommand();

            int bankCount = 0;

            try
            {
                Connect();

                // COUNT yields exactly one row, so the loop runs once; an empty table gives 0, the
                // same value returned on error.
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM banks;", _con);
                
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    bankCount = rdr.GetInt32(0);
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                return 0;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return bankCount;
        }

        public bool BankExists(long id)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            int bankCount = 0;

            try
            {
                Connect();

                // Any count above zero means the bank exists: a count of 1 gives true, and 0 gives
                // false.
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM banks WHERE id = @id;", _con);
                cmd.Parameters.AddWithValue("@id", id);
                
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    bankCount = rdr.GetInt32(0);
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

            if (bankCount > 0)
                return true;
            else
                return false;
        }

        public bool SaveBank(Bank bank)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
               
                // BankExists opens and disposes its own connection before UpdateBank or InsertBank
                // opens another, so the check and the write run on separate connections.
                if (BankExists(bank.ID))
                {
                     return UpdateBank(bank);
                }
                else
                {
                    return InsertBank(bank);
                }
            }
            catch (SQLiteException e)
            {
                return false;
            }
            finally
            {
                cmd.Dispose();
                // Disposes whatever connection the chosen helper left in _con; that helper has
                // already disposed it in its own finally block.
                _con.Dispose();
            }
        }

        private bool InsertBank(Bank bank)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            bool success = false;

            try
            {
                Connect();

                cmd = new SQLiteCommand(_con);
                // The caller's ID is written into the id column, and GetBankByID, BankExists and
                // DeleteBank later match on that value.
                cmd.CommandText = "INSERT INTO banks(id, bank_number, bank_number_lsb, bank_number_msb, custom_name, midi_channel, midi_value) VALUES(@id, @bankNumber, @bankNumberLSB, @bankNumberMSB, @customName, @midiChannel, @midiValue)";
                cmd.Parameters.AddWithValue("@id", bank.ID);
                cmd.Parameters.AddWithValue("@bankNumber", bank.BankNumber);
                cmd.Parameters.AddWithValue("@bankNumberLSB", bank.BankNumber_LSB);
                cmd.Parameters.AddWithValue("@bankNumberMSB", bank.BankNumber_MSB);
                cmd.Parameters.AddWithValue("@customName", bank.CustomName);
                cmd.Parameters.AddWithValue("@midiChannel", bank.MIDIChannel);
                cmd.Parameters.AddWithValue("@midiValue", bank.MIDIValue);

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

        private bool UpdateBank(Bank bank)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            bool success = false;

            try
            {
                Connect();

                cmd = new SQLiteCommand(_con);
                // Rows are matched on id alone, and every other column is overwritten with the
                // Bank's current values.
                cmd.CommandText = "UPDATE banks SET bank_number = @bankNumber, bank_number_lsb = @bankNumberLSB, bank_number_msb = @bankNumberMSB , custom_name = @customName, midi_channel = @midiChannel , midi_value = @midiValue WHERE id = @id;";
                cmd.Parameters.AddWithValue("@id", bank.ID);
                cmd.Parameters.AddWithValue("@bankNumber", bank.BankNumber);
                cmd.Parameters.AddWithValue("@bankNumberLSB", bank.BankNumber_LSB);
                cmd.Parameters.AddWithValue("@bankNumberMSB", bank.BankNumber_MSB);
                cmd.Parameters.AddWithValue("@customName", bank.CustomName);
                cmd.Parameters.AddWithValue("@midiChannel", bank.MIDIChannel);
                cmd.Parameters.AddWithValue("@midiValue", bank.MIDIValue);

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

        public bool DeleteBank(long id)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();

                // Returns true whenever the statement runs, even if no row had this id.
                cmd = new SQLiteCommand("DELETE FROM banks WHERE id = @id", _con);
                cmd.Parameters.AddWithValue("@id", id);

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

        /// <summary>
        /// Creates and opens a new connection on every call, replacing _con; each caller disposes
        /// it in its finally block.
        /// </summary>
        private void Connect()
        {
            SQLiteService sqlService = new SQLiteService();
            _con = new SQLiteConnection(sqlService.GetConnectionString());
            _con.Open();
        }

    }
}
