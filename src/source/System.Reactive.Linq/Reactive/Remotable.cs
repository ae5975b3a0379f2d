namespace System.Reactive
{
    /// <summary>
    /// Passes subscriptions through unchanged, by reference across AppDomains, with an unending lease.
    /// </summary>
    internal sealed class RemotableObservable<T> : MarshalByRefObject, IObservable<T>
    {
        private readonly IObservable<T> source;

        public RemotableObservable(IObservable<T> source)
        {
            this.source = source;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return new RemotableDisposable(source.Subscribe(observer));
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    internal sealed class RemotableDisposable : MarshalByRefObject, IDisposable
    {
        private readonly IDisposable subscription;

        public RemotableDisposable(IDisposable subscription)
        {
            this.subscription = subscription;
        }

        public void Dispose()
        {
            subscription.Dispose();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
