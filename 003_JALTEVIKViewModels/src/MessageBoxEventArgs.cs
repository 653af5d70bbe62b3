using System;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// A message the view shows in a message box.
    /// </summary>
    public class MessageBoxEventArgs : EventArgs
    {
        public MessageBoxEventArgs(string message, string caption)
        {
            Message = message;
            Caption = caption;
        }

        public string Message { get; private set; }
        public string Caption { get; private set; }
    }
}
