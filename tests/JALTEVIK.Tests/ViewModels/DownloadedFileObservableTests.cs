using System;
using System.Collections.Generic;
using JALTEVIK.ViewModels.Controls.Utils.DownloadedFileObservable;
using Xunit;

namespace JALTEVIK.Tests.ViewModels
{
    public class DownloadedFileObservableTests
    {
        private class Observer : IObserver<IDownloadedFileProgressInfo>
        {
            public readonly List<IDownloadedFileProgressInfo> Received = new List<IDownloadedFileProgressInfo>();
            public void OnNext(IDownloadedFileProgressInfo value) { Received.Add(value); }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        [Fact]
        public void AProgressItemReachesTheSubscribedObserverOnceUntilItUnsubscribes()
        {
            var provider = new DownloadedFileObservable();
            var observer = new Observer();
            var subscription = provider.Subscribe(observer);
            provider.Subscribe(observer);
            var progress = new DownloadedFileProgressInfo(null, 40, false);

            provider.Download(progress);
            subscription.Dispose();
            provider.Download(progress);

            Assert.Same(progress, Assert.Single(observer.Received));
        }
    }
}
