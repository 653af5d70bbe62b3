/*
 * Per-channel recording entry for a rule. Duration and IsRecording are editable; the names, the
 * channel model and the settings are read-only.
 */
using JALTEVIK.BusinessLogic.RuleService;
using Entities.DeviceOriented;

namespace JALTEVIK.ViewModels
{
    public interface IChannelRecordSettingsVm : IViewModelBase
    {
        int Duration { get; set; }
        string DeviceName { get; }
        string ChannelName { get; }
        IChannel ChannelModel { get; }
        ChannelRecordSettings ChannelRecordSettings { get; }
        bool IsRecording { get; set; }
    }
}
