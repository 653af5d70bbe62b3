using JALTEVIK.BusinessLogic.SystemMaintenance.Enums;

namespace JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces
{
    /// <summary>
    /// A window open at shutdown and the id of the surv_grid row its layout was kept in.
    /// </summary>
    public interface IWindowProperties
    {
        WindowType WindowType { get; }
        long SurveillanceGridId { get; }
    }
}
