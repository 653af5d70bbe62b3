/*
 * Declares a busy indicator with a settable title, the same five progress values and flags as
 * IDownloadedFileProgressInfo, and a stop command.
 */
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Controls.Utils
{
    public interface IBusyIndicatorViewModel
    {
        string Title { get; set; }
        int DownloadProgress { get; }
        int DownloadedFilesCount { get; }
        int DownloadedFileIndex { get; }
        DelegateCommand StopDownloadedCommand { get; }
        bool IsDownloadStarted { get; }
        bool IsDownloadFragement { get; }
    }
}
