/*
 * Static shortcuts that ask the common service locator for the perimeter and archive settings
 * services on every read, with nothing cached, so ServiceLocator.Current must be set before first
 * use.
 */
using CommonServiceLocator;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace GUI.Client.Helpers
{
    /// <summary>
    /// Службы программы, зарегистрированные при запуске
    /// </summary>
    public static class IoCServiceHelper
    {
        public static ISystemPerimeter SystemPerimeter
        {
            get { return ServiceLocator.Current.GetInstance<ISystemPerimeter>(); }
        }

        public static IArchiveSettings ArchiveController
        {
            get { return ServiceLocator.Current.GetInstance<IArchiveSettings>(); }
        }
    }
}
