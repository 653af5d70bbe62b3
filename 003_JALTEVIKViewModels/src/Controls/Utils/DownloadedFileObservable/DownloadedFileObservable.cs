/*
 * Broadcasts download progress messages to subscribed observers. Subscribe adds an observer once
 * and returns a handle whose Dispose removes it. Download passes one message to each observer's
 * OnNext in subscription order. The dispatcher's static Instance owns a single provider, so
 * publishers and observers that go through it share one observer list.
 */
using System;
using System.Collections.Generic;

namespace JALTEVIK.ViewModels.Controls.Utils.DownloadedFileObservable
{
    public class DownloadedFileObservable : IObservable<IDownloadedFileProgressInfo>
    {
        private readonly List<IObserver<IDownloadedFileProgressInfo>> _observers
            = new List<IObserver<IDownloadedFileProgressInfo>>();

        public IDisposable Subscribe(IObserver<IDownloadedFileProgressInfo> observer)
        {
            // A repeat subscription is not added twice but still gets its own handle, and
            // disposing either handle removes the observer.
            if (!_observers.Contains(observer))
                _observers.Add(observer);
    
            return new Unsubscriber(_observers, observer);
        }

        public void Download(IDownloadedFileProgressInfo progressInfo)
        {
            foreach (IObserver<IDownloadedFileProgressInfo> observer in _observers)
                observer.OnNext(progressInfo);
        }

        // Removes the observer from the provider's observer list when disposed.
        private class Unsubscriber : IDisposable
        {
            private readonly List<IObserver<IDownloadedFileProgressInfo>> _observers;
            private readonly IObserver<IDownloadedFileProgressInfo> _observer;

            public Unsubscriber(List<IObserver<IDownloadedFileProgressInfo>> observers,
                                IObserver<IDownloadedFileProgressInfo> observer)
            {
                _observers = observers;
                _observer = observer;
            }

            public void Dispose()
            {
                // Disposing again, or after another handle has already removed the observer, finds
                // nothing and changes nothing.
                if (_observer != null && _observers.Contains(_observer))
                    _observers.Remove(_observer);
            }
        }
    }

    public class DownloadedFileObservableDispatcher
    {
        public static DownloadedFileObservableDispatcher Instance = new DownloadedFileObservableDispatcher();

        private readonly DownloadedFileObservable _provider = new DownloadedFileObservable();

        public DownloadedFileObservable Provider
        {
            get { return _provider; }
        }
    }
}
