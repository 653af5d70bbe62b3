/*
 * Base view model for windows. Derived classes call the protected On methods to raise close,
 * minimize, maximize, normal-state or move requests. The view model holds no window reference, so
 * whatever subscribes to the events makes the actual window change. WindowNumber is a plain
 * settable value.
 */
using System;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels
{
    public class WindowDataContextViewModel : ViewModelBase, IWindowDataContextViewModel
    {
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null reference.
            var handler = CloseRequest;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler MinimizeRequest;

        protected virtual void OnMinimizeStateRequest()
        {
            var handler = MinimizeRequest;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler MaximizeRequest;

        protected virtual void OnMaximizeStateRequest()
        {
            var handler = MaximizeRequest;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler NormalStateRequest;

        protected virtual void OnNormalStateRequest()
        {
            var handler = NormalStateRequest;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler MoveRequest;

        protected virtual void OnMoveRequest()
        {
            var handler = MoveRequest;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public int WindowNumber { get; set; }
    }
}
