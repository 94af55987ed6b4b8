/*
 * Presets window. A click on a column header sends SortPresetsMessage with the sort key kept in
 * that header's Tag, toggling the direction when the same column is clicked again; a double click
 * on a preset sends PresetItemDoubleClickMessage. During closing it sends a
 * WindowClosingCleanupMessage tagged "PresetsWindow" on the default messenger.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SamplePlayer.Messages.PresetMessages;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for PresetsWindow.xaml
    /// </summary>
    public partial class PresetsWindow : Window
    {
        /// <summary>
        /// Column last sorted and its direction; a click on another column starts ascending.
        /// </summary>
        private string lastSortBy;
        private ListSortDirection lastSortDirection = ListSortDirection.Ascending;

        public PresetsWindow()
        {
            InitializeComponent();
        }

        private void PresetsColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // The padding header to the right of the last column has no Tag and sorts nothing.
            var header = e.OriginalSource as GridViewColumnHeader;
            string sortBy = header?.Tag as string;
            if (string.IsNullOrEmpty(sortBy))
                return;

            ListSortDirection direction = ListSortDirection.Ascending;
            if (sortBy == lastSortBy && lastSortDirection == ListSortDirection.Ascending)
                direction = ListSortDirection.Descending;

            lastSortBy = sortBy;
            lastSortDirection = direction;

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new SortPresetsMessage(sortBy, direction));
        }

        private void PresetsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click on a row counts, not one on a header or the empty area; the
            // first click of it has already selected the row.
            if (!(ItemsControl.ContainerFromElement((ItemsControl)sender, (DependencyObject)e.OriginalSource) is ListViewItem))
                return;

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new PresetItemDoubleClickMessage());
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The messenger is written out in full here because this file does not import its
            // namespace.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Messages.SystemMessages.WindowClosingCleanupMessage("PresetsWindow"));
        }
    }
}
