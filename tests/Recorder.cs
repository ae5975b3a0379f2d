/*
 * Records the values, error and completion of whatever it observes, and sets Done on either end so
 * tests can wait for asynchronous sources. OnNext counts the callers inside it and spins briefly,
 * so overlapping calls are likely to be caught. Record subscribes a new recorder and keeps the
 * subscription for tests to dispose.
 */
namespace System.Reactive.Tests
{
    // Records what an observable sends, and whether two calls overlapped.
    public sealed class Recorder<T> : IObserver<T>
    {
        public readonly List<T> Values = new List<T>();
        public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        public Exception Error;
        public bool Completed;
        public IDisposable Subscription;
        public bool Overlapped;
        private int inside;

        public int Count
        {
            get { return Values.Count; }
        }

        public void OnNext(T value)
        {
            // A count above one on entry means another OnNext is still inside.
            Overlapped |= Interlocked.Increment(ref inside) > 1;
            Thread.SpinWait(50);
            Values.Add(value);
            Interlocked.Decrement(ref inside);
        }

        public void OnError(Exception error)
        {
            Error = error;
            Done.Set();
        }

        public void OnCompleted()
        {
            Completed = true;
            Done.Set();
        }

        public Recorder<T> WaitFor(int count)
        {
            // Fails the test if the count is not reached within five seconds.
            Assert.True(SpinWait.SpinUntil(() => Count >= count, 5000));
            return this;
        }

        // Disposes the subscription and tells whether it stopped what came after.
        public bool StopsOnDispose()
        {
            Subscription.Dispose();
            var count = Count;
            Thread.Sleep(50);
            // Allows one value already in flight when Dispose ran. Any end signal counts as not
            // stopped.
            return Count <= count + 1 && !Done.IsSet;
        }
    }

    public static class RecorderExtensions
    {
        public static Recorder<T> Record<T>(this IObservable<T> source)
        {
            var recorder = new Recorder<T>();
            recorder.Subscription = source.Subscribe(recorder);
            return recorder;
        }
    }
}
