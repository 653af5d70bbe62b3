/*
 * Holds five show/hide flags for a channel's format details (channel name, encode type, image
 * size, fps and bitrate), all starting as true. The channel name, encode type, image size and fps
 * setters store the new value and then raise PropertyChanging with the property's name. The
 * bitrate setter only stores the value.
 */
using System.ComponentModel;

namespace JALTEVIK.ViewModels
{
    public sealed class VisibleFormatParameters : INotifyPropertyChanging
    {
        private bool _isChannelNameVisible;
        private bool _isEncodeTypeVisible;
        private bool _isImageSizeVisible;
        private bool _isFpsVisible;
        private bool _isBitrateVisible;

        /// <summary>
        /// These assignments go through the setters, but no handler can be attached yet during
        /// construction, so no PropertyChanging fires here.
        /// </summary>
        public VisibleFormatParameters()
        {
            IsChannelNameVisible = true;
            IsEncodeTypeVisible = true;
            IsImageSizeVisible = true;
            IsFpsVisible = true;
            IsBitrateVisible = true;
        }

        public bool IsBitrateVisible
        {
            get { return _isBitrateVisible; }
            set { _isBitrateVisible = value; }
        }

        public bool IsChannelNameVisible
        {
            get { return _isChannelNameVisible; }
            set 
            {
                _isChannelNameVisible = value;
                RaisePropertyChanging("IsChannelNameVisible");
            }
        }

        public bool IsEncodeTypeVisible
        {
            get { return _isEncodeTypeVisible; }
            set
            {
                _isEncodeTypeVisible = value;
                RaisePropertyChanging("IsEncodeTypeVisible");
            }
        }

        public bool IsImageSizeVisible
        {
            get { return _isImageSizeVisible; }
            set
            {
                _isImageSizeVisible = value;
                RaisePropertyChanging("IsImageSizeVisible");
            }
        }

        public bool IsFpsVisible
        {
            get { return _isFpsVisible; }
            set
            {
                _isFpsVisible = value;
                RaisePropertyChanging("IsFpsVisible");
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Copying the event to a local first means a handler removed on another thread between the
        /// null check and the call cannot cause a NullReferenceException.
        /// </summary>
        private void RaisePropertyChanging(string propName)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (handler != null)
                handler(this, new PropertyChangingEventArgs(propName));
        }

        /// <summary>
        /// Lists four flags in the order channel name, encode type, fps, image size; with all flags
        /// true it gives IsChannelNameVisible=True; IsEncodeTypeVisible=True; IsFpsVisible=True;
        /// IsImageSizeVisible=True.
        /// </summary>
        public override string ToString()
        {
            return string.Format("IsChannelNameVisible={0}; IsEncodeTypeVisible={1}; IsFpsVisible={2}; IsImageSizeVisible={3}", IsChannelNameVisible, IsEncodeTypeVisible, IsFpsVisible, IsImageSizeVisible);
        }
    }
}
