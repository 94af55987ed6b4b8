/*
 * Asks for presets to be sorted by a named field in ascending or descending ListSortDirection; the
 * field name is not checked.
 */
using System.ComponentModel;

namespace SamplePlayer.Messages.PresetMessages
{
    public class SortPresetsMessage
    {
        public SortPresetsMessage(string sortBy, ListSortDirection direction)
        {
            SortBy = sortBy;
            Direction = direction;
        }

        public string SortBy { get; private set; }
        public ListSortDirection Direction { get; private set; }
    }
}
