using System.Windows;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.Surveillance;
using JALTEVIK.Views;

namespace JALTEVIK
{
    // ---- Registrations whose types other issues are still writing; joined into App.xaml.cs as they land. ----
    public partial class App
    {
        partial void RegisterPending()
        {
            _ioc.Register<IMainWindowViewModel, MainWindowViewModel>();
        }

        partial void CreateMainWindow(ref Window window)
        {
            window = new MainWindow(_ioc.GetInstance<IMainWindowViewModel>());
        }
    }
}
