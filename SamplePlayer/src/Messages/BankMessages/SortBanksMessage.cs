/*
 * Asks for banks to be sorted by a named field in a ListSortDirection; it has the same shape as
 * SortPresetsMessage.
 */
using System.ComponentModel;

namespace SamplePlayer.Messages.BankMessages
{
    public class SortBanksMessage
    {
        public SortBanksMessage(string sortBy, ListSortDirection direction)
        {
            SortBy = sortBy;
            Direction = direction;
        }
        public string SortBy { get; private set; }
        public ListSortDirection Direction { get; private set; }
    }
}
