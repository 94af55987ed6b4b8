/*
 * The arguments of Fader_Vertical's ValueChanged event: the fader's tag, ASX flag, volume handle
 * and channel at the moment it was moved, and its new value.
 */
using System;
using System.Windows;

namespace SamplePlayer.Args
{
    public class FaderRoutedEventArgs : RoutedEventArgs
    {
        public FaderRoutedEventArgs(RoutedEvent routedEvent, int tag, bool isASX, IntPtr hVolume, int channel, double value) : base(routedEvent)
        {
            Tag = tag;
            IsASX = isASX;
            HVolume = hVolume;
            Channel = channel;
            Value = value;
        }

        public int Tag { get; }
        public bool IsASX { get; }
        public IntPtr HVolume { get; }
        public int Channel { get; }
        public double Value { get; }
    }
}
