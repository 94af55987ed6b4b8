/*
 * Keeps one shared Clipboard object in memory for whoever resolves this service; it stays null
 * until SetClipboard is called.
 */
using Models;

namespace SamplePlayer.Services.SystemServices
{
    class ClipboardIOCService : IClipboardIOCService
    {
        internal Clipboard Clipboard; 

        public ClipboardIOCService() { }

        public Clipboard GetClipboard()
        {
            return Clipboard;
        }

        public void SetClipboard(Clipboard clipboard)
        {
            Clipboard = clipboard;
        }
    }
}
