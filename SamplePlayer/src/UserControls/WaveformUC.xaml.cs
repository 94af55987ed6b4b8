/*
 * Draws the recording and playback views for two channels, each as a 50-pixel-high strip inside a
 * 520-pixel-wide scrolling grid. While recording, each new WaveformValue adds one vertical line
 * per channel at column x, and the content widens and scrolls so the newest column stays in view.
 * For playback, a ReloadWaveformMessage puts the saved left and right bitmaps on the canvases as
 * backgrounds, and each ElapsedTime change moves Pointer_X and scrolls to follow it. The fields x
 * and waveformPixelWidth carry the recording's width over into playback. The slider's mouse and
 * value events send position and button-state messages over the MVVM Light default messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.AudioMessages;
using SamplePlayer.Messages.AudioMessages.AudioSimplePlaybackMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.WaveformServices;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace SamplePlayer.UserControls
{
    /// <summary>
    /// Interaction logic for WaveformUC.xaml
    /// </summary>
    public partial class WaveformUC : UserControl
    {
        #region Properties

        public static readonly DependencyProperty IsRecModeProperty = DependencyProperty.Register("IsRecMode", typeof(bool), typeof(WaveformUC), new PropertyMetadata(true));
        public static readonly DependencyProperty IsRecordingProperty = DependencyProperty.Register("IsRecording", typeof(bool), typeof(WaveformUC), new PropertyMetadata(false));
        public static readonly DependencyProperty TotalTimeProperty = DependencyProperty.Register("TotalTime", typeof(double), typeof(WaveformUC), new PropertyMetadata(10.0, OnTotalTimePropertyChanged));
        public static readonly DependencyProperty ElapsedTimeProperty = DependencyProperty.Register("ElapsedTime", typeof(double), typeof(WaveformUC), new PropertyMetadata(0.0, OnElapsedTimePropertyChanged));
        public static readonly DependencyProperty Pointer_XProperty = DependencyProperty.Register("Pointer_X", typeof(int), typeof(WaveformUC), new PropertyMetadata(0));
        public static readonly DependencyProperty ShowPointerArrowProperty = DependencyProperty.Register("ShowPointerArrow", typeof(bool), typeof(WaveformUC), new PropertyMetadata(false));
        /// <summary>
        /// WPF shares this default two-element array among all instances. The change callback runs
        /// only when a new array reference is assigned, so setting the same array again draws no
        /// line.
        /// </summary>
        public static readonly DependencyProperty WaveformValueProperty = DependencyProperty.Register("WaveformValue", typeof(float[]), typeof(WaveformUC), new PropertyMetadata(new float[2], OnWaveformValuePropertyChanged));
        public static readonly DependencyProperty MarkIn_LeftProperty = DependencyProperty.Register("MarkIn_Left", typeof(int), typeof(WaveformUC), new PropertyMetadata(1));
        public static readonly DependencyProperty MarkIn_Left_FadeProperty = DependencyProperty.Register("MarkIn_Left_Fade", typeof(int), typeof(WaveformUC), new PropertyMetadata(0));
        public static readonly DependencyProperty MarkOut_LeftProperty = DependencyProperty.Register("MarkOut_Left", typeof(int), typeof(WaveformUC), new PropertyMetadata(520));
        public static readonly DependencyProperty MarkOut_Left_FadeProperty = DependencyProperty.Register("MarkOut_Left_Fade", typeof(int), typeof(WaveformUC), new PropertyMetadata(0));
        public static readonly DependencyProperty MarkIn_RightProperty = DependencyProperty.Register("MarkIn_Right", typeof(int), typeof(WaveformUC), new PropertyMetadata(1));
        public static readonly DependencyProperty MarkIn_Right_FadeProperty = DependencyProperty.Register("MarkIn_Right_Fade", typeof(int), typeof(WaveformUC), new PropertyMetadata(0));
        public static readonly DependencyProperty MarkOut_RightProperty = DependencyProperty.Register("MarkOut_Right", typeof(int), typeof(WaveformUC), new PropertyMetadata(520));
        public static readonly DependencyProperty MarkOut_Right_FadeProperty = DependencyProperty.Register("MarkOut_Right_Fade", typeof(int), typeof(WaveformUC), new PropertyMetadata(0));


        public bool IsRecMode
        {
            get { return (bool)GetValue(IsRecModeProperty); }
            set { SetValue(IsRecModeProperty, value); }
        }
        public bool IsRecording
        {
            get { return (bool)GetValue(IsRecordingProperty); }
            set { SetValue(IsRecordingProperty, value); }
        }
        public double TotalTime
        {
            get { return (double)GetValue(TotalTimeProperty); }
            set { SetValue(TotalTimeProperty, value); }
        }
        private static void OnTotalTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as WaveformUC;
            if (control != null)
                control.OnTotalTimePropertyChanged((double)e.NewValue);
        }
        /// <summary>
        /// Sets the width that ElapsedTime scales against, for example TotalTime 10 gives 0.1. In
        /// record mode nothing changes and waveformPixelWidth keeps the last drawn column. A
        /// TotalTime set before IsRecMode turns false is therefore lost until TotalTime changes
        /// again.
        /// </summary>
        protected virtual void OnTotalTimePropertyChanged(double value)
        {
            if (IsRecMode) return;
            waveformPixelWidth = TotalTime / 100;
        }


        public double ElapsedTime
        {
            get { return (double)GetValue(ElapsedTimeProperty); }
            set { SetValue(ElapsedTimeProperty, value); }
        }
        private static void OnElapsedTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as WaveformUC;
            if (control != null)
                control.OnElapsedTimePropertyChanged((double)e.NewValue);
        }
        /// <summary>
        /// Does nothing in record mode, where Pointer_X follows the drawing instead.
        /// </summary>
        protected virtual void OnElapsedTimePropertyChanged(double value)
        {
            if (IsRecMode) return;
            double pixelPerSecond = waveformPixelWidth / 50;
            // The formula works out to (ElapsedTime / TotalTime) * 2 * waveformPixelWidth,
            // truncated to an int. For example, elapsed 1 of total 4 with width 400 gives 200.
            Pointer_X = (int)((value / TotalTime) * 100 * pixelPerSecond);
            // 260 is half the 520-pixel view, so past that point the pointer stays centred. For
            // example, Pointer_X 900 scrolls to 640, and 200 stays at offset 0.
            if (Pointer_X > 260)
            {
                Waveforms.ScrollToHorizontalOffset(Pointer_X - 260);
            }
            else
            {
                Waveforms.ScrollToHorizontalOffset(0);
            }
        }


        public int Pointer_X
        {
            get { return (int)GetValue(Pointer_XProperty); }
            set { SetValue(Pointer_XProperty, value); }
        }
        public bool ShowPointerArrow
        {
            get { return (bool)GetValue(ShowPointerArrowProperty); }
            set { SetValue(ShowPointerArrowProperty, value); }
        }
        public float[] WaveformValue
        {
            get { return (float[])GetValue(WaveformValueProperty); }
            set { SetValue(WaveformValueProperty, value); }
        }
        private static void OnWaveformValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as WaveformUC;
            if (control != null)
                control.OnWaveformValuePropertyChanged((float[])e.NewValue);
        }
        /// <summary>
        /// Runs only while IsRecording is true and reads value[0] for left and value[1] for right,
        /// so the array must hold at least two elements. Each call draws exactly one column and
        /// then advances x.
        /// </summary>
        protected virtual void OnWaveformValuePropertyChanged(float[] value)
        {
            if (!IsRecording) return;

            // The line is drawn symmetrically about the strip's centre at 25. A level of 0.6 gives
            // Y1 10 and Y2 40, and 0 gives a single point at 25.
            myLine = new Line
            {
                Stroke = Brushes.Blue,
                X1 = x,
                X2 = x,
                Y1 = -(value[0] * 25) + 25,
                Y2 = (value[0] * 25 + 25),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                StrokeThickness = 1.0
            };
            LeftWaveform.Children.Add(myLine);

            myLine = new Line
            {
                Stroke = Brushes.Red,
                X1 = x,
                X2 = x,
                Y1 = -(value[1] * 25) + 25,
                Y2 = (value[1] * 25 + 25),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                StrokeThickness = 1.0
            };
            RightWaveform.Children.Add(myLine);

            // Once the drawing reaches the 520-pixel content width, the grid grows to two pixels
            // past the new column and scrolls by the overflow. For example, x 600 gives width 602
            // and offset 80.
            if (x >= 520)
            {
                WaveformsContent.Width = 2 + x;
                Waveforms.ScrollToHorizontalOffset(x - 520);
            }
            // Recorded before x is incremented, so this holds the index of the last drawn column.
            // Playback scaling later uses it.
            waveformPixelWidth = x;

            x++;
            // Before the edge, the pointer sits on the next free column. From column 519 on, it
            // sits on the column just drawn and the arrow turns on. For example, after drawing
            // 519, x is 520, Pointer_X is 519 and ShowPointerArrow is true.
            if (x >= 520)
            {
                Pointer_X = x - 1;
                ShowPointerArrow = true;
            }
            else
                Pointer_X = x;
        }


        public int MarkIn_Left
        {
            get { return (int)GetValue(MarkIn_LeftProperty); }
            set { SetValue(MarkIn_LeftProperty, value); }
        }
        public int MarkIn_Left_Fade
        {
            get { return (int)GetValue(MarkIn_Left_FadeProperty); }
            set { SetValue(MarkIn_Left_FadeProperty, value); }
        }
        public int MarkOut_Left
        {
            get { return (int)GetValue(MarkOut_LeftProperty); }
            set { SetValue(MarkOut_LeftProperty, value); }
        }
        public int MarkOut_Left_Fade
        {
            get { return (int)GetValue(MarkOut_Left_FadeProperty); }
            set { SetValue(MarkOut_Left_FadeProperty, value); }
        }
        public int MarkIn_Right
        {
            get { return (int)GetValue(MarkIn_RightProperty); }
            set { SetValue(MarkIn_RightProperty, value); }
        }
        public int MarkIn_Right_Fade
        {
            get { return (int)GetValue(MarkIn_Right_FadeProperty); }
            set { SetValue(MarkIn_Right_FadeProperty, value); }
        }
        public int MarkOut_Right
        {
            get { return (int)GetValue(MarkOut_RightProperty); }
            set { SetValue(MarkOut_RightProperty, value); }
        }
        public int MarkOut_Right_Fade
        {
            get { return (int)GetValue(MarkOut_Right_FadeProperty); }
            set { SetValue(MarkOut_Right_FadeProperty, value); }
        }
        #endregion

        /// <summary>
        /// Holds each new line only until it is added to a canvas.
        /// </summary>
        private Line myLine;
        /// <summary>
        /// The next column to draw in record mode. It is reset to 0 only by a ClearOnly reload.
        /// </summary>
        private int x;
        /// <summary>
        /// Pixel width that playback positions scale against. It is set from x while recording and
        /// from TotalTime / 100 outside record mode.
        /// </summary>
        private double waveformPixelWidth;
        /// <summary>
        /// True from slider mouse-down to mouse-up. While it is true, every slider value change is
        /// sent as a playback position.
        /// </summary>
        private bool suspendElapsedTimeUpdates;

        public WaveformUC()
        {
            InitializeComponent();

            // Registered with this control as recipient. The registrations are removed only by the
            // cleanup handler below.
            Messenger.Default.Register<ReloadWaveformMessage>(this, OnMessageReceived_reloadWaveform);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }

        private void Slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Sends the slider value as the new playback position when a thumb drag ends. This can
            // repeat the last value already sent by Slider_ValueChanged during the drag.
            AudioSimplePlaybackPositionChanged message = new AudioSimplePlaybackPositionChanged(positionSlider.Value);
            Messenger.Default.Send(message);
        }
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Value changes made by code while no mouse button is down are not sent back, so
            // position updates pushed into the slider do not echo as seeks.
            if (suspendElapsedTimeUpdates)
            {
                AudioSimplePlaybackPositionChanged message = new AudioSimplePlaybackPositionChanged(positionSlider.Value);
                Messenger.Default.Send(message);
            }
        }

        private void Slider_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The flag is cleared before the message goes out, so later value changes are no
            // longer sent.
            suspendElapsedTimeUpdates = false;

            PositionSliderMouseButtonChangedMessage message = new PositionSliderMouseButtonChangedMessage(false);
            Messenger.Default.Send(message);
        }
        private void Slider_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Set before the message is sent, so the value change caused by this same click is
            // already forwarded as a seek.
            suspendElapsedTimeUpdates = true;

            PositionSliderMouseButtonChangedMessage message = new PositionSliderMouseButtonChangedMessage(true);
            Messenger.Default.Send(message);
        }
        private void PositionSlider_DragDelta(object sender, DragDeltaEventArgs e)
        {

        }




        #region MessageHandler
        private void OnMessageReceived_reloadWaveform(ReloadWaveformMessage obj)
        {
            // Both paths start from empty canvases with no lines and no backgrounds.
            LeftWaveform.Children.Clear();
            RightWaveform.Children.Clear();

            LeftWaveform.Background = null;
            RightWaveform.Background = null;

            // ClearOnly restores the state at the start of a recording: column 0, a 520-pixel
            // content width, no scroll, and the pointer at 0 with no arrow.
            if (obj.ClearOnly)
            {
                x = 0;
                WaveformsContent.Width = 520;
                Waveforms.ScrollToHorizontalOffset(0);
                LeftWaveform.Children.Clear();
                RightWaveform.Children.Clear();
                Pointer_X = 0;
                ShowPointerArrow = false;

                return;
            }

            WaveformService ws = new WaveformService();

            // load left level
            ImageBrush leftWaveform = new ImageBrush();
            // Removes the extension and adds a channel suffix, so take1.wav becomes take1_L.bmp,
            // and the right channel uses _R.bmp.
            string fn_L = System.IO.Path.ChangeExtension(obj.Location, null) + "_L.bmp";
            // Any failure to load or decode is ignored. If the left image fails, the right one is
            // never tried, so both canvases keep the null backgrounds set above. If only the right
            // one fails, the left image stays.
            try
            {
                BitmapImage bm_L = ws.GetBitmapImageFromFile(fn_L);
                leftWaveform.ImageSource = bm_L;
                // The canvas width follows the image's Width in device-independent units. This is
                // what makes the strip scroll past 520 pixels.
                LeftWaveform.Width = leftWaveform.ImageSource.Width;
                LeftWaveform.Height = 50;
                LeftWaveform.Background = leftWaveform;

                // load right level
                ImageBrush rightWaveform = new ImageBrush();
                string fn_R = System.IO.Path.ChangeExtension(obj.Location, null) + "_R.bmp";
                BitmapImage bm_R = ws.GetBitmapImageFromFile(fn_R);
                rightWaveform.ImageSource = bm_R;
                RightWaveform.Width = rightWaveform.ImageSource.Width;
                RightWaveform.Height = 50;
                RightWaveform.Background = rightWaveform;
            }
            catch (Exception)
            {
            }
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // Only a closing message for "AudioRecordWindow" unregisters. Messages for any other
            // window leave both registrations active.
            if (obj.WindowName == "AudioRecordWindow")
            {
                Messenger.Default.Unregister<ReloadWaveformMessage>(this, OnMessageReceived_reloadWaveform);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }
        }
        #endregion
    }
}
