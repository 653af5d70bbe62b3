// Stand-in for DevExpress.Xpf.Core's DXDialog, DXTabControl and DXTabItem (DevExpress WPF is not
// served): the plain WPF window and tab control with the members the controls use.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]

namespace DevExpress.Xpf.Core
{
    public class DXDialog : Window
    {
    }

    public class DXTabItem : TabItem
    {
    }

    public enum HeaderLocation
    {
        None,
        Top
    }

    public class TabControlSelectionChangedEventArgs : EventArgs
    {
    }

    public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);

    public class TabControlView
    {
        private readonly DXTabControl _owner;
        private HeaderLocation _headerLocation = HeaderLocation.Top;

        internal TabControlView(DXTabControl owner)
        {
            _owner = owner;
        }

        /// <summary>None hides the tab headers; the selected tab's content stays shown.</summary>
        public HeaderLocation HeaderLocation
        {
            get { return _headerLocation; }
            set
            {
                _headerLocation = value;
                _owner.ApplyHeaderLocation();
            }
        }
    }

    public class DXTabControl : TabControl
    {
        public DXTabControl()
        {
            View = new TabControlView(this);
        }

        public TabControlView View { get; private set; }

        public new event TabControlSelectionChangedEventHandler SelectionChanged;

        internal void ApplyHeaderLocation()
        {
            foreach (var item in Items)
            {
                var tabItem = item as TabItem;
                if (tabItem != null)
                    tabItem.Visibility = View.HeaderLocation == HeaderLocation.None ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ApplyHeaderLocation();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var handler = SelectionChanged;
            if (handler != null)
                handler(this, new TabControlSelectionChangedEventArgs());
        }
    }
}
