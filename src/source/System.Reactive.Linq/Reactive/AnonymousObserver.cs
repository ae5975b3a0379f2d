/*
 * Turns three callbacks into an observer that stops for good at its first end signal or Dispose.
 * Its OnNext and Stop take the same lock, so passing an outside gate lets an owner, such as a
 * buffer sink, serialize its own work with these calls.
 */
namespace System.Reactive
{
    // Its calls hold the gate (its own by default); after OnError, OnCompleted or Dispose it ignores all.
    internal sealed class AnonymousObserver<T> : IObserver<T>, IDisposable
    {
        private readonly Action<T> onNext;
        private readonly Action<Exception> onError;
        private readonly Action onCompleted;
        private readonly object gate;
        private bool stopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted, object gate = null)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
            this.gate = gate ?? this;
        }

        public void OnNext(T value)
        {
            lock (gate)
            {
                if (!stopped)
                {
                    onNext(value);
                }
            }
        }

        public void OnError(Exception error)
        {
            Stop(() => onError(error));
        }

        public void OnCompleted()
        {
            Stop(onCompleted);
        }

        public void Dispose()
        {
            Stop(() => { });
        }

        private void Stop(Action last)
        {
            lock (gate)
            {
                if (!stopped)
                {
                    // Set before last runs, so calls that re-enter from the final callback are
                    // dropped. The lock is re-entrant, so an onNext that calls OnError on the same
                    // thread, as Sum does, stops the observer in the middle of that call.
                    stopped = true;
                    last();
                }
            }
        }
    }
}
