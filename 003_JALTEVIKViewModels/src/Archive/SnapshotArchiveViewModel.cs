/*
 * Lets the user pick the folder where snapshots are stored, shows the free and total space of that
 * folder's drive in whole gigabytes, and saves the choice to the archive settings. The constructor
 * reads the saved folder and measures its drive. Browse opens a folder dialog, runs the choice
 * through validation, and updates the bindable properties. Apply refuses a folder already used as
 * a video record folder and otherwise writes and saves the settings. A static helper offers a
 * lighter check that only rejects CD drive roots.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Helpers;
using JALTEVIK.ViewModels.Archive.Interface;

namespace JALTEVIK.ViewModels.Archive
{    
    public class SnapshotArchiveViewModel : ViewModelBase, ISnapshotArchiveViewModel
    {
	    /// <summary>
	    /// This is 2^30, so the integer divisions below truncate to whole gigabytes: 53687091200
	    /// free bytes gives 50, and 1.5 GB gives 1.
	    /// </summary>
	    private const long BytesInGb = 1073741824L;
        private string _snapshotDirectory;
        private readonly IArchiveSettings _archiveSettings;
        private readonly IVideoArchiveViewModel _videoArchiveViewModel;

        public string SnapshotDirectory
        {
            get { return _snapshotDirectory; }
            set
            {
                _snapshotDirectory = value;
                RaisePropertyChanged("SnapshotDirectory");
            }
        }

        private long _availableSpace;
        /// <summary>
        /// Whole gigabytes free on the drive of SnapshotDirectory, refreshed only by the
        /// constructor and by Browse.
        /// </summary>
        public long AvailableSpace
        {
            get { return _availableSpace; }
            set
            {
                _availableSpace = value;
                RaisePropertyChanged("AvailableSpace");
            }
        }

        private long _totalAvailableSpace;
        public long TotalAvailableSpace
        {
            get { return _totalAvailableSpace; }
            set
            {
                _totalAvailableSpace = value;
                RaisePropertyChanged("TotalAvailableSpace");                
            }
        }        

        private DelegateCommand _acceptCommand;
        /// <summary>
        /// Built once on first access; Apply stays disabled while the chosen folder equals the
        /// saved one.
        /// </summary>
        public DelegateCommand ApplyCommand
        {
            get
            {
                return _acceptCommand ??
                       (_acceptCommand = new DelegateCommand(Apply,
                                                             CanExecuteAcceptCommand));
            }
        }


        private DelegateCommand _browseCommand;
        public DelegateCommand BrowseCommand
        {
            get
            {
                return _browseCommand ??
                       (_browseCommand = new DelegateCommand(Browse));
            }
        }


        public SnapshotArchiveViewModel(IArchiveSettings archiveSettings,                                        
                                        IVideoArchiveViewModel videoArchiveViewModel)
        {            
            _archiveSettings = archiveSettings;            
            _videoArchiveViewModel = videoArchiveViewModel;
            // Fields are set directly, so no PropertyChanged is raised while the object is being
            // built.
            _snapshotDirectory = _archiveSettings.SnapShotFolder;
            _availableSpace = DriveHelper.GetFreeSpaceOnDrive(SnapshotDirectory) / BytesInGb;
            _totalAvailableSpace = DriveHelper.GetTotalSpaceOnDrive(SnapshotDirectory) / BytesInGb;

        }

        private void Apply()
        {
            // The match is exact and case-sensitive, so "D:\Video" and "d:\video" count as
            // different folders.
            if (_videoArchiveViewModel.RecordFoldersViewModels.Any(x => x.Path.Equals(SnapshotDirectory)))
            {
                MessageBox.Show(Resources.ArchiveFolderSameAsSnapshotDirectory, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Settings change only after the clash check passes, and Save then persists them.
            _archiveSettings.SnapShotFolder = SnapshotDirectory;
            _archiveSettings.Save();
        }


        private void Browse()
        {            
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            // On cancel the current folder and space figures stay as they were.
            if (!ValidateFolderForSnapshot(dlg)) return;
            SnapshotDirectory = dlg.SelectedPath;
            AvailableSpace = DriveHelper.GetFreeSpaceOnDrive(dlg.SelectedPath) / BytesInGb;
            TotalAvailableSpace = DriveHelper.GetTotalSpaceOnDrive(dlg.SelectedPath) / BytesInGb;
        }

        private bool CanExecuteAcceptCommand()
        {
            // Compares the pending folder with the saved one, so after a successful Apply the
            // command reports it cannot run.
            return !String.Equals(SnapshotDirectory, _archiveSettings.SnapShotFolder);
        }

        private bool ValidateFolderForSnapshot(System.Windows.Forms.FolderBrowserDialog dlg)
        {
            var result = false;            
            var driveInfos = DriveInfo.GetDrives();
            // Reopens the dialog after each rejected pick, so the user must either choose an
            // acceptable folder or cancel.
            while (!result)
            {
                var dlgResult = dlg.ShowDialog();
                if (dlgResult == System.Windows.Forms.DialogResult.OK)
                {
                    // DriveInfo names are roots such as "D:\", so only the bare root of a CD drive
                    // is caught; a subfolder like "D:\Photos" passes this test.
                    if (driveInfos.Any(dr=>dr.Name.Equals(dlg.SelectedPath) && dr.DriveType == DriveType.CDRom))
                    {
                        MessageBox.Show(Application.Current.MainWindow, "Нельзя выбирать CD-привод для записи!", "Внимание!", MessageBoxButton.OK);
                        continue;
                    }
                    if (!Directory.Exists(dlg.SelectedPath))
                    {
                        MessageBox.Show(Resources.FolderNotFoundMessage, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        continue;
                    }
                    // Checked last, after the folder is known to exist.
                    if (!DriveHelper.IsDirectoryWritable(dlg.SelectedPath))
                    {
                        MessageBox.Show(Resources.NotEnoughPrivileges, Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        continue;
                    }                    
                }
                // Cancel leaves result false, which Browse takes as "no change".
                if (dlgResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    break;
                }
                // Reached only by an OK pick that passed all three checks, or by a result that is
                // neither OK nor Cancel.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns true only for an OK pick that is not a CD drive root; cancel returns false.
        /// Unlike ValidateFolderForSnapshot, it does not check that the folder exists or is
        /// writable.
        /// </summary>
        public static bool CheckedFolderForSnapshot(System.Windows.Forms.FolderBrowserDialog dlg)
        {
            var result = false;
            var isDone = false;            
            var driveInfos = DriveInfo.GetDrives();
            while (!isDone)
            {
                var dlgResult = dlg.ShowDialog();
                if (dlgResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Here isDone becomes true when the pick is not a CD root. That value ends
                    // the loop and is returned as the result.
                    isDone = !driveInfos.Any(dr => dr.Name.Equals(dlg.SelectedPath) && dr.DriveType == DriveType.CDRom);
                    result = isDone;
                }
                else { isDone = true; }
                // Warns only after a rejected OK pick, then the loop reopens the dialog.
                if (dlgResult == System.Windows.Forms.DialogResult.OK && !result)
                {
                    MessageBox.Show(Application.Current.MainWindow, "Нельзя выбирать CD-привод для записи!", "Внимание!", MessageBoxButton.OK);
                }
            }                          
            return result;
        }

    }
}
