/*
 * Maps rows of the sampleButtons table to SampleButton objects and back, and removes buttons along
 * with their rows in the audio, command and MIDI transmit package tables and their entries in
 * sampleButtonMaps. Every method opens a fresh connection through Connect into the shared _con
 * field and disposes it in finally, so composite operations such as SaveSampleButton (exists
 * check, then update or insert) and DeleteSampleButtons (read buttons, then delete) run as
 * separate connections one after another. Single-row reads share GetSampleButton, which takes a
 * prebuilt query string. Errors come back as false, zero or a default SampleButton instead of
 * exceptions.
 */
using Models;
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;

namespace DAL
{
    public class SampleButtonRepositorySQLite : Interfaces.ISampleButtonRepository
    {
        /// <summary>
        /// Overwritten on every Connect and disposed by the opening method; overlapping calls on
        /// one instance would replace each other's connection.
        /// </summary>
        private SQLiteConnection _con;

        // Select
        public ObservableCollection<SampleButton> GetSampleButtons(long presetID)
        {
            ObservableCollection<SampleButton> sampleButtons = new ObservableCollection<SampleButton>();
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                Connect();
                // Every button of the preset comes back; the presetID is a long concatenated into
                // the SQL.
                cmd = new SQLiteCommand("SELECT * FROM sampleButtons WHERE preset_id = " + presetID, _con);
                SQLiteDataReader rdr = cmd.ExecuteReader();



                while (rdr.Read())
                {
                    // Constructed with the requested presetID, though preset_id from the row is
                    // assigned just below.
                    SampleButton sampleButton = new SampleButton(presetID);
                    
                    sampleButton.ID = (long)rdr["id"];
                    sampleButton.PresetID = (long)rdr["preset_id"];
                    sampleButton.ButtonColor = rdr["button_color"].ToString();
                    sampleButton.Channel = (int)rdr["channel"];
                    // Flags are stored as integers and any nonzero value reads as true; for
                    // example is_mono = 2 gives IsMono true.
                    sampleButton.ConstantPitch = (((int)rdr["constant_pitch"] != 0) ? true : false);
                    sampleButton.CustomName = rdr["custom_name"].ToString();
                    sampleButton.IsMono = ((int)rdr["is_mono"] != 0 ? true : false);
                    sampleButton.IsPlaceholder = ((int)rdr["is_placeholder"] != 0 ? true : false);
                    sampleButton.LoadInMemory = ((int)rdr["load_in_memory"] != 0 ? true : false);
                    sampleButton.Loop = (int)rdr["loop"];
                    sampleButton.LoopX = (int)rdr["loop_x"];
                    sampleButton.MIDIBaseNoteNumber = (int)rdr["midi_base_note_number"];
                    // Double and int columns are unboxed directly, so the reader must return
                    // exactly those CLR types or InvalidCastException escapes the SQLiteException
                    // handler.
                    sampleButton.Offset = (double)rdr["offset"];
                    sampleButton.PanelColumn = (int)rdr["panel_column"];
                    sampleButton.PanelRow = (int)rdr["panel_row"];
                    sampleButton.PlayDuration = (double)rdr["play_duration"];
                    sampleButton.PlayMode = (int)rdr["play_mode"];
                    sampleButton.PlayMode_MIDI = (int)rdr["play_mode_midi"];
                    sampleButton.SampleButtonNumber = (int)rdr["sample_button_number"];
                    sampleButton.Status = (int)rdr["status"];
                    // Volume goes through Convert.ToSingle instead of a cast, so any numeric type
                    // the reader returns for this column is accepted.
                    sampleButton.Volume = Convert.ToSingle(rdr["volume"]);
                    sampleButton.KeyPressed = (int)rdr["key_pressed"];

                    sampleButtons.Add(sampleButton);
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                // On a database error the caller gets an empty collection, the same as a preset
                // with no buttons.
                return new ObservableCollection<SampleButton>();
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return sampleButtons;
        }

        // Select
        public SampleButton GetSampleButtonByID(long id, long presetID)
        {
            // presetID is not part of this query; GetSampleButton uses it only for the object it
            // returns on error.
            string query = "SELECT * FROM sampleButtons WHERE id = " + id;

            return GetSampleButton(query, presetID);
        }

        // Select
        public SampleButton GetSampleButtonByPresetLocation(int column, int row, long presetID)
        {
            // Looks a button up by its grid cell within one preset; if several rows share the
            // cell, GetSampleButton keeps the last one read.
            string query = "SELECT * FROM sampleButtons WHERE panel_column = " + column + " AND panel_row = " + row + " AND preset_id = " + presetID + ";";

            return GetSampleButton(query, presetID);
        }

        // Select
        public int GetNumberOfSampleButtons(long presetID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            int numberOfSampleButtons = 0;

            try
            {
                Connect();
                // COUNT yields one row, so the loop reads a single value; a database error returns
                // 0 like an empty preset.
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM sampleButtons WHERE preset_id = " + presetID + ";", _con);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    numberOfSampleButtons = rdr.GetInt32(0);
                }
                rdr.Close();
            }
            catch (SQLiteException)
            {
                return 0;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return numberOfSampleButtons;
        }

        // Select
        public bool SampleButtonExists(long id)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            int numberOfSampleButtons = 0; ;

            try
            {
                Connect();
                // Used by SaveSampleButton to pick update or insert; a failed count reports false,
                // which leads to an insert attempt.
                cmd = new SQLiteCommand("SELECT COUNT(id) FROM sampleButtons WHERE id = " + id + ";", _con);
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    numberOfSampleButtons = rdr.GetInt32(0);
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

            if (numberOfSampleButtons > 0) { return true; } else { return false; }
        }

        // Insert or Update
        public bool SaveSampleButton(SampleButton sampleButton)
        {
            // This command is never executed or disposed; the update and insert methods create
            // their own.
            SQLiteCommand cmd = new SQLiteCommand();
            
            try
            {
                // Each branch opens and disposes its own connection after the exists check has
                // closed its one.
                if (SampleButtonExists(sampleButton.ID))
                {
                    return UpdateSampleButton(sampleButton);
                }
                else
                {
                    return InsertSampleButton(sampleButton);
                }
            }
            catch (SQLiteException e)
            {
                return false;
            }
        }

        public bool SaveSampleButtons(ObservableCollection<SampleButton> sampleButtons)
        {
            bool success = true;

            // Every button is attempted even after a failure; the result is false if any single
            // save failed.
            foreach (SampleButton sampleButton in sampleButtons)
            {
                if (!SaveSampleButton(sampleButton))
                {
                    success = false;
                }
            }

            return success;
        }

        // Insert method
        public bool InsertSampleButton(SampleButton sampleButton)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            try
            {
                Connect();
                cmd = new SQLiteCommand(_con);

                // The button's own ID is inserted, not one chosen by the database.
                cmd.CommandText = "INSERT INTO sampleButtons (id, preset_id, button_color, channel, constant_pitch, custom_name, is_mono, is_placeholder, load_in_memory, loop, loop_x, midi_base_note_number, panel_column, panel_row, play_duration, play_mode, play_mode_midi, sample_button_number, status, volume, offset, key_pressed) VALUES(@id, @presetID, @buttonColor, @channel, @constantPitch, @customName, @isMono, @isPlaceholder, @loadInMemory, @loop, @loopX, @midiBaseNoteNumber, @panelColumn, @panelRow, @playDuration, @playMode, @playModeMIDI, @sampleButtonNumber, @status, @volume, @offset, @keyPressed)";
                cmd.Parameters.AddWithValue("@id", sampleButton.ID);
                cmd.Parameters.AddWithValue("@presetID", sampleButton.PresetID);
                cmd.Parameters.AddWithValue("@buttonColor", sampleButton.ButtonColor);
                cmd.Parameters.AddWithValue("@channel", sampleButton.Channel);
                cmd.Parameters.AddWithValue("@constantPitch", sampleButton.ConstantPitch);
                cmd.Parameters.AddWithValue("@customName", sampleButton.CustomName);
                cmd.Parameters.AddWithValue("@isMono", sampleButton.IsMono);
                cmd.Parameters.AddWithValue("@isPlaceholder", sampleButton.IsPlaceholder);
                cmd.Parameters.AddWithValue("@loadInMemory", sampleButton.LoadInMemory);
                cmd.Parameters.AddWithValue("@loop", sampleButton.Loop);
                cmd.Parameters.AddWithValue("@loopX", sampleButton.LoopX);
                cmd.Parameters.AddWithValue("@midiBaseNoteNumber", sampleButton.MIDIBaseNoteNumber);
                cmd.Parameters.AddWithValue("@panelColumn", sampleButton.PanelColumn);
                cmd.Parameters.AddWithValue("@panelRow", sampleButton.PanelRow);
                cmd.Parameters.AddWithValue("@playDuration", sampleButton.PlayDuration);
                cmd.Parameters.AddWithValue("@playMode", sampleButton.PlayMode);
                cmd.Parameters.AddWithValue("@playModeMIDI", sampleButton.PlayMode_MIDI);
                cmd.Parameters.AddWithValue("@sampleButtonNumber", sampleButton.SampleButtonNumber);
                cmd.Parameters.AddWithValue("@status", sampleButton.Status);
                cmd.Parameters.AddWithValue("@volume", sampleButton.Volume);
                cmd.Parameters.AddWithValue("@offset", sampleButton.Offset);
                cmd.Parameters.AddWithValue("@keyPressed", sampleButton.KeyPressed);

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

        // Update method
        public bool UpdateSampleButton(SampleButton sampleButton)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            try
            {
                Connect();
                cmd = new SQLiteCommand(_con);
                
                // The ID is concatenated into the WHERE clause while all other fields are bound as
                // parameters; the sample_button_number column takes the @sampleButtonNoteNumber
                // parameter bound below.
                cmd.CommandText = "UPDATE sampleButtons SET preset_id = @presetID, button_color = @buttonColor, "
                                + "channel = @channel, constant_pitch = @constantPitch, custom_name = @customName, "
                                + "is_mono = @isMono, is_placeholder = @isPlaceholder, load_in_memory = @loadInMemory, loop = @loop, loop_x = @loopX, "
                                + "midi_base_note_number = @midiBaseNoteNumber, panel_column = @panelColumn, panel_row = @panelRow, "
                                + "play_duration = @playDuration, play_mode = @playMode, play_mode_midi = @playModeMIDI, sample_button_number = @sampleButtonNoteNumber, "
                                + "status = @status, volume = @volume, offset = @offset, key_pressed = @keyPressed"
                                + " WHERE id = " + sampleButton.ID + ";";

                // The command text has no @id placeholder, so this binding does not affect the
                // statement.
                cmd.Parameters.AddWithValue("@id", sampleButton.ID);
                cmd.Parameters.AddWithValue("@presetID", sampleButton.PresetID);
                cmd.Parameters.AddWithValue("@buttonColor", sampleButton.ButtonColor);
                cmd.Parameters.AddWithValue("@channel", sampleButton.Channel);
                cmd.Parameters.AddWithValue("@constantPitch", sampleButton.ConstantPitch);
                cmd.Parameters.AddWithValue("@customName", sampleButton.CustomName);
                cmd.Parameters.AddWithValue("@isMono", sampleButton.IsMono);
                cmd.Parameters.AddWithValue("@isPlaceholder", sampleButton.IsPlaceholder);
                cmd.Parameters.AddWithValue("@loadInMemory", sampleButton.LoadInMemory);
                cmd.Parameters.AddWithValue("@loop", sampleButton.Loop);
                cmd.Parameters.AddWithValue("@loopX", sampleButton.LoopX);
                cmd.Parameters.AddWithValue("@midiBaseNoteNumber", sampleButton.MIDIBaseNoteNumber);
                cmd.Parameters.AddWithValue("@panelColumn", sampleButton.PanelColumn);
                cmd.Parameters.AddWithValue("@panelRow", sampleButton.PanelRow);
                cmd.Parameters.AddWithValue("@playDuration", sampleButton.PlayDuration);
                cmd.Parameters.AddWithValue("@playMode", sampleButton.PlayMode);
                cmd.Parameters.AddWithValue("@playModeMIDI", sampleButton.PlayMode_MIDI);
                cmd.Parameters.AddWithValue("@sampleButtonNoteNumber", sampleButton.SampleButtonNumber);
                cmd.Parameters.AddWithValue("@status", sampleButton.Status);
                cmd.Parameters.AddWithValue("@volume", sampleButton.Volume);
                cmd.Parameters.AddWithValue("@offset", sampleButton.Offset);
                cmd.Parameters.AddWithValue("@keyPressed", sampleButton.KeyPressed);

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

        // Delete
        public bool DeleteSampleButton(long id)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = false;

            try
            {
                Connect();
                // The button row goes first, then its rows in each package table; with no
                // transaction, an error partway leaves the earlier deletes in place and returns
                // false.
                cmd = new SQLiteCommand("DELETE FROM sampleButtons WHERE id = " + id, _con);
                cmd.ExecuteNonQuery();
                // Each intermediate command is disposed before the variable is reassigned, since
                // finally disposes only the last one.
                cmd.Dispose();

                cmd = new SQLiteCommand("DELETE FROM audioInfoPackages WHERE sample_button_id = " + id, _con);
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                cmd = new SQLiteCommand("DELETE FROM commandInfoPackages WHERE sample_button_id = " + id, _con);
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                cmd = new SQLiteCommand("DELETE FROM midiTransmitInfoPackages WHERE sample_button_id = " + id, _con);
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                // Map entries are kept but detached by setting owner_id to 0 instead of being
                // deleted.
                cmd = new SQLiteCommand("UPDATE sampleButtonMaps SET owner_id = 0 WHERE owner_id = " + id + ";", _con);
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

        // Delete
        public bool DeleteSampleButtons(long presetID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            bool result = true;

            // Read before any delete because the child rows are found by button ID; this call
            // opens and disposes its own connection before Connect below opens a new one.
            ObservableCollection<SampleButton> sampleButtonsFromPreset = GetSampleButtons(presetID);
            
            try
            {
                Connect();
                // One statement removes all of the preset's buttons; the loop then clears each
                // button's package rows.
                cmd = new SQLiteCommand("DELETE FROM sampleButtons WHERE preset_id = " + presetID, _con);
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                foreach (SampleButton button in sampleButtonsFromPreset)
                {
                    cmd = new SQLiteCommand("DELETE FROM audioInfoPackages WHERE sample_button_id = " + button.ID, _con);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    cmd = new SQLiteCommand("DELETE FROM commandInfoPackages WHERE sample_button_id = " + button.ID, _con);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    cmd = new SQLiteCommand("DELETE FROM midiTransmitInfoPackages WHERE sample_button_id = " + button.ID, _con);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    // This delete is keyed on the preset rather than the button, so the same
                    // statement runs once per button; a preset with no buttons skips it.
                    cmd = new SQLiteCommand("DELETE FROM sampleButtonMaps WHERE preset_id = " + presetID, _con);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (SQLiteException e)
            {
                // result starts true and only an SQLiteException turns it false; deletes already
                // executed stay done.
                result = false;
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return result;
        }

        // Select method
        private SampleButton GetSampleButton(string query, long presetID)
        {
            // Stays the -1-constructed object with its default field values when the query matches
            // no row.
            SampleButton sampleButton = new SampleButton(-1);
            SQLiteCommand cmd = new SQLiteCommand();

            try
            {
                Connect();
                cmd = new SQLiteCommand(query, _con);
                SQLiteDataReader rdr = cmd.ExecuteReader();



                // If several rows match, each overwrites the same object, so the last row read
                // wins.
                while (rdr.Read())
                {
                    sampleButton.ID = (long)rdr["id"];
                    sampleButton.PresetID = (long)rdr["preset_id"];
                    sampleButton.ButtonColor = rdr["button_color"].ToString();
                    sampleButton.Channel = (int)rdr["channel"];
                    sampleButton.ConstantPitch = (((int)rdr["constant_pitch"] != 0) ? true : false);
                    sampleButton.CustomName = rdr["custom_name"].ToString();
                    sampleButton.IsMono = ((int)rdr["is_mono"] != 0 ? true : false);
                    sampleButton.IsPlaceholder = ((int)rdr["is_placeholder"] != 0 ? true : false);
                    sampleButton.LoadInMemory = ((int)rdr["load_in_memory"] != 0 ? true : false);
                    sampleButton.Loop = (int)rdr["loop"];
                    sampleButton.LoopX = (int)rdr["loop_x"];
                    sampleButton.MIDIBaseNoteNumber = (int)rdr["midi_base_note_number"];
                    sampleButton.Offset = (double)rdr["offset"];
                    sampleButton.PanelColumn = (int)rdr["panel_column"];
                    sampleButton.PanelRow = (int)rdr["panel_row"];
                    sampleButton.PlayDuration = (double)rdr["play_duration"];
                    sampleButton.PlayMode = (int)rdr["play_mode"];
                    sampleButton.PlayMode_MIDI = (int)rdr["play_mode_midi"];
                    sampleButton.SampleButtonNumber = (int)rdr["sample_button_number"];
                    sampleButton.Status = (int)rdr["status"];
                    sampleButton.Volume = Convert.ToSingle(rdr["volume"]);
                    sampleButton.KeyPressed = (int)rdr["key_pressed"];
                }
                rdr.Close();
            }
            catch (SQLiteException e)
            {
                // On a database error the fallback is built with presetID, unlike the no-match
                // case above, which uses -1.
                return new SampleButton(presetID);
            }
            finally
            {
                cmd.Dispose();
                _con.Dispose();
            }

            return sampleButton;
        }

        /// <summary>
        /// Creates and opens a connection from SQLiteService's connection string; every caller
        /// disposes it in its finally block.
        /// </summary>
        private void Connect()
        {
            SQLiteService service = new SQLiteService();
            _con = new SQLiteConnection(service.GetConnectionString());
            _con.Open();
        }
    }
}
