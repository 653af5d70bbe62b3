/*
 * Hosts a tab control of navigation trees, with a filter panel and Add / find-records buttons, on
 * top of a NavigationController that tracks the active tab and its trees. Initialize creates that
 * controller, which the selected-tab lookup, data reload, command refresh and the Mediator setter
 * all depend on. Applying the filter snapshots the tree references and filter values on the UI
 * thread, then fills a parameter dictionary and pushes it into the active tree and its time tree
 * on a background task. The tab refresh and timeline rebuild are then sent back to the dispatcher.
 * Tab changes toggle filter visibility and raise a bubbling SelectionChanged routed event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Mvvm.UI.Interactivity;
using GUI.Client;
using GUI.UiCore;
using JALTEVIK.Controls.Filter;
using JALTEVIK.Controls.TreeControl;
using JALTEVIK.Controls.Utils;
using JALTEVIK.ViewModels;
using UserControl = System.Windows.Controls.UserControl;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace JALTEVIK.Controls.Tab
{
	///<summary>
	///Логика взаимодействия для TreeTabsControl.xaml
	///</summary>
	public partial class TreeTabsControl : UserControl, ITreeTabsControl, IMainWindowControl
	{
		public TreeTabsControl()
		{
			InitializeComponent();
		}

		public NavigationController Controller
		{
			get { return _controller; }
		}

		/// <summary>
		/// The controller is created before filter.Initialize and ReloadData because ReloadData and
		/// VisibilityFilter both read _controller.
		/// </summary>
		public void Initialize(FindFileLocation isFindFiles, bool isHideHeader = false)
		{
			filter.IsFindFiles = isFindFiles;

			// Kept for the apply-filter handler, which adds the DriversDeviceTimeModule keys only
			// when the header is hidden.
			_isHideHeader = isHideHeader;
			tcTabs.View.HeaderLocation = isHideHeader ? HeaderLocation.None : HeaderLocation.Top;

			_controller = new NavigationController(this);
			filter.Initialize();
			ReloadData();
			VisibilityFilter();
		}

		public System.Windows.Controls.Control GetControl()
		{
			return this;
		}

		public void ActivateCalendarSearch()
		{
			filter.ActivateCalendarSearch();
		}

		public void DeactivateCalendarSearch()
		{
			filter.DeactivateCalendarSearch();
		}

		/// <summary>
		/// Only valid after Initialize, since _controller is null until then.
		/// </summary>
		public void ReloadData()
		{
			_controller.Reload(null);
		}

		public DXTabControl TabsControl
		{
			get { return tcTabs; }
		}

		public void ApplyTreeParameters(Dictionary<string, object> treeParameters)
		{
		}

		/// <summary>
		/// Tabs are tested in a fixed order; Guid.Empty is returned when none of these three tabs
		/// is selected.
		/// </summary>
		public Guid SelectedTab
		{
			get
			{
				if (_controller.IsSelectedTab(ModuleBase.Tabs.ArchiveSystem))
				{
					return ModuleBase.Tabs.ArchiveSystem;
				}

				if (_controller.IsSelectedTab(ModuleBase.Tabs.DrivesDevice))
				{
					return ModuleBase.Tabs.DrivesDevice;
				}

				if (_controller.IsSelectedTab(ModuleBase.Tabs.FileSystem))
				{
					return ModuleBase.Tabs.FileSystem;
				}

				return Guid.Empty;
			}
		}

		public void EnableVideoAdd(bool enable)
		{
			btnAdd.IsEnabled = enable;
		}

		/// <summary>
		/// Unlike EnableVideoAdd, this also toggles the find-records button.
		/// </summary>
		public void EnableCommands(bool enable)
		{
			btnAdd.IsEnabled = enable;
			btnEnableFindRecords.IsEnabled = enable;
		}

		public JALTEVIK.Controls.Utils.IMainWindowMediator Mediator
		{
			get { return _mediator; }
			// The value is forwarded to _controller, so the setter needs Initialize to have run
			// first.
			set
			{
				_mediator = value;
				_controller.Mediator = value;
			}
		}

		public event RoutedEventHandler SelectionChanged
		{
			add { AddHandler(SelectionChangedEvent, value); }
			remove { RemoveHandler(SelectionChangedEvent, value); }
		}
		/// <summary>
		/// Bubble routing lets ancestor elements handle tab changes from this control.
		/// </summary>
		public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TreeTabsControl));

		#region Private Methods

		private NavigationController _controller;

		private void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			AddVideo();
		}

		private void btnApplyFilter_Click(object sender, RoutedEventArgs e)
		{
			var treeParameters = new Dictionary<string, object>();
			// Everything the task needs is read here on the UI thread, because WPF controls may
			// only be read on their dispatcher thread.
			var isSelectedArchiveSystemTab = Controller.IsSelectedTab(ModuleBase.Tabs.ArchiveSystem);

			var tree = _controller.ActiveTreeControl;
			var treeTime = _controller.ActiveTreeControlTime;
			var filterDate = filter.Date;
			var filterTimeBegin = filter.TimeBegin;
			var filterTimeEnd = filter.TimeEnd;

			System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				if (isSelectedArchiveSystemTab)
				{
					// An empty or null selection falls back to all top-level nodes.
					if (tree.SelectedNodeViewDatas != null && tree.SelectedNodeViewDatas.Count > 0)
					{
						treeParameters["ArchiveSystemTimeModule.ChannelNodes"] = tree.SelectedNodeViewDatas;
					}
					else
					{
						treeParameters["ArchiveSystemTimeModule.ChannelNodes"] = tree.GetTopNodes();
					}
					treeParameters["ArchiveSystemTimeModule.Date"] = filterDate;
					treeParameters["ArchiveSystemTimeModule.TimeStart"] = filterTimeBegin;
					treeParameters["ArchiveSystemTimeModule.TimeEnd"] = filterTimeEnd;
					treeParameters["ArchiveSystemModule.Date"] = filterDate;
				}

				// If the archive tab is selected and the header is hidden, ChannelNodes is written
				// twice with the same value.
				if (_isHideHeader)
				{
					if (tree.SelectedNodeViewDatas != null && tree.SelectedNodeViewDatas.Count > 0)
					{
						treeParameters["ArchiveSystemTimeModule.ChannelNodes"] = tree.SelectedNodeViewDatas;
					}
					else
					{
						treeParameters["ArchiveSystemTimeModule.ChannelNodes"] = tree.GetTopNodes();
					}

					treeParameters["DriversDeviceTimeModule.Date"] = filterDate;
					treeParameters["DriversDeviceTimeModule.TimeStart"] = filterTimeBegin;
					treeParameters["DriversDeviceTimeModule.TimeEnd"] = filterTimeEnd;
				}

				// The tree is filtered to the whole chosen day, while the time tree gets an
				// interval built from that date with the begin and end times.
				tree.FilterStart = DateTimeHelper.DayStartDate(filterDate);
				tree.FilterEnd = DateTimeHelper.DayEndDate(filterDate);
				tree.ApplyFilterParameters(treeParameters);

				if (treeTime != null)
				{
					treeTime.FilterStart = DateTimeHelper.NewDate(filterDate, filterTimeBegin);
					treeTime.FilterEnd = DateTimeHelper.NewDate(filterDate, filterTimeEnd);
					treeTime.ApplyFilterParameters(treeParameters);
				}

				// Удаление видеокамер на временной линии, у которых отсутствует видеозапись для выбранной даты
				RemoveNodeByOtherDay(treeTime, filterDate);

				// The refresh touches controls, so it is marshalled back to the UI thread at
				// Background priority.
				Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => 
				{
					_controller.ActiveTabRefresh(RefreshTreeMode.Second);
					_controller.ActiveTabCommandsRefresh();

					if (_mediator != null)
					{
						// The timeline is rebuilt only for the archive tab, and only when a
						// mediator has been assigned.
						if (isSelectedArchiveSystemTab)
						{
							_mediator.RefreshBuildTimeLine(filterDate);
						}
					}
				}));
			});
		}

		/// <summary>
		/// Drops selected nodes whose INodeDataPlay start falls on another calendar date. Nodes
		/// whose data is not INodeDataPlay are kept. Only the date part is compared, so with a
		/// filter date of the 5th, a node starting at 23:50 on the 4th is removed. Matches are
		/// gathered first so the selection is not modified while it is being enumerated.
		/// </summary>
		private static void RemoveNodeByOtherDay(ITreeControl tree, DateTime filterDate)
		{
			if (tree == null)
			{
				return;
			}

			var removeNodeList = new List<NodeViewData>();
			if (tree.SelectedNodeViewDatas != null && tree.SelectedNodeViewDatas.Count > 0)
			{
				foreach (var item in tree.SelectedNodeViewDatas)
				{
					if (item.NodeData is INodeDataPlay)
					{
						var nodeData = (INodeDataPlay) item.NodeData;
						if (nodeData.StartTime.Date != filterDate.Date)
						{
							removeNodeList.Add(item);
						}
					}
				}
			}

			if (tree.SelectedNodeViewDatas != null && tree.SelectedNodeViewDatas.Count > 0)
			{
				foreach (var item in removeNodeList)
				{
					tree.SelectedNodeViewDatas.Remove(item);
				}
			}
		}

		private void tcTabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
		{
			// The tab control can raise SelectionChanged before Initialize has created the
			// controller.
			if (_controller == null)
			{
				return;
			}

			VisibilityFilter();

			_controller.ActiveTabCommandsRefresh();

			RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, this));
		}

		/// <summary>
		/// Selection in the time tree takes priority over the main tree. cellNumber is passed
		/// unchanged to the mediator, with -1 when no cell is given.
		/// </summary>
		private void AddVideo(int cellNumber = -1)
		{
			if (_controller.ActiveTreeControlTime != null && _controller.ActiveTreeControlTime.SelectedNodeViewDatas.Count > 0)
			{
				_mediator.Drop(_controller.ActiveTreeControlTime.SelectedNodeViewDatas, cellNumber);
			}
			else
			{
				if (_controller.ActiveTreeControl != null && _controller.ActiveTreeControl.SelectedNodeViewDatas.Count > 0)
				{
					_mediator.Drop(_controller.ActiveTreeControl.SelectedNodeViewDatas, cellNumber);
				}
			}
		}

		private JALTEVIK.Controls.Utils.IMainWindowMediator _mediator;
		private bool _isHideHeader;

		private void VisibilityFilter()
		{
			if (_controller == null)
			{
				return;
			}

			// The filter and find-records button are shown only on the ArchiveSystem and
			// DrivesDevice tabs.
			if (_controller.IsSelectedTab(ModuleBase.Tabs.ArchiveSystem) || _controller.IsSelectedTab(ModuleBase.Tabs.DrivesDevice))
			{
				btnEnableFindRecords.Visibility = Visibility.Visible;
				filter.Visibility = Visibility.Visible;
			}
			else
			{
				btnEnableFindRecords.Visibility = Visibility.Collapsed;
				filter.Visibility = Visibility.Collapsed;
			}
		}
		#endregion
	}
}
