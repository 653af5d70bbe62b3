using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces
{
    public interface ISystemStateManager
    {
        /// <summary>The stored windows; empty when none is stored.</summary>
        IEnumerable<IWindowProperties> LoadWindowsStates();
        /// <summary>Replaces the stored windows with these (WindowProperties instances).</summary>
        void SaveWindowsStates(List<IWindowProperties> windowsProperties);
    }
}
