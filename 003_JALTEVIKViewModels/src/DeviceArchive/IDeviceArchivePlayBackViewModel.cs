/*
 * Declares the device archive playback contract: a device tree and busy indicator, a record list
 * with selection, start, stop, pause and resume commands, frame time, file length and position,
 * speed scaling through fast and slow commands or the two bool-returning methods, an aspect ratio
 * option, archive settings and a channel description.
 */
using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using Entities.DeviceOriented;
using JALTEVIK.ViewModels.Controls.Utils;
using JALTEVIK.ViewModels.Surveillance;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.DeviceArchive
{
    public interface IDeviceArchivePlayBackViewModel
    {
        IDeviceTreeViewModel DeviceTreeViewModel { get; }
        IBusyIndicatorViewModel BusyIndicatorViewModel { get; }
        List<PlayBackDeviceRecord> RecordsList { get; }
        PlayBackDeviceRecord SelectedRecord { get; set; }
        DelegateCommand StartPlayBackCommand { get; }
        DelegateCommand StopPlayBackCommand { get; }
        DelegateCommand PausePlayBackCommand { get; }
        DelegateCommand ResumePlayBackCommand { get; }
        /// <summary>
        /// FrameDateTime is nullable, so it can hold no frame time at all.
        /// </summary>
        DateTime? FrameDateTime { get; set; }
        uint FileLength { get; set; }

        /// <summary>
        /// Through this interface only FileLength can be set; FilePosition is read-only, and
        /// IsDragPositionStarted is the settable flag for position dragging.
        /// </summary>
        uint FilePosition { get; }
        bool IsDragPositionStarted { get; set; }
        bool IsPlaybackStarted { get; }

        DelegateCommand FastPlayBackCommand { get; }
        DelegateCommand SlowPlayBackCommand { get; }

        int ScaleSpeedPlay { get; set; }
        bool CanExecuteScalePlaybackSpeed { get; }

        bool KeepOriginalAspectRatio { get; set; }

        bool IncreasePlaybackSpeed();
        bool DecreasePlaybackSpeed();

        IArchiveSettings ArchiveSettings { get; }

        string PlaybackChannelDescription { get; }
    }
}
