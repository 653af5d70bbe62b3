/*
 * Declares the video archive settings contract over IArchiveSettings: a parallel-record flag,
 * record folder view models with a default one, apply and refresh commands, space per drive keyed
 * by string, a settings-changed flag, and methods to query, delete, reserve, save and clean
 * folders and to count recorded channels and devices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Archive.Interface
{

    public interface IVideoArchiveViewModel
    {
        IArchiveSettings ArchiveSettingsModel { get; }
        bool IsParallelRecord { get; set; }
        ObservableCollection<IRecordFolderViewModel> RecordFoldersViewModels { get; }
        IRecordFolderViewModel DefaultRecordFolderViewModel { get; set; }
        DelegateCommand ApplyVideoArchiveSettingsCommand { get; }
        DelegateCommand RefreshRecordFoldersInfoCommand { get; }
        Dictionary<string, DriveSpace> DrivesSpaces { get; }

        bool IsFolderRecording(IRecordFolderViewModel recordFolderViewModel);
        void DeleteRecordFolder(IRecordFolderViewModel recordFolderViewModel, bool deleteOnDrive);
        void Reserve(IRecordFolder recordFolder);
        void RefreshRecordFoldersInfo();
        void CleanNewFolders();
        bool SettingsChanged { get; set; }

        void SaveRecordFolder(IRecordFolderViewModel recordFolderViewModel);
        /// <summary>
        /// Unlike the other methods, this one takes the concrete ChannelViewModel and
        /// RecordFolderViewModel types rather than interfaces.
        /// </summary>
        void CountRecordedChannelsDevices(System.Collections.Generic.IEnumerable<ChannelViewModel> channelsViewModel, RecordFolderViewModel currentRecFolder);
    }
}
