using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;

namespace JALTEVIK.BusinessLogic.SystemMaintenance
{
    public class BlockService : IBlockService
    {
        public bool IsBlocked { get; set; }
    }
}
