/*
 * Window that loads its markup and, on closing, broadcasts a cleanup message carrying the name
 * "BanksWindow". A click on a column header sends SortBanksMessage with that column's binding
 * path, toggling the direction when the same column is clicked again; a double click on a bank
 * sends BankItemDoubleClickMessage.
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SystemMessages;
using System.Windows;
using System.ComponentModel;
using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.BankMessages;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for BanksWindow.xaml
    /// </summary>
    public partial class BanksWindow : Window
    {
        /// <summary>
        /// Column last sorted and its direction; a click on another column starts ascending.
        /// </summary>
        private string lastSortBy;
        private ListSortDirection lastSortDirection = ListSortDirection.Ascending;

        public BanksWindow()
        {
            InitializeComponent();
        }

        private void BanksColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // The padding header to the right of the last column has no column and sorts nothing.
            var header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Column == null)
                return;

            // The binding path is the Bank property name, which is what the view model sorts on.
            var binding = header.Column.DisplayMemberBinding as System.Windows.Data.Binding;
            if (binding == null || binding.Path == null)
                return;

            string sortBy = binding.Path.Path;
            ListSortDirection direction = ListSortDirection.Ascending;
            if (sortBy == lastSortBy && lastSortDirection == ListSortDirection.Ascending)
                direction = ListSortDirection.Descending;

            lastSortBy = sortBy;
            lastSortDirection = direction;

            Messenger.Default.Send(new SortBanksMessage(sortBy, direction));
        }

        private void BanksList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click on a row counts, not one on a header or the empty area; the
            // first click of it has already selected the row.
            if (!(ItemsControl.ContainerFromElement((ItemsControl)sender, (DependencyObject)e.OriginalSource) is System.Windows.Controls.ListViewItem))
                return;

            Messenger.Default.Send(new BankItemDoubleClickMessage());
        }



        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Sent after base.OnClosing, so the Closing event handlers have already run when
            // receivers see it.
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("BanksWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);

        }

    }

}
