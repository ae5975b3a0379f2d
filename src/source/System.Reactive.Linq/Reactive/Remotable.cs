/*
 * Lets an observable and its subscriptions cross AppDomain boundaries by reference. Subscribe
 * wraps the real subscription in another Remotable with no source, so disposing it from the other
 * side reaches the real subscription.
 */
namespace System.Reactive
{
    // A source or a subscription, passed by reference across AppDomains with an unending lease.
    internal sealed class Remotable<T> : MarshalByRefObject, IObservable<T>, IDisposable
    {
        private readonly IObservable<T> source;
        private readonly IDisposable subscription;

        public Remotable(IObservable<T> source, IDisposable subscription)
        {
            this.source = source;
            this.subscription = subscription;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return new Remotable<T>(null, source.Subscribe(observer));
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
