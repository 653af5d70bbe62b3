/*
 * One selectable stream type for a channel, with an availability flag that
 * RecordModeChannelViewModel sets when the channel has a stream of that type; ToString supplies
 * the display title.
 */
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;

namespace JALTEVIK.ViewModels.Archive
{
    public class StreamTypeViewModel : ViewModelBase
    {
        private readonly StreamTypes _streamType;
        private bool _isAvaliable;

        public StreamTypeViewModel(StreamTypes streamType, bool isAvaliable)
        {
            _streamType = streamType;
            _isAvaliable = isAvaliable;
        }

        public StreamTypes StreamType
        { get { return _streamType; } }

        public bool IsAvaliable
        {
            get { return _isAvaliable; }
            set
            {
                // Raises the change so bound views can update which entries are selectable.
                _isAvaliable = value;
                RaisePropertyChanged("IsAvaliable");
            }
        }

        public override string ToString()
        {
            return _streamType.GetTitleString();
        }

    }
}
