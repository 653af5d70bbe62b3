/*
 * Connects an ITreeControl's expand and collapse events to lazy child loading, and rebuilds the
 * whole tree from the module's node provider. When a node is expanded and is neither loading nor
 * loaded, it gets a placeholder child and is filled on a background task by TreeNodeCreator.
 * Children that match the control's current selection are then flagged as multi-selected.
 * RefreshTree fills a fake root on a worker between BeginUpdate and EndUpdate and passes the
 * root's children to the control, while each node's IsLoading and IsLoaded flags stop a second
 * load from starting.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using GUI.Client;
using GUI.CustomException;
using GUI.UiCore;
using JALTEVIK.Controls.Resources;
using JALTEVIK.Utils.Logger;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace JALTEVIK.Controls.TreeControl
{
    public class TreeController
    {
        #region Fields

        private readonly ITreeControl _treeControl;
        private readonly ModuleBase _module;
        private readonly Logger _logger = new Logger();

        /// <summary>
        /// The handlers are subscribed here, so expand and collapse are handled as soon as the
        /// controller is constructed.
        /// </summary>
        public TreeController(ITreeControl treeControl, ModuleBase module)
        {
            _treeControl = treeControl;
            _module = module;
            _treeControl.Expand += TreeControl_Expand;
            _treeControl.Collapse += Tree_Collapse;
        }

        #endregion

        #region Methods

        private void TreeControl_Expand(TreeViewEventArgs e)
        {
            TreeExpand(e, _treeControl);
        }

        private void TreeExpand(TreeViewEventArgs e, ITreeControl tree)
        {
            if (e.Node == null)
            {
                return;
            }

            try
            {
                // The node is marked expanded before any loading starts, and every failure path
                // below sets it back to false.
                e.Node.IsExpanded = true;

                if (EnableItemLoaded(e.Node))
                {
                    // Existing children are replaced by one placeholder item, which the node shows
                    // until the worker adds the real children.
                    e.Node.Nodes.Clear();
                    var fakeLoader = new NodeViewDataFakeLoad();
                    e.Node.Nodes.Add(fakeLoader);
                    // Marked before the worker starts, so an expand that comes before it runs
                    // finds the node loading.
                    e.Node.IsLoading = true;
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            TreeNodeCreator.AddChildNodes(e.Node);
                            // Only nodes whose data implements ISynchronizationFileSystem start a
                            // synchronizer, and it runs after the children have been added.
                            if (e.Node.NodeData is ISynchronizationFileSystem)
                            {
                                var treeSync = new TreeSynchronizationFileSystem(e.Node);
                                treeSync.Start();
                            }
                            // This runs after AddChildNodes, so the newly created children can
                            // pick up the current selection.
                            SetSelectedNodesOnTreeExpand(e, tree);
                            e.Node.IsLoaded = true;
                        }
                        catch
                        {
                            // Clearing all three flags makes EnableItemLoaded return true again,
                            // so the next expand retries the load.
                            e.Node.IsExpanded = false;
                            e.Node.IsLoaded = false;
                            e.Node.IsLoading = false;
                        }
                    });
                }
            }
            catch (Exception)
            {
                e.Node.IsExpanded = false;
                e.Node.IsLoaded = false;
                e.Node.IsLoading = false;
            }
            finally
            {
                // This runs when the handler returns, which is before the background load has
                // finished.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Every child is compared with every selected node, for example 3 children and 2
        /// selections give 6 CheckEquality calls, and a match only sets IsMultiSelect.
        /// </summary>
        private static void SetSelectedNodesOnTreeExpand(TreeViewEventArgs e, ITreeControl tree)
        {
            if (e.Node.Nodes != null)
            {
                foreach (var node in e.Node.Nodes)
                {
                    foreach (var selectedNode in tree.SelectedNodeViewDatas)
                    {
                        if (ItemData.CheckEquality(node.NodeData, selectedNode.NodeData))
                        {
                            node.IsMultiSelect = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the expanded flag is cleared, so the children and IsLoaded stay, and expanding
        /// again does not reload the node.
        /// </summary>
        private void Tree_Collapse(TreeViewEventArgs e)
        {
            e.Node.IsExpanded = false;
        }

        public virtual void RefreshTree(TreeCreateParameters tcp)
        {
            try
            {
                var provider = _module.GetNodeProvider(Guid.Empty);
                var root = NodeViewData.GetRootFakeNode(new NodeProviderData(provider, tcp));
                // The dispatcher is captured on the calling thread because inside the task
                // CurrentDispatcher would belong to the worker thread.
                var currentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        _treeControl.BeginUpdate();
                        TreeNodeCreator.AddChildNodes(root);
                        // When the provider yields no children, an empty marker node is shown and
                        // the stale selection is dropped.
                        if (root.Nodes.Count == 0)
                        {
                            root.Nodes.Add(NodeViewData.GetEmptyNode());
                            _treeControl.SelectedNodeViewDatas.Clear();
                        }
                        _treeControl.AddNodeViews(root.Nodes);
                        _treeControl.RefreshSelection();
                    }
                    catch (Exception ex)
                    {
                        _logger.WriteLog("Ошибка обновления дерева Message: {0}", ex.Message);
                        _logger.WriteLog("Ошибка обновления дерева StackTrace: {0}", ex.StackTrace);
                        // Nothing observes the task's exception, so the error is raised on the
                        // caller's thread.
                        currentDispatcher.BeginInvoke(new Action(() => { throw new BusinessLogicException(ExceptionResource.ErrorLoadingTree, ex); }));
                    }
                    finally
                    {
                        // EndUpdate runs in finally so that it pairs with BeginUpdate even when
                        // loading throws.
                        _treeControl.EndUpdate();
                    }
                });
            }
            catch (Exception ex)
            {
                // This catches only synchronous failures such as the provider lookup or root
                // creation, and it keeps just the message.
                throw new BusinessLogicException(ex.Message);
            }
        }

        public void ApplyTreeParameters(Dictionary<string, object> parameters)
        {
            _treeControl.ApplyTreeParameters(parameters);
            if (_treeControl != null)
            {
                _treeControl.ApplyTreeParameters(parameters);
            }
        }

        /// <summary>
        /// For example, a node with IsLoading false and IsLoaded false returns true, while a null
        /// node or one that is already loading returns false.
        /// </summary>
        private bool EnableItemLoaded(NodeViewData node)
        {
            return ((node != null) && (!node.IsLoading) && (!node.IsLoaded));
        }
        #endregion
    }
}
