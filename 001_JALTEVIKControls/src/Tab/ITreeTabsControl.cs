using System.Windows.Controls;
using JALTEVIK.Controls.Filter;

namespace JALTEVIK.Controls.Tab
{
    /// <summary>
    /// Панель, которую размещает главное окно
    /// </summary>
    public interface IMainWindowControl
    {
        Control GetControl();
    }

    /// <summary>
    /// Панель вкладок навигации по архиву (тип - TabHolder.TabsControlType)
    /// </summary>
    public interface ITreeTabsControl
    {
        void Initialize(FindFileLocation isFindFiles, bool isHideHeader = false);
        void ReloadData();
        Utils.IMainWindowMediator Mediator { get; set; }
        void ActivateCalendarSearch();
        void DeactivateCalendarSearch();
    }
}
