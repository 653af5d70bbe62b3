/*
 * Shows a modal message dialog owned by the application's main window.
 */
using System.Windows;
using DevExpress.Xpf.Core;

namespace JALTEVIK.Controls.MessageBox
{
    public partial class MessageBoxWindow : DXDialog
    {
        public static readonly DependencyProperty MessageProperty;

        /// <summary>
        /// Private, so instances come only from Show, which sets Owner and Message before display.
        /// </summary>
        private MessageBoxWindow()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        static MessageBoxWindow()
        {
            MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(MessageBoxWindow), new PropertyMetadata(string.Empty));
        }
        public static void Show(string message)
        {
            var warningMessageBoxWindow = new MessageBoxWindow
            {
                Owner = Application.Current.MainWindow,
                Message = message
            };
            // ShowDialog blocks until the dialog is closed, so the caller's next step, such as
            // resetting a value, runs after the user dismisses it.
            warningMessageBoxWindow.ShowDialog();
        }
    }
}
