/*
 * Declares a fragment list: an observable collection of DownloadArchiveFragment items with add and
 * delete commands.
 */
using System.Collections.ObjectModel;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Controls.DownloadArchive
{
    public interface IDownloadArchiveFragmentsVm
    {
        ObservableCollection<DownloadArchiveFragment> Fragments { get; }
        DelegateCommand AddCommand { get; }
        DelegateCommand DeleteCommand { get; }
    }
}
