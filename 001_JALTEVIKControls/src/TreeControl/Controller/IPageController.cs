/*
 * A tab page holding its trees and command panel, the TabMetadata it was built from, and the
 * mediator. RefreshTreeMode chooses which trees are rebuilt and defaults to both.
 */
using GUI.UiCore;
using JALTEVIK.Controls.Tab;

namespace JALTEVIK.Controls.TreeControl.Controller
{
    /// <summary>
    /// Страница вкладки с её деревьями и панелью команд
    /// </summary>
    public interface IPageController
    {
        TreeTabPage Page { get; }
        TabMetadata Metadata { get; }
        Utils.IMainWindowMediator Mediator { get; set; }
        void Refresh(RefreshTreeMode refreshTreeMode = RefreshTreeMode.All);
        void Refresh(TreeCreateParameters tcp, RefreshTreeMode refreshTreeMode = RefreshTreeMode.All);
        void EnableCommands(NodeViewData nodeViewData = null);
    }
}
