/*
 * Declares a per-channel record mode view model over an IChannel: name, id, status and streams,
 * the available schedules with the selected and current one and its ScheduleType, separate Stop
 * and Continous schedules, the available stream types with the chosen recordable stream, change
 * and init flags, a record folder name, and a call that applies stream changes.
 */
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using Entities.DeviceOriented;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.Archive.Interface
{
    public interface IRecordModeChannelViewModel
    {
        IChannel ChannelModel { get; }
        string ChannelName { get; }
        long Id { get; }
        ChannelStatuses Status { get; }
        IEnumerable<IStreamViewModel> StreamViewModelCollection { get; }

        IEnumerable<ISchedule> Schedules { get; }
        bool AnySchedules { get; }
        ISchedule SelectedSchedule { get; set; }

        ScheduleType SelectedScheduleType { get; set; }
        ISchedule CurrentSchedule { get; set; }
        ISchedule StopSchedule { get; }
        ISchedule ContinousSchedule { get; }

        System.Collections.ObjectModel.ObservableCollection<StreamTypeViewModel> AvaliableStreamTypes { get; }
        StreamTypeViewModel RecordableStream { get; set; }

        bool IsRecordableStreamChanged { get; }
        bool IsScheduleChanged { get; }
        bool IsInit { get; }

        void ApplyRecordStreamChanges();
        string RecordFolderName { get; set; }
    }
}
