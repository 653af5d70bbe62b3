/*
 * Builds one page per tab registered in TabHolder, puts each page into the tab control's items,
 * and sends panel commands to whichever page is selected. Reload is the entry point: it registers
 * the default tabs when none exist, rebuilds every page and refreshes its trees. The selected page
 * is found each time by matching the tab control's SelectedItem against the pages list, so the
 * items and _pages must stay in step, which is why both are cleared and refilled together. The
 * mediator is kept in a field so that pages created by a later Reload receive it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GUI.Client;
using GUI.UiCore;
using JALTEVIK.Controls.TreeControl;
using JALTEVIK.Controls.TreeControl.Controller;

namespace JALTEVIK.Controls.Tab
{
    /// <summary>
    /// Создает страницы вкладок из TabHolder, следит за выбранной вкладкой и передает ей команды панели
    /// </summary>
    public class NavigationController
    {
        private readonly TreeTabsControl _tabsControl;
        private readonly List<IPageController> _pages = new List<IPageController>();
        private Utils.IMainWindowMediator _mediator;

        public NavigationController(TreeTabsControl tabsControl)
        {
            _tabsControl = tabsControl;
        }

        /// <summary>
        /// Пересоздает страницы всех зарегистрированных вкладок и загружает их деревья
        /// </summary>
        /// <param name="treeParameters">Параметры деревьев; null - без параметров</param>
        public void Reload(Dictionary<string, object> treeParameters)
        {
            // The default tabs are registered only when the holder is empty, so tabs registered
            // before the first Reload take their place.
            if (!TabHolder.Instance.EnumerableCollection.Any())
            {
                RegisterDefaultTabs();
            }
            // Items and pages are cleared together, because a page present in only one of them
            // could never be found by SelectedPage.
            _tabsControl.TabsControl.Items.Clear();
            _pages.Clear();
            // ToList takes a snapshot of the holder's entries before the loop starts adding pages.
            foreach (var tab in TabHolder.Instance.EnumerableCollection.ToList())
            {
                var page = new PageController(this, tab.Value) { Mediator = _mediator };
                _pages.Add(page);
                _tabsControl.TabsControl.Items.Add(page.Page);
            }
            // Selects the first tab, or no tab (-1) when none exist.
            _tabsControl.TabsControl.SelectedIndex = _pages.Count > 0 ? 0 : -1;
            foreach (var page in _pages)
            {
                // Parameters reach a page before its Refresh, so the first build of its trees
                // already uses them. The cast holds because every page in the list is created as a
                // PageController above.
                if (treeParameters != null)
                {
                    ((PageController)page).ApplyTreeParameters(treeParameters);
                }
                page.Refresh();
            }
        }

        public bool IsSelectedTab(Guid tabId)
        {
            var page = SelectedPage;
            return page != null && page.Metadata.Id == tabId;
        }

        public ITreeControl ActiveTreeControl
        {
            // SelectedPage is evaluated twice here, and each evaluation searches the pages list.
            // Both getters return null when no tab is selected.
            get { return SelectedPage == null ? null : SelectedPage.Page.TreeControl; }
        }

        public ITreeControl ActiveTreeControlTime
        {
            get { return SelectedPage == null ? null : SelectedPage.Page.TreeControlTime; }
        }

        /// <summary>
        /// Обновить деревья выбранной вкладки по параметрам, заданным её деревьям
        /// </summary>
        public void ActiveTabRefresh(RefreshTreeMode refreshTreeMode)
        {
            var page = SelectedPage;
            if (page != null)
            {
                // The parameters are read from the selected page's trees and wrapped in
                // TreeCreateParameters, which copies the dictionary again.
                page.Refresh(new TreeCreateParameters(GetTreeParameters()), refreshTreeMode);
            }
        }

        public void ActiveTabCommandsRefresh()
        {
            var page = SelectedPage;
            if (page != null)
            {
                page.EnableCommands();
            }
        }

        public Utils.IMainWindowMediator Mediator
        {
            set
            {
                // Stored for pages made by later Reload calls, and also pushed to the pages that
                // already exist.
                _mediator = value;
                foreach (var page in _pages)
                {
                    page.Mediator = value;
                }
            }
        }

        /// <summary>
        /// Параметры, заданные деревьям выбранной вкладки (временному, если оно есть), с периодом его фильтра
        /// </summary>
        public Dictionary<string, object> GetTreeParameters()
        {
            // The time tree is used when present, so its parameters and its filter period are the
            // ones returned.
            var tree = ActiveTreeControlTime ?? ActiveTreeControl;
            // This is a copy, so callers may change the result without touching the tree's own
            // dictionary.
            var parameters = tree == null ? new Dictionary<string, object>() : new Dictionary<string, object>(tree.TreeParameters);
            // The filter period is added only when it is a real interval. If both ends are left at
            // the same default value, the keys are not set. If End is after Start, they overwrite
            // any FilterStart or FilterEnd already in the tree's parameters.
            if (tree != null && tree.FilterEnd > tree.FilterStart)
            {
                parameters["FilterStart"] = tree.FilterStart;
                parameters["FilterEnd"] = tree.FilterEnd;
            }
            return parameters;
        }

        public void EnableCommands(bool enable)
        {
            _tabsControl.EnableCommands(enable);
        }

        public void EnableVideoAdd(bool enable)
        {
            _tabsControl.EnableVideoAdd(enable);
        }

        private IPageController SelectedPage
        {
            get
            {
                // Compares the selected tab item by reference with each page's Page. Returns null
                // when nothing is selected or when the item belongs to no page.
                var selected = _tabsControl.TabsControl.SelectedItem;
                return _pages.FirstOrDefault(page => page.Page == selected);
            }
        }

        /// <summary>
        /// Вкладки программы: локальный архив, архивы устройств, файловая система
        /// </summary>
        private static void RegisterDefaultTabs()
        {
            // The archive and device tabs pass a second tree type, a command panel type and an
            // export helper type, and each adds a time module. The file system tab passes only one
            // tree type and one module.
            var archive = new TabMetadata(ModuleBase.Tabs.ArchiveSystem, "Локальный архив", typeof(TreeViewControl), typeof(TreeViewControl),
                typeof(TabCommandControl), typeof(TabControl.TabCommandControls.DownloadArhive));
            archive.ModuleList.Add(typeof(ArchiveSystemModule));
            archive.ModuleListTime.Add(typeof(ArchiveSystemTimeModule));
            TabHolder.Instance.AddTabMetadata(archive.Id, archive);

            var devices = new TabMetadata(ModuleBase.Tabs.DrivesDevice, "Архивы устройств", typeof(TreeViewControl), typeof(TreeViewControl),
                typeof(TabCommandControl), typeof(TabControl.TabCommandControls.DeviceDownloadArhive));
            devices.ModuleList.Add(typeof(DrivesDeviceModule));
            devices.ModuleListTime.Add(typeof(DriversDeviceTimeModule));
            TabHolder.Instance.AddTabMetadata(devices.Id, devices);

            var fileSystem = new TabMetadata(ModuleBase.Tabs.FileSystem, "Файловая система", typeof(TreeViewControl));
            fileSystem.ModuleList.Add(typeof(FileSystemModule));
            TabHolder.Instance.AddTabMetadata(fileSystem.Id, fileSystem);
        }
    }
}
