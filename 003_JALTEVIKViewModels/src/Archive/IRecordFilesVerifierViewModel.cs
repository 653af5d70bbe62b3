/*
 * Extends IViewModelBase with start and cancel commands for record file verification, read-only
 * counters and state flags, started and finished events, an export of removed file names to a
 * given path, and a ResetStatus call.
 */
using System;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Archive
{
    public interface IRecordFilesVerifierViewModel : IViewModelBase
    {
        DelegateCommand StartRecordFilesVerificationCommand { get; }
        DelegateCommand CancelRecordFilesVerificationCommand { get; }

        /// <summary>
        /// Both counters are plain ints, so progress shown from them is a current index against a
        /// total rather than a ready-made percentage.
        /// </summary>
        int TotalRecordFiles { get; }

        int CurrentRecordFile { get; }

        bool IsSearchingNonExistingRecordFiles { get; }

        bool IsRemovedRecordFilesFound { get; }

        bool IsRecordFilesDeletionInProgress { get; }

        int NonExitentRecordFilesCount { get; }

        bool IsSearchAborted { get; }

        bool IsRecordFileDeletionCompleted { get; }

        bool IsInInitialState { get; }

        bool MustShowProgress { get; }

        bool IsNoErrorsFound { get; }
        event EventHandler RecordFilesVerificationStarted;

        event EventHandler RecordFilesVerificationFinished;

        void ExportRemovedFileNames(String exportedFilePath);

        void ResetStatus();
    }
}
