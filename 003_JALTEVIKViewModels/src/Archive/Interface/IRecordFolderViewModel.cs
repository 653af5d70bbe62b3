/*
 * Declares a record folder view model wrapping an IRecordFolder: its path, drive and archive space
 * figures in gigabytes along with raw ArchiveSpace and UsedArchiveSpace values, all and selected
 * channel view models, a relocation command, new, changed and reserve-approved flags, device and
 * channel counts, a quota tooltip, and a call that raises property changes for its fields.
 */
using System.Collections.ObjectModel;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Archive.Interface
{
    public interface IRecordFolderViewModel
    {
        IRecordFolder RecordFolderModel { get; }

        string Path { get; set; }
        long TotalDriveSpaceInGb { get; }
        long UsedDriveSpaceInGb { get; }
        long ArchiveSpaceInGb { get; set; }
        long FreeArchiveSpaceInGb { get; }
        bool IsNew { get; set; }

        ObservableCollection<IChannelViewModel> ChannelViewModels { get; }

        long ArchiveSpace { get; set; }
        long UsedArchiveSpaceInGb { get; }

        long UsedArchiveSpace { get; }

        bool ReserveApproved { get; set; }

        long FreeDriveSpaceInGb { get; }

        void RaiseFieldsPropertyChanged();

        bool RecordFolderIsChanged { get; set; }

        ObservableCollection<IChannelViewModel> SelectedChannelViewModels { get; }
        DelegateCommand RelocationCommand { get; }

        string DevicesCount { get; set; }
        int RecordedChannelsCount { get; set; }

        bool IsAvailableForChanges { get; }
        string RecordFolderQuotaTooltip { get; }
    }
}
