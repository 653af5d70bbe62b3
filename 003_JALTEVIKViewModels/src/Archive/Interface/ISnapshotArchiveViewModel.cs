/*
 * Declares snapshot archive settings: a directory, apply and browse commands, and available and
 * total space values.
 */
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Archive.Interface
{
    public interface ISnapshotArchiveViewModel
    {
        string SnapshotDirectory { get; set; }
        DelegateCommand ApplyCommand { get; }
        DelegateCommand BrowseCommand { get; }
        long AvailableSpace { get; set; }
        long TotalAvailableSpace { get; set; }
    }
}
