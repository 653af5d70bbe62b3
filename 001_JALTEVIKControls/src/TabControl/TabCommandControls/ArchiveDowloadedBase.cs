using System;
using System.Windows;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs;
using JALTEVIK.Controls.Resources;
using Entities.DeviceOriented;
using JALTEVIK.EntitiesInterfaces.Battery.BatteryPackArchive;
using JALTEVIK.EntitiesInterfaces.DeviceOriented.FragementFilter;
using JALTEVIK.EntitiesInterfaces.DeviceOriented.Stop;
using JALTEVIK.EntitiesInterfaces.Frame.FrameFilter;
using JALTEVIK.ExcelExporter;
using JALTEVIK.ViewModels.Controls.Utils;
using JALTEVIK.ViewModels.Controls.Utils.DownloadedFileObservable;

namespace JALTEVIK.Controls.TabControl.TabCommandControls
{
    /// <summary>
    /// Turns Director events into progress reports and message boxes. Subclasses decide what
    /// finishing an export means through RaiseFinishExport.
    /// </summary>
    public abstract class ArchiveDowloadedBase
    {
        protected readonly ArchivePackDirector Director = new ArchivePackDirector();
        /// <summary>
        /// Sent with every progress report. Subclasses set it before starting a download.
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

        /// <summary>
        /// The first report has index 0 of arg.Count. Each report also carries Stop, this object's
        /// stop method.
        /// </summary>
        private void OnStart(object sender, ArchivePackStartEventArgs arg)
        {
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
        /// The closing report uses the constructor without counts. A failed export gets one generic
        /// message rather than the detailed error.
        /// </summary>
        private void OnFinish(object sender, ArchivePackFinishEventArgs arg)
        {
            DownloadedFileObservableDispatcher.Instance.Provider.Download(
                 new DownloadedFileProgressInfo(Stop, false, IsDownloadFragement)
                 );

            if (arg.HasError) 
            {
                // Dispatcher.Invoke runs the message box on the UI thread and blocks this handler
                // until the box is closed.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(ExceptionResource.ErrorExport);
                    }));
            }
            RaiseFinishExport();
        }

        /// <summary>
        /// Only shows the message; it neither reports progress nor raises RaiseFinishExport.
        /// </summary>
        private void OnError(object sender, ArchivePackErrorEventArgs arg)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(arg.Message);
                }));
        }

        protected abstract void RaiseFinishExport();
        
        private void OnDownloadProgress(object sender, DownloadProgressUpdatedEventArgs e)
        {
            OnDownloadProgress(e);
        }

        /// <summary>
        /// Hook for subclasses; the default does nothing.
        /// </summary>
        protected virtual void OnDownloadProgress(DownloadProgressUpdatedEventArgs e)
        { }
        

        /// <summary>
        /// RaiseFinishExport runs here at once, without waiting for the stop to complete. It runs
        /// again in OnFinish if the director reports finishing.
        /// </summary>
        public void Stop()
        {
            Director.ExportStopAsync();
            RaiseFinishExport();
        }
    }
}
