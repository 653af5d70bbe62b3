/*
 * Shows download progress by observing the shared DownloadedFileObservable provider. The
 * constructor subscribes to the dispatcher's single instance, and each OnNext copies a progress
 * message into change-notifying properties. The message also carries the Cancel action, which
 * StopDownloadedCommand invokes. A stop disables the command until the next message arrives,
 * because OnNext re-enables it. OnCompleted ends the subscription through the IDisposable kept
 * from Subscribe.
 */
using System;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Controls.Utils
{
    using DownloadedFileObservable;

    public class BusyIndicatorViewModel : ViewModelBase, IBusyIndicatorViewModel, IObserver<IDownloadedFileProgressInfo>
    {

        #region Properties

        public string Title { get; set; }
        #region Download info

        private int _downloadProgress;
        public int DownloadProgress
        {
            get
            {
                return _downloadProgress;
            }
            private set
            {
                // Each of these setters skips the change notification when the value is unchanged,
                // so repeated identical messages do not refresh the view.
                if (_downloadProgress == value) return;
                _downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }

        private int _downloadedFilesCount;

        public int DownloadedFilesCount
        {
            get { return _downloadedFilesCount; }
            private set
            {
                if (_downloadedFilesCount == value)
                    return;
                _downloadedFilesCount = value;
                RaisePropertyChanged("DownloadedFilesCount");
            }
        }

        private int _downloadedFileIndex;
        public int DownloadedFileIndex
        {
            get { return _downloadedFileIndex; }
            private set
            {
                if (_downloadedFileIndex == value) return;
                _downloadedFileIndex = value;
                RaisePropertyChanged("DownloadedFileIndex");
            }
        }

        private bool _isDownloadStarted;
        public bool IsDownloadStarted
        {
            get
            {
                return _isDownloadStarted;
            }
            set
            {
                if (_isDownloadStarted == value) return;
                _isDownloadStarted = value;
                RaisePropertyChanged("IsDownloadStarted");
            }
        }

        private bool _isDownloadFragement;
        public bool IsDownloadFragement
        {
            get { return _isDownloadFragement; }
            set
            {
                // Unlike the other properties, this setter raises a notification on every
                // assignment, even when the value is unchanged.
                _isDownloadFragement = value;
                RaisePropertyChanged("IsDownloadFragement");
            }
        }

        /// <summary>
        /// Replaced on every OnNext, so a stop calls the Cancel action of the latest message.
        /// </summary>
        private Action Cancel { get; set; }
        #region Commands

        private DelegateCommand _stopDownloadedCommand;
        public DelegateCommand StopDownloadedCommand
        {
            get
            {
                return _stopDownloadedCommand ?? (_stopDownloadedCommand = new DelegateCommand(StopDownloadedExecuted,
                                                                                              StopDownloadedCanExecute, true));
            }
        }

        private bool _stopDownloadedCanExecute = true;

        protected bool StopDownloadedCanExecute()
        {
            return _stopDownloadedCanExecute;
        }

        protected void StopDownloadedExecuted()
        {
            // Cleared before Cancel runs, so the command reports it cannot execute until OnNext
            // sets the flag again.
            _stopDownloadedCanExecute = false;

            Cancel();
        }

        #endregion
        #endregion

        #endregion
        #region Constructors
        public BusyIndicatorViewModel()
        {
            Title = Resources.ExportBusyIndicatorDeviceArchiveTitle;
            // Every instance subscribes to the one provider held by
            // DownloadedFileObservableDispatcher.Instance, so every busy indicator receives the
            // same messages.
            this.Subscribe(DownloadedFileObservableDispatcher.Instance.Provider);
        }

        #endregion

        #region IObserver<IDownloadedFileProgressInfo> members

        public virtual void Subscribe(IObservable<IDownloadedFileProgressInfo> provider)
        {
            // A null provider leaves no subscription. The stored IDisposable is what Unsubscribe
            // later disposes.
            if (provider != null)
                _unsubscriber = provider.Subscribe(this);
        }
        public virtual void OnCompleted()
        {
            this.Unsubscribe();
        }
        public virtual void OnError(Exception e)
        {
        }
        public virtual void OnNext(IDownloadedFileProgressInfo value)
        {
            _stopDownloadedCanExecute = true;
            IsDownloadStarted = value.IsDownloadStarted;
            DownloadProgress = value.DownloadProgress;
            // A value of -1 for the index or count means the message carries none, so the previous
            // value stays; the progress-only DownloadedFileProgressInfo constructor sends -1 for
            // both. DownloadProgress has no such check, so it takes -1 whenever a message omits
            // the progress.
            if (value.DownloadedFileIndex > -1)
            {
                DownloadedFileIndex = value.DownloadedFileIndex;
            }

            if (value.DownloadedFilesCount > -1)
            {
                DownloadedFilesCount = value.DownloadedFilesCount;
            }

            IsDownloadFragement = value.IsDownloadFragement;
            Cancel = value.Cancel;
        }

        private IDisposable _unsubscriber;
        public virtual void Unsubscribe()
        {
            _unsubscriber.Dispose();
        }
        #endregion
    }
}
