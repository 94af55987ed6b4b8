using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DAL;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.AudioMessages.AudioRecordWindowMessages;
using SamplePlayer.ViewModels.ButtonPanel;
using SamplePlayer.ViewModels.Setup;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests of the slip mends whose jobs run under Mono. The other mends sit in code that needs
    /// WPF (PresentationFramework), which Mono cannot load.
    /// </summary>
    public class SlipTests
    {
        /// <summary>
        /// A messenger made under xunit's synchronization context posts its clean-up to another
        /// thread, where it races the next Send; one made without a context cleans up in place.
        /// </summary>
        public SlipTests()
        {
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            Messenger.OverrideDefault(new Messenger());
            SynchronizationContext.SetSynchronizationContext(context);
        }

        [Fact]
        public void SampleButtonSetup_EditTransmitPackages_AsksForTheTransmitInfoWindow()
        {
            var sent = new List<object>();
            Messenger.Default.Register<object>(this, true, m => sent.Add(m));
            var vm = new SampleButtonSetupViewModel();
            try
            {
                vm.CmdEditMIDITransmitPackage.Execute(null);
            }
            finally { Messenger.Default.Unregister(vm); Messenger.Default.Unregister(this); }

            // OpenWindowDialogMessage is internal to the program, so its name is read by reflection.
            object open = Assert.Single(sent, m => m.GetType().Name == "OpenWindowDialogMessage");
            Assert.Equal("MIDITransmitInfoSetupWindow", open.GetType().GetProperty("WindowName").GetValue(open));
        }

        [Fact]
        public void MenuRecord_SendsTheMessageThatOpensTheRecordWindow()
        {
            OpenAudioRecordWindowMessage sent = null;
            Messenger.Default.Register<OpenAudioRecordWindowMessage>(this, m => sent = m);
            var vm = new MenuViewModel();
            try
            {
                vm.CmdAudioRecord.Execute(null);
            }
            finally { Messenger.Default.Unregister(vm); Messenger.Default.Unregister(this); }

            Assert.NotNull(sent);
            Assert.Equal("Record New Mode", sent.Mode);
        }

        [Fact]
        public void BankSetup_DecrementFromTheFirstBankNumber_StaysAtOne()
        {
            var vm = new BankSetupViewModel { BankNumber = 1 };
            try
            {
                vm.CmdBankNumberDecrement.Execute(null);
            }
            finally { Messenger.Default.Unregister(vm); }

            // The number is shown one-based, and save stores it less one, so 0 would store -1.
            Assert.Equal(1, vm.BankNumber);
        }

        [Fact]
        public void AudioInfoSetup_SavingAnUnchangedSampleWithADottedName_KeepsItsPath()
        {
            string location = Path.Combine(Path.GetTempPath(), "kick.v2.wav");
            var pad = new SampleButton(1) { AudioInfo = new[] { new AudioInfo { SampleFileLocation = location } } };
            var sent = new List<object>();
            Messenger.Default.Register<object>(this, true, m => sent.Add(m));
            var vm = new AudioInfoSetupViewModel();
            try
            {
                Send("InitAudioInfoSetupMessage", pad, 1L, false);
                vm.CmdSave.Execute(null);
            }
            finally { Messenger.Default.Unregister(vm); Messenger.Default.Unregister(this); }

            object closed = Assert.Single(sent, m => m.GetType().Name == "AudioInfoSetupWindowClosedMessage");
            var saved = (AudioInfo[])closed.GetType().GetProperty("AudioInfos").GetValue(closed);
            Assert.Equal(location, Assert.Single(saved).SampleFileLocation);
        }

        [Fact]
        public void SampleButtonSetup_PackagesFromThePackageEditor_ReachTheWorkingButton()
        {
            var sent = new List<object>();
            Messenger.Default.Register<object>(this, true, m => sent.Add(m));
            var vm = new SampleButtonSetupViewModel();
            // OnMessageReceived_InitSetup, which builds the working button, needs WPF (MessageBox,
            // KeyInterop), so the button it builds for a new pad is put in place here.
            typeof(SampleButtonSetupViewModel).GetField("_sampleButton", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(vm, new SampleButton(1));
            var edited = new[] { new MIDITransmitPackage { ID = 7 } };
            try
            {
                Send("MIDITransmitPackageSetupWindowClosedMessage", (object)edited);
                // The transmit info window is opened with the working button, the one that is saved.
                vm.CmdEditMIDITransmitPackage.Execute(null);
            }
            finally { Messenger.Default.Unregister(vm); Messenger.Default.Unregister(this); }

            object open = Assert.Single(sent, m => m.GetType().Name == "OpenWindowDialogMessage");
            var working = (SampleButton)open.GetType().GetProperty("Obj").GetValue(open);
            Assert.Same(edited, working.MIDITransmitPackage);
        }

        /// <summary>
        /// Sends one of the program's internal setup messages, built from its constructor
        /// arguments, under its own type as the program's senders do.
        /// </summary>
        private static void Send(string messageName, params object[] args)
        {
            Type type = typeof(SampleButtonSetupViewModel).Assembly.GetType("SamplePlayer.Messages.SetupMessages." + messageName);
            object message = Activator.CreateInstance(type, args);
            typeof(IMessenger).GetMethods().Single(m => m.Name == "Send" && m.GetParameters().Length == 1 && m.GetGenericArguments().Length == 1)
                .MakeGenericMethod(type).Invoke(Messenger.Default, new[] { message });
        }
    }

    /// <summary>
    /// Starts from a fresh copy of the program's database file and leaves a fresh one behind for
    /// the other classes of the collection.
    /// </summary>
    [Collection("db")]
    public class SlipDatabaseTests : IDisposable
    {
        public SlipDatabaseTests() { Assert.True(DbFixture.FreshDatabase()); }

        public void Dispose() { Assert.True(DbFixture.FreshDatabase()); }

        [Fact]
        public void StoringTwoCopiesOfOnePad_KeepsTheLoopCount_AndTheSecondLeavesTheFirstCopysChildren()
        {
            // Paste (ButtonPanelViewModel) and Save as new (SampleButtonService.CopySampleButtons)
            // build each copy with SampleButton(pad, createNew: true) and store it through these
            // repositories; both callers need WPF, so the copies are stored here the same way.
            var pad = new SampleButton(70)
            {
                ID = 700,
                LoopX = 4,
                AudioInfo = new[] { new AudioInfo(7003, "kick.wav") { SampleButtonID = 700, IsMono = true, PlayDuration = 2.5 } },
                MIDITransmitPackage = new[] { new MIDITransmitPackage { ID = 7001 } },
                SampleButtonCommandInfo = new[] { new SampleButtonCommandInfo { ID = 7002 } }
            };

            SampleButton first = Store(new SampleButton(pad, true) { PresetID = 71 });
            Store(new SampleButton(pad, true) { PresetID = 71, PanelColumn = 1 });

            Assert.Equal(4, new SampleButtonRepositorySQLite().GetSampleButtonByID(first.ID, 71).LoopX);
            Assert.Single(new MIDITransmitInfoRepositorySQLite().GetMIDITransmitInfoPackages(first.ID));
            Assert.Single(new SampleButtonCommandInfoRepositorySQLite().GetSampleButtonCommandInfoPackages(first.ID));
            // The copy plays as the source did, and the source keeps its own children.
            AudioInfo clip = Assert.Single(new AudioInfoRepositorySQLite().GetAudioInfoPackages(first.ID));
            Assert.True(clip.IsMono);
            Assert.Equal(2.5, clip.PlayDuration);
            Assert.Equal(new long[] { 7003, 700, 7001, 7002 }, new[] { pad.AudioInfo[0].ID, pad.AudioInfo[0].SampleButtonID, pad.MIDITransmitPackage[0].ID, pad.SampleButtonCommandInfo[0].ID });
        }

        /// <summary>Stores a pad and its packages as SampleButtonService.SaveSampleButton does.</summary>
        private static SampleButton Store(SampleButton pad)
        {
            Assert.True(new SampleButtonRepositorySQLite().SaveSampleButton(pad));
            Assert.True(new AudioInfoRepositorySQLite().SaveAudioInfoPackages(pad.AudioInfo, pad.ID));
            Assert.True(new MIDITransmitInfoRepositorySQLite().SaveMIDITransmitInfoPackages(pad.MIDITransmitPackage, pad.ID));
            Assert.True(new SampleButtonCommandInfoRepositorySQLite().SaveSampleButtonCommandInfoPackages(pad.SampleButtonCommandInfo, pad.ID));
            return pad;
        }
    }
}
