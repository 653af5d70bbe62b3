/*
 * Declares a change-notifying tree node with a title, an untyped object payload and a settable
 * child collection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace JALTEVIK.ViewModels.DeviceArchive
{
    public interface ITreeNode : INotifyPropertyChanged{
        string Title { get; set; }
        object Data { get; set; }
        ObservableCollection<ITreeNode> ItemCollection { get; set; }
    }
}
