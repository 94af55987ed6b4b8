/*
 * Asks for a named window or dialog to open, with data that depends on the constructor used: a tag
 * and parent ID, a payload collection, or an untyped object with a parent ID. Properties a
 * constructor does not set keep their defaults, so readers must know which form was sent.
 */
using System.Collections.ObjectModel;

namespace SamplePlayer.Messages.SystemMessages
{
    internal class OpenWindowDialogMessage
    {

        /// <summary>
        /// Leaves Payload and Obj null.
        /// </summary>
        public OpenWindowDialogMessage(string windowName, long tag, long parentID)
        {
            WindowName = windowName;
            Tag = tag;
            ParentID = parentID;
        }

        /// <summary>
        /// Leaves Tag and ParentID at 0.
        /// </summary>
        public OpenWindowDialogMessage(string windowName, ObservableCollection<object> payload)
        {
            WindowName = windowName;
            Payload = payload;
        }

        /// <summary>
        /// Leaves Tag at 0 and Payload null.
        /// </summary>
        public OpenWindowDialogMessage(string windowName, object obj, long parentID)
        {
            WindowName = windowName;
            Obj = obj;
            ParentID = parentID;
        }

        public string WindowName { get; private set; }
        public long Tag { get; private set; }
        public string Parameter { get; private set; }
        public bool Option { get; private set; }
        public long ID { get; private set; }
        public long ParentID { get; private set; }

        public ObservableCollection<object> Payload { get; private set; }
        public object Obj { get; private set; }

        public int X { get; private set; }
        public int Y { get; private set; }
    }
}
