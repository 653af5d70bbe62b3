using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CommonServiceLocator;
using GUI.Client;
using GUI.UiCore;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.SystemMaintenance;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.Controls.Filter;
using JALTEVIK.Controls.MessageBox;
using JALTEVIK.Controls.TabControl.TabCommandControls;
using JALTEVIK.Controls.Utils;
using JALTEVIK.ViewModels.Controls.DownloadArchive;
using JALTEVIK.ViewModels.Controls.Utils;

namespace JALTEVIK.Views
{
    /// <summary>
    /// The archive player: the controls' tree panel (TreeTabsControl) puts records into the player cells
    /// through IMainWindowMediator; the export page exports fragments with the busy overlay.
    /// </summary>
    public partial class ArchivePlayerWindow : Window, IMainWindowMediator
    {
        private const int CellCount = 4;
        private readonly ObservableCollection<NodeViewData> _cells = new ObservableCollection<NodeViewData>(new NodeViewData[CellCount]);
        private readonly DownloadArhive _download = new DownloadArhive();
        private readonly BlockService _blockService = (BlockService)ServiceLocator.Current.GetInstance<IBlockService>();

        public ArchivePlayerWindow()
        {
            InitializeComponent();
            Cells.ItemsSource = _cells;
            Tree.Initialize(FindFileLocation.Local);
            Tree.Mediator = this;
            // The calendar marks the days of the archive the shown tab holds: the devices' or the local one.
            var filter = (FilterControl)Tree.FindName("filter");
            Tree.SelectionChanged += (sender, e) => filter.IsFindFiles = Tree.SelectedTab == ModuleBase.Tabs.DrivesDevice ? FindFileLocation.DeviceArchive : FindFileLocation.Local;

            var locator = ServiceLocator.Current;
            _download.Initialization(locator.GetInstance<ISystemPerimeter>(), locator.GetInstance<IArchiveSettings>());
            // The program does not close while an export runs (MainWindowViewModel.OnWindowClosing).
            _download.ExportFinished += (sender, e) => _blockService.IsBlocked = false;
            var export = locator.GetInstance<IDownloadArchivePageControlVm>();
            export.Initalization(true);
            export.OnExport += OnExport;
            ExportPage.Content = export;
            Busy.Content = locator.GetInstance<IBusyIndicatorViewModel>();
            Closed += (sender, e) => export.OnExport -= OnExport;
        }

        public void Drop(IList<NodeViewData> nodes, int cellNumber)
        {
            foreach (var node in nodes.Where(n => n.NodeData is INodeDataPlay))
            {
                var cell = cellNumber >= 0 && cellNumber < CellCount ? cellNumber : _cells.IndexOf(null);
                if (cell < 0)
                    cell = 0;
                _cells[cell] = node;
                cellNumber = cellNumber >= 0 ? cellNumber + 1 : -1;
            }
        }

        public void RefreshBuildTimeLine(DateTime date)
        {
            TimeLine.Text = date.ToString("dd.MM.yyyy");
        }

        private void OnExport(object sender, DownloadArchivePageEventArgs e)
        {
            var path = Dialogs.BrowseFolder();
            if (path == null)
                return;
            var format = new ExportFormatWindow { Owner = this };
            if (format.ShowDialog() != true)
                return;
            _blockService.IsBlocked = true;
            _download.Export(new DownloadArhiveInfoByFragment(e.Fragments, path, format.IsAvi, e.IdChannels, e.Mode));
        }
    }
}
