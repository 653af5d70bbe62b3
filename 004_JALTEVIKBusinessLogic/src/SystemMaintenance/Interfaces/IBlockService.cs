namespace JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces
{
    /// <summary>While IsBlocked is set the main window does not close.</summary>
    public interface IBlockService
    {
        bool IsBlocked { get; }
    }
}
