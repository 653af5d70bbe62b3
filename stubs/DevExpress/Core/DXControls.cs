// Stand-in for DevExpress.Xpf.Core's DXDialog, DXTabControl and DXTabItem (DevExpress WPF is not
// served): the plain WPF window and tab control with the members the controls use; the dialog
// with its default OK and Cancel buttons.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// Its content over the OK and Cancel buttons: OK closes it with DialogResult true, Cancel (or
    /// Esc, or the window's close box) with false.
    /// </summary>
    public class DXDialog : Window
    {
        public DXDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            var ok = DialogButton("OK");
            ok.SetValue(Button.IsDefaultProperty, true);
            ok.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) => DialogResult = true));
            var cancel = DialogButton("Отмена");
            cancel.SetValue(Button.IsCancelProperty, true);
            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            buttons.SetValue(DockPanel.DockProperty, Dock.Bottom);
            buttons.AppendChild(ok);
            buttons.AppendChild(cancel);
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(buttons);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var adorners = new FrameworkElementFactory(typeof(System.Windows.Documents.AdornerDecorator)); // as in Window's own template
            adorners.AppendChild(panel);
            var root = new FrameworkElementFactory(typeof(Border));
            root.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            root.AppendChild(adorners);
            Template = new ControlTemplate(typeof(DXDialog)) { VisualTree = root };
        }

        private static FrameworkElementFactory DialogButton(string text)
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentProperty, text);
            button.SetValue(MinWidthProperty, 75.0);
            button.SetValue(MarginProperty, new Thickness(4));
            return button;
        }
    }

    public class DXTabItem : TabItem
    {
    }

    /// <summary>
    /// DevExpress's HeaderLocation also has Left, Right and Bottom; this stub has only None and
    /// Top.
    /// </summary>
    public enum HeaderLocation
    {
        None,
        Top
    }

    /// <summary>
    /// This stub's event arguments carry nothing, unlike DevExpress's, which give the old and new
    /// selected index and item.
    /// </summary>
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
