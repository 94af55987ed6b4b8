/*
 * Wraps a vertical Slider whose Minimum, Maximum and LargeChange are bound to EW_FaderMin,
 * EW_FaderMax and EW_FaderLargeChange. Whenever the slider's value changes, Slider_ValueChanged
 * passes the new value to RaiseValueChangedEvent. That method packs the value with the current
 * EW_Tag, EW_IsASX, EW_hVolume and EW_Channel into a bubbling ValueChanged routed event. An
 * enclosing element can listen once and tell several faders apart by the values in the event
 * arguments.
 */
using SamplePlayer.Args;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SamplePlayer.UserControls
{
    public partial class Fader_Vertical : UserControl
    {

        #region Our Custom Routed Event
        /// <summary>
        /// No default metadata is given, so EW_Tag starts at 0 and an unset tag looks the same as a
        /// tag of 0.
        /// </summary>
        public static readonly DependencyProperty EW_TagProperty = DependencyProperty.Register("EW_Tag",
            typeof(int), typeof(Fader_Vertical));

        public int EW_Tag
        {
            get { return (int)GetValue(EW_TagProperty); }
            set { SetValue(EW_TagProperty, value); }
        }

        public static readonly DependencyProperty EW_ChannelProperty = DependencyProperty.Register("EW_Channel",
            typeof(int), typeof(Fader_Vertical));

        public int EW_Channel
        {
            get { return (int)GetValue(EW_ChannelProperty); }
            set { SetValue(EW_ChannelProperty, value); }
        }

        public static readonly DependencyProperty EW_ValueProperty = DependencyProperty.Register("EW_Value",
            typeof(float), typeof(Fader_Vertical));

        public float EW_Value
        {
            get { return (float)GetValue(EW_ValueProperty); }
            set { SetValue(EW_ValueProperty, value); }
        }


        /// <summary>
        /// With the defaults the slider spans -100 to 20, a range that includes the slider's own
        /// starting value of 0.
        /// </summary>
        public static readonly DependencyProperty EW_FaderMaxProperty = DependencyProperty.Register("EW_FaderMax",
           typeof(int), typeof(Fader_Vertical), new PropertyMetadata(20));

        public int EW_FaderMax
        {
            get { return (int)GetValue(EW_FaderMaxProperty); }
            set { SetValue(EW_FaderMaxProperty, value); }
        }

        /// <summary>
        /// LargeChange is the step one click on the slider track moves the value; with the default
        /// 5.0, a click from 0 goes to 5 or -5.
        /// </summary>
        public static readonly DependencyProperty EW_FaderLargeChangeProperty = DependencyProperty.Register("EW_FaderLargeChange",
           typeof(double), typeof(Fader_Vertical), new PropertyMetadata(5.0));

        public double EW_FaderLargeChange
        {
            get { return (double)GetValue(EW_FaderLargeChangeProperty); }
            set { SetValue(EW_FaderLargeChangeProperty, value); }
        }

        public static readonly DependencyProperty EW_FaderMinProperty = DependencyProperty.Register("EW_FaderMin",
           typeof(int), typeof(Fader_Vertical), new PropertyMetadata(-100));

        public int EW_FaderMin
        {
            get { return (int)GetValue(EW_FaderMinProperty); }
            set { SetValue(EW_FaderMinProperty, value); }
        }

        /// <summary>
        /// The handle is only passed through to the event arguments; this control never reads or
        /// releases it.
        /// </summary>
        public static readonly DependencyProperty EW_hVolumeProperty = DependencyProperty.Register("EW_hVolume",
            typeof(IntPtr), typeof(Fader_Vertical));

        public IntPtr EW_hVolume
        {
            get { return (IntPtr)GetValue(EW_hVolumeProperty); }
            set { SetValue(EW_hVolumeProperty, value); }
        }


        // Bool Dependency Props
        public static readonly DependencyProperty EW_IsASXProperty = DependencyProperty.Register("EW_IsASX",
           typeof(bool), typeof(Fader_Vertical));

        public bool EW_IsASX
        {
            get { return (bool)GetValue(EW_IsASXProperty); }
            set { SetValue(EW_IsASXProperty, value); }
        }



        // Delegate decleration
        public delegate void FaderRoutedEventHandler(object sender, FaderRoutedEventArgs e);

        // RoutedEvent decleration
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged",
            RoutingStrategy.Bubble, typeof(FaderRoutedEventHandler), typeof(Fader_Vertical));

        // expose it is an event in the class level
        public event FaderRoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        // Method
        protected void RaiseValueChangedEvent(double value)
        {
            // Tag, IsASX, handle and channel are read when the event is raised, so the event
            // carries whatever values are bound at that moment. Because routing is Bubble, the
            // event travels from this fader up through its ancestors until a handler marks it
            // handled.
            this.RaiseEvent(new FaderRoutedEventArgs(Fader_Vertical.ValueChangedEvent, this.EW_Tag, this.EW_IsASX, this.EW_hVolume, this.EW_Channel, value));
        }

        #endregion

        public Fader_Vertical()
        {
            InitializeComponent();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Example: dragging the thumb to -12.5 raises ValueChanged with value -12.5 together
            // with this fader's tag and channel.
            RaiseValueChangedEvent(e.NewValue);
        }



    }
}
