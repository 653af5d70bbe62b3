/*
 * Declares a wrapper that exposes one archive download page view model.
 */
namespace JALTEVIK.ViewModels.Controls.DownloadArchive
{
    public interface IDownloadArchiveVm
    {
        IDownloadArchivePageControlVm Archive { get; }
    }
}
