/*
 * Opens one MIDI output device picked by a 1-based index from the configuration, then turns arrays
 * of transmit packages into short MIDI messages sent on the configured channel. The constructor
 * subscribes to configuration-change messages before opening the device. Later change messages
 * only replace the stored configuration, whose channel is read on every send. Transmit does
 * nothing until both a configuration and an open device exist, and disposing releases the device.
 */
using GalaSoft.MvvmLight.Messaging;
using Models;
using NAudio.Midi;
using static EW.Enums;
using SamplePlayer.Messages;
using SamplePlayer.Messages.MIDIMessages;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;

namespace SamplePlayer.Services.MIIDIServices
{
    public class MIDITransmitService : IDisposable
    {
        /// <summary>
        /// Null until a device opens successfully, and set back to null on dispose; Transmit checks
        /// it before every batch.
        /// </summary>
        MidiOut midiOut;
        MIDIConfig _midiConfig_Out;

        /// <summary>
        /// Registration happens before the null-device return, so change messages still reach this
        /// instance. The configuration is stored only when a device is present, so without one
        /// Transmit returns early until a change message arrives.
        /// </summary>
        public MIDITransmitService(MIDIConfig midiConfig_Out)
        {
            Messenger.Default.Register<MIDIConfig_Out_ChangedMessage>(this, OnMessageReceived_MIDIConfig_Out_Changed);

            if (midiConfig_Out.MIDIDevice == null)
                return;

            StartService(midiConfig_Out.MIDIDevice.Index);
            _midiConfig_Out = midiConfig_Out;
        }

        void StartService(int deviceIndex)
        {
            // Index 0 opens nothing; any other value is shifted down by one, so index 3 opens
            // NAudio device 2.
            if (deviceIndex == 0)
                return;

            try
            {
                midiOut = new MidiOut(deviceIndex - 1);
            }
            catch (Exception ex)
            {
                // A failed open leaves midiOut null, so later Transmit calls return without
                // sending anything.
                System.Windows.MessageBox.Show(String.Format("MIDI Out device not started."), "Error",
                 System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            
            if (deviceIndex < 0)
                System.Windows.MessageBox.Show(String.Format("MIDI Out device not found."), "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }


        public void Transmit(MIDITransmitPackage[] midiTransmitPackage)
        {

            if (_midiConfig_Out == null)
                return;

            if (midiTransmitPackage == null)
                return;

            if (midiOut == null)
                return;
            
            // Packages are sent in array order, so a bank MSB or LSB placed before a program
            // change reaches the device first; event types not matched below are skipped.
            foreach (var tEvent in midiTransmitPackage)
            {
                if (tEvent.TransmitEventType == (int)MIDI_TRANSMIT_TYPE.NOTE_ON)
                {
                    // Absolute time and note length are both 0, since only the short message is
                    // built and sent immediately.
                    var noteEvent = new NoteOnEvent(0, _midiConfig_Out.Channel, tEvent.Number, tEvent.Velocity, 0);
                    midiOut.Send(noteEvent.GetAsShortMessage());
                }

                else if (tEvent.TransmitEventType == (int)MIDI_TRANSMIT_TYPE.PROGRAM_CHANGE)
                {
                    var progChangeEvent = new PatchChangeEvent(0, _midiConfig_Out.Channel, tEvent.Number);
                    midiOut.Send(progChangeEvent.GetAsShortMessage());
                }
                else if (tEvent.TransmitEventType == (int)MIDI_TRANSMIT_TYPE.CONTROL_CHANGE_BANK_SELECT_MSB)
                {
                    var controlEvent = new ControlChangeEvent(0, _midiConfig_Out.Channel, MidiController.BankSelect, tEvent.Number);
                    midiOut.Send(controlEvent.GetAsShortMessage());
                }
                else if (tEvent.TransmitEventType == (int)MIDI_TRANSMIT_TYPE.CONTROL_CHANGE_BANK_SELECT_LSB)
                {
                    var controlEvent = new ControlChangeEvent(0, _midiConfig_Out.Channel, MidiController.BankSelectLsb, tEvent.Number);
                    midiOut.Send(controlEvent.GetAsShortMessage());
                }
                    


            }
        }


        void OnMessageReceived_MIDIConfig_Out_Changed(MIDIConfig_Out_ChangedMessage obj)
        {
            // The device is not reopened here; only the channel used by later sends changes.
            _midiConfig_Out = obj.MIDIConfig_Out;
        }


        #region Dispose
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (midiOut != null)
                    {
                        midiOut.Dispose();
                        midiOut = null;
                    }       
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
