using System;

namespace JALTEVIK.Controls.Filter
{
    /// <summary>
    /// Где искать дни с записями для календаря
    /// </summary>
    public enum FindFileLocation
    {
        None,
        Local,
        DeviceArchive
    }

    public interface IFilterControl
    {
        event EventHandler<FilterEventArgs> AutoRefreshTree;
        void Initialize();
        void ActivateCalendarSearch();
        void DeactivateCalendarSearch();
    }
}
