/*
 * Wraps a channel as an entry in the reaction grid's channel list. IsEnabled raises a property
 * change whenever it is set. Contains reports whether a list already has an entry for a channel.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;

namespace JALTEVIK.ViewModels.AlarmRules
{
    public class ChannelExt : ViewModelBase
    {
        private bool _isEnabled;

        // ResetEnabledChannel changes it in place; the combo items of the reaction grid follow it.
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        public IChannel Channel { get; private set; }

        public ChannelExt(IChannel channel, bool isEnabled = true)
        {
            IsEnabled = isEnabled;
            Channel = channel;
        }

        /// <summary>
        /// Entries are matched by channel Id, so different objects for the same channel count as
        /// one. The channel and every entry's Channel must be non-null, because Id is read from
        /// each.
        /// </summary>
        public static bool Contains(IChannel channel, ObservableCollection<ChannelExt> channels)
        {
            return channels.ToList().Exists(ch => ch.Channel.Id == channel.Id);
        }
    }
}
