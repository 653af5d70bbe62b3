/*
 * Holds the archive page-control view model given to the constructor and exposes it as Archive,
 * which only the constructor sets.
 */
namespace JALTEVIK.ViewModels.Controls.DownloadArchive
{
    public class DownloadArchiveVm : IDownloadArchiveVm
    {
        public DownloadArchiveVm(IDownloadArchivePageControlVm archive)
        {
            Archive = archive;
        }

        #region IDownloadArchiveVm Members

        public IDownloadArchivePageControlVm Archive { get; private set; }

        #endregion
    }
}
