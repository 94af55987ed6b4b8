/*
 * Shows one elapsed-time string. ElapsedTime is bound by element name to the control's TextBlock,
 * so any value the owner sets or binds appears exactly as given, with no formatting here.
 */
using System.Windows;
using System.Windows.Controls;

namespace SamplePlayer.UserControls
{
    /// <summary>
    /// Interaction logic for CounterElapsedUC.xaml
    /// </summary>
    public partial class CounterElapsedUC : UserControl
    {
        /// <summary>
        /// The placeholder default is what the TextBlock shows before any time is set or bound.
        /// </summary>
        public static readonly DependencyProperty ElapsedTimeProperty = DependencyProperty.Register("ElapsedTime",
          typeof(string), typeof(CounterElapsedUC), new PropertyMetadata("--:--:--.---"));

        public string ElapsedTime
        {
            get { return (string)GetValue(ElapsedTimeProperty); }
            set { SetValue(ElapsedTimeProperty, value); }
        }

        public CounterElapsedUC()
        {
            InitializeComponent();
        }
    }
}
