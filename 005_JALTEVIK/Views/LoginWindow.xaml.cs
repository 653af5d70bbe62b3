/*
 * Login window code-behind: on every password change it copies PasswordBox.Password into the
 * DataContext, which must be an IAccountViewModel.
 */
using System.Windows;
using JALTEVIK.ViewModels.Security.Interface;

namespace JALTEVIK.Views
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        // A PasswordBox does not bind its password.
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((IAccountViewModel)DataContext).Password = PasswordBox.Password;
        }
    }
}
