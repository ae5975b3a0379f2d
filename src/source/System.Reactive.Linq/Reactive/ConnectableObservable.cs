/*
 * Shares one source subscription through a replay subject. Observers attach to the subject at any
 * time. Connect subscribes the subject to the source only when no connection is live, and
 * otherwise returns the live one. Disposing the connection clears the field first, so a later
 * Connect subscribes again.
 */
using System.Reactive.Subjects;

namespace System.Reactive
{
    internal sealed class ConnectableObservable<T> : IConnectableObservable<T>
    {
        private readonly IObservable<T> source;
        private readonly ReplaySubject<T> subject;
        private IDisposable connection;

        public ConnectableObservable(IObservable<T> source, ReplaySubject<T> subject)
        {
            this.source = source;
            this.subject = subject;
        }

        public IDisposable Connect()
        {
            lock (this)
            {
                if (connection == null)
                {
                    var subscription = source.Subscribe(subject);
                    connection = new Disposable(() =>
                    {
                        lock (this)
                        {
                            connection = null;
                        }
                        subscription.Dispose();
                    });
                }
                return connection;
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subject.Subscribe(observer);
        }
    }
}
