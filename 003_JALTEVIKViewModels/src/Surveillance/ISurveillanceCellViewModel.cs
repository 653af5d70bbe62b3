/*
 * Declares one surveillance grid cell: channel and format text, the wrapped ISurveillanceCell,
 * media sources with a selected one, available stream types, recording state and controls, PTZ
 * selections and commands, grid position, related alarm events with the last one, and display and
 * sound options. Actions such as Expand, Collapse, Close and RequestDettach sit beside events with
 * matching names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using Entities.DeviceOriented;
using DevExpress.Xpf.Mvvm;
using MediaSourcePlayer.MediaSource;
using JALTEVIK.ViewModels.AlarmWindow;

namespace JALTEVIK.ViewModels.Surveillance
{
    public interface ISurveillanceCellViewModel
    {
        bool IsSelected { get; set; }

        string ChannelName { get; set; }
        string EncodeType { get; set; }
        string ImageSize { get; set; }
        string Fps { get; set; }
        string Bitrate { get; set; }
        VisibleFormatParameters VisibleFormatParameters { get; set; }
        ISurveillanceCell SurveillanceCellModel { get; }
        MediaSourceContainer SelectedMediaSource { get; set; }
        IEnumerable<MediaSourceContainer> MediaSourceCollection { get; }

        double SurveillanceCellWidth { get; set; }

        IEnumerable<StreamTypes> AvaliableStreamTypes { get; }

        bool IsRecorded { get; }

        void StopPlayback();
        /// <summary>
        /// stopRecord defaults to true, so Close() with no argument is the same as Close(true).
        /// </summary>
        void Close(bool stopRecord = true);
        void Expand();
        void Collapse();
        void CollapseOnDragEnd();
        void SelectBestStream();

        event EventHandler ExpandRequest;
        event EventHandler CollapseRequest;
        event EventHandler CollapseOnDragEndRequest;
        event EventHandler MediaSourceCollectionInitialized;
        /// <summary>
        /// The interface declares PropertyChanged itself rather than extending
        /// INotifyPropertyChanged; a class implementing both can satisfy them with one public
        /// PropertyChanged event.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
        event EventHandler CloseRequest;
        event EventHandler DettachRequest;

        void SelectStream(StreamTypes streamType);
        void StartRecord();
        void StopRecord();
        void RequestStopRecord();
        void RequestDettach();

        #region Ptz
        /// <summary>
        /// The PTZ members pair preset and tour number lists with selected numbers, three
        /// radio-button flags for preset, tour and scan, start and stop commands for tours and line
        /// scans, and mouse PTZ settings.
        /// </summary>
        bool IsPtzEnabled { get; }
        IEnumerable<int> PtzPresetNumberCollection { get; }
        int SelectedPtzPresetNumber { get; set; }
        bool IsPtzPresetRadioBtnChecked { get; set; }
        bool IsPtzTourRadioBtnChecked { get; set; }
        bool IsPtzScanRadioBtnChecked { get; set; }
        IEnumerable<int> PtzTourNumberCollection { get; }
        int SelectedPtzTourNumber { get; set; }
        DelegateCommand PtzGoToPresetCommand { get; }
        DelegateCommand PtzTourStartCommand { get; }
        DelegateCommand PtzTourStopCommand { get; }
        DelegateCommand PtzLineScanStartCommand { get; }
        DelegateCommand PtzLineScanStopCommand { get; }
        bool IsMousePtzOperationsActivated { get; set; }
        bool IsMousePtzButtonVisible { get; }
        #endregion

        /// <summary>
        /// GridColumn and GridRow are plain settable ints giving the cell's place in a grid.
        /// </summary>
        int GridColumn { get; set; }
        int GridRow { get; set; }
        System.Collections.ObjectModel.ObservableCollection<AlarmEvent> RelatedEventsCollection { get; }

        bool KeepAspectRatio { get; set; }

        bool IsSoundSwitchOn { get; set; }

        string SnapshootArchiveDirectory { get; }

        IArchiveSettings ArchiveSettings { get; }

        AlarmEvent LastEvent { get; }
    }
}
