/*
 * Progress message for DownloadedFileObservable subscribers, set only by its constructors. The
 * shorter constructors fill the values they omit with markers that BusyIndicatorViewModel
 * interprets.
 */
using System;

namespace JALTEVIK.ViewModels.Controls.Utils.DownloadedFileObservable
{
    public class DownloadedFileProgressInfo : IDownloadedFileProgressInfo
    {
        #region IDownloadedFileProgressInfo Members

        public int DownloadProgress { get; private set; }
        public int DownloadedFilesCount { get; private set; }
        public int DownloadedFileIndex { get; private set; }
        public bool IsDownloadStarted { get; private set; }

        public bool IsDownloadFragement { get; private set; }

        public Action Cancel { get; private set; }
        #endregion

        /// <summary>
        /// Progress defaults to -1 and started defaults to true, so every constructor except the
        /// last reports a started download.
        /// </summary>
        public DownloadedFileProgressInfo(Action cancel, int downloadedFilesCount, int downloadedFileIndex, bool isDownloadFragement, int downloadProgress = -1 , bool isDownloadStarted = true)
        {
            DownloadedFilesCount = downloadedFilesCount;
            DownloadedFileIndex = downloadedFileIndex;
            IsDownloadStarted = isDownloadStarted;
            DownloadProgress = downloadProgress;
            IsDownloadFragement = isDownloadFragement;
            Cancel = cancel;
            
        }

        public DownloadedFileProgressInfo(Action cancel, int downloadedFilesCount, int downloadedFileIndex, bool isDownloadFragement)
            : this(cancel, downloadedFilesCount, downloadedFileIndex, isDownloadFragement, -1)
        {
        }

        /// <summary>
        /// Progress-only message: count and index are -1, which BusyIndicatorViewModel treats as
        /// unset. For example, new DownloadedFileProgressInfo(cancel, 40, false) moves progress to
        /// 40 and keeps the count and index already shown.
        /// </summary>
        public DownloadedFileProgressInfo(Action cancel, int downloadProgress, bool isDownloadFragement)
            : this(cancel, -1, -1, isDownloadFragement, downloadProgress)
        {
        }

        /// <summary>
        /// Count and index are 0 here rather than -1, so this message does reset them, and progress
        /// is -1.
        /// </summary>
        public DownloadedFileProgressInfo(Action cancel, bool isDownloadStarted, bool isDownloadFragement )
            : this(cancel, 0, 0, isDownloadFragement,isDownloadStarted: isDownloadStarted)
        {
        }
    } 
}
