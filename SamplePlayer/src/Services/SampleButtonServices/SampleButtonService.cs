/*
 * Loads a preset's sample buttons from several SQLite repositories, joins them together and
 * prepares them for the 8 by 8 button panel, and also saves, copies and deletes them.
 * GetSampleButtons attaches audio, command and MIDI transmit packages to each button, offsets
 * buttons that share a panel cell and links command infos to their child buttons. It then applies
 * the unregistered limit and, if asked, fills every free cell with a placeholder. SaveSampleButton
 * applies the same limit to new buttons and writes each button before its packages, and
 * CopySampleButtons uses both methods to copy a preset's buttons under new IDs.
 */
using DAL;
using DAL.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.SystemServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SamplePlayer.Services.SampleButtonServices
{
    internal class SampleButtonService
    {
        /// <summary>
        /// Set once the load-time registration prompt has been shown and never reset, so loading
        /// prompts at most once per service instance, while SaveSampleButton does not read it and
        /// can prompt every time.
        /// </summary>
        private bool RegisterWarningSent = false;

        /// <summary>
        /// includeEmptySampleButtons adds placeholders for empty cells, and
        /// reportRegistrationExceeded lets loading show the registration prompt; CopySampleButtons
        /// passes false so copying does not trigger it.
        /// </summary>
        public ObservableCollection<SampleButton> GetSampleButtons(long presetID, bool includeEmptySampleButtons, bool reportRegistrationExceeded)
        {
            ISampleButtonRepository sb_repo = new SampleButtonRepositorySQLite();
            IAudioInfoRepository audioInfoRepo = new AudioInfoRepositorySQLite();
            ISampleButtonCommandInfoRepository commandInfoRepo = new SampleButtonCommandInfoRepositorySQLite();
            IMIDITransmitInfoRepository transmitInfoRepo = new MIDITransmitInfoRepositorySQLite();
            ObservableCollection<SampleButton> sampleButtons = sb_repo.GetSampleButtons(presetID);

            foreach (SampleButton sb in sampleButtons)
            {
                // Each button costs three more repository queries, all keyed on the button's ID.
                sb.AudioInfo = audioInfoRepo.GetAudioInfoPackages(sb.ID);
                sb.SampleButtonCommandInfo = commandInfoRepo.GetSampleButtonCommandInfoPackages(sb.ID);
                sb.MIDITransmitPackage = transmitInfoRepo.GetMIDITransmitInfoPackages(sb.ID);
            }

            // If more than one SampleButton is assigned to the same location, apply a Z-Index offset to the 
            // second (and so on) SampleButton so that they are selectable from the clipboards (layout is on the SampleButton)

            for (int i = 0; i < sampleButtons.Count; i++)
            {
                // Only later duplicates are bumped, each to one more than the earlier button's
                // offset: with three buttons in cell (0,0) at offset 0, pass i=0 sets both later
                // ones to 1 and pass i=1 raises the third to 2, giving 0, 1, 2.
                for (int j = i + 1; j < sampleButtons.Count; j++)
                {
                    if (sampleButtons[j].PanelRow == sampleButtons[i].PanelRow && sampleButtons[j].PanelColumn == sampleButtons[i].PanelColumn)
                    {
                        sampleButtons[j].Offset = sampleButtons[i].Offset + 1;
                    }
                }

                // Add child SampleButtons to their SampleButtonCommandInfos
                foreach (SampleButtonCommandInfo sbinfo in sampleButtons[i].SampleButtonCommandInfo)
                {
                    // Links are resolved only against this preset's loaded buttons, before any
                    // limit is applied; a ChildSampleButtonID with no match leaves
                    // sbinfo.SampleButton as the repository returned it.
                    foreach (SampleButton sb in sampleButtons)
                    {
                        if (sb.ID == sbinfo.ChildSampleButtonID)
                        {
                            sbinfo.SampleButton = sb;
                        }
                    }
                }
            }

            // If not registered, allow a max of 4 sample buttons per preset (multiples of 4 to maintain panel integrity)
            if (!SimpleIoc.Default.GetInstance<IAppSettingsService>().GetIsRegistered())
            {
                // The count is of stored buttons, taken before placeholders are added, so a preset
                // with exactly four stored buttons is returned whole.
                if (sampleButtons.Count > 4)
                {
                    // Send a register request if necessary
                    if (!RegisterWarningSent && reportRegistrationExceeded)
                    {
                        // The flag is set before the dialog opens, so later loads on this instance
                        // stay silent however the dialog is closed.
                        RegisterWarningSent = true;
                        MessageBox.Show("You have exceeded the number of Sample Buttons allowed for this preset (4). Please register.", "Error");
                        OpenWindowDialogMessage msg = new("RegisterWindow", -1L, -1L);
                        Messenger.Default.Send(msg);
                    }
                    ObservableCollection<SampleButton> limitedSamples = new();
                    for (int i = 0; i < 4; i++)
                    {
                        limitedSamples.Add(sampleButtons[i]);
                    }
                    sampleButtons = limitedSamples;
                }
            }

            // If necessary, pad the sampleButtons collection with placeholder SampleButtons
            if (!includeEmptySampleButtons) return sampleButtons;

            int cellRow = 0;
            int cellCol = 0;
            bool locationIsAssigned = false;

            // Walks all 64 cells row by row: the column runs from 0 to 7 and then wraps to the
            // next row, so pass i checks row i / 8, column i % 8; for example i = 19 checks row 2,
            // column 3.
            for (int i = 0; i < 64; i++)
            {
                foreach (SampleButton sb in sampleButtons)
                {
                    // Any button in the cell, including an offset duplicate, marks the cell as
                    // taken, and the search stops at the first match.
                    if (sb.PanelRow == cellRow && sb.PanelColumn == cellCol)
                    {
                        locationIsAssigned = true;
                        break;
                    }
                }

                if (!locationIsAssigned)
                {
                    // Placeholders get ID -1 and IsPlaceholder so that callers such as
                    // CopySampleButtons can skip them; nothing here saves them.
                    SampleButton sb = new(presetID)
                    {
                        CustomName = "",
                        IsPlaceholder = true,
                        PanelColumn = cellCol,
                        PanelRow = cellRow,
                        ButtonColor = "Transparent",
                        ID = -1,
                    };

                    sampleButtons.Add(sb);
                }

                // Reset for the next cell, because the search only ever sets the flag to true.
                locationIsAssigned = false;

                // Increment the sample button coordinates.
                cellCol++;
                if (cellCol == 8)
                {
                    cellCol = 0;
                    cellRow++;
                }
            }
            return sampleButtons;
        }

        public SampleButton GetSampleButtonByID(long id, long presetID)
        {
            ISampleButtonRepository repo = new SampleButtonRepositorySQLite();
            return repo.GetSampleButtonByID(id, presetID);
        }

        public SampleButton GetSampleButtonByPresetLocation(int column, int row, long presetID)
        {
            ISampleButtonRepository repo = new SampleButtonRepositorySQLite();
            return repo.GetSampleButtonByPresetLocation(column, row, presetID);
        }

        /// <summary>
        /// Returns false without saving when the limit blocks a new button; otherwise returns true
        /// only if the button and all three of its package sets were written.
        /// </summary>
        public bool SaveSampleButton(SampleButton sampleButton, long presetID)
        {
            // An unregistered copy can still update a button whose ID already exists, even in a
            // preset that holds four or more buttons; only adding another button is refused.
            bool isRegistered = SimpleIoc.Default.GetInstance<IAppSettingsService>().GetIsRegistered();

            ISampleButtonRepository repo = new SampleButtonRepositorySQLite();
            IAudioInfoRepository ai_repo = new AudioInfoRepositorySQLite();
            IMIDITransmitInfoRepository midi_repo = new MIDITransmitInfoRepositorySQLite();
            ISampleButtonCommandInfoRepository command_repo = new SampleButtonCommandInfoRepositorySQLite();

            // Determine if registeration is needed.

            if (!isRegistered && repo.GetNumberOfSampleButtons(presetID) >= 4 && !repo.SampleButtonExists(sampleButton.ID))
            {
                // Send a "require register" message.
                MessageBox.Show("You have exceeded the number of SampleButtons allowed (4). Please register.", "Error");
                OpenWindowDialogMessage msg = new("RegisterWindow", -1, -1);
                Messenger.Default.Send(msg);
                return false;
            }

            // Save the sample button.

            bool isSaved = repo.SaveSampleButton(sampleButton);

            bool allInfoIsSaved = true;

            // All three package saves run even when an earlier one fails, and they are skipped
            // only when the button itself was not saved.
            if (isSaved && !ai_repo.SaveAudioInfoPackages(sampleButton.AudioInfo, sampleButton.ID)) { allInfoIsSaved = false; }
            if (isSaved && !command_repo.SaveSampleButtonCommandInfoPackages(sampleButton.SampleButtonCommandInfo, sampleButton.ID)) { allInfoIsSaved = false; }
            if (isSaved && !midi_repo.SaveMIDITransmitInfoPackages(sampleButton.MIDITransmitPackage, sampleButton.ID)) { allInfoIsSaved = false; }

            // A package failure makes the result false even though the button row was already
            // written.
            if (!allInfoIsSaved)
            {
                isSaved = false;
            }

            return isSaved;
        }

        public bool CopySampleButtons(long presetID_Source, long presetID_Target)
        {
            bool success = true;

            // Loads with placeholders and skips them below, and the load applies the unregistered
            // cap as well.
            ObservableCollection<SampleButton> sampleButtons = GetSampleButtons(presetID_Source, true, false);

            // New IDs are the first of a block of clock IDs plus a running index, so firstID = 1000
            // with three real buttons gives 1000, 1001 and 1002, and a command that names a source
            // button names its copy instead. Each copy belongs to the target preset, and the
            // copy constructor gives its audio infos, commands and transmit packages new IDs, so
            // the source buttons keep theirs.
            long firstID = ClockID.Next(sampleButtons.Count);
            int i = 0;
            List<long> sourceIDs = sampleButtons.Where(b => !b.IsPlaceholder).Select(b => b.ID).ToList();

            foreach (SampleButton sampleButton in sampleButtons)
            {
                if (!sampleButton.IsPlaceholder)
                {
                    SampleButton copy = new(sampleButton, true) { ID = firstID + i, PresetID = presetID_Target };
                    i++;
                    foreach (SampleButtonCommandInfo command in copy.SampleButtonCommandInfo)
                    {
                        int child = sourceIDs.IndexOf(command.ChildSampleButtonID);
                        if (child >= 0) command.ChildSampleButtonID = firstID + child;
                    }
                    // A failed save marks the copy as failed, but the loop goes on with the
                    // remaining buttons.
                    if (!SaveSampleButton(copy, presetID_Target)) success = false;
                }
            }

            return success;
        }

        public bool DeleteSampleButtons(long presetID)
        {
            // PresetService makes this same repository call before deleting a preset.
            ISampleButtonRepository repo = new SampleButtonRepositorySQLite();
            return repo.DeleteSampleButtons(presetID);
        }

        public bool DeleteSampleButton(long sampleButtonID)
        {
            ISampleButtonRepository repo = new SampleButtonRepositorySQLite();
            return repo.DeleteSampleButton(sampleButtonID);
        }
    }
}
