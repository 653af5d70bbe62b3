namespace JALTEVIK.BusinessLogic.SystemLog
{
    /// <summary>
    /// Writes the problems the screens meet to the program's file log.
    /// </summary>
    public class UiLogService
    {
        public static readonly UiLogService Instance = new UiLogService();

        private readonly Utils.Logger.Logger _logger = new Utils.Logger.Logger();

        private UiLogService()
        {
        }

        public void Log(string message)
        {
            _logger.Error(message);
        }
    }
}
