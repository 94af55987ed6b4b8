/*
 * Lists sound driver names and the soundcards available for a chosen driver type, and reads or
 * stores the selected soundcard through a SQLite repository created fresh on each call. Driver
 * type 2 lists NAudio's ASIO driver names, type 1 lists Core Audio endpoints for the given data
 * flow, and any other value yields an empty list. A stored soundcard is matched back to a newly
 * built list by name, and an output device can be looked up by its endpoint ID.
 */
using DAL;
using DAL.Interfaces;
using Models;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System.Collections.ObjectModel;
using static EW.Enums;

namespace SamplePlayer.Services.SoundcardServices
{
    public class SoundcardService
    {
        public SoundcardService() { }

        /// <summary>
        /// Returns the two names in a fixed order, ASIO first and Windows Wave second, in a new
        /// collection on every call.
        /// </summary>
        public ObservableCollection<string> GetDriverTypes()
        {
            ObservableCollection<string> drivers = new();
            string name = "ASIO";
            drivers.Add(name);
            name = "Windows Wave";
            drivers.Add(name);
            return drivers;
        }

        /// <summary>
        /// Branches on the numeric driver type rather than on the names from GetDriverTypes, and an
        /// unknown type falls through to an empty collection.
        /// </summary>
        public ObservableCollection<Soundcard> GetAvailableSoundcards(int SelectedDriverType, DataFlow dataFlow)
        {
            ObservableCollection<Soundcard> sc = new();

            // ASIO
            if (SelectedDriverType == (int)SOUNDCARD_DRIVER_TYPE.ASIO)
            {
                string[] names = AsioOut.GetDriverNames();
                foreach (string name in names)
                {
                    Soundcard soundcard = new()
                    {
                        DriverType = SelectedDriverType,
                        Name = name,
                    };
                    sc.Add(soundcard);
                }
                return sc;
            }

            // Windows Wave
            if (SelectedDriverType == (int)SOUNDCARD_DRIVER_TYPE.WINDOWS_WAVE)
            {
                MMDeviceEnumerator deviceEnumerator = new();
                // DeviceState.All also includes disabled, unplugged and not-present endpoints, so
                // the list can hold devices that cannot play right now.
                var endpoints = deviceEnumerator.EnumerateAudioEndPoints(dataFlow, DeviceState.All);
                foreach (MMDevice endpoint in endpoints)
                {
                    // Only Windows Wave entries carry MMDeviceID, which GetMMDeviceByID uses to
                    // find the endpoint again, while ASIO entries are known by name alone.
                    Soundcard soundcard = new()
                    {
                        Name = endpoint.FriendlyName,
                        DriverType = SelectedDriverType,
                        MMDeviceID = endpoint.ID
                    };
                    sc.Add(soundcard);
                }
                deviceEnumerator.Dispose();
                return sc;
            }
            return sc;
        }

        public Soundcard GetSelectedSoundcard()
        {
            ISoundcardRepository repo = new SoundcardRepositorySQLite();
            return repo.GetSelectedSoundcard();
        }

        /// <summary>
        /// Matching is by Name only, so when two entries share a name the first in the list wins,
        /// and when nothing matches a blank Soundcard is returned instead of null.
        /// </summary>
        public Soundcard GetSelectedSoundcard(ObservableCollection<Soundcard> soundcards)
        {
            ISoundcardRepository repo = new SoundcardRepositorySQLite();
            Soundcard savedSoundcard = repo.GetSelectedSoundcard();
            foreach (Soundcard soundcard in soundcards)
            {
                if (soundcard.Name == savedSoundcard.Name) return soundcard;
            }
            return new Soundcard();
        }

        public bool SaveSelectedSoundcard(Soundcard soundcard)
        {
            ISoundcardRepository repo = new SoundcardRepositorySQLite();
            return repo.SaveSelectedSoundcard(soundcard);
        }

        public MMDevice GetMMDeviceByID(string mmDeviceID)
        {
            MMDeviceEnumerator devices = new();
            MMDevice dv = null;
            // Only render (output) endpoints are searched, whatever data flow was used to list the
            // soundcards.
            foreach (MMDevice device in devices.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.All))
            {
                if (device.ID == mmDeviceID)
                {
                    dv = device;
                    break;
                }
            }
            // An unknown or stale ID falls back to the default multimedia output endpoint rather
            // than returning null.
            if (dv == null)
                dv = devices.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            devices.Dispose();
            return dv;
        }
    }
}
