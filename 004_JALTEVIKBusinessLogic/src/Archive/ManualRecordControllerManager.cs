using System;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive.ManualRecordController
{
    /// <summary>
    /// The live view's manual recording of a channel, handed on to each cell: the record service
    /// records the channel until it is stopped, whatever the plan says.
    /// </summary>
    public class ManualRecordControllerManager
    {
        private readonly IRecordService _recordService;

        public ManualRecordControllerManager(IRecordService recordService)
        {
            _recordService = recordService;
            _recordService.ChannelRecordStatusChanged += (sender, e) =>
            {
                var handler = RecordStatusChanged;
                if (handler != null)
                    handler(this, e);
            };
        }

        public event EventHandler<ChannelRecordStatusChangedEventArgs> RecordStatusChanged;

        public bool IsRecording(IChannel channel)
        {
            return _recordService.IsRecording(channel.Id);
        }

        public void StartRecord(IChannel channel)
        {
            _recordService.StartManualRecord(channel.Id);
        }

        public void StopRecord(IChannel channel)
        {
            _recordService.StopManualRecord(channel.Id);
        }
    }
}
