/*
 * Starts sample button command info setup with an untyped object and a parent ID; the receiver
 * must cast Obj.
 */
using Models;

namespace SamplePlayer.Messages.SetupMessages
{
    internal class InitSampleButtonCommandInfoSetupMessage
    {
        public InitSampleButtonCommandInfoSetupMessage(object obj,
            long parentID)
        {
            Obj = obj;
            ParentID = parentID;
        }

        public long ParentID { get; private set; }
        public object Obj { get; private set; }
    }
}
