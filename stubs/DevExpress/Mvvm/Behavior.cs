// Stand-in for DevExpress.Xpf.Mvvm.UI.Interactivity.Behavior<T> (DevExpress WPF is not served):
// a behavior attached to one object, told when it is attached and detached.
using System.Windows;

namespace DevExpress.Xpf.Mvvm.UI.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
