/*
 * Maps enum members to display text taken from their Description attributes and back again, and
 * wraps members as bindable EnumModel items for list controls. GetEnumDescription is the core
 * lookup. GetEnumDescriptions and EnumToModel call it once for each value of an enum type.
 * GetValueFromDescription walks the enum's fields the other way, from text to value. The nested
 * enums hold the audio, MIDI, clipboard, file-save and sample-button states, and their explicit
 * aliases repeat the Description of the member they equal.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;

using GalaSoft.MvvmLight;

namespace EW
{
    /// <summary>
    /// Display text and list position for one enum member. Each setter stores the value and then
    /// raises PropertyChanged, even when the value is unchanged.
    /// </summary>
    public class EnumModel : ObservableObject
    {
        string description;
        int index;

        /// <summary>
        /// A fresh model reads as "Unknown" at index 0 until both properties are set, as
        /// EnumToModel does through an object initializer.
        /// </summary>
        public EnumModel()
        {
            this.description = "Unknown";
            this.index = 0;
        }

        public string Description { 
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
                // The expression form names the property without a string literal, so renaming the
                // property keeps the notification name in step.
                RaisePropertyChanged( () => Description );
            }
        }
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
                RaisePropertyChanged(() => Index);
            }
        }
    }

    public class Enums
    {
        public Enums()
        {
        }

        /// <summary>
        /// Reads the Description attribute from the enum field whose name equals value.ToString(),
        /// and falls back to that name when the field has none. The value must be a named member: a
        /// bare number such as (PLAY_MODE)7 formats as "7", has no field to read, and the call then
        /// throws.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                // Only the first attribute counts, and inherit is false. For example,
                // PLAY_MODE.PLAY_TO_END gives "Play To End", while DUAL_MONO_MODE members carry no
                // attribute and return their names.
                return attributes[0].Description;
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Lists the display text of every value of T in Enum.GetValues order. T is unconstrained,
        /// so a non-enum T makes Enum.GetValues throw.
        /// </summary>
        public static ObservableCollection<string> GetEnumDescriptions<T>()
        {
            var descriptions = new ObservableCollection<string>();

            foreach (var value in Enum.GetValues(typeof(T)))
            {
                var description = GetEnumDescription((Enum)value);

                // The filter compares text, not value, and the match is exact. LOOP_MODE.UNKNOWN
                // is dropped, so LOOP_MODE gives Off, On, Count.
                if (description != "Unknown")
                {
                    descriptions.Add(description);
                }
            }

            return descriptions;
        }

        /// <summary>
        /// Gets the value of an Enum, with the matching description(or EnumName if no Description) or throw error if not found.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="description"></param>
        /// <returns></returns>
        public static T GetValueFromDescription<T>(string description)
        {
            // A field that has a Description is never matched by its name, so "Stereo" finds
            // CHANNEL_MODE.STEREO but "STEREO" does not. The comparison is ordinal and
            // case-sensitive.
            var type = typeof(T);
            if (!type.IsEnum)
            {
                throw new InvalidOperationException();
            }

            // An alias shares its target's value, so the same number comes back whichever of the
            // two matches first. "Mono (L Only)" yields 2 for CHANNEL_MODE through
            // MONO_L_TO_STEREO or LEFT, and "FL" yields 1 for DUAL_MONO_MODE by name.
            foreach (var field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
                else
                {
                    if (field.Name == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
            }

            // Reached only when no field matches. The second argument is the parameter name that
            // the ArgumentException reports.
            throw new ArgumentException("Not found.", "description");
        }

        /// <summary>
        /// Wraps each value of T as an EnumModel whose Index is its position in Enum.GetValues
        /// order, not its numeric value. The entry at position 0 is left out of the result.
        /// </summary>
        public static ObservableCollection<EnumModel> EnumToModel<T>()
        {
            var enumModels = new ObservableCollection<EnumModel>();

            var enumVals = Enum.GetValues(typeof(T));
            // The counter still advances past the skipped first entry, so indices start at 1.
            // LOOP_MODE yields Off/1, On/2, Count/3, which match the numeric values only because
            // that enum runs 0 to 3 without gaps.
            int i = 0;

            foreach (var value in enumVals)
            {
                var enumModel = new EnumModel
                {
                    Description = GetEnumDescription((Enum)value),
                    Index = i
                };

                //skip unknown
                if (i > 0)
                {
                    enumModels.Add(enumModel);
                }

                i++;
            }
            return enumModels;
        }


        public enum CHANNEL_MODE : int
        {
            [Description("Stereo")]
            STEREO,
            [Description("Mono (L + R)")]
            MONO_L_PLUS_R,
            [Description("Mono (L Only)")]
            MONO_L_TO_STEREO,
            [Description("Mono (R Only)")]
            MONO_R_TO_STEREO,
            [Description("Stereo")]
            MONO_OR_STEREO = STEREO,
            /// <summary>
            /// Implicit values count on from the member just before. MONO_OR_STEREO is 0, so
            /// DUAL_MONO takes 1, the same number as MONO_L_PLUS_R.
            /// </summary>
            [Description("Dual Mono")]
            DUAL_MONO,
            [Description("Mono (L + R)")]
            MID = MONO_L_PLUS_R,
            [Description("Mono (L Only)")]
            LEFT = MONO_L_TO_STEREO,
            [Description("Mono (R Only)")]
            RIGHT = MONO_R_TO_STEREO
        };

        /// <summary>
        /// The distinct values run from UNKNOWN at 0 to BANK at 5. UNKNOWN is the first value, so
        /// EnumToModel leaves it out and GetEnumDescriptions drops it by its text.
        /// </summary>
        public enum CLIPBOARD_TYPE : int
        {
            [Description("Unknown")]
            UNKNOWN,
            [Description("Sample Button")]
            SAMPLE_BUTTON_SINGLE,
            [Description("List of Sample Buttons")]
            SAMPLE_BUTTON_LIST,
            [Description("Row of Sample Buttons")]
            SAMPLE_BUTTON_ROW,
            [Description("All Sample Buttons in Preset")]
            SAMPLE_BUTTON_ALL,
            [Description("Bank")]
            BANK,
            [Description("Sample Button")]
            SAMPLE = SAMPLE_BUTTON_SINGLE,
            [Description("Sample Button")]
            SAMPLE_BUTTON = SAMPLE_BUTTON_SINGLE,
            [Description("Sample Button")]
            SAMPLEBUTTON = SAMPLE_BUTTON_SINGLE,
            [Description("Row of Sample Buttons")]
            GROUP = SAMPLE_BUTTON_ROW,
            [Description("Row of Sample Buttons")]
            ROW = SAMPLE_BUTTON_ROW,
            [Description("All Sample Buttons in Preset")]
            PAGE = SAMPLE_BUTTON_ALL,
            [Description("All Sample Buttons in Preset")]
            PRESET = SAMPLE_BUTTON_ALL
        }

        /// <summary>
        /// No member has a Description, so GetEnumDescription returns member names and
        /// GetValueFromDescription matches names. STEREO takes 3, and the aliases reuse 0, 1 and 2.
        /// </summary>
        public enum DUAL_MONO_MODE : int
        {
            DUAL_MONO_NONE,
            DUAL_MONO_LEFT,
            DUAL_MONO_RIGHT,
            STEREO,
            LEFT_RIGHT = DUAL_MONO_NONE,
            COPY_L = DUAL_MONO_LEFT,
            FL = DUAL_MONO_LEFT,
            FR = DUAL_MONO_RIGHT
        }

        public enum FILE_SAVE_RESULT : int
        {
            [Description("Success")]
            SUCCESS,
            [Description("Yes")]
            USER_YES,
            [Description("Cancel")]
            USER_CANCEL,
            [Description("No")]
            USER_NO,
            /// <summary>
            /// The error codes start at 100, so DIRECTORY_NOT_EXIST is 101 and
            /// DATABASE_WRITE_FAILED is 102. This keeps them apart from the outcomes 0 to 3.
            /// </summary>
            [Description("Error")]
            ERROR = 100,
            [Description("Directory Not Found")]
            DIRECTORY_NOT_EXIST,
            [Description("Database Write Failed")]
            DATABASE_WRITE_FAILED,
            [Description("Success")]
            OK = SUCCESS,
            [Description("Success")]
            SUCCEED = SUCCESS,
            [Description("Cancel")]
            CANCELED = USER_CANCEL,
            /// <summary>
            /// A duplicate file reports the same value, 2, and the same text, "Cancel", as a user
            /// cancel.
            /// </summary>
            [Description("Cancel")]
            DUPLICATE_FILE = USER_CANCEL
        };
        public enum LOOP_MODE : int
        {
            [Description("Unknown")]
            UNKNOWN,
            [Description("Off")]
            OFF,
            [Description("On")]
            ON,
            [Description("Count")]
            LOOP_COUNT
        }

        public enum MIDI_DEVICE_TYPE : int
        {
            [Description("Unknown")]
            UNKNOWN,
            [Description("MIDI In")]
            MIDI_IN,
            [Description("MIDI Out")]
            MIDI_OUT,
        };

        public enum MIDI_TRANSMIT_TYPE : int
        {
            [Description("Unknown")]
            UNKNOWN,
            [Description("NoteOn")]
            NOTE_ON,
            [Description("NoteOff")]
            NOTE_OFF,
            [Description("ProgramChange")]
            PROGRAM_CHANGE,
            [Description("ControlChange:BankSelectMSB")]
            CONTROL_CHANGE_BANK_SELECT_MSB,
            [Description("ControlChange:BankSelectLSB")]
            CONTROL_CHANGE_BANK_SELECT_LSB
        }


        public enum PLAY_MODE : int
        {
            [Description("Unknown")]
            UNKNOWN,
            [Description("Play To End")]
            PLAY_TO_END,
            [Description("Toggle - Play / Stop")]
            TOGGLE_PLAY_STOP
        };

        public enum PRESET_MONO_POLY_MODE : int
        {
            [Description("Unknown")]
            UNKNOWN,
            [Description("Mono")]
            MONO,
            [Description("Poly")]
            POLY
        };

        public enum RECORD_TYPE : int
        {
            /// <summary>
            /// The empty description is not "Unknown", so GetEnumDescriptions keeps an empty entry
            /// for None. EnumToModel still skips None as the first value, and
            /// GetValueFromDescription("") returns None.
            /// </summary>
            [Description("")]
            None,
            [Description("New Record")]
            New,
            [Description("Append Record")]
            Append,
            [Description("Source")]
            SOURCE,
            [Description("Source")]
            ALL_AUDIO = SOURCE
        }

        public enum SAMPLE_BUTTON_COMMAND : int
        {
            [Description("Unknown")]
            UNKNOWN,
            [Description("Play")]
            PLAY,
            [Description("Stop")]
            STOP,
            [Description("Stop All")]
            STOP_ALL,
        };

        public enum SAMPLE_BUTTON_STATUS : int
        {
            [Description("Unknown")]
            UNKNOWN,
            [Description("Start Playing")]
            START_PLAYING,
            [Description("Is Playing")]
            IS_PLAYING,
            [Description("Not Played")]
            NOT_PLAYED,
            [Description("Finished Playing")]
            COMPLETE,
            [Description("Standby")]
            STANDBY
        };

        public enum SOUNDCARD_DRIVER_TYPE : int
        {
            /// <summary>
            /// This is the same empty-text placeholder as RECORD_TYPE.None, with the same effect on
            /// the three list and lookup methods.
            /// </summary>
            [Description("")]
            None,
            [Description("Windows Wave")]
            WINDOWS_WAVE,
            [Description("ASIO")]
            ASIO,
            /// <summary>
            /// WASAPI equals WINDOWS_WAVE, which is 1, so both read as "Windows Wave" and that text
            /// maps back to 1.
            /// </summary>
            [Description("Windows Wave")]
            WASAPI = WINDOWS_WAVE
        };
    }
}
