/*
 * Drives one sample pad: it reports presses as SampleButtonClickedMessage, starts a drag carrying
 * the pad's SampleButton and Preset_ID in edit mode, and its context menu edits, copies, pastes
 * and deletes through the messenger and the services. The Status dependency property drives the
 * playback display. A value of 1 restarts a Stopwatch and a thread-pool timer whose OnTick updates
 * Counter and Elapsed on the UI thread, and a value of 4 stops both and resets the display. OnDrop
 * takes another pad's data, saves the dragged button at this pad's row and column, moved or copied
 * with Ctrl, then asks the panel to refresh.
 */
using static EW.Enums;
using CommonServiceLocator;
using SamplePlayer.Messages;
using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.ClipboardMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.ClipboardServices;
using SamplePlayer.Services.SampleButtonServices;
using Models;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;

namespace SamplePlayer.UserControls
{
    /// <summary>
    /// Interaction logic for SampleButtonUC.xaml
    /// </summary>
    public partial class SampleButtonUC : UserControl
    {
        /// <summary>
        /// Timer period in milliseconds.
        /// </summary>
        private int interval = 10;

        /// <summary>
        /// Runs across all loops and is reset only on Status 1 or 4, so OnTick works out the
        /// position within the current loop from it.
        /// </summary>
        private Stopwatch stopwatch;
        private System.Threading.Timer timer;
        private System.Threading.TimerCallback callback;
        /// <summary>
        /// Number of full play-throughs of SB.PlayDuration since playback began; OnTick raises it,
        /// and Status 1 and StopTimer clear it.
        /// </summary>
        private int loopCount;

