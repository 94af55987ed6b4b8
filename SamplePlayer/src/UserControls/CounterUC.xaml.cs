/*
 * Shows "elapsed / total" from two string dependency properties. Each property is bound by element
 * name to its own TextBlock, with a fixed " / " between them. The control does no parsing or
 * formatting, so both values appear exactly as the owner sets them.
 */
using System.Windows;
using System.Windows.Controls;

namespace SamplePlayer.UserControls
{
    /// <summary>
    /// Interaction logic for CounterUC.xaml
    /// </summary>
    public partial class CounterUC : UserControl
    {
        /// <summary>
        /// Both properties share the same placeholder default, so an unset counter reads
        /// "--:--:--.--- / --:--:--.---".
        /// </summary>
        public static readonly DependencyProperty TotalTimeProperty = DependencyProperty.Register("TotalTime",
          typeof(string), typeof(CounterUC), new PropertyMetadata("--:--:--.---"));

        public string TotalTime
        {
            get { return (string)GetValue(TotalTimeProperty); }
            set { SetValue(TotalTimeProperty, value); }
        }

        public static readonly DependencyProperty ElapsedTimeProperty = DependencyProperty.Register("ElapsedTime",
          typeof(string), typeof(CounterUC), new PropertyMetadata("--:--:--.---"));

        public string ElapsedTime
        {
            get { return (string)GetValue(ElapsedTimeProperty); }
            set { SetValue(ElapsedTimeProperty, value); }
        }

        public CounterUC()
        {
            InitializeComponent();
        }
    }
}
