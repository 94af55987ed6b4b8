/*
 * Drives a column of eleven rectangle lights from one float level. A new EW_Value goes through the
 * static change callback to LevelValue, which first hides every light and then shows each one
 * whose threshold the level passes. Each light's state lives in its own Visibility field behind a
 * property that raises PropertyChanged. The markup binds each rectangle to one of these properties
 * through the control's own name, so every setter call repaints its light. All lights start
 * hidden, matching the default level of zero.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace SamplePlayer.UserControls
{
    /// <summary>
    /// Interaction logic for VU_Vert.xaml
    /// </summary>
    public partial class VU_Vert : UserControl, INotifyPropertyChanged
    {
        public VU_Vert()
        {
            InitializeComponent();
        }

        #region Member Variables
        private Visibility isVisible_Peak = Visibility.Hidden;
        private Visibility isVisible_10 = Visibility.Hidden;
        private Visibility isVisible_9 = Visibility.Hidden;
        private Visibility isVisible_8 = Visibility.Hidden;
        private Visibility isVisible_7 = Visibility.Hidden;
        private Visibility isVisible_6 = Visibility.Hidden;
        private Visibility isVisible_5 = Visibility.Hidden;
        private Visibility isVisible_4 = Visibility.Hidden;
        private Visibility isVisible_3 = Visibility.Hidden;
        private Visibility isVisible_2 = Visibility.Hidden;
        private Visibility isVisible_1 = Visibility.Hidden;
        #endregion

        #region Dependency Property
        /// <summary>
        /// Registers EW_Value with a default of zero and the change callback below. WPF calls the
        /// callback only when the stored value actually changes, so setting the same level twice
        /// does not re-run LevelValue.
        /// </summary>
        public static readonly DependencyProperty EW_ValueProperty = DependencyProperty.Register("EW_Value", typeof(float), typeof(VU_Vert), new FrameworkPropertyMetadata(0.0F, OnEWValuePropertyChanged));
        private static void OnEWValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static callback receives the sender as a DependencyObject; the cast and null
            // check route the change to this instance's virtual handler.
            VU_Vert control = d as VU_Vert;

            if (control != null)
            {
                control.OnEWValuePropertyChanged((float)e.NewValue);
            }
        }
        protected virtual void OnEWValuePropertyChanged(float value)
        {
            LevelValue(value);
        }
        public float EW_Value
        {
            // This wrapper is not used when bindings or animations set the value, since they call
            // SetValue directly; any reaction to a new level therefore belongs in the callback,
            // not here.
            get { return (float)GetValue(EW_ValueProperty); }
            set { SetValue(EW_ValueProperty, value); }
        }
        #endregion

        #region Method
        /// <summary>
        /// Maps the level to lights by cumulative thresholds, each checked on its own, so every
        /// segment below the highest one passed is lit too. For example, 0.45 passes the 0.0
        /// through 0.4 checks, lighting VU_1 to VU_5, while a level of 0.0 or below leaves every
        /// light off.
        /// </summary>
        public void LevelValue(float levelValue)
        {
            // Clearing first is what lets lights above a falling level go dark; without it, a
            // segment lit by an earlier, higher level would stay on.
            TurnOffAllLEDs();

            // The peak light needs 1.0 or more, so a clipping level lights it together with all
            // ten segments, while VU_10 needs only more than 0.9.
            if (levelValue >= 1.0F)
                this.VU_Peak = Visibility.Visible;

            if (levelValue > 0.9)
                this.VU_10 = Visibility.Visible;

            if (levelValue > 0.8)
                this.VU_9 = Visibility.Visible;

            if (levelValue > 0.7)
                this.VU_8 = Visibility.Visible;

            if (levelValue > 0.6)
                this.VU_7 = Visibility.Visible;

            if (levelValue > 0.5)
                this.VU_6 = Visibility.Visible;

            if (levelValue > 0.4)
                this.VU_5 = Visibility.Visible;

            if (levelValue > 0.3)
                this.VU_4 = Visibility.Visible;

            if (levelValue > 0.2)
                this.VU_3 = Visibility.Visible;

            if (levelValue > 0.1)
                this.VU_2 = Visibility.Visible;

            if (levelValue > 0.0)
                this.VU_1 = Visibility.Visible;
        }

        /// <summary>
        /// Every assignment here raises PropertyChanged, so each LevelValue call notifies all
        /// eleven bindings even when a light ends in the state it had before.
        /// </summary>
        private void TurnOffAllLEDs()
        {
            this.VU_Peak = Visibility.Hidden;
            this.VU_10 = Visibility.Hidden;
            this.VU_9 = Visibility.Hidden;
            this.VU_8 = Visibility.Hidden;
            this.VU_7 = Visibility.Hidden;
            this.VU_6 = Visibility.Hidden;
            this.VU_5 = Visibility.Hidden;
            this.VU_4 = Visibility.Hidden;
            this.VU_3 = Visibility.Hidden;
            this.VU_2 = Visibility.Hidden;
            this.VU_1 = Visibility.Hidden;
        }

        /// <summary>
        /// Each setter stores and notifies without comparing against the old value, so every
        /// assignment raises PropertyChanged.
        /// </summary>
        public Visibility VU_Peak
        {
            get
            {
                return this.isVisible_Peak;
            }
            set
            {
                this.isVisible_Peak = value;
                this.RaisePropertyChanged("VU_Peak");
            }
        }
        public Visibility VU_10
        {
            get
            {
                return this.isVisible_10;
            }
            set
            {
                this.isVisible_10 = value;
                this.RaisePropertyChanged("VU_10");
            }
        }
        public Visibility VU_9
        {
            get
            {
                return this.isVisible_9;
            }
            set
            {
                this.isVisible_9 = value;
                this.RaisePropertyChanged("VU_9");
            }
        }
        public Visibility VU_8
        {
            get
            {
                return this.isVisible_8;
            }
            set
            {
                this.isVisible_8 = value;
                this.RaisePropertyChanged("VU_8");
            }
        }
        public Visibility VU_7
        {
            get
            {
                return this.isVisible_7;
            }
            set
            {
                this.isVisible_7 = value;
                this.RaisePropertyChanged("VU_7");
            }
        }
        public Visibility VU_6
        {
            get
            {
                return this.isVisible_6;
            }
            set
            {
                this.isVisible_6 = value;
                this.RaisePropertyChanged("VU_6");
            }
        }
        public Visibility VU_5
        {
            get
            {
                return this.isVisible_5;
            }
            set
            {
                this.isVisible_5 = value;
                this.RaisePropertyChanged("VU_5");
            }
        }
        public Visibility VU_4
        {
            get
            {
                return this.isVisible_4;
            }
            set
            {
                this.isVisible_4 = value;
                this.RaisePropertyChanged("VU_4");
            }
        }
        public Visibility VU_3
        {
            get
            {
                return this.isVisible_3;
            }
            set
            {
                this.isVisible_3 = value;
                this.RaisePropertyChanged("VU_3");
            }
        }
        public Visibility VU_2
        {
            get
            {
                return this.isVisible_2;
            }
            set
            {
                this.isVisible_2 = value;
                this.RaisePropertyChanged("VU_2");
            }
        }
        public Visibility VU_1
        {
            get
            {
                return this.isVisible_1;
            }
            set
            {
                this.isVisible_1 = value;
                this.RaisePropertyChanged("VU_1");
            }
        }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke skips raising when nothing is subscribed and reads the
        /// handler only once.
        /// </summary>
        public void RaisePropertyChanged(string propertyName) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion

        #endregion
    }
}
