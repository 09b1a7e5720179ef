/*
 * Event data reporting whether a downloaded file was saved. The flag is a public field set by the
 * constructor.
 */
using System;

namespace SYLEMEX.Mobile.Models.Event
{
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved;

        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }
}
