/*
 * Wraps the app's own clipboard, held by the IClipboardIOCService registered in SimpleIoc. It
 * stores a List<object> tagged with the CLIPBOARD_TYPE of what was copied. Copies either replace
 * the clipboard or append to it. Reads return the contents as sample buttons only when the copied
 * type is no wider than the requested scope, in the order sample, group, page, bank. That order is
 * spelled out in the switch rather than taken from the enum values.
 */
using static EW.Enums;
using GalaSoft.MvvmLight.Ioc;
using Models;
using SamplePlayer.Services.SystemServices;
using System.Collections.Generic;

namespace SamplePlayer.Services.ClipboardServices
{
    public class ClipboardService
    {
        #region constructors
        public ClipboardService()
        {
        }
        #endregion

        #region methods
        public Clipboard GetClipboard()
        {
            IClipboardIOCService repo = SimpleIoc.Default.GetInstance<IClipboardIOCService>();
            return repo.GetClipboard();
        }

        /// <summary>
        /// A request accepts contents copied at its own level or a smaller one: a PAGE request
        /// takes SAMPLE, GROUP or PAGE contents but not BANK. Otherwise, or when there is no
        /// clipboard, the list is empty. Items that are not SampleButton are added as null entries,
        /// and Contents must be a List&lt;object&gt; or the cast throws.
        /// </summary>
        public List<SampleButton> GetSampleButtonsFromClipboard(CLIPBOARD_TYPE type)
        {
            List<SampleButton> sampleButtons = new List<SampleButton>();
            IClipboardIOCService repo = SimpleIoc.Default.GetInstance<IClipboardIOCService>();
            Clipboard clipBoard = repo.GetClipboard();
            if (clipBoard == null) { return sampleButtons; }

            switch (type)
            {
                case CLIPBOARD_TYPE.SAMPLE:
                    if (clipBoard.ContentsType == (int)CLIPBOARD_TYPE.SAMPLE)
                    {
                        foreach (object obj in (List<object>)clipBoard.Contents)
                        {
                            sampleButtons.Add(obj as SampleButton);
                        }
                    }
                    break;
                case CLIPBOARD_TYPE.GROUP:
                    if (clipBoard.ContentsType == (int)CLIPBOARD_TYPE.SAMPLE ||
                        clipBoard.ContentsType == (int)CLIPBOARD_TYPE.GROUP)
                    {
                        foreach (object obj in (List<object>)clipBoard.Contents)
                        {
                            sampleButtons.Add(obj as SampleButton);
                        }
                    }
                    break;
                case CLIPBOARD_TYPE.PAGE:
                    if (clipBoard.ContentsType == (int)CLIPBOARD_TYPE.SAMPLE ||
                        clipBoard.ContentsType == (int)CLIPBOARD_TYPE.GROUP ||
                        clipBoard.ContentsType == (int)CLIPBOARD_TYPE.PAGE)
                    {
                        foreach (object obj in (List<object>)clipBoard.Contents)
                        {
                            sampleButtons.Add(obj as SampleButton);
                        }
                    }
                    break;
                case CLIPBOARD_TYPE.BANK:
                    if (clipBoard.ContentsType == (int)CLIPBOARD_TYPE.SAMPLE ||
                        clipBoard.ContentsType == (int)CLIPBOARD_TYPE.GROUP ||
                        clipBoard.ContentsType == (int)CLIPBOARD_TYPE.PAGE ||
                        clipBoard.ContentsType == (int)CLIPBOARD_TYPE.BANK)
                    {
                        foreach (object obj in (List<object>)clipBoard.Contents)
                        {
                            sampleButtons.Add(obj as SampleButton);
                        }
                    }
                    break;
            }
            return sampleButtons;
        }

        /// <summary>
        /// Wraps a single item in a list so the clipboard always holds a List&lt;object&gt;, which
        /// is what the readers cast to.
        /// </summary>
        public void NewClipboard(object item, CLIPBOARD_TYPE type)
        {
            List<object> newList = new List<object>();
            newList.Add(item);
            NewClipboard(newList, type);
        }

        public void NewClipboard(List<object> items, CLIPBOARD_TYPE type)
        {
            Clipboard clipboard = new Clipboard();
            clipboard.ContentsType = (int)type;
            clipboard.Contents = items;
            IClipboardIOCService repo = SimpleIoc.Default.GetInstance<IClipboardIOCService>();
            repo.SetClipboard(clipboard);
        }


        public void AddToClipboard(List<object> items, CLIPBOARD_TYPE type)
        {
            IClipboardIOCService repo = SimpleIoc.Default.GetInstance<IClipboardIOCService>();
            Clipboard clipboard = repo.GetClipboard();
            // A matching type appends to the current contents, and a different type starts a new
            // Clipboard with that type. An existing clipboard is required, because a null one
            // makes this line throw.
            if ((int)type != clipboard.ContentsType)
            {
                clipboard = new Clipboard();
                clipboard.ContentsType = (int)type;
            }

            foreach (object item in items)
            {
                ((List<object>)clipboard.Contents).Add(item);
            }
            repo.SetClipboard(clipboard);
        }
        #endregion
    }
}
