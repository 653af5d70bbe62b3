/*
 * Forwards the events of an ArchivePackDirector to the shared DownloadedFileObservableDispatcher
 * provider as progress reports. Each report carries Stop, so the progress UI can cancel the
 * export. Start reports index 0 of the count and each next step reports its index. Finish sends a
 * closing report and shows any error, while a start-up error only shows its message. Both end by
 * calling the subclass's RaiseFinishExport. Raw download progress is passed to a virtual hook that
 * subclasses may override.
 */
using System;
using System.Windows;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs;
using JALTEVIK.Controls.Resources;
using Entities.DeviceOriented;
using JALTEVIK.ViewModels.Controls.Utils;
using JALTEVIK.ViewModels.Controls.Utils.DownloadedFileObservable;

namespace JALTEVIK.Controls.TabControl.TabCommandControls
{
    public abstract class ArchiveDowloadedBase
    {
        /// <summary>
        /// Owned by this instance; its event subscriptions live exactly as long as the director
        /// does.
        /// </summary>
        protected readonly ArchivePackDirector Director = new ArchivePackDirector();
        /// <summary>
        /// Passed unchanged into every progress report; subclasses set it before exporting.
        /// </summary>
        protected bool IsDownloadFragement = false;
        protected ArchiveDowloadedBase()
        {
            Director.OnStart += OnStart;
            Director.OnNext += OnNext;
            Director.OnFinish += OnFinish;
            Director.OnError += OnError;
            Director.OnDownloadedProgress += OnDownloadProgress;
        }

        private void OnStart(object sender, ArchivePackStartEventArgs arg)
        {
            // At start the index is 0, so a pack of 10 items first reports 0 of 10.
            DownloadedFileObservableDispatcher.Instance.Provider.Download(
                new DownloadedFileProgressInfo(Stop, arg.Count, 0, IsDownloadFragement)
                );
        }

        private void OnNext(object sender, ArchivePackNextEventArgs arg)
        {
            DownloadedFileObservableDispatcher.Instance.Provider.Download(
                new DownloadedFileProgressInfo(Stop, arg.Count, arg.Index, IsDownloadFragement)
                );
        }

        /// <summary>
        /// The closing report uses the constructor without counts. A failed export gets the
        /// generic message with its first error.
        /// </summary>
        private void OnFinish(object sender, ArchivePackFinishEventArgs arg)
        {
            DownloadedFileObservableDispatcher.Instance.Provider.Download(
                 new DownloadedFileProgressInfo(Stop, false, IsDownloadFragement)
                 );

            if (arg.HasError) 
            {
                ShowMessage(string.Format(ExceptionResource.ErrorExport, arg.Message));
            }
            RaiseFinishExport();
        }

        /// <summary>
        /// The export did not start: shows the message and ends it.
        /// </summary>
        private void OnError(object sender, ArchivePackErrorEventArgs arg)
        {
            ShowMessage(arg.Message);
            RaiseFinishExport();
        }

        private static void ShowMessage(string message)
        {
            // Invoke runs the message box on the application's UI thread and blocks until the user
            // closes it. RaiseFinishExport therefore runs only after the message is dismissed.
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.MessageBox.Show(message);
                }));
        }

        protected abstract void RaiseFinishExport();
        
        private void OnDownloadProgress(object sender, DownloadProgressUpdatedEventArgs e)
        {
            // Unwraps the event arguments so subclasses override a simpler signature.
            OnDownloadProgress(e);
        }

        protected virtual void OnDownloadProgress(DownloadProgressUpdatedEventArgs e)
        { }
        

        /// <summary>
        /// Returns at once; the director then finishes the export, and OnFinish ends it.
        /// </summary>
        public void Stop()
        {
            Director.ExportStopAsync();
        }
    }
}
