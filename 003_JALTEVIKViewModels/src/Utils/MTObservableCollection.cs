/*
 * ObservableCollection whose change notifications cross threads. A CollectionChanged subscriber
 * whose target is a WPF DispatcherObject owned by another thread gets a Reset posted to its
 * dispatcher. Every other subscriber is called at once with the original arguments.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Threading;
using System.Collections.ObjectModel;


namespace JALTEVIK.ViewModels.Utils
{
    public class MtObservableCollection<T> : ObservableCollection<T>
    {
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;
            if (eventHandler != null)
            {
                Delegate[] delegates = eventHandler.GetInvocationList();
                foreach (NotifyCollectionChangedEventHandler handler in delegates)
                {
                    var dispatcherObject = handler.Target as DispatcherObject;
                    if (dispatcherObject != null)
                    {
                        var dispatcher = dispatcherObject.Dispatcher;
                        if (dispatcher != null && !dispatcher.CheckAccess())
                        {
                            // The call is posted asynchronously at DataBind priority. Reset makes
                            // the listener re-read the whole collection rather than apply indexes
                            // that may have shifted before the call runs.
                            dispatcher.BeginInvoke(
                                (Action)(() => handler(this,
                                    new NotifyCollectionChangedEventArgs(
                                        NotifyCollectionChangedAction.Reset))),
                                DispatcherPriority.DataBind);
                            continue;
                        }
                    }
                    // Reached for static handlers, for targets that are not DispatcherObjects, and
                    // for same-thread dispatchers, for example an Add made on the UI thread that a
                    // UI control listens to.
                    handler(this, e);
                }
            }
        }
    }
}
