using System.Linq;
using EW;
using Xunit;

namespace Tests
{
    public class EnumsTests
    {
        [Fact]
        public void DriverTypeAndMonoPolyChoices_RoundTripThroughDescriptions()
        {
            // SoundcardSetupViewModel and PresetSetupViewModel show the stored int as its description,
            // offer these fixed lists, and turn the chosen text back into the int they store.
            foreach (var (text, value) in new[] { ("ASIO", 2), ("Windows Wave", 1) })
            {
                Assert.Equal(value, (int)Enums.GetValueFromDescription<Enums.SOUNDCARD_DRIVER_TYPE>(text));
                Assert.Equal(text, Enums.GetEnumDescription((Enums.SOUNDCARD_DRIVER_TYPE)value));
            }
            foreach (var (text, value) in new[] { ("Mono", 1), ("Poly", 2) })
            {
                Assert.Equal(value, (int)Enums.GetValueFromDescription<Enums.PRESET_MONO_POLY_MODE>(text));
                Assert.Equal(text, Enums.GetEnumDescription((Enums.PRESET_MONO_POLY_MODE)value));
            }
        }

        [Fact]
        public void EnumToModel_SkipsUnknownAndIndexesByStoredValue()
        {
            // SampleButtonSetupViewModel picks the entry whose Index equals the stored PlayMode / Loop.
            Assert.Equal(new[] { "1 Play To End", "2 Toggle - Play / Stop" },
                Enums.EnumToModel<Enums.PLAY_MODE>().Select(m => m.Index + " " + m.Description));
            Assert.Equal(new[] { "1 Off", "2 On", "3 Count" },
                Enums.EnumToModel<Enums.LOOP_MODE>().Select(m => m.Index + " " + m.Description));
        }

        [Fact]
        public void GetEnumDescriptions_ListsCommandsWithoutUnknown()
        {
            Assert.Equal(new[] { "Play", "Stop", "Stop All" }, Enums.GetEnumDescriptions<Enums.SAMPLE_BUTTON_COMMAND>());
        }
    }
}
