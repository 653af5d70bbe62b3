/*
 * StartVerification resets the state and runs Verify on a pool thread. Verify walks the
 * repository's paths, counting progress and collecting the rows whose files are missing. It then
 * stops, either because the search was cancelled or because nothing is missing, or it deletes
 * those rows and keeps their paths for ExportRemovedFileNames. Each bool state property also
 * raises IsInInitialState and MustShowProgress, which are derived from them. Started and Finished
 * bracket each run, and Finished is raised however Verify ends, including on an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using NLog;

namespace JALTEVIK.ViewModels.Archive
{
    /// <summary>
    /// One run on a worker thread: every record_file row whose file is not on disk is counted, and
    /// when the search was not cancelled those rows are deleted; their paths can then be exported.
    /// </summary>
    public class RecordFilesVerifierViewModel : ViewModelBase, IRecordFilesVerifierViewModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IRepositoryManager _repositoryManager;
        /// <summary>
        /// Filled only after a deletion succeeds and cleared by every ResetStatus, so an export
        /// made after a run that deleted nothing writes an empty file.
        /// </summary>
        private readonly List<string> _removedFileNames = new List<string>();
        /// <summary>
        /// A new source is made for each run; the cancel command runs only while searching, and by
        /// then this source has been set.
        /// </summary>
        private CancellationTokenSource _cancellation;
        private DelegateCommand _startRecordFilesVerificationCommand;
        private DelegateCommand _cancelRecordFilesVerificationCommand;
        private int _totalRecordFiles;
        private int _currentRecordFile;
        private int _nonExitentRecordFilesCount;
        private bool _isSearchingNonExistingRecordFiles;
        private bool _isRemovedRecordFilesFound;
        private bool _isRecordFilesDeletionInProgress;
        private bool _isSearchAborted;
        private bool _isRecordFileDeletionCompleted;
        private bool _isNoErrorsFound;

        public RecordFilesVerifierViewModel(IRepositoryManager repositoryManager)
        {
            _repositoryManager = repositoryManager;
        }

        public event EventHandler RecordFilesVerificationStarted;
        public event EventHandler RecordFilesVerificationFinished;

        public DelegateCommand StartRecordFilesVerificationCommand
        {
            get
            {
                return _startRecordFilesVerificationCommand ?? (_startRecordFilesVerificationCommand =
                    new DelegateCommand(StartVerification, () => !MustShowProgress));
            }
        }

        public DelegateCommand CancelRecordFilesVerificationCommand
        {
            get
            {
                return _cancelRecordFilesVerificationCommand ?? (_cancelRecordFilesVerificationCommand =
                    new DelegateCommand(() => _cancellation.Cancel(), () => IsSearchingNonExistingRecordFiles));
            }
        }

        public int TotalRecordFiles
        {
            get { return _totalRecordFiles; }
            private set
            {
                _totalRecordFiles = value;
                RaisePropertyChanged("TotalRecordFiles");
            }
        }

        public int CurrentRecordFile
        {
            get { return _currentRecordFile; }
            private set
            {
                _currentRecordFile = value;
                RaisePropertyChanged("CurrentRecordFile");
            }
        }

        public int NonExitentRecordFilesCount
        {
            get { return _nonExitentRecordFilesCount; }
            private set
            {
                _nonExitentRecordFilesCount = value;
                RaisePropertyChanged("NonExitentRecordFilesCount");
            }
        }

        public bool IsSearchingNonExistingRecordFiles
        {
            get { return _isSearchingNonExistingRecordFiles; }
            private set
            {
                _isSearchingNonExistingRecordFiles = value;
                RaiseStateChanged("IsSearchingNonExistingRecordFiles");
            }
        }

        public bool IsRemovedRecordFilesFound
        {
            get { return _isRemovedRecordFilesFound; }
            private set
            {
                _isRemovedRecordFilesFound = value;
                RaiseStateChanged("IsRemovedRecordFilesFound");
            }
        }

        public bool IsRecordFilesDeletionInProgress
        {
            get { return _isRecordFilesDeletionInProgress; }
            private set
            {
                _isRecordFilesDeletionInProgress = value;
                RaiseStateChanged("IsRecordFilesDeletionInProgress");
            }
        }

        public bool IsSearchAborted
        {
            get { return _isSearchAborted; }
            private set
            {
                _isSearchAborted = value;
                RaiseStateChanged("IsSearchAborted");
            }
        }

        public bool IsRecordFileDeletionCompleted
        {
            get { return _isRecordFileDeletionCompleted; }
            private set
            {
                _isRecordFileDeletionCompleted = value;
                RaiseStateChanged("IsRecordFileDeletionCompleted");
            }
        }

        public bool IsNoErrorsFound
        {
            get { return _isNoErrorsFound; }
            private set
            {
                _isNoErrorsFound = value;
                RaiseStateChanged("IsNoErrorsFound");
            }
        }

        public bool IsInInitialState
        {
            // The initial state means nothing is running and no outcome is shown; after a
            // cancelled search, for instance, IsSearchAborted keeps this false until the next
            // ResetStatus.
            get { return !MustShowProgress && !IsSearchAborted && !IsRemovedRecordFilesFound && !IsNoErrorsFound; }
        }

        public bool MustShowProgress
        {
            get { return IsSearchingNonExistingRecordFiles || IsRecordFilesDeletionInProgress; }
        }

        private void RaiseStateChanged(string propertyName)
        {
            // Each state flag also notifies both derived properties, so bindings on them refresh
            // as well.
            RaisePropertiesChanged(propertyName, "IsInInitialState", "MustShowProgress");
        }

        public void ExportRemovedFileNames(String exportedFilePath)
        {
            File.WriteAllLines(exportedFilePath, _removedFileNames);
        }

        public void ResetStatus()
        {
            _removedFileNames.Clear();
            TotalRecordFiles = CurrentRecordFile = NonExitentRecordFilesCount = 0;
            // The two progress flags are not reset here; Verify's finally clears them.
            IsSearchAborted = IsRemovedRecordFilesFound = IsRecordFileDeletionCompleted = IsNoErrorsFound = false;
        }

        private void StartVerification()
        {
            // The state is reset and the searching flag is set before the task starts, so the
            // start command is already disabled when the worker runs.
            ResetStatus();
            _cancellation = new CancellationTokenSource();
            IsSearchingNonExistingRecordFiles = true;
            if (RecordFilesVerificationStarted != null)
                RecordFilesVerificationStarted(this, EventArgs.Empty);
            Task.Run(() => Verify(_cancellation.Token));
        }

        private void Verify(CancellationToken token)
        {
            try
            {
                var repository = _repositoryManager.RecordFileRepository;
                // Each pair holds a row key and its file path: Value is checked on disk, and Key
                // is what Delete takes.
                var paths = repository.GetPaths();
                TotalRecordFiles = paths.Count;
                var missing = new List<KeyValuePair<long, string>>();
                foreach (var path in paths)
                {
                    // Cancellation is checked before each file; a cancel that arrives during file
                    // 40 of 100 leaves CurrentRecordFile at 40.
                    if (token.IsCancellationRequested)
                        break;
                    CurrentRecordFile++;
                    if (!File.Exists(path.Value))
                        missing.Add(path);
                }
                // A cancel that arrives after the last file still counts as aborted, and then
                // nothing is deleted even though the walk was complete.
                IsSearchAborted = token.IsCancellationRequested;
                IsSearchingNonExistingRecordFiles = false;
                if (IsSearchAborted)
                    return;
                if (missing.Count == 0)
                {
                    IsNoErrorsFound = true;
                    return;
                }
                NonExitentRecordFilesCount = missing.Count;
                IsRemovedRecordFilesFound = true;
                IsRecordFilesDeletionInProgress = true;
                // All missing rows go to Delete in one call, and their paths are kept only after
                // it returns; if the delete throws, the export list stays empty and the catch
                // marks the run aborted.
                repository.Delete(missing.Select(m => m.Key));
                _removedFileNames.AddRange(missing.Select(m => m.Value));
                IsRecordFileDeletionCompleted = true;
            }
            catch (Exception e)
            {
                // A failure in reading, checking or deleting is logged and shown as an aborted
                // search.
                Logger.Error(e, "Record files check failed");
                IsSearchAborted = true;
            }
            finally
            {
                // Clearing both progress flags here enables the start command again in every
                // outcome.
                IsSearchingNonExistingRecordFiles = false;
                IsRecordFilesDeletionInProgress = false;
                if (RecordFilesVerificationFinished != null)
                    RecordFilesVerificationFinished(this, EventArgs.Empty);
            }
        }
    }
}
