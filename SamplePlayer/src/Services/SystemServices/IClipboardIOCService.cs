/*
 * Declares one getter and one setter for a Clipboard model.
 */
using Models;

namespace SamplePlayer.Services.SystemServices
{
    public interface IClipboardIOCService
    {
        Clipboard GetClipboard();
        void SetClipboard(Clipboard clipboard);
    }
}