        public SampleButtonUC()
        {
            InitializeComponent();
            // One delegate is kept and reused for every timer that StartTimer creates.
            this.callback = new System.Threading.TimerCallback(this.OnTick);
            stopwatch = new Stopwatch();
        }
        public void OnTick(object state)
        {
            // Timer callbacks arrive on a thread-pool thread, and dependency properties must be
            // set on the UI thread, so the work goes through the dispatcher; Invoke blocks the
            // tick until the UI thread has run it.
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                // loopCount rises by at most one per tick, which keeps up as long as PlayDuration
                // is longer than the tick period.
                if (stopwatch.Elapsed.TotalMilliseconds > SB.PlayDuration * (loopCount + 1))
                {
                    //it's time to loop
                    loopCount += 1;
                }

                // Time left until the end of the current loop. Example: PlayDuration 2000 with
                // 4500 ms elapsed gives loopCount 2, so 6000 − 4500 = 1500 ms, shown as 00:01.500.
                Counter = (TimeSpan.FromMilliseconds(SB.PlayDuration * (loopCount + 1)) - stopwatch.Elapsed).ToString(@"mm\:ss\.fff");
                // Milliseconds into the current loop, 4500 − 4000 = 500 in the same example; the
                // progress bar's Maximum is PlayDuration, so the bar refills on every loop.
                Elapsed = (stopwatch.Elapsed.TotalMilliseconds - (SB.PlayDuration * loopCount));
            }));
        }


        public static readonly DependencyProperty SBProperty = DependencyProperty.Register("SB", typeof(SampleButton), typeof(SampleButtonUC));
        public SampleButton SB
        {
            get { return (SampleButton)GetValue(SBProperty); }
            set { SetValue(SBProperty, value); }
        }
        public static readonly DependencyProperty SP_TagProperty = DependencyProperty.Register("SP_Tag", typeof(long), typeof(SampleButtonUC));
        public long SP_Tag
        {
            get { return (long)GetValue(SP_TagProperty); }
            set { SetValue(SP_TagProperty, value); }
        }
        public static readonly DependencyProperty Preset_IDProperty = DependencyProperty.Register("Preset_ID", typeof(long), typeof(SampleButtonUC), new PropertyMetadata(20L));
        public long Preset_ID
        {
            get { return (long)GetValue(Preset_IDProperty); }
            set { SetValue(Preset_IDProperty, value); }
        }
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(SampleButtonUC), new PropertyMetadata(false));
        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }
        public static readonly DependencyProperty IsPlaceholderProperty = DependencyProperty.Register("IsPlaceholder", typeof(bool), typeof(SampleButtonUC), new PropertyMetadata(false));
        public bool IsPlaceholder
        {
            get { return (bool)GetValue(IsPlaceholderProperty); }
            set { SetValue(IsPlaceholderProperty, value); }
        }
        /// <summary>
        /// Status starts at 3, and only 1 and 4 are acted on. The callback runs only when the value
        /// actually changes.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(int), typeof(SampleButtonUC), new PropertyMetadata((int)SAMPLE_BUTTON_STATUS.NOT_PLAYED, OnStatusPropertyChanged));
        public int Status
        {
            get { return (int)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }
        private static void OnStatusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static callback is shared by all instances, so it forwards to the instance whose
            // property changed.
            SampleButtonUC control = d as SampleButtonUC;
            if (control != null)
            {
                control.OnStatusPropertyChanged((int)e.NewValue);
            }
        }
        protected virtual void OnStatusPropertyChanged(int status)
        {
            // Playback start: the stopwatch and loop count restart from zero so the countdown
            // begins at the full duration, ticking starts, and then SB.Status is set to 2.
            if (status == (int)SAMPLE_BUTTON_STATUS.START_PLAYING)
            {
                loopCount = 0;
                stopwatch.Reset();
                stopwatch.Start();
                StartTimer();
                //Report back to SampleButton object
                SB.Status = (int)SAMPLE_BUTTON_STATUS.IS_PLAYING;
            }
            // Playback stop: StopTimer disposes the timer and resets the display to the full
            // duration with an empty bar, then the stopwatch is zeroed for the next start.
            if (status == (int)SAMPLE_BUTTON_STATUS.COMPLETE)
            {
                StopTimer();
                stopwatch.Stop();
                stopwatch.Reset();
            }
        }
        public static readonly DependencyProperty CounterProperty = DependencyProperty.Register("Counter", typeof(string), typeof(SampleButtonUC), new PropertyMetadata(""));
        public string Counter
        {
            get { return (string)GetValue(CounterProperty); }
            set { SetValue(CounterProperty, value); }
        }
        /// <summary>
        /// Stays at 50.0 until the first tick or StopTimer overwrites it.
        /// </summary>
        public static readonly DependencyProperty ElapsedProperty = DependencyProperty.Register("Elapsed", typeof(double), typeof(SampleButtonUC), new PropertyMetadata(50.0));
        public double Elapsed
        {
            get { return (double)GetValue(ElapsedProperty); }
            set { SetValue(ElapsedProperty, value); }
        }

        private void SampleButton_Click(object sender, RoutedEventArgs e)
        {
            // In edit mode the press is reported here, after the click completes; outside edit
            // mode it has already been reported on mouse down.
            if (IsInEditMode)
            {
                var clickedMsg = new SampleButtonClickedMessage(SB, -100, DateTime.Now);
                Messenger.Default.Send(clickedMsg);
            }
        }

        private void SampleButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Wired to PreviewMouseLeftButtonDown, so outside edit mode playback is requested as
            // soon as the button is pressed, and no drag starts.
            if (!IsInEditMode)
            {
                var clickedMsg = new SampleButtonClickedMessage(SB, -100, DateTime.Now);
                Messenger.Default.Send(clickedMsg);
                return;
            }
            // The drag carries the source pad's preset ID under "long" and its SampleButton under
            // "object"; OnDrop on the target reads both keys.
            DataObject d = new DataObject();
            d.SetData("long", Preset_ID);
            d.SetData("object", this.SB);

            // DoDragDrop returns only when the drop finishes or is cancelled; meanwhile
            // OnGiveFeedback runs on this control.
            DragDrop.DoDragDrop(this, d, DragDropEffects.Copy | DragDropEffects.Move);
        }


        private void MenuEdit_Click(object sender, RoutedEventArgs e)
        {
            // Both the New and the Edit menu items call this handler.
            OpenWindowDialogMessage msg = new OpenWindowDialogMessage("SampleButtonSetupWindow", this.SB, this.Preset_ID);
            Messenger.Default.Send(msg);
        }

        private void MenuCopy_Click(object sender, RoutedEventArgs e)
        {
            // Puts this pad's SampleButton on the program clipboard, tagged as a sample button.
            ClipboardService clipboardService = new ClipboardService();
            clipboardService.NewClipboard(SB, CLIPBOARD_TYPE.SAMPLE_BUTTON);
        }

        private void MenuPaste_Click(object sender, RoutedEventArgs e)
        {
            Paste_SampleButtonsMessage pasteMessage = new Paste_SampleButtonsMessage(SB);
            Messenger.Default.Send(pasteMessage);
        }

        private void MenuDelete_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is deleted unless the user answers Yes.
            if (MessageBox.Show("Are you sure you want to permanently delete '" + SB.CustomName + "'", "Are You Sure?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                SampleButtonService sampleButtonService = new SampleButtonService();
                sampleButtonService.DeleteSampleButton(SB.ID);

                // After the delete by ID, a setup-window-closed message is sent with that ID and a
                // null button.
                SampleButtonSetupWindowClosedMessage msg = new SampleButtonSetupWindowClosedMessage(SB.ID, null, true, false);
                Messenger.Default.Send(msg);
            }
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);
            // Copy is tested first, so when both Copy and Move are allowed the cross cursor is
            // shown.
            if (e.Effects.HasFlag(DragDropEffects.Copy))
            {
                Mouse.SetCursor(Cursors.Cross);
            }
            else if (e.Effects.HasFlag(DragDropEffects.Move))
            {
                Mouse.SetCursor(Cursors.UpArrow);
            }
            else
            {
                Mouse.SetCursor(Cursors.No);
            }
            // Marking the event handled stops WPF from replacing this cursor with its default drag
            // cursors.
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            // Drops without an "object" entry are ignored, but they are still marked handled
            // below.
            if (e.Data.GetDataPresent("object"))
            {
                
                try
                {
                    SampleButton draggedItem = (SampleButton)e.Data.GetData("object");

                    // A pad dropped on its own row and column is not moved; instead the setup
                    // window opens with the button, as the Edit menu opens it.
                    if (draggedItem.PanelColumn == SB.PanelColumn && draggedItem.PanelRow == SB.PanelRow)
                    {
                        OpenWindowDialogMessage ow = new OpenWindowDialogMessage("SampleButtonSetupWindow", this.SB, this.Preset_ID);
                        Messenger.Default.Send(ow);
                        return;
                    }
                    else
                    {
                        // Preset ID of the source pad; the copied or moved button is saved under
                        // it.
                        long oldPreset_ID = (long)e.Data.GetData("long");

                        // The target pad's position, which the dragged button takes over.
                        int targetRow = SB.PanelRow;
                        int targetColumn = SB.PanelColumn;

                        // Ctrl held at the moment of the drop selects copy; otherwise the button
                        // is moved.
                        if (e.KeyStates.HasFlag(DragDropKeyStates.ControlKey))
                        {
                            e.Effects = DragDropEffects.Copy;

                            // The copy gets a new ID from the current tick count, children with new
                            // IDs, and the target's position with Offset 0, so the dragged button
                            // keeps its own audio infos, commands and transmit packages.
                            SampleButton newSB = new SampleButton(draggedItem, true)
                            {
                                ID = DateTime.Now.Ticks,
                                PanelRow = targetRow,
                                PanelColumn = targetColumn,
                                Offset = 0
                            };

                            SampleButtonService sampleButtonService = new SampleButtonService();
                            sampleButtonService.SaveSampleButton(newSB, oldPreset_ID);
                        }
                        else
                        {
                            e.Effects = DragDropEffects.Move;

                            // A move changes the dragged object itself, so the source's
                            // SampleButton now carries the target's row and column.
                            draggedItem.PanelRow = targetRow;
                            draggedItem.PanelColumn = targetColumn;
                            draggedItem.Offset = 0;

                            SampleButtonService sampleButtonService = new SampleButtonService();
                            sampleButtonService.SaveSampleButton(draggedItem, oldPreset_ID);
                        }
                        // The panel is asked to refresh after either save so that it shows the new
                        // layout.
                        RefreshButtonPanelMessage rbp = new RefreshButtonPanelMessage(true);
                        Messenger.Default.Send(rbp);
                    }
                }
                catch (Exception)
                {
                    // Do nothing, code to prevent drop if SendData Control (Source) is later in order than ReceiveData Control (Target)
                }                
            }
            // Set whether or not the drop was used, so the event stops here.
            e.Handled = true;
        }

        private void StartTimer()
        {
            // A retrigger can arrive without a stop, so any running timer is disposed first. A due
            // time of 0 runs the first tick at once, then one tick every interval milliseconds.
            this.timer?.Dispose();
            this.timer = new System.Threading.Timer(this.callback, null, 0, this.interval);
            stopwatch.Start();
        }
        private void StopTimer()
        {
            // timer is null until the first StartTimer, so a Status of 4 before any start only
            // resets the display.
            if (this.timer != null)
            {
                timer.Dispose();
            }
            loopCount = 0;
            Elapsed = 0.00;
            // The counter shows the full duration again, for example 2000 ms as 00:02.000.
            Counter = TimeSpan.FromMilliseconds(SB.PlayDuration).ToString(@"mm\:ss\.fff");
        }

    }
}
