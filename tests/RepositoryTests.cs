/*
 * Runs each SQLite repository of the DAL against one database shared through the "db" xunit
 * collection and DbFixture. Most tests save a model, save it again to show that the second save
 * updates instead of adding a row, read it back and compare it field by field, then delete it.
 * DbFixture.Scalar runs raw SQL to count the rows left behind. The last test runs a list of
 * repository calls and, after each one, counts this process's open handles on the database file
 * through /proc/self/fd. Because all tests share state, each one uses its own ID range (101, 201,
 * 300, 400…) or a table that holds a single row.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using DAL;
using Models;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test per DAL job, called the way the services of SamplePlayer call the repositories,
    /// and one that no call leaves the database file open.
    /// All share one database, so each test keeps to its own IDs or its own table.
    /// </summary>
    [Collection("db")]
    public class RepositoryTests
    {
        /// <summary>
        /// The fixture comes from the "db" collection. Only its Created flag is read here;
        /// everything else goes through DbFixture's static members.
        /// </summary>
        private readonly DbFixture db;
        public RepositoryTests(DbFixture db) { this.db = db; }

        [Fact]
        public void CreateTables_MakesEveryTableAndRunsAgainOnAnExistingFile()
        {
            Assert.True(db.Created);
            // A second CreateTables call on a file that already has its tables must still return
            // true.
            Assert.True(new SQLiteDBCreateService().CreateTables());
            // The name list holds 13 entries, so a count of 13 shows every expected table exists.
            // The expected value is 13L because Scalar returns the count as a boxed 64-bit
            // integer, and boxed int 13 would not equal it.
            Assert.Equal(13L, DbFixture.Scalar("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name IN ('appSettings', "
                + "'applicationPreferences', 'authenticationInfo', 'banks', 'presets', 'sampleButtons', 'audioInfoPackages', "
                + "'midiTransmitInfoPackages', 'commandInfoPackages', 'presetMaps', 'sampleButtonMaps', 'soundcards', 'midiConfigInfoPackages')"));
        }

        [Fact]
        public void Bank_InsertUpdateReadDelete()
        {
            var repo = new BankRepositorySQLite();
            var bank = new Bank { ID = 101, CustomName = "Live", BankNumber = 3, BankNumber_LSB = 4, BankNumber_MSB = 5, MIDIChannel = 6, MIDIValue = 7 };
            // The first save inserts the bank with ID 101. The second save, with the same ID, must
            // update that row.
            Assert.True(repo.SaveBank(bank));
            bank.CustomName = "Studio";
            Assert.True(repo.SaveBank(bank));

            // A count of 1 after two saves shows the update did not add a second row.
            Assert.Equal(1, repo.GetNumberOfBanks());
            Bank got = repo.GetBanks().Single();
            // Equal compares boxed values, so the types must match as well as the numbers: the ID
            // is read back as long (101L) and the other numbers as int.
            Assert.Equal(new object[] { 101L, "Studio", 3, 4, 5, 6, 7 },
                new object[] { got.ID, got.CustomName, got.BankNumber, got.BankNumber_LSB, got.BankNumber_MSB, got.MIDIChannel, got.MIDIValue });
            Assert.Equal("Studio", repo.GetBankByID(101).CustomName);

            Assert.True(repo.DeleteBank(101));
            Assert.False(repo.BankExists(101));
        }

        [Fact]
        public void Preset_InsertUpdateReadDelete()
        {
            var repo = new PresetRepositorySQLite();
            var a = new Preset { ID = 201, CustomName = "A", MIDIChannel = 2, MIDIProgramNumber = 9, Mode_MonoPoly = 1, PresetNumber = 4 };
            var b = new Preset { ID = 202, CustomName = "B" };
            // The presets belong to bank 200. Preset b sets only ID and name, so its other fields
            // go in with their defaults.
            Assert.True(repo.SavePresets(new ObservableCollection<Preset> { a, b }, 200));
            a.CustomName = "A2";
            Assert.True(repo.SavePreset(a, 200));

            Assert.Equal(2, repo.GetNumberOfPresets(200));
            Preset got = repo.GetPresetByID(201, 200);
            // BankID comes back as 200 from the bank argument of the save, not from the model,
            // which never set it.
            Assert.Equal(new object[] { 201L, 200L, "A2", 2, 9, 1, 4 },
                new object[] { got.ID, got.BankID, got.CustomName, got.MIDIChannel, got.MIDIProgramNumber, got.Mode_MonoPoly, got.PresetNumber });
            // The query gives no guaranteed order, so the IDs are sorted before the comparison.
            Assert.Equal(new[] { 201L, 202L }, repo.GetPresets(200).Select(p => p.ID).OrderBy(x => x));

            Assert.True(repo.DeletePreset(b, 200));
            Assert.False(repo.PresetExists(202));
            // DeletePreset removed only 202. DeletePresets then removes every preset left in bank
            // 200, so the count drops to zero.
            Assert.True(repo.DeletePresets(200));
            Assert.Equal(0, repo.GetNumberOfPresets(200));
        }

        [Fact]
        public void SampleButton_WithAudioInfos_SaveReadResaveDelete()
        {
            var repo = new SampleButtonRepositorySQLite();
            var aiRepo = new AudioInfoRepositorySQLite();
            // The constructor argument 300 becomes the PresetID, as the read-back shows.
            var sb = new SampleButton(300) { ID = 301, CustomName = "Kick", PanelColumn = 2, PanelRow = 1, Offset = 0.5, PlayDuration = 1.5, Volume = 0.5f, IsMono = true, LoopX = 3, Status = 4 };
            var a = new AudioInfo(311, "kick.wav") { Index = 0, Delay = 20, MarkIn_Left = 0.25, MarkOut_Duration_Right = 2.5, Pan = -0.5f, Pitch = 1.25f, Volume = 0.75f, IsMono = true, PlayDuration = 3 };
            var b = new AudioInfo(312, "snare.wav") { Index = 1 };
            Assert.True(repo.SaveSampleButton(sb));
            Assert.True(aiRepo.SaveAudioInfoPackages(new[] { a, b }, sb.ID));

            // The button is found by its panel position (column 2, row 1) within preset 300.
            SampleButton got = repo.GetSampleButtonByPresetLocation(2, 1, 300);
            // The last six values (60, true, "SteelBlue", 2, 1, -1) were not set in the
            // initializer. They are what the save and read round trip gives for unset fields.
            Assert.Equal(new object[] { 301L, 300L, "Kick", 0.5, 1.5, 0.5f, true, 3, 4, 60, true, "SteelBlue", 2, 1, -1 },
                new object[] { got.ID, got.PresetID, got.CustomName, got.Offset, got.PlayDuration, got.Volume, got.IsMono, got.LoopX, got.Status,
                    got.MIDIBaseNoteNumber, got.ConstantPitch, got.ButtonColor, got.PlayMode, got.Loop, got.KeyPressed });
            AudioInfo ga = aiRepo.GetAudioInfoPackages(301).Single(x => x.ID == 311);
            // PlayDuration reads back as a double, so the expected value is 3.0 even though 3 was
            // assigned.
            Assert.Equal(new object[] { 301L, "kick.wav", 0, 20, 0.25, 2.5, -0.5f, 1.25f, 0.75f, true, 3.0 },
                new object[] { ga.SampleButtonID, ga.SampleFileLocation, ga.Index, ga.Delay, ga.MarkIn_Left, ga.MarkOut_Duration_Right, ga.Pan, ga.Pitch, ga.Volume, ga.IsMono, ga.PlayDuration });

            // Saving again updates the button and the kept audio info and drops the one left out.
            sb.CustomName = "Kick 2";
            a.MarkOut_Duration_Right = 4;
            Assert.True(repo.SaveSampleButton(sb));
            Assert.True(aiRepo.SaveAudioInfoPackages(new[] { a }, sb.ID));
            Assert.Equal("Kick 2", repo.GetSampleButtonByID(301, 300).CustomName);
            // Single both checks the update to 4 and shows that audio info 312, left out of the
            // second save, was removed.
            Assert.Equal(4, aiRepo.GetAudioInfoPackages(301).Single().MarkOut_Duration_Right);

            Assert.True(repo.DeleteSampleButton(301));
            Assert.Empty(repo.GetSampleButtons(300));
            // Deleting the button also deletes its audio infos, so nothing remains under ID 301.
            Assert.Empty(aiRepo.GetAudioInfoPackages(301));
        }

        [Fact]
        public void CommandsAndTransmitPackages_SaveReadResaveDeleteWithPreset()
        {
            var cmdRepo = new SampleButtonCommandInfoRepositorySQLite();
            var txRepo = new MIDITransmitInfoRepositorySQLite();
            // The owning button 401, in preset 400, is stored first, and the packages below are
            // saved under its ID.
            Assert.True(new SampleButtonRepositorySQLite().SaveSampleButton(new SampleButton(400) { ID = 401 }));
            // No button has ID 499. The child link is stored and read back as a plain number.
            var c1 = new SampleButtonCommandInfo { ID = 411, ChildSampleButtonID = 499, Command = 2, Index = 0 };
            var c2 = new SampleButtonCommandInfo { ID = 412, Index = 1 };
            var t1 = new MIDITransmitPackage { ID = 421, Index = 0, Channel = 3, Number = 61, Velocity = 90, Volume = 80, TransmitEventType = 3 };
            var t2 = new MIDITransmitPackage { ID = 422, Index = 1 };
            Assert.True(cmdRepo.SaveSampleButtonCommandInfoPackages(new[] { c1, c2 }, 401));
            Assert.True(txRepo.SaveMIDITransmitInfoPackages(new[] { t1, t2 }, 401));

            c1.Command = 3;
            t1.Number = 62;
            // Saving a shorter list replaces the stored set: c2 and t2 are dropped and the changed
            // c1 and t1 are updated.
            Assert.True(cmdRepo.SaveSampleButtonCommandInfoPackages(new[] { c1 }, 401));
            Assert.True(txRepo.SaveMIDITransmitInfoPackages(new[] { t1 }, 401));
            SampleButtonCommandInfo gc = cmdRepo.GetSampleButtonCommandInfoPackages(401).Single();
            // SampleButtonID reads back as 401 from the save argument. ChildSampleButtonID keeps
            // the 499 set on the model.
            Assert.Equal(new object[] { 411L, 401L, 499L, 3, 0 }, new object[] { gc.ID, gc.SampleButtonID, gc.ChildSampleButtonID, gc.Command, gc.Index });
            MIDITransmitPackage gt = txRepo.GetMIDITransmitInfoPackages(401).Single();
            Assert.Equal(new object[] { 421L, 401L, 0, 3, 62, 90, 80, 3 },
                new object[] { gt.ID, gt.SampleButtonID, gt.Index, gt.Channel, gt.Number, gt.Velocity, gt.Volume, gt.TransmitEventType });

            // Deleting every button of preset 400 also clears the commands and transmit packages
            // of button 401.
            Assert.True(new SampleButtonRepositorySQLite().DeleteSampleButtons(400));
            Assert.Empty(cmdRepo.GetSampleButtonCommandInfoPackages(401));
            Assert.Empty(txRepo.GetMIDITransmitInfoPackages(401));
        }

        [Fact]
        public void MIDIConfig_InAndOut_SaveAndResave()
        {
            var repo = new MIDIRepositorySQLite();
            Assert.True(repo.SaveMIDIConfig(new MIDIConfig { Type = 1, Name = "Keys", Channel = 2, Increment = 3, Decrement = 4 }));
            Assert.True(repo.SaveMIDIConfig(new MIDIConfig { Type = 2, Name = "Synth", Channel = 5 }));
            // This is a second config of Type 1, so it replaces "Keys" instead of adding a row.
            Assert.True(repo.SaveMIDIConfig(new MIDIConfig { Type = 1, Name = "Pads", Channel = 7, Increment = 8, Decrement = 9 }));

            MIDIConfig cin = repo.GetMIDIConfig_In();
            // GetMIDIConfig_In returns the Type 1 row, and the values are those of the last save
            // ("Pads").
            Assert.Equal(new object[] { 1, "Pads", 7, 8, 9 }, new object[] { cin.Type, cin.Name, cin.Channel, cin.Increment, cin.Decrement });
            Assert.Equal("Synth", repo.GetMIDIConfig_Out().Name);
            // Two rows remain, one per Type, after three saves.
            Assert.Equal(2L, DbFixture.Scalar("SELECT COUNT(*) FROM midiConfigInfoPackages"));
        }

        [Fact]
        public void PresetMap_SaveOverExisting()
        {
            var repo = new MIDIMapPresetRepositorySQLite();
            // The map holds one ID for each index from 0 to 127. Zero entries are saved too, so
            // every index gets its own row.
            var ids = new long[128];
            ids[0] = 501;
            Assert.True(repo.SaveMIDIPresetMaps(ids, 500));
            ids[0] = 502;
            ids[127] = 503;
            Assert.True(repo.SaveMIDIPresetMaps(ids, 500));
            // The read returns the whole 128-entry array in index order, with slots 0 and 127
            // holding the second save's values.
            Assert.Equal(ids, repo.GetMIDIPresetMaps(500));

            // Saving one slot over an existing row updates it and leaves the database writable.
            Assert.Equal(504L, repo.SaveMIDIPresetMap(5, 504, 500)[5]);
            // SaveMIDIPresetMap returns the full array, and index 5 holds 504. Bank 500 still has
            // 128 rows, so the single-slot save updated an existing row.
            Assert.Equal(128L, DbFixture.Scalar("SELECT COUNT(*) FROM presetMaps WHERE bank_id = 500"));
            Assert.True(repo.SaveMIDIPresetMaps(ids, 500));
        }

        [Fact]
        public void SampleButtonMap_SaveOverExisting()
        {
            var repo = new MIDIMapSampleButtonRepositorySQLite();
            // This is the same pattern as the preset maps, but keyed by preset 600 and using slots
            // 60 to 62.
            var ids = new long[128];
            ids[60] = 601;
            Assert.True(repo.SaveMIDISampleButtonMaps(ids, 600));
            ids[60] = 602;
            ids[61] = 603;
            Assert.True(repo.SaveMIDISampleButtonMaps(ids, 600));
            Assert.Equal(ids, repo.GetMIDISampleButtonMaps(600));

            Assert.Equal(604L, repo.SaveMIDISampleButtonMap(62, 604, 600)[62]);
            // Still 128 rows for preset 600: the single-slot save at index 62 replaced a row and
            // added none.
            Assert.Equal(128L, DbFixture.Scalar("SELECT COUNT(*) FROM sampleButtonMaps WHERE preset_id = 600"));
            Assert.True(repo.SaveMIDISampleButtonMaps(ids, 600));
        }

        [Fact]
        public void AppSettings_NewSettingsSaveOnANewDatabase()
        {
            var repo = new AppSettingsRepositorySQLite();
            var settings = new AppSettings { LastUsed_SelectedBank = 701, LastUsed_SelectedPreset = 702, LastUsed_SelectedCaptureDriverType = 2,
                LastUsed_SortByName_Preset = true, IgnoreMIDIBankChange = true, RecordBufferSize = 4096 };
            // On a database with no settings row yet, the save must insert one.
            Assert.True(repo.SaveAppSettings(settings));

            AppSettings got = repo.GetAppSettings();
            // Booleans that were not set read back false, and strings that were not set read back
            // as empty strings.
            Assert.Equal(new object[] { 701L, 702L, 2, false, true, false, true, 4096L, "", "", "" },
                new object[] { got.LastUsed_SelectedBank, got.LastUsed_SelectedPreset, got.LastUsed_SelectedCaptureDriverType, got.LastUsed_SortByName_Bank,
                    got.LastUsed_SortByName_Preset, got.LastUsed_SortByName_SampleButtons, got.IgnoreMIDIBankChange, got.RecordBufferSize,
                    got.LastUsed_SelectedCaptureDevice, got.LastUsed_Audio_OpenLocation, got.LastUsed_Audio_SaveLocation });
        }

        [Fact]
        public void ApplicationPreferences_InsertThenUpdate()
        {
            var repo = new ApplicationPreferencesRepositorySQLite();
            Assert.True(repo.SaveApplicationPreferences(new ApplicationPreferences { BankInc = 1, BankDec = 2, PresetInc = 3, PresetDec = 4 }));
            // The first save inserted the row, and the read shows its BankDec of 2.
            Assert.Equal(2, repo.GetApplicationPreferences().BankDec);
            Assert.True(repo.SaveApplicationPreferences(new ApplicationPreferences { BankInc = 5, BankDec = 6, PresetInc = 7, PresetDec = 8 }));

            ApplicationPreferences got = repo.GetApplicationPreferences();
            // After the second save, all four values are the new ones, so the row was replaced.
            Assert.Equal(new[] { 5, 6, 7, 8 }, new[] { got.BankInc, got.BankDec, got.PresetInc, got.PresetDec });
        }

        [Fact]
        public void Soundcard_SavedChoiceReplacesThePrevious()
        {
            var repo = new SoundcardRepositorySQLite();
            Assert.True(repo.SaveSelectedSoundcard(new Soundcard { Name = "Old", DriverType = 1, MMDeviceID = "{old}" }));
            Assert.True(repo.SaveSelectedSoundcard(new Soundcard { Name = "ASIO4ALL", DriverType = 2, MMDeviceID = "{new}" }));

            Soundcard got = repo.GetSelectedSoundcard();
            Assert.Equal(new object[] { "ASIO4ALL", 2, "{new}" }, new object[] { got.Name, got.DriverType, got.MMDeviceID });
            // Two saves leave one row, so the selected soundcard is a single record that each save
            // overwrites.
            Assert.Equal(1L, DbFixture.Scalar("SELECT COUNT(*) FROM soundcards"));
        }

        [Fact]
        public void AuthenticationInfo_SavedInfoReplacesThePrevious()
        {
            var repo = new AuthenticationRepositorySQLite();
            Assert.True(repo.SaveAuthenticationInfo(new AuthenticationInfo { SerialNumber = "S1", RegistrationKey = "K1" }));
            Assert.True(repo.SaveAuthenticationInfo(new AuthenticationInfo { SerialNumber = "S2", RegistrationKey = "K2" }));

            AuthenticationInfo got = repo.GetAuthenticationInfo();
            Assert.Equal(new[] { "S2", "K2" }, new[] { got.SerialNumber, got.RegistrationKey });
            // As with the soundcard, authentication info is a single row and the second save
            // overwrote the first.
            Assert.Equal(1L, DbFixture.Scalar("SELECT COUNT(*) FROM authenticationInfo"));
        }

        [Fact]
        public void Repositories_LeaveNoHandleOnTheDatabaseFileAfterACall()
        {
            // Each call is paired with a name, which appears in the failure message when that call
            // leaves the file open. Several entries hit edge paths, such as saving an empty audio
            // info list or reading IDs that were never stored.
            var calls = new (string Name, Action Call)[]
            {
                ("app settings", () => { var r = new AppSettingsRepositorySQLite(); r.SaveAppSettings(r.GetAppSettings()); }),
                ("soundcard", () => { var r = new SoundcardRepositorySQLite(); r.SaveSelectedSoundcard(new Soundcard { Name = "Card", DriverType = 1, MMDeviceID = "{card}" }); r.GetSelectedSoundcard(); }),
                ("audio infos", () => { var r = new AudioInfoRepositorySQLite(); r.SaveAudioInfoPackages(new[] { new AudioInfo(811, "a.wav") }, 801); r.SaveAudioInfoPackages(new AudioInfo[0], 801); }),
                ("bank by ID", () => new BankRepositorySQLite().GetBankByID(821)),
                ("preset maps", () => { var r = new MIDIMapPresetRepositorySQLite(); r.SaveMIDIPresetMaps(new long[128], 830); r.SaveMIDIPresetMap(1, 831, 830); }),
                ("sample button maps", () => { var r = new MIDIMapSampleButtonRepositorySQLite(); r.SaveMIDISampleButtonMaps(new long[128], 840); r.SaveMIDISampleButtonMap(1, 841, 840); }),
                ("MIDI config", () => new MIDIRepositorySQLite().GetMIDIConfig_In()),
                ("commands", () => new SampleButtonCommandInfoRepositorySQLite().GetSampleButtonCommandInfoPackages(851)),
                ("sample buttons", () => { var r = new SampleButtonRepositorySQLite(); r.SaveSampleButton(new SampleButton(860) { ID = 861 }); r.GetSampleButtons(860); r.DeleteSampleButton(861); }),
                ("presets", () => new PresetRepositorySQLite().DeletePresets(870)),
            };

            // Handles left by earlier tests go with the collector; each call must then add none.
            GC.Collect();
            // The wait lets finalizers of earlier connections release their handles before the
            // baseline count is taken.
            GC.WaitForPendingFinalizers();
            // The count is compared with this baseline, not with zero, so handles the fixture
            // itself holds do not fail the test.
            int before = OpenDatabaseHandles();
            foreach (var (name, call) in calls)
            {
                // Calls run one at a time, each checked right after it returns, so a leak is
                // traced to the call that caused it.
                call();
                Assert.True(OpenDatabaseHandles() == before, name + " left the database file open");
            }
        }

        /// <summary>
        /// libc readlink writes the link target into the buffer without a terminating zero and
        /// returns the byte count, or -1 on failure.
        /// </summary>
        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>This process's open handles on the database file, from the links in /proc/self/fd (Linux).</summary>
        private static int OpenDatabaseHandles()
        {
            // One buffer is reused for every descriptor. A target longer than 4096 bytes would be
            // cut short and fail to match.
            var buffer = new byte[4096];
            // Each entry in /proc/self/fd is a link named after an open descriptor, and its target
            // is the file it refers to.
            return Directory.GetFiles("/proc/self/fd").Count(fd =>
            {
                int length = readlink(fd, buffer, buffer.Length);
                // The target must equal DbPath exactly, so DbPath has to be the absolute path as
                // the kernel reports it. A length of -1, for example from a descriptor closed
                // after the listing, counts as no match.
                return length > 0 && Encoding.UTF8.GetString(buffer, 0, length) == DbFixture.DbPath;
            });
        }
    }
}
