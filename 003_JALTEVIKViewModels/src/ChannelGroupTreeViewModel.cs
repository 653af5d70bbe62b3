/*
 * Gives bindings one shared view model over the channel group tree. Each read of the root or its
 * children goes straight to the tree. The view model also holds the selected item and announces
 * changes to it.
 */
using DevExpress.Xpf.Mvvm;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic;

namespace JALTEVIK.ViewModels
{
    public class ChannelGroupTreeViewModel : ViewModelBase
    {
        private static ChannelGroupTreeViewModel _instance;
        public static ChannelGroupTreeViewModel Instance
        {
            // Created on the first read and returned from then on.
            get { return _instance ?? (_instance = new ChannelGroupTreeViewModel()); }
        }

        /// <summary>
        /// Private, so Instance is the only way to get one.
        /// </summary>
        private ChannelGroupTreeViewModel()
        {
        }

        public IChannelTreeItem RootItem
        {
            get
            {
                return ChannelGroupTree.Instance.Root;
            }
        }

        public IEnumerable<IChannelTreeItem> ChannelGroupTreeItems
        {
            get
            {
                return ChannelGroupTree.Instance.Root.ChildCollection;
            }
        }

        private object _selectedItem;
        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                // Raised after the field is stored so handlers read the new value; raised even
                // when the value is unchanged.
                RaisePropertyChanged("SelectedItem");
            }
        }
    }
}
