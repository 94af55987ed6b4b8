using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DAL;
using GalaSoft.MvvmLight.Messaging;
using Models;
using NAudio.Midi;
using NAudio.Wave;
using SamplePlayer.NAudio;
using SamplePlayer.NAudio.Inspect;
using SamplePlayer.Services.IOServices;
using SamplePlayer.Services.MIIDIServices;
using SamplePlayer.Services.SoundcardServices;
using SamplePlayer.Services.WaveformServices;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs of SamplePlayer whose code runs under Mono, called as its view models call them.
    /// Audio is 48 kHz stereo float, the format the program imports and records to.
    /// </summary>
    public class ProgramAudioTests : IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ptests-" + Guid.NewGuid())).FullName;
        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>Writes ms milliseconds; f gets the time in ms and the channel (0 left, 1 right).</summary>
        private string Wav(int ms, Func<double, int, float> f, int rate = 48000, int channels = 2)
        {
            string path = Path.Combine(dir, Guid.NewGuid() + ".wav");
            using (var w = new WaveFileWriter(path, WaveFormat.CreateIeeeFloatWaveFormat(rate, channels)))
                for (int n = 0; n < ms * rate / 1000; n++)
                    for (int c = 0; c < channels; c++) w.WriteSample(f(n * 1000.0 / rate, c));
            return path;
        }

        /// <summary>A tone of hz between from and to ms, silence elsewhere; a negative amp starts on a down swing.</summary>
        private string Tone(int ms, double from, double to, double hz = 1000, float amp = 0.5f, int rate = 48000, int channels = 2) =>
            Wav(ms, (t, c) => t >= from && t < to ? amp * (float)Math.Sin(2 * Math.PI * (t - from) * hz / 1000) : 0f, rate, channels);

        // Trim In: DetectAudioSilence(path, true).Item1 becomes both in marks.
        [Fact]
        public void TrimIn_MarksWhereSoundStarts()
        {
            var r = new SilenceInspectorService().DetectAudioSilence(Tone(400, 200, 310), true);
            Assert.InRange(r.Item1, 199.5, 201);
            Assert.Equal(-1, r.Item2);
        }

        // Trim Both / Trim Out: Item1 and Item2 of DetectAudioSilence(path, false).
        [Fact]
        public void TrimBoth_MarksSoundStartAndWhereTrailingSilenceBegins()
        {
            var r = new SilenceInspectorService().DetectAudioSilence(Tone(400, 200, 310), false);
            Assert.InRange(r.Item1, 199.5, 201);
            Assert.InRange(r.Item2, 309, 311);
            // A take that ends in sound is marked out at its end, in milliseconds.
            Assert.InRange(new SilenceInspectorService().DetectAudioSilence(Wav(300, (t, c) => t >= 100 ? 0.5f : 0f), false).Item2, 299, 301);
            // 320 ms ends in a 20 ms block; the rest of the buffer from the block before is not read again.
            Assert.InRange(new SilenceInspectorService().DetectAudioSilence(Wav(320, (t, c) => t >= 100 && t < 310 ? 0.5f : 0f), false).Item2, 309, 311);
        }

        // Marks are in milliseconds whatever the file's rate and channel count.
        [Theory]
        [InlineData(44100, 2)]
        [InlineData(44100, 1)]
        [InlineData(22050, 2)]
        public void TrimBoth_FileOfAnotherFormat(int rate, int channels)
        {
            var r = new SilenceInspectorService().DetectAudioSilence(Tone(400, 200, 310, rate: rate, channels: channels), false);
            Assert.InRange(r.Item1, 199.5, 201);
            Assert.InRange(r.Item2, 309, 311);
        }

        [Theory]
        [InlineData("missing.wav")]
        [InlineData("notaudio.wav")]
        public void Trim_FileThatCannotBeReadGivesNoMarks(string name)
        {
            File.WriteAllText(Path.Combine(dir, "notaudio.wav"), "not a wave file");
            Assert.Equal(Tuple.Create(-1d, -1d), new SilenceInspectorService().DetectAudioSilence(Path.Combine(dir, name), false));
        }

        [Fact]
        public void TrimIn_SoundStartingLateInABlock()
        {
            Assert.InRange(new SilenceInspectorService().DetectAudioSilence(Tone(400, 230, 310), true).Item1, 229.5, 231);
        }



        // One x column per 50 ms block, a pair of points at 25 -/+ peak * 25 per channel.
        [Fact]
        public void RenderWaveform_OneStrokePerBlockScaledToPeak()
        {
            string wav = Wav(200, (t, c) => t >= 50 && t < 100 ? (c == 0 ? 0.8f : 0.4f) * (float)Math.Sin(2 * Math.PI * (t - 50)) : 0f);
            WaveformLine lines = new WaveformService().RenderWaveform_lines(wav);
            Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 3 }, lines.Left.Select(p => p.X));
            Assert.Equal(new[] { 25, 25, 45, 5, 25, 25, 25, 25 }, lines.Left.Select(p => p.Y));
            Assert.Equal(new[] { 25, 25, 35, 15, 25, 25, 25, 25 }, lines.Right.Select(p => p.Y));
        }

        [Fact]
        public void RenderWaveform_PeakLateInABlock()
        {
            string wav = Wav(200, (t, c) => t >= 80 && t < 100 ? 0.8f : 0f);
            Assert.Equal(45, new WaveformService().RenderWaveform_lines(wav).Left[2].Y);
        }

        // Each channel's peak comes from that channel's samples alone: a block held below zero
        // peaks below zero, and a 44.1 kHz mono file draws a stroke for every block.
        [Fact]
        public void RenderWaveform_PeakFromTheChannelsOwnSamples()
        {
            string wav = Wav(200, (t, c) => t >= 50 && t < 100 ? (c == 0 ? -0.4f : -0.2f) : 0f);
            WaveformLine lines = new WaveformService().RenderWaveform_lines(wav);
            Assert.Equal(new[] { 15, 35 }, new[] { lines.Left[2].Y, lines.Left[3].Y });
            Assert.Equal(new[] { 20, 30 }, new[] { lines.Right[2].Y, lines.Right[3].Y });
            lines = new WaveformService().RenderWaveform_lines(Wav(200, (t, c) => 0.8f, 44100, 1));
            Assert.InRange(lines.Left.Count, 8, 10);
            Assert.All(lines.Left, p => Assert.Contains(p.Y, new[] { 45, 5 }));
        }

        // A cancelled render does not stop the renders after it.
        [Fact]
        public void RenderWaveform_AfterCancel()
        {
            var ws = new WaveformService();
            ws.CancelDrawingWaveform();
            Assert.Equal(8, ws.RenderWaveform_lines(Tone(200, 0, 200)).Left.Count);
        }

        [Fact]
        public void BuildWaveforms_SavesBothChannelImagesBesideTheAudio()
        {
            string wav = Tone(200, 0, 200);
            var ws = new WaveformService();
            Assert.False(ws.FilesExist(wav));
            ws.BuildWaveforms(wav);
            Assert.True(ws.FilesExist(wav));
            using (var img = new System.Drawing.Bitmap(ws.GetWaveformPaths(wav)[0]))
                Assert.Equal(new[] { 4, 50 }, new[] { img.Width, img.Height });
        }

        [Fact]
        public void BuildWaveforms_UnreadableFileDrawsNothing()
        {
            string wav = Path.Combine(dir, "notaudio.wav");
            File.WriteAllText(wav, "not a wave file");
            new WaveformService().BuildWaveforms(wav);
            Assert.False(new WaveformService().FilesExist(wav));
        }

        // A button loaded in memory plays its clip from the in mark to the out mark after the delay.
        [Theory]
        [InlineData(100, 300, 50, 24000, 4800)]
        [InlineData(-1, -1, 0, 48000, 0)]
        public void CachedSound_KeepsTheClipBetweenMarksAfterTheDelay(double markIn, double markOut, int delay, int floats, int firstFrame)
        {
            string wav = Wav(500, (t, c) => (float)(t * 48 + 1) / 48000f);
            var info = new AudioInfo(1, wav) { MarkIn_Left = markIn, MarkOut_Left = markOut, Delay = delay };
            float[] data = new CachedSound(info).AudioData;
            int start = delay * 96;
            Assert.Equal(floats, data.Length);
            Assert.All(data.Take(start), x => Assert.Equal(0f, x));
            Assert.Equal((firstFrame + 1) / 48000f, data[start], 6);
        }

        // Files of other rates or channel counts are cached in the mixer's 48 kHz stereo, so a
        // 500 ms tone of 1 kHz stays 500 ms and 1 kHz.
        [Theory]
        [InlineData(44100, 1)]
        [InlineData(44100, 2)]
        [InlineData(48000, 1)]
        public void CachedSound_HoldsTheMixerFormat(int rate, int channels)
        {
            float[] data = new CachedSound(new AudioInfo(1, Tone(500, 0, 500, rate: rate, channels: channels))).AudioData;
            Assert.InRange(data.Length, 47000, 48000);
            float[] left = data.Where((x, i) => i % 2 == 0).ToArray();
            int rises = Enumerable.Range(1, left.Length - 1).Count(i => left[i - 1] < 0 && left[i] >= 0);
            Assert.InRange(rises, 498, 500);
            Assert.Equal(left, data.Where((x, i) => i % 2 == 1));
        }

        // The record window empties its working folder on start, on New and on close.
        [Fact]
        public void DeleteAllFilesInFolder_RemovesFilesButNotSubfolders()
        {
            File.WriteAllText(Path.Combine(dir, "~EW_Working.wav"), "");
            File.WriteAllText(Path.Combine(dir, "~EW_Working_L.bmp"), "");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            Assert.Equal("", new FileService().DeleteAllFilesInFolder(dir));
            Assert.Empty(Directory.GetFiles(dir));
            Assert.True(Directory.Exists(Path.Combine(dir, "sub")));
        }

        // A non-empty reply makes the record window's close report DIRECTORY_NOT_EXIST.
        [Fact]
        public void DeleteAllFilesInFolder_MissingFolderReportsTheError()
        {
            Assert.NotEqual("", new FileService().DeleteAllFilesInFolder(Path.Combine(dir, "missing")));
        }

        // AudioRecordService names each take; the program joins folder and name with a backslash.
        [Fact]
        public void FileExistCheck_CreatesTheFolderAndNumbersTakenNames()
        {
            var fs = new FileService();
            string folder = Path.Combine(dir, "rec");
            Assert.Equal("take", fs.FileExistCheck(folder, "take", "wav"));
            Assert.True(Directory.Exists(folder));
            File.WriteAllText(folder + "\\take.wav", "");
            File.WriteAllText(folder + "\\take(2).wav", "");
            Assert.Equal("take(3)", fs.FileExistCheck(folder, "take", "wav"));
        }
    }

    /// <summary>
    /// Service jobs whose method bodies hold no WPF type. Under Mono a method that names MessageBox or
    /// Application fails to compile whole, so GetBanks, GetPresets, GetSampleButtons and the Save
    /// methods of these services cannot run here.
    /// </summary>
    [Collection("db")]
    public class ProgramDatabaseTests
    {
        // BankService and PresetService are internal to the program.
        private static object Call(string service, string method, params object[] args)
        {
            Type t = typeof(FileService).Assembly.GetType("SamplePlayer.Services." + service, true);
            return t.GetMethod(method).Invoke(Activator.CreateInstance(t, true), args);
        }

        private static void Seed(long bankID, long presetID, long buttonID)
        {
            Assert.True(new BankRepositorySQLite().SaveBank(new Bank { ID = bankID }));
            Assert.True(new PresetRepositorySQLite().SavePreset(new Preset { ID = presetID }, bankID));
            Assert.True(new SampleButtonRepositorySQLite().SaveSampleButton(new SampleButton(presetID) { ID = buttonID }));
            Assert.True(new AudioInfoRepositorySQLite().SaveAudioInfoPackages(new[] { new AudioInfo(buttonID * 10, "a.wav") }, buttonID));
        }

        [Fact]
        public void DeleteBank_RemovesItsPresetsAndTheirButtons()
        {
            Seed(901, 911, 921);
            Seed(901, 912, 922);
            Assert.True((bool)Call("BankServices.BankService", "DeleteBank", 901L));
            Assert.False(new BankRepositorySQLite().BankExists(901));
            Assert.Equal(0, new PresetRepositorySQLite().GetNumberOfPresets(901));
            Assert.Empty(new SampleButtonRepositorySQLite().GetSampleButtons(911));
            Assert.Empty(new SampleButtonRepositorySQLite().GetSampleButtons(912));
            Assert.Empty(new AudioInfoRepositorySQLite().GetAudioInfoPackages(921));
        }

        [Fact]
        public void DeletePreset_RemovesThatPresetWithItsButtonsOnly()
        {
            Seed(930, 931, 941);
            Seed(930, 932, 942);
            var presets = new PresetRepositorySQLite();
            Assert.True((bool)Call("PresetServices.PresetService", "DeletePreset", presets.GetPresetByID(931, 930), 930L));
            Assert.False(presets.PresetExists(931));
            Assert.Empty(new SampleButtonRepositorySQLite().GetSampleButtons(931));
            Assert.True(presets.PresetExists(932));
            Assert.Single(new SampleButtonRepositorySQLite().GetSampleButtons(932));
            Assert.True((bool)Call("BankServices.BankService", "DeleteBank", 930L));
        }

        // MIDI mapping window: note rows saved, then read back as the preset's buttons.
        [Fact]
        public void MIDINoteMap_SavedNotesComeBackAsTheMappedButtons()
        {
            var a = new SampleButton(950) { ID = 951 };
            var b = new SampleButton(950) { ID = 952 };
            var notes = new ObservableCollection<MIDINoteNumber>(Enumerable.Range(0, 128).Select(i => new MIDINoteNumber { Index = i, Number = i }));
            notes[36].SampleButton = a;
            notes[127].SampleButton = b;
            var midi = new MIDIService();
            Assert.True(midi.SaveMIDIMap(notes, 950));

            SampleButton[] map = midi.GetMIDIMap(950, new ObservableCollection<SampleButton> { a, b });
            Assert.Same(a, map[36]);
            Assert.Same(b, map[127]);
            Assert.Equal(126, map.Count(x => x == null));
            Assert.Null(midi.GetMIDIMap(950, new ObservableCollection<SampleButton> { a })[127]);
        }

        // MIDI preset mapping window: program slot i holds the preset for program i + 1.
        [Fact]
        public void MIDIPresetMap_SavedSlotsComeBack()
        {
            var slots = new ObservableCollection<MIDIBankPresetNumber>(Enumerable.Range(0, 128).Select(i => new MIDIBankPresetNumber { Index = i }));
            slots[0].ID_BankPreset = 961;
            slots[127].ID_BankPreset = 962;
            var midi = new MIDIService();
            Assert.True(midi.SaveMIDIMap_Presets(slots, 960));
            long[] map = midi.GetMIDIMap_Presets(960);
            Assert.Equal(new[] { 961L, 962L }, new[] { map[0], map[127] });
            Assert.Equal(126, map.Count(x => x == 0));
        }

        // Soundcard setup selects the saved card among the listed ones by name.
        [Fact]
        public void SelectedSoundcard_IsFoundInTheListByName()
        {
            var service = new SoundcardService();
            Assert.True(service.SaveSelectedSoundcard(new Soundcard { Name = "Card B", DriverType = 1 }));
            var a = new Soundcard { Name = "Card A" };
            var b = new Soundcard { Name = "Card B" };
            Assert.Same(b, service.GetSelectedSoundcard(new ObservableCollection<Soundcard> { a, b }));
            Assert.Equal("", service.GetSelectedSoundcard(new ObservableCollection<Soundcard> { a }).Name);
        }
    }

    /// <summary>
    /// MIDI input as the device reports it. The service is made without its constructor, which
    /// opens the MIDI device, and is handed raw messages as the device would send them.
    /// </summary>
    public class ProgramMIDITests
    {
        // Key release: a note-off with release velocity 0, and the note-on shorthand with
        // velocity 0, each ask the button panel to stop the mapped pad.
        [Fact]
        public void NoteOffWithVelocityZero_AsksToStopTheMappedPad()
        {
            var service = (MIDIMonitoringService)FormatterServices.GetUninitializedObject(typeof(MIDIMonitoringService));
            var map = new SampleButton[128];
            map[60] = new SampleButton(970) { ID = 971, Channel = 0 };
            typeof(MIDIMonitoringService).GetField("_midiMap", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, map);
            MethodInfo received = typeof(MIDIMonitoringService).GetMethod("MIDIIn_MessageReceived", BindingFlags.NonPublic | BindingFlags.Instance);

            var stops = new List<SampleButton>();
            var recipient = new object();
            Messenger.Default.Register<object>(recipient, true, m =>
            {
                if (m.GetType().Name == "MIDINoteOffRequestReceivedMessage")
                    stops.Add((SampleButton)m.GetType().GetProperty("SampleButton").GetValue(m));
            });
            try
            {
                // Status byte, then note 60, then velocity 0; channel 1.
                received.Invoke(service, new object[] { null, new MidiInMessageEventArgs(0x80 | 60 << 8, 0) });
                received.Invoke(service, new object[] { null, new MidiInMessageEventArgs(0x90 | 60 << 8, 0) });
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }
            Assert.Equal(new[] { map[60], map[60] }, stops);
        }
    }
}
