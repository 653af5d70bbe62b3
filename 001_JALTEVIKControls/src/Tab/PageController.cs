/*
 * Builds one tab page from a TabMetadata and keeps the page's trees, loading state and command
 * availability in step with what the user does. The constructor creates the tree controls and the
 * optional command bar from the metadata types with Activator.CreateInstance and subscribes to
 * their events. Expanding a node loads its children on a background task. Refresh fills whole
 * trees from every module listed in the metadata. After a click, a selection change or a refresh,
 * EnableCommands works out again whether video add and export are allowed. UI work from background
 * tasks goes back through the dispatcher captured on the thread that started the refresh.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GUI.CustomException;
using GUI.UiCore;
using JALTEVIK.Controls.Resources;
using JALTEVIK.Controls.TreeControl;
using JALTEVIK.Controls.TreeControl.Controller;
using JALTEVIK.Utils.Logger;
using Client = GUI.Client;
using Holders = GUI.Holders;
using TabCommandControls = JALTEVIK.Controls.TabControl.TabCommandControls;

namespace JALTEVIK.Controls.Tab
{
    public class PageController : IPageController
    {
        private readonly TreeTabPage _page;
        private readonly TabMetadata _tabMetadata;
        /// <summary>
        /// Owner of this page; it supplies tree parameters and the tab selection, and it receives
        /// the video-add and command enable calls.
        /// </summary>
        private readonly NavigationController _parentController;
        public TreeTabPage Page { get { return _page; } }

        public TabMetadata Metadata { get { return _tabMetadata; } }

        private readonly object _lockObject = new object();

        private readonly Logger _logger = new Logger();

        /// <summary>
        /// Order matters here: both trees are assigned before the command control, which takes
        /// references to them, and SetMainGridPosition runs last because it depends on whether a
        /// time tree was assigned.
        /// </summary>
        public PageController(NavigationController parentController, TabMetadata tabMetadata)
        {
            _tabMetadata = tabMetadata;
            _parentController = parentController;
            _page = new TreeTabPage
            {
                Header = _tabMetadata.Header,
                Tag = _tabMetadata.Id,
            };

            // TabMetadata only accepts Control subclasses that implement ITreeControl, so this
            // cast holds; the type needs a parameterless constructor.
            var tree = (ITreeControl)Activator.CreateInstance(_tabMetadata.TreeControlType);
            _page.TreeControl = tree;
            _page.TreeControl.IsReadOnly = true;
            _page.TreeControl.PageController = this;
            // The first tree has its own Expand and SelectedNodeChanged handlers so that
            // TreeExpand restores selection against the correct tree; the Collapse and
            // double-click handlers are shared with the time tree.
            _page.TreeControl.SelectedNodeChanged += Tree_SelectedNodeChanged;
            _page.TreeControl.Expand += TreeControl_Expand;
            _page.TreeControl.Collapse += Tree_Collapse;
            _page.TreeControl.MouseDoubleClick += Tree_MouseDoubleClick;
            _page.TreeControl.PreviewMouseLeftButtonDown += TreeControl_PreviewMouseLeftButtonDown;
            if (_tabMetadata.TreeControlTimeType != null)
            {
                var treeTime = (ITreeControl)Activator.CreateInstance(_tabMetadata.TreeControlTimeType);
                _page.TreeControlTime = treeTime;
                _page.TreeControlTime.IsReadOnly = true;
                _page.TreeControlTime.PageController = this;
                _page.TreeControlTime.Expand += TreeControlTime_Expand;
                _page.TreeControlTime.Collapse += Tree_Collapse;
                _page.TreeControlTime.MouseDoubleClick += Tree_MouseDoubleClick;
                _page.TreeControlTime.SelectedNodeChanged += TreeTime_SelectedNodeChanged;
                _page.TreeControlTime.PreviewMouseLeftButtonDown += TreeControlTime_PreviewMouseLeftButtonDown;
            }
            if (_tabMetadata.TabCommandControlType != null)
            {
                var commandControl = (ITabCommandControl)Activator.CreateInstance(_tabMetadata.TabCommandControlType);
                commandControl.TreeControl = _page.TreeControl;
                // This is null when the metadata has no time tree type.
                commandControl.TreeControlTime = _page.TreeControlTime;
                commandControl.NavigationController = _parentController;
                if (_tabMetadata.ArchiveExportHelper != null)
                {
                    commandControl.ArchiveExportHelper = (TabCommandControls.IDownloadArhive)Activator.CreateInstance(_tabMetadata.ArchiveExportHelper);
                    // The helper is created only when the metadata names a type, and it is
                    // initialised with the system perimeter and archive controller taken from
                    // IoCServiceHelper.
                    commandControl.ArchiveExportHelper.Initialization(Client.Helpers.IoCServiceHelper.SystemPerimeter, Client.Helpers.IoCServiceHelper.ArchiveController);
                }
                _page.TabCommandControl = commandControl;
            }

            _page.SetMainGridPosition();
        }

        private void TreeControlTime_PreviewMouseLeftButtonDown(TreeViewEventArgs e)
        {
            // No node is passed, so only the current selections of both trees decide which
            // commands are enabled.
            EnableCommands();
        }

        private void TreeControl_PreviewMouseLeftButtonDown(TreeViewEventArgs e)
        {
            EnableCommands();
        }

        private void Tree_MouseDoubleClick(TreeViewEventArgs e)
        {
            // Sends the clicked node as a one-item list to the mediator, so Mediator must be set
            // before any double-click.
            Mediator.Drop(new System.Collections.Generic.List<NodeViewData> { e.Node }, -1);
        }

        private void Tree_SelectedNodeChanged(TreeViewEventArgs e)
        {
            // Passing the new node lets IsVideoAdd and IsEnableExport take it into account
            // alongside the trees' selection lists.
            EnableCommands(e.Node);
        }

        private void TreeTime_SelectedNodeChanged(TreeViewEventArgs e)
        {
            EnableCommands(e.Node);
        }

        private void TreeControl_Expand(TreeViewEventArgs e)
        {
            TreeExpand(e, Page.TreeControl);
        }

        private void TreeControlTime_Expand(TreeViewEventArgs e)
        {
            TreeExpand(e, Page.TreeControlTime);
        }

        /// <summary>
        /// Loads a node's children the first time it is expanded; after that, expanding only sets
        /// IsExpanded.
        /// </summary>
        private void TreeExpand(TreeViewEventArgs e, ITreeControl tree)
        {
            if (e.Node == null) return;
            try
            {
                e.Node.IsExpanded = true;
                // A node loads only when both IsLoading and IsLoaded are false; a fresh node
                // (false, false) loads, while a node that was loaded earlier or is loading now is
                // just expanded.
                if (EnableItemLoaded(e.Node))
                {
                    // Old children are cleared and replaced by a single placeholder node while the
                    // real children load.
                    e.Node.Nodes.Clear();
                    //Для корректной отрисовки психологического состояния "Пожалуйста, подождите, идет загрузка"
                    var loadingNode = new NodeViewDataFakeLoad();
                    e.Node.Nodes.Add(loadingNode);
                    // Отмечается до запуска задачи, чтобы повторное раскрытие не начало вторую загрузку
                    e.Node.IsLoading = true;
                    // Child loading runs off the UI thread; this method returns as soon as the
                    // task is started.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            //Загрузка дерева
                            TreeNodeCreator.AddChildNodes(e.Node);

                            // Nodes whose data supports file-system synchronisation get a
                            // synchronizer started on them once their children exist.
                            if (e.Node.NodeData is Client.ISynchronizationFileSystem)
                            {
                                var tsynch = new TreeSynchronizationFileSystem(e.Node);
                                tsynch.Start();
                            }
                            SetSelectedNodesOnTreeExpand(e, tree);
                            // IsLoaded is set only after every step has succeeded, so a failure
                            // leaves the node loadable again.
                            e.Node.IsLoaded = true;
                        }
                        catch
                        {
                            //Проблемы с загрузкой дерева
                            e.Node.IsExpanded = false;
                            e.Node.IsLoaded = false;
                            // Resetting all three flags means the next expand starts a fresh load
                            // attempt.
                            e.Node.IsLoading = false;
                        }
                    });
                }
            }
            catch
            {
                //Проблемы с загрузкой дерева
                e.Node.IsExpanded = false;
                // Same reset for a failure that happens before the task is started.
                e.Node.IsLoaded = false;
                e.Node.IsLoading = false;
            }
            finally
            {
                // This runs once the task has been started, not when loading finishes.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Дочерние ноды, выбранные до обновления, отмечаются множественным выделением
        /// </summary>
        private static void SetSelectedNodesOnTreeExpand(TreeViewEventArgs e, ITreeControl tree)
        {
            if (e.Node.Nodes != null)
            {
                // Each child is compared with every selected node, so n children and m selections
                // cost n×m CheckEquality calls; children that match nothing keep their current
                // IsMultiSelect.
                foreach (NodeViewData node in e.Node.Nodes)
                {
                    foreach (NodeViewData nodeViewData in tree.SelectedNodeViewDatas)
                    {
                        if (Client.ItemData.CheckEquality(node.NodeData, nodeViewData.NodeData))
                        {
                            //Выбранные до обновления ноды проставляются в множественно выделенные
                            node.IsMultiSelect = true;
                        }
                    }
                }
            }
        }

        private void Tree_Collapse(TreeViewEventArgs e)
        {
            // Only the flag changes: children and IsLoaded stay as they are, so expanding the node
            // again shows the same children without reloading them.
            e.Node.IsExpanded = false;
        }

        /// <summary>
        /// Example: RefreshTreeMode.Second refreshes only the time tree, and does nothing if the
        /// page has none; All refreshes both trees.
        /// </summary>
        public void Refresh(RefreshTreeMode refreshTreeMode = RefreshTreeMode.All)
        {
            var tcp = new TreeCreateParameters(_parentController.GetTreeParameters());
            if (_page.TreeControlTime != null)
            {
                // When a time tree exists and the ArchiveSystem or DrivesDevice tab is selected,
                // the first tree's selected nodes are passed under this key so the time tree's
                // modules can use them.
                if (_parentController.IsSelectedTab(Client.ModuleBase.Tabs.ArchiveSystem))
                {
                    tcp.Parameters["ArchiveSystemTimeModule.ChannelNodes"] = _page.TreeControl.SelectedNodeViewDatas;
                }
                else if (_parentController.IsSelectedTab(Client.ModuleBase.Tabs.DrivesDevice))
                {
                    tcp.Parameters["ArchiveSystemTimeModule.ChannelNodes"] = _page.TreeControl.SelectedNodeViewDatas;
                }
            }
            if (refreshTreeMode == RefreshTreeMode.First ||
                refreshTreeMode == RefreshTreeMode.All)
            {
                RefreshTree(_page.TreeControl, _tabMetadata.ModuleList, tcp);
            }
            if (refreshTreeMode == RefreshTreeMode.Second ||
                refreshTreeMode == RefreshTreeMode.All)
            {
                if (_page.TreeControlTime != null)
                {
                    RefreshTree(_page.TreeControlTime, _tabMetadata.ModuleListTime, tcp);
                }
            }
        }

        /// <summary>
        /// Same as the overload above, but the caller's parameters are used as given, with no
        /// channel selection added.
        /// </summary>
        public void Refresh(TreeCreateParameters tcp, RefreshTreeMode refreshTreeMode = RefreshTreeMode.All)
        {
            if (refreshTreeMode == RefreshTreeMode.First ||
                refreshTreeMode == RefreshTreeMode.All)
            {
                RefreshTree(_page.TreeControl, _tabMetadata.ModuleList, tcp);
            }
            if (refreshTreeMode == RefreshTreeMode.Second ||
                refreshTreeMode == RefreshTreeMode.All)
            {
                if (_page.TreeControlTime != null)
                {
                    RefreshTree(_page.TreeControlTime, _tabMetadata.ModuleListTime, tcp);
                }
            }
        }

        /// <summary>
        /// Each module gets its own root node and its own task, so several modules load at once and
        /// each task disables and re-enables the commands by itself.
        /// </summary>
        private void RefreshTree(ITreeControl tree, System.Collections.Generic.IEnumerable<Type> moduleList, TreeCreateParameters tcp)
        {
            try
            {
                foreach (var moduleType in moduleList)
                {
                    // A failure here, before any task starts, reaches the outer catch and is
                    // rethrown as a BusinessLogicException that carries only the message.
                    var module = Holders.ModuleHolder.Instance[moduleType].Module;
                    var npr = module.GetNodeProvider(_tabMetadata.Id);
                    //Добавление модуля - чтобы можно было добавить много модулей.
                    NodeViewData root = NodeViewData.GetRootFakeNode(new NodeProviderData(npr, tcp));
                    // This has to be read here on the calling thread; inside the task,
                    // CurrentDispatcher would belong to the worker thread.
                    var currentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                    Task.Factory.StartNew(() =>
                    {
                        //Древовидная загрузка, соответствующая загрузке по частям в модулях
                        bool isEnableMenu = false;
                        try
                        {
                            // BeginUpdate is paired with EndUpdate in finally, so the tree leaves
                            // update mode even when loading fails.
                            tree.BeginUpdate();
                            // Invoke blocks until the UI thread has disabled the commands, so
                            // nothing can be triggered during the load.
                            currentDispatcher.Invoke(new Action(() =>
                           {
                               _parentController.EnableCommands(false);
                               if (_page.TabCommandControl != null)
                               {
                                   _page.TabCommandControl.EnableRefreshTree(false);
                                   _page.TabCommandControl.EnableExport(false);
                               }
                           }));
                            TreeNodeCreator.AddChildNodes(root);
                            // Export All is enabled at the end only if this module returned at
                            // least one node; a failure before this line leaves it false.
                            isEnableMenu = root.Nodes.Count > 0;
                            // An empty time tree gets a placeholder node and loses its selection,
                            // so the EnableCommands call in finally sees no stale time-tree
                            // selection.
                            if (tree == _page.TreeControlTime && root.Nodes.Count == 0)
                            {
                                root.Nodes.Add(NodeViewData.GetEmptyNode());
                                tree.SelectedNodeViewDatas.Clear();
                            }
                            tree.AddNodeViews(root.Nodes);
                            tree.RefreshSelection();
                        }
                        catch (Exception e)
                        {
                            _logger.WriteLog("Ошибка обновления дерева Message: {0}", e.Message);
                            _logger.WriteLog("Ошибка обновления дерева StackTrace: {0}", e.StackTrace);
                            // Исключение задачи никто не наблюдает: оно передаётся в поток вызвавшего
                            currentDispatcher.BeginInvoke(new Action(() => { throw new BusinessLogicException(ExceptionResource.ErrorLoadingTree, e); }));
                        }
                        finally
                        {
                            tree.EndUpdate();
                            // Runs after both success and failure, so the commands are always
                            // re-enabled, with export state worked out again from the selections.
                            currentDispatcher.Invoke(new Action(() =>
                            {
                                _parentController.EnableCommands(true);
                                EnableCommands();
                                if (_page.TabCommandControl != null)
                                {
                                    _page.TabCommandControl.EnableRefreshTree(true);
                                    _page.TabCommandControl.EnableExportAll(isEnableMenu);
                                }
                            }));
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                throw new BusinessLogicException(ex.Message);
            }
        }

        public void ApplyTreeParameters(System.Collections.Generic.Dictionary<string, object> parameters)
        {
            _page.TreeControl.ApplyTreeParameters(parameters);
            if (_page.TreeControlTime != null)
            {
                _page.TreeControlTime.ApplyTreeParameters(parameters);
            }
        }

        /// <summary>
        /// Video add is always updated; export is updated only when the page has a command bar.
        /// </summary>
        public void EnableCommands(NodeViewData nodeViewData = null)
        {
            _parentController.EnableVideoAdd(IsVideoAdd(nodeViewData));
            if (_page.TabCommandControl != null)
            {
                _page.TabCommandControl.EnableExport(IsEnableExport(nodeViewData));
            }
        }

        /// <summary>
        /// Returns true when the given node, or any selected node in either tree, is playable or is
        /// a channel; with a null node only the selections count.
        /// </summary>
        private bool IsVideoAdd(NodeViewData node)
        {
            if (node != null)
            {
                if (node.NodeData is Client.INodeDataPlay ||
                    node.NodeData is Client.INodeChannel)
                {
                    return true;
                }
            }
            if (Page.TreeControl != null &&
                Page.TreeControl.SelectedNodeViewDatas != null &&
                System.Linq.Enumerable.Any(Page.TreeControl.SelectedNodeViewDatas, nodeViewData =>
                nodeViewData.NodeData is Client.INodeDataPlay || nodeViewData.NodeData is Client.INodeChannel))
            {
                return true;
            }
            if (Page.TreeControlTime != null &&
                Page.TreeControlTime.SelectedNodeViewDatas != null &&
                System.Linq.Enumerable.Any(Page.TreeControlTime.SelectedNodeViewDatas, nodeViewData =>
                nodeViewData.NodeData is Client.INodeDataPlay || nodeViewData.NodeData is Client.INodeChannel))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The rules are stricter than for video add: a selected channel alone enables video add
        /// but not export, and the given node counts only when it is multi-selected and playable.
        /// </summary>
        private bool IsEnableExport(NodeViewData node)
        {
            if (node != null && node.IsMultiSelect && node.NodeData is Client.INodeDataPlay)
            {
                return true;
            }
            if (Page.TreeControl != null &&
                Page.TreeControl.SelectedNodeViewDatas != null &&
                System.Linq.Enumerable.Any(Page.TreeControl.SelectedNodeViewDatas, nodeViewData => nodeViewData.NodeData is Client.INodeDataPlay))
            {
                return true;
            }
            if (Page.TreeControlTime != null && Page.TreeControlTime.SelectedNodeViewDatas != null)
            {
                // Only time-tree selections can enable export through the event-file and record
                // export types.
                if (System.Linq.Enumerable.Any(Page.TreeControlTime.SelectedNodeViewDatas, nodeViewData =>
                    nodeViewData.NodeData is Client.IExportEventFiles ||
                    nodeViewData.NodeData is Client.INodeExportRecords ||
                    nodeViewData.NodeData is Client.INodeExportRecord))
                {
                    return true;
                }

                if (System.Linq.Enumerable.Any(Page.TreeControlTime.SelectedNodeViewDatas, nodeViewData =>
                   nodeViewData.NodeData is Client.INodeDataPlay))
                {
                    return true;
                }
            }
            return false;
        }

        private bool EnableItemLoaded(NodeViewData node)
        {
            return node != null && !node.IsLoading && !node.IsLoaded;
        }

        /// <summary>
        /// Used by double-click; it is assigned from outside after construction.
        /// </summary>
        public Utils.IMainWindowMediator Mediator { get; set; }
    }
}
