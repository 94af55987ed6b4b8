/*
 * Loads, saves, copies and deletes the presets of a bank through a SQLite repository, applying the
 * unregistered limit of three presets when loading and saving. GetPresets also makes sure a bank
 * has at least one preset by creating and storing one named New. Copying and deleting also handle
 * each preset's buttons, through SampleButtonService or the sample button repository. Copies take
 * new IDs based on ticks, and deletes remove buttons before preset rows.
 */
using DAL;
using DAL.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.SampleButtonServices;
using SamplePlayer.Services.SystemServices;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SamplePlayer.Services.PresetServices
{
    internal class PresetService
    {
        /// <summary>
        /// Shown-once flag for the load-time prompt on this instance; SavePreset prompts whatever
        /// its value.
        /// </summary>
        private bool RegisterWarningSent = false;

        public ObservableCollection<Preset> GetPresets(long bankID, bool ReportRegistrationExceeded)
        {
            IPresetRepository repo = new PresetRepositorySQLite();
            ObservableCollection<Preset> presets = repo.GetPresets(bankID);

            // If not registered, allow a max of 3 presets
            if (!SimpleIoc.Default.GetInstance<IAppSettingsService>().GetIsRegistered())
            {
                // Only a count above three triggers the cap, so a bank with exactly three presets
                // is returned whole.
                if (presets.Count > 3)
                {
                    if (!RegisterWarningSent && ReportRegistrationExceeded)
                    {
                        RegisterWarningSent = true;
                        MessageBox.Show("You have exceeded the number of Presets allowed (3). Please register.", "Error");
                        OpenWindowDialogMessage msg = new("RegisterWindow", -1L, -1L);
                        Messenger.Default.Send(msg);
                    }
                    ObservableCollection<Preset> limitedPresets = new();
                    for (int i = 0; i < 3; i++)
                    {
                        limitedPresets.Add(presets[i]);
                    }
                    presets = limitedPresets;
                }
            }

            // Make sure there is always at least one preset
            if (!presets.Any())
            {
                // Runs only for a bank with no stored presets; the new preset goes into the
                // returned list and is also stored through SavePreset, which applies the
                // registration check.
                Preset preset = new("New");
                presets.Add(preset);
                SavePreset(preset, bankID);
            }

            return presets;
        }

        public Preset GetPresetByID(long id, long bankID)
        {
            IPresetRepository repo = new PresetRepositorySQLite();
            return repo.GetPresetByID(id, bankID);
        }

        public bool SavePreset(Preset preset, long bankID)
        {
            // A preset ID that already exists can always be saved again; a new preset is refused
            // only when the copy is unregistered and the bank already holds three or more.
            bool isRegistered = SimpleIoc.Default.GetInstance<IAppSettingsService>().GetIsRegistered();

            IPresetRepository presetRepository = new PresetRepositorySQLite();

            // Determine if registeration is needed.
            if (!isRegistered && presetRepository.GetNumberOfPresets(bankID) >= 3 && !presetRepository.PresetExists(preset.ID))
            {
                // Send a "require register" message.
                MessageBox.Show("You have exceeded the number of Presets allowed (3). Please register.", "Error");
                OpenWindowDialogMessage msg = new("RegisterWindow", -1L, -1L);
                Messenger.Default.Send(msg);
                return false;
            }

            return presetRepository.SavePreset(preset, bankID);
        }

        public bool CopyPresets(long bankID_Source, long bankID_Target)
        {
            bool success = true;

            // Uses GetPresets with reporting off, so the copy sees the same capped list, and an
            // empty source bank first gets a New preset, which is then copied.
            ObservableCollection<Preset> presets = GetPresets(bankID_Source, false);

            long firstID = ClockID.Next(presets.Count);
            int i = 0;
            foreach (Preset preset in presets)
            {
                // The old ID is kept before the ID is reassigned because it is the key for loading
                // the source buttons below; new IDs follow the same ticks-plus-index scheme as
                // CopySampleButtons.
                long oldPresetID = preset.ID;
                preset.ID = firstID + i;
                i++;
                if (!SavePreset(preset, bankID_Target)) success = false;
                SampleButtonService sampleButtonService = new();
                // Buttons are copied even when the preset save failed, and either failure only
                // marks the overall result false.
                if (!sampleButtonService.CopySampleButtons(oldPresetID, preset.ID)) success = false;
            }

            return success;
        }

        public bool DeletePreset(Preset preset, long bankID)
        {
            ISampleButtonRepository sampleButtonRepo = new SampleButtonRepositorySQLite();
            // Buttons are deleted first and the preset row is removed only if that succeeded, so a
            // failed button delete leaves the preset in place.
            bool success = sampleButtonRepo.DeleteSampleButtons(preset.ID);
            IPresetRepository repo = new PresetRepositorySQLite();
            if (success)
                success = repo.DeletePreset(preset, bankID);
            return success;
        }

        public bool DeletePresets(long bankID)
        {
            IPresetRepository repo = new PresetRepositorySQLite();
            ISampleButtonRepository sb_repo = new SampleButtonRepositorySQLite();

            bool success = true;

            // Reads the repository directly instead of GetPresets, so every stored preset of the
            // bank is covered rather than the capped list, and no New preset is created.
            ObservableCollection<Preset> presets = repo.GetPresets(bankID);
            foreach (Preset preset in presets)
            {
                if (!sb_repo.DeleteSampleButtons(preset.ID))
                    success = false;
            }
            // One failed button delete keeps all preset rows, though buttons of other presets may
            // already be gone.
            if (success)
                success = repo.DeletePresets(bankID);
            return success;
        }

        public Preset GetEmptyPreset()
        {
            // Returns a preset named Empty without writing anything to the repository.
            return new Preset("Empty");
        }
    }
}
