/*
 * Keeps the list of channels a rule records, each wrapped in a ChannelRecordSettingsVm over its
 * ChannelRecordSettings. SelectedForAddition and SelectedForRemoval have public setters and are
 * read only when a command runs. The wrapper edits its settings object in place, so changes to
 * Duration or IsRecording go directly into the wrapped ChannelRecordSettings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// Записываемые каналы правила: добавляются из выбранных в дереве каналов, удаляются выбранные в списке.
    /// </summary>
    public class RecordedRuleChannelsSelectorVm : ViewModelBase, IRecordedRuleChannelsSelectorVm
    {
        private DelegateCommand _addRecordeableChannelsCommand;
        private DelegateCommand _removeRecordeableChannelsCommand;

        public RecordedRuleChannelsSelectorVm(IDeviceTreeViewModel deviceTreeViewModel)
        {
            DeviceTreeViewModel = deviceTreeViewModel;
            ChannelRecordSettingsVmCollection = new ObservableCollection<IChannelRecordSettingsVm>();
            SelectedForRemoval = new List<IChannelRecordSettingsVm>();
            SelectedForAddition = new List<object>();
        }

        public ObservableCollection<IChannelRecordSettingsVm> ChannelRecordSettingsVmCollection { get; private set; }
        public List<IChannelRecordSettingsVm> SelectedForRemoval { get; set; }
        public List<object> SelectedForAddition { get; set; }
        public IDeviceTreeViewModel DeviceTreeViewModel { get; private set; }

        public DelegateCommand AddRecordeableChannelsCommand
        {
            get
            {
                return _addRecordeableChannelsCommand ?? (_addRecordeableChannelsCommand = new DelegateCommand(() =>
                {
                    // Only IChannelViewModel items count, so device nodes or other objects in the
                    // selection are ignored. A channel already in the list is skipped by reference
                    // comparison of the channel model, and the whole filter is evaluated before
                    // any channel is added.
                    foreach (var channel in SelectedForAddition.OfType<IChannelViewModel>().Select(c => c.ChannelModel)
                        .Where(c => ChannelRecordSettingsVmCollection.All(s => s.ChannelModel != c)).ToList())
                    {
                        // New entries default to recording with the window shown and a Duration of
                        // 10.
                        ChannelRecordSettingsVmCollection.Add(new ChannelRecordSettingsVm(
                            new ChannelRecordSettings { Channel = channel, IsShowWindow = true, IsRecording = true, Duration = 10 }));
                    }
                }));
            }
        }

        public DelegateCommand RemoveRecordeableChannelsCommand
        {
            get
            {
                return _removeRecordeableChannelsCommand ?? (_removeRecordeableChannelsCommand = new DelegateCommand(() =>
                {
                    // Copied first, so the loop iterates a snapshot even if SelectedForRemoval
                    // changes while items are removed; Remove ignores items that are not in the
                    // collection.
                    foreach (var settings in SelectedForRemoval.ToList())
                        ChannelRecordSettingsVmCollection.Remove(settings);
                }));
            }
        }
    }

    /// <summary>
    /// Настройки записи одного канала правила.
    /// </summary>
    public class ChannelRecordSettingsVm : ViewModelBase, IChannelRecordSettingsVm
    {
        /// <summary>
        /// Reads and writes pass straight through to the given settings object; only Duration and
        /// IsRecording raise change notifications, and the IsShowWindow flag set at creation is not
        /// exposed.
        /// </summary>
        public ChannelRecordSettingsVm(ChannelRecordSettings channelRecordSettings)
        {
            ChannelRecordSettings = channelRecordSettings;
        }

        public ChannelRecordSettings ChannelRecordSettings { get; private set; }

        public IChannel ChannelModel
        {
            get { return ChannelRecordSettings.Channel; }
        }

        public string DeviceName
        {
            // Read through the channel on every access, so a rename shows on the next read, but no
            // notification is raised for it.
            get { return ChannelModel.CoupledDevice.Name; }
        }

        public string ChannelName
        {
            get { return ChannelModel.Name; }
        }

        public int Duration
        {
            get { return ChannelRecordSettings.Duration; }
            set
            {
                ChannelRecordSettings.Duration = value;
                RaisePropertyChanged("Duration");
            }
        }

        public bool IsRecording
        {
            get { return ChannelRecordSettings.IsRecording; }
            set
            {
                ChannelRecordSettings.IsRecording = value;
                RaisePropertyChanged("IsRecording");
            }
        }
    }
}
