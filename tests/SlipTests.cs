using System;
using System.Collections.Generic;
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
    /// Tests of the issue 6 mends whose jobs run under Mono. The other mends sit in code that
    /// needs WPF (PresentationFramework), which Mono cannot load.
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
