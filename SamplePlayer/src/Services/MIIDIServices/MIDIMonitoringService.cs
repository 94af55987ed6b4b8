/*
 * Listens to one MIDI input device and turns its events into messenger messages for the rest of
 * the app. The constructor reads the saved input configuration, opens the device through Start and
 * subscribes to configuration, mapping and setup-window messages. Those handlers replace the
 * shared note map and config that MIDIIn_MessageReceived reads on every event. Note events are
 * looked up by note number in a 128-slot map and checked against the mapped button's channel,
 * while program changes and bank selects are forwarded. Every event ends with a report message for
 * display, and Dispose closes the device.
 */
using GalaSoft.MvvmLight.Messaging;
using Models;
using NAudio.Midi;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace SamplePlayer.Services.MIIDIServices
{
    public class MIDIMonitoringService : IDisposable
    {
        #region declare
        /// <summary>
        /// Reused for every report sent from the message handler; each send builds a new instance
        /// first.
        /// </summary>
        private Messages.ButtonPanelMessages.MIDIEventReceivedMessage midiEventReceivedMessage;
        private string midiReportMessage = "";
        internal MidiIn midiIn;
        MIDIConfig _midiConfig_In;
        /// <summary>
        /// Indexed directly by MIDI note number 0 to 127; a null slot means that note triggers
        /// nothing.
        /// </summary>
        private SampleButton[] _midiMap;
        /// <summary>
        /// The two bank halves persist between events, so a new MSB is combined with the last LSB
        /// seen and a new LSB with the last MSB.
        /// </summary>
        private int currentBankSelect_MSB;
        private int currentBankSelect_LSB;
        /// <summary>
        /// Combined bank number, MSB times 128 plus LSB.
        /// </summary>
        private int currnetBankSelect;
        #endregion
        #region constructor
        public MIDIMonitoringService()
        {
            MIDIService midiService = new MIDIService();
            _midiConfig_In = midiService.GetMIDIConfig_In();
            // The map starts empty, so incoming notes do nothing until UpdateMIDIMap or a
            // mapping-changed message fills it.
            _midiMap = new SampleButton[128];
            // Must come after reading the config, since the device index is taken from it.
            Start(_midiConfig_In.MIDIDevice.Index);
            Messenger.Default.Register<Messages.MIDIMessages.MIDIConfig_In_ChangedMessage>(this, OnMessageReceived_MIDIConfig_In_Changed);
            Messenger.Default.Register<Messages.MIDIMessages.MIDIMappingChanged_SampleButtons_Message>(this, OnMessageReceived_MIDIMappingChanged_SampleButtons);
            Messenger.Default.Register<Messages.SetupMessages.SampleButtonSetupWindowClosedMessage>(this, OnMessageReceived_SampleButtonSetupClosed);

        }
        #endregion
        #region Start
        public void Start(int selectedDeviceIndex)
        {
            // Index 0 stands for no device selected. Every other index is one higher than the
            // NAudio device number, so a selection of 3 opens device 2.
            if (selectedDeviceIndex == 0) { return; }
            try
            {
                midiIn = new MidiIn(selectedDeviceIndex - 1);
                // Handlers are attached before Start so that no event arrives unhandled.
                midiIn.MessageReceived += MIDIIn_MessageReceived;
                midiIn.ErrorReceived += MIDIIn_ErrorReceived;
                midiIn.Start();
            }
            catch (Exception)
            {

                // Failure is only reported to the user and the exception itself is discarded.
                MessageBox.Show("MIDI In device not started.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }


        }
        #endregion
        #region update midi map
        public void UpdateMIDIMap(long presetID, ObservableCollection<SampleButton> sampleButtons)
        {
            MIDIService ms = new MIDIService();
            // Replaces the whole map in one assignment rather than editing single slots.
            _midiMap = ms.GetMIDIMap(presetID, sampleButtons);
        }
        #endregion
        #region midi in error
        private void MIDIIn_ErrorReceived(object sender, MidiInMessageEventArgs e)
        {
            MessageBox.Show("MIDI IN ERROR");
        }
        #endregion
        #region register messages
        private void OnMessageReceived_MIDIConfig_In_Changed(Messages.MIDIMessages.MIDIConfig_In_ChangedMessage obj)
        {
            // After this, only the channel filter for control changes sees the new config; the
            // open device is not switched.
            _midiConfig_In = obj.MIDIConfig_In;
        }

        private void OnMessageReceived_MIDIMappingChanged_SampleButtons(Messages.MIDIMessages.MIDIMappingChanged_SampleButtons_Message obj)
        {
            _midiMap = obj.MIDIMap;
        }

        private void OnMessageReceived_SampleButtonSetupClosed(Messages.SetupMessages.SampleButtonSetupWindowClosedMessage obj)
        {
            // A setup window closed without Refresh leaves the map untouched.
            if (obj.Refresh)
            {
                // Scans every slot because one button can be mapped to several notes. Each slot
                // holding the matching ID gets the edited button object.
                for (int i = 0; i < _midiMap.Length; i++)
                {
                    if (_midiMap[i] != null)
                    {
                        if (_midiMap[i].ID == obj.SampleButtonID)
                        {
                            _midiMap[i] = obj.SampleButton;
                        }
                    }
                }
            }

        }
        #endregion
        #region midi message in
        private void MIDIIn_MessageReceived(object sender, MidiInMessageEventArgs e)
        {
            // Cleared per event so that a failed branch reports an empty text rather than the
            // previous event's.
            midiReportMessage = "";

            try
            {
                // on
                if (e.MidiEvent.CommandCode == MidiCommandCode.NoteOn)
                {
                    try
                    {
                        // NAudio reads a note-on with velocity 0 as a plain NoteEvent, not a
                        // NoteOnEvent, so it is taken as a NoteEvent here.
                        NoteEvent noteOnEvent = (NoteEvent)e.MidiEvent;

                        // A note-on with velocity 0 is treated as a note-off, the usual MIDI
                        // shorthand.
                        if (noteOnEvent.Velocity > 0 && _midiMap[noteOnEvent.NoteNumber] != null)
                        {
                            // Button channels are stored zero-based while NAudio channels run 1 to
                            // 16, so an event on channel 1 matches a button with Channel 0.
                            if (_midiMap[noteOnEvent.NoteNumber].Channel == noteOnEvent.Channel - 1)
                            {
                                Messages.ButtonPanelMessages.SampleButtonClickedMessage noteOn = new Messages.ButtonPanelMessages.SampleButtonClickedMessage(_midiMap[noteOnEvent.NoteNumber], noteOnEvent.NoteNumber, DateTime.Now);
                                // Send note on message
                                Messenger.Default.Send(noteOn);
                            }
                        }
                        else if (noteOnEvent.Velocity == 0 && _midiMap[noteOnEvent.NoteNumber] != null)
                        {
                            if (_midiMap[noteOnEvent.NoteNumber].Channel == noteOnEvent.Channel - 1)
                            {
                                // Send note off message for zero velocity
                                Messages.ButtonPanelMessages.MIDINoteOffRequestReceivedMessage noteOffRequest = new Messages.ButtonPanelMessages.MIDINoteOffRequestReceivedMessage(_midiMap[noteOnEvent.NoteNumber]);
                                Messenger.Default.Send(noteOffRequest);
                            }
                        }
                        // Rebuilds the note name from its letters and sharp sign, with the octave
                        // taken from the note number and lowered by one, so a name of C5 is shown
                        // as C4 and C#5 as C#4.
                        midiReportMessage = "Note On - Channel: " + noteOnEvent.Channel + " Number: " + noteOnEvent.NoteNumber + " " + noteOnEvent.NoteName.TrimEnd("0123456789".ToCharArray()) + (noteOnEvent.NoteNumber / 12 - 1).ToString() + " Velocity: " + noteOnEvent.Velocity;
                    }
                    catch (Exception ex)
                    {
                        // The error report is sent here, and the closing report at the end is
                        // still sent with an empty text, so a failed event yields two reports.
                        midiEventReceivedMessage = new Messages.ButtonPanelMessages.MIDIEventReceivedMessage(e.MidiEvent, DateTime.Now.ToLongTimeString() + " " + ex.Message);
                        Messenger.Default.Send(midiEventReceivedMessage);
                    }
                }
                // off
                if (e.MidiEvent.CommandCode == MidiCommandCode.NoteOff)
                {
                    try
                    {
                        NoteEvent noteOffEvent = (NoteEvent)e.MidiEvent;
                        // Every note-off sends a stop request, whatever its release velocity. The
                        // same zero-based channel rule as for note-on applies.
                        if (_midiMap[noteOffEvent.NoteNumber] != null)
                        {
                            if (_midiMap[noteOffEvent.NoteNumber].Channel == noteOffEvent.Channel - 1)
                            {
                                Messages.ButtonPanelMessages.MIDINoteOffRequestReceivedMessage noteOffRequest = new Messages.ButtonPanelMessages.MIDINoteOffRequestReceivedMessage(_midiMap[noteOffEvent.NoteNumber]);
                                Messenger.Default.Send(noteOffRequest);
                            }
                        }
                        midiReportMessage = "Note Off - Channel: " + noteOffEvent.Channel + " Number: " + noteOffEvent.NoteNumber + " " + noteOffEvent.NoteName.TrimEnd("0123456789".ToCharArray()) + (noteOffEvent.NoteNumber / 12 - 1).ToString();
                    }
                    catch (Exception ex)
                    {
                        midiEventReceivedMessage = new Messages.ButtonPanelMessages.MIDIEventReceivedMessage(e.MidiEvent, DateTime.Now.ToLongTimeString() + " " + ex.Message);
                        Messenger.Default.Send(midiEventReceivedMessage);
                    }
                }

                // change preset
                if (e.MidiEvent.CommandCode == MidiCommandCode.PatchChange)
                {
                    try
                    {
                        PatchChangeEvent patchChangeEvent = (PatchChangeEvent)e.MidiEvent;
                        // Program changes are forwarded for any channel and without consulting the
                        // map. The channel is passed as NAudio reports it, 1 to 16.
                        Messages.ButtonPanelMessages.MIDIPresetChangeRequestReceivedMessage presetChangeRequestReceived = new Messages.ButtonPanelMessages.MIDIPresetChangeRequestReceivedMessage(patchChangeEvent.Patch, patchChangeEvent.Channel);
                        Messenger.Default.Send(presetChangeRequestReceived);
                        midiReportMessage = e.MidiEvent + " Preset:" + patchChangeEvent.Patch.ToString();
                    }
                    catch (Exception ex)
                    {
                        midiEventReceivedMessage = new Messages.ButtonPanelMessages.MIDIEventReceivedMessage(e.MidiEvent, DateTime.Now.ToLongTimeString() + " Patch Change Error - " + ex.Message);
                        Messenger.Default.Send(midiEventReceivedMessage);
                    }
                }
                // bank select
                if (e.MidiEvent.CommandCode == MidiCommandCode.ControlChange)
                {
                    try
                    {
                        ControlChangeEvent controlChangeEvent = (ControlChangeEvent)e.MidiEvent;
                        // Unlike in the note branches, no one is subtracted here, so the
                        // configured channel is compared with the 1-based NAudio channel.
                        if (controlChangeEvent.Channel == _midiConfig_In.Channel)
                        {
                            if (controlChangeEvent.Controller == MidiController.AllNotesOff)
                            {
                                // Forwarded whatever the controller value; the receiver gets the
                                // controller name as text.
                                Messages.MIDIMessages.MIDIControlChangeReceivedMessage controlChangeReceived = new Messages.MIDIMessages.MIDIControlChangeReceivedMessage(MidiController.AllNotesOff.ToString(), -1, 0);
                                Messenger.Default.Send(controlChangeReceived);
                            }
                            if (controlChangeEvent.Controller == MidiController.BankSelect)
                            {
                                currentBankSelect_MSB = controlChangeEvent.ControllerValue;
                                // Each half sends a bank change at once. With an old LSB of 0, MSB
                                // 2 followed by LSB 5 first requests bank 256 and then 2 * 128 + 5
                                // = 261.
                                currnetBankSelect = (currentBankSelect_MSB * 128) + currentBankSelect_LSB;
                                Messages.ButtonPanelMessages.MIDIBankChangeRequestReceivedMessage bankChangeRequestReceived = new Messages.ButtonPanelMessages.MIDIBankChangeRequestReceivedMessage(currnetBankSelect, controlChangeEvent.Channel);
                                Messenger.Default.Send(bankChangeRequestReceived);
                                midiReportMessage = e.MidiEvent + " Bank MSB:" + controlChangeEvent.ControllerValue.ToString();
                            }
                            if (controlChangeEvent.Controller == MidiController.BankSelectLsb)
                            {
                                // Uses the same combination as the MSB branch; for example, MSB 0
                                // with LSB 7 gives bank 7.
                                currentBankSelect_LSB = controlChangeEvent.ControllerValue;
                                currnetBankSelect = (currentBankSelect_MSB * 128) + currentBankSelect_LSB;
                                Messages.ButtonPanelMessages.MIDIBankChangeRequestReceivedMessage bankChangeRequestReceived = new Messages.ButtonPanelMessages.MIDIBankChangeRequestReceivedMessage(currnetBankSelect, controlChangeEvent.Channel);
                                Messenger.Default.Send(bankChangeRequestReceived);
                                midiReportMessage = e.MidiEvent + " Bank LSB:" + controlChangeEvent.ControllerValue.ToString();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        midiEventReceivedMessage = new Messages.ButtonPanelMessages.MIDIEventReceivedMessage(e.MidiEvent, DateTime.Now.ToLongTimeString() + " " + ex.Message);
                        Messenger.Default.Send(midiEventReceivedMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-command blocks, such as reading the command
                // code.
                midiEventReceivedMessage = new Messages.ButtonPanelMessages.MIDIEventReceivedMessage(e.MidiEvent, DateTime.Now.ToLongTimeString() + " " + ex.Message);
                Messenger.Default.Send(midiEventReceivedMessage);
            }
            // Send info on e.midiEvent
            midiEventReceivedMessage = new Messages.ButtonPanelMessages.MIDIEventReceivedMessage(e.MidiEvent, DateTime.Now.ToLongTimeString() + " " + midiReportMessage + " - " + e.RawMessage);
            Messenger.Default.Send(midiEventReceivedMessage);
        }
        #endregion
        #region Dispose
        // To detect redundant calls
        private bool disposedValue = false;

        /// <summary>
        /// Only the device is released, and only on an explicit Dispose; the flag makes further
        /// calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (midiIn != null)
                    {
                        midiIn.Dispose();
                        midiIn = null;
                    }
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
