/*
 * A WPF tree for NodeViewData, built entirely in code. A hierarchical template shows Text and
 * takes children from Nodes. The item style binds IsExpanded both ways and colours items whose
 * IsMultiSelect is set. Selection is kept in a list of its own rather than in the TreeView, so
 * several nodes can be marked while Ctrl is held. Calls that replace nodes or toggle the control
 * go through its Dispatcher, so worker threads can use them. RefreshSelection carries the
 * selection over to a newly loaded tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GUI.Client;
using GUI.UiCore;
using JALTEVIK.Controls.TreeControl.Controller;

namespace JALTEVIK.Controls.TreeControl
{
    /// <summary>
    /// Дерево вкладки по умолчанию: узлы NodeViewData, Ctrl+щелчок - множественное выделение
    /// </summary>
    public class TreeViewControl : UserControl, ITreeControl
    {
        private readonly TreeView _treeView = new TreeView();
        private readonly ObservableCollection<NodeViewData> _topNodes = new ObservableCollection<NodeViewData>();
        private readonly List<NodeViewData> _selected = new List<NodeViewData>();
        private readonly Dictionary<string, object> _treeParameters = new Dictionary<string, object>();
        private TreeViewEventHandler _previewMouseLeftButtonDown;
        private TreeViewEventHandler _mouseDoubleClick;

        public TreeViewControl()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Text"));
            _treeView.ItemTemplate = new HierarchicalDataTemplate(typeof(NodeViewData))
            {
                ItemsSource = new System.Windows.Data.Binding("Nodes"),
                VisualTree = text
            };
            var itemStyle = new Style(typeof(TreeViewItem));
            // The binding is two-way, so expanding or collapsing an item in the UI also updates
            // the node's IsExpanded.
            itemStyle.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new System.Windows.Data.Binding("IsExpanded") { Mode = System.Windows.Data.BindingMode.TwoWay }));
            var multiSelect = new DataTrigger { Binding = new System.Windows.Data.Binding("IsMultiSelect"), Value = true };
            multiSelect.Setters.Add(new Setter(BackgroundProperty, Brushes.LightSteelBlue));
            itemStyle.Triggers.Add(multiSelect);
            _treeView.ItemContainerStyle = itemStyle;
            _treeView.ItemsSource = _topNodes;

            // Expanded and Collapsed bubble up from each TreeViewItem, and Raise finds the node
            // through the item's DataContext.
            _treeView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler((s, e) => Raise(Expand, e.OriginalSource)));
            _treeView.AddHandler(TreeViewItem.CollapsedEvent, new RoutedEventHandler((s, e) => Raise(Collapse, e.OriginalSource)));
            _treeView.SelectedItemChanged += TreeView_SelectedItemChanged;
            _treeView.PreviewMouseLeftButtonDown += (s, e) => Raise(_previewMouseLeftButtonDown, e.OriginalSource);
            _treeView.MouseDoubleClick += (s, e) => Raise(_mouseDoubleClick, e.OriginalSource);
            Content = _treeView;
        }

        public bool IsReadOnly { get; set; }

        public IPageController PageController { get; set; }

        public event TreeViewEventHandler SelectedNodeChanged;
        public event TreeViewEventHandler Expand;
        public event TreeViewEventHandler Collapse;

        /// <summary>
        /// Implemented explicitly because UserControl already has MouseDoubleClick and
        /// PreviewMouseLeftButtonDown events with other handler types.
        /// </summary>
        event TreeViewEventHandler ITreeControl.MouseDoubleClick
        {
            add { _mouseDoubleClick += value; }
            remove { _mouseDoubleClick -= value; }
        }

        event TreeViewEventHandler ITreeControl.PreviewMouseLeftButtonDown
        {
            add { _previewMouseLeftButtonDown += value; }
            remove { _previewMouseLeftButtonDown -= value; }
        }

        public Control GetControl()
        {
            return this;
        }

        public IList<NodeViewData> SelectedNodeViewDatas
        {
            // Returns the live list, so callers see later selection changes and may change the
            // list themselves.
            get { return _selected; }
        }

        public void BeginUpdate()
        {
            // Invoke waits for the UI thread, so the control is disabled before the call returns,
            // whichever thread calls it.
            Dispatcher.Invoke(new Action(() => IsEnabled = false));
        }

        public void EndUpdate()
        {
            Dispatcher.Invoke(new Action(() => IsEnabled = true));
        }

        public void AddNodeViews(ObservableCollection<NodeViewData> nodes)
        {
            // The caller's collection is copied on the calling thread, and the UI thread then
            // replaces the top nodes with that copy.
            var newNodes = nodes.ToList();
            Dispatcher.Invoke(new Action(() =>
            {
                _topNodes.Clear();
                foreach (var node in newNodes)
                    _topNodes.Add(node);
            }));
        }

        /// <summary>
        /// Выделенные узлы заменяются равными им узлами нового дерева; не найденные остаются выделенными
        /// </summary>
        public void RefreshSelection()
        {
            // Searches every node built so far, depth first, including the children of nodes that
            // are already loaded.
            var nodes = Flatten(_topNodes.ToList()).ToList();
            for (var i = 0; i < _selected.Count; i++)
            {
                // Each entry is replaced in place by the first node whose data
                // ItemData.CheckEquality matches. An entry with no match keeps its old instance.
                var node = nodes.FirstOrDefault(n => ItemData.CheckEquality(n.NodeData, _selected[i].NodeData));
                if (node != null)
                {
                    node.IsMultiSelect = true;
                    _selected[i] = node;
                }
            }
        }

        public void ApplyTreeParameters(Dictionary<string, object> parameters)
        {
            // Merges the input: its keys overwrite existing ones, and keys not in it keep their
            // earlier values.
            foreach (var parameter in parameters)
                _treeParameters[parameter.Key] = parameter.Value;
        }

        public void ApplyFilterParameters(Dictionary<string, object> parameters)
        {
            // Filter parameters share the same dictionary, so they overwrite tree parameters that
            // use the same key.
            ApplyTreeParameters(parameters);
        }

        public Dictionary<string, object> TreeParameters
        {
            get { return _treeParameters; }
        }

        public DateTime FilterStart { get; set; }

        public DateTime FilterEnd { get; set; }

        public IList<NodeViewData> GetTopNodes()
        {
            // Returns a copy, so callers are not affected by a later replacement of the top nodes.
            return _topNodes.ToList();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var node = e.NewValue as NodeViewData;
            // Nothing happens when the selection is cleared or when the loading placeholder is
            // selected.
            if (node == null || node is NodeViewDataFakeLoad)
                return;
            // Without Ctrl, the previous selection is cleared first, so a plain click leaves only
            // the clicked node.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                foreach (var selected in _selected)
                    selected.IsMultiSelect = false;
                _selected.Clear();
            }
            // With Ctrl held, a node already in the list is removed. With A selected,
            // Ctrl-clicking B gives A and B, and Ctrl-clicking A then leaves only B.
            // SelectedNodeChanged is raised with the clicked node in both cases.
            if (_selected.Contains(node))
            {
                node.IsMultiSelect = false;
                _selected.Remove(node);
            }
            else
            {
                node.IsMultiSelect = true;
                _selected.Add(node);
            }
            var handler = SelectedNodeChanged;
            if (handler != null)
                handler(new TreeViewEventArgs(node));
        }

        private static void Raise(TreeViewEventHandler handler, object source)
        {
            var element = source as FrameworkElement;
            // Nothing is raised when the source is not a FrameworkElement or its DataContext is
            // not a node.
            var node = element == null ? null : element.DataContext as NodeViewData;
            if (handler != null && node != null)
                handler(new TreeViewEventArgs(node));
        }

        private static IEnumerable<NodeViewData> Flatten(IEnumerable<NodeViewData> nodes)
        {
            foreach (var node in nodes)
            {
                yield return node;
                // Each level's children are copied before recursing, giving a pre-order walk over
                // a snapshot of every Nodes collection.
                foreach (var child in Flatten(node.Nodes.ToList()))
                    yield return child;
            }
        }
    }
}
