/*
 * Adds Offset to an int on its way to the view and takes it off again on the way back. The setup
 * windows use it where a stored number and what the view shows differ by a fixed step: a command
 * or MIDI event type stored as its enum value (Unknown = 0 is left out of the pick list, so value
 * 1 is list index 0, Offset -1), and 0-based preset and button numbers shown 1-based (Offset 1).
 * Declared inline in the bindings, so no resource is needed.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SamplePlayer.Windows
{
    public class IntOffsetConverter : IValueConverter
    {
        public int Offset { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int i)
            {
                return i + Offset;
            }
            return Binding.DoNothing;
        }

        /// <summary>
        /// A list with nothing selected gives -1; that is not passed back, so the stored value
        /// stays as it was.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int i && i >= 0)
            {
                return i - Offset;
            }
            return Binding.DoNothing;
        }
    }
}
