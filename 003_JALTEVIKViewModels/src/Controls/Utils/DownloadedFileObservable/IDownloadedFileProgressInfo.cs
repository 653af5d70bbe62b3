/*
 * Declares read-only download progress values and flags, plus Cancel as an Action property that is
 * read and then invoked, not a method.
 */
using System;

namespace JALTEVIK.ViewModels.Controls.Utils.DownloadedFileObservable
{

    public interface IDownloadedFileProgressInfo
    {
        int DownloadProgress { get; }
        int DownloadedFilesCount { get; }
        int DownloadedFileIndex { get; }
        bool IsDownloadStarted { get; }
        bool IsDownloadFragement { get; }

        Action Cancel { get; }
    }
}
