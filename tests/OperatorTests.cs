/*
 * Checks composed operators, including how each one ends, fails or stops on dispose. QueueContext
 * holds posted callbacks until Run, so a test can step through subscribe and dispose by hand.
 */
namespace System.Reactive.Tests
{
    public class OperatorTests
    {
        [Fact]
        public void StartWithSendsTheValuesThenTheSource()
        {
            var recorder = Observable.Range(3, 2).StartWith(Scheduler.ThreadPool, 1, 2).Record();
            // The thread pool makes this asynchronous, so the end must be awaited before reading
            // the values.
            Assert.True(recorder.Done.Wait(5000));
            Assert.Equal(new[] { 1, 2, 3, 4 }, recorder.Values);
        }

        [Fact]
        public void RepeatOfASourceSubscribesInTurn()
        {
            var source = new ReplaySubject<int>(1);
            source.OnNext(1);
            // A zero count completes without ever sending the replayed 1.
            var never = source.Repeat(0).Record();
            Assert.True(never.Completed && never.Count == 0);
            // Expects 100000 values from 100000 passes of a one-value range.
            Assert.Equal(100000, Observable.Range(0, 1).Repeat(100000).Record().Count);
            Assert.True(Observable.Repeat(1, 2, Scheduler.ThreadPool).Repeat().Record().WaitFor(100).StopsOnDispose());
        }

        [Fact]
        public void SwitchFollowsTheLatestInnerAndEndsWithIt()
        {
            var outer = new Subject<IObservable<int>>();
            var first = new Subject<int>();
            var second = new Subject<int>();
            var recorder = outer.Switch().Record();
            outer.OnNext(first);
            outer.OnNext(second);
            // Once second has arrived, first is dropped: 0 is lost and only 1 arrives.
            first.OnNext(0);
            second.OnNext(1);
            outer.OnCompleted();
            // Outer completion alone must not end the result while an inner is live.
            var completedBeforeInner = recorder.Completed;
            second.OnCompleted();
            Assert.True(recorder.Values.SequenceEqual(new[] { 1 }) && !completedBeforeInner && recorder.Completed);
            var failing = new Subject<IObservable<int>>();
            var failed = failing.Switch().Record();
            failing.OnNext(Observable.Start<int>(() => { throw new TimeoutException(); }, Scheduler.Immediate));
            // After the error, the next inner is not followed and sends nothing.
            failing.OnNext(Observable.Range(0, 1));
            Assert.True(failed.Error is TimeoutException && failed.Count == 0);
        }

        [Fact]
        public void SubscribeOnSubscribesAndDisposesThroughTheContext()
        {
            var context = new QueueContext();
            var source = new Subject<int>();
            var recorder = source.SubscribeOn(context).Record();
            // Trace: 1 is sent before the posted subscribe runs and is lost. After Run, 2 arrives.
            // Dispose only posts the unsubscribe, so 3 still arrives. After the second Run, 4 is
            // lost.
            source.OnNext(1);
            context.Run();
            source.OnNext(2);
            recorder.Subscription.Dispose();
            source.OnNext(3);
            context.Run();
            source.OnNext(4);
            Assert.Equal(new[] { 2, 3 }, recorder.Values);
        }

        [Fact]
        public void SynchronizeKeepsCallsFromOverlapping()
        {
            var recorder = new Recorder<int>();
            // Both subscriptions use the recorder as their gate and push 10000 values each from
            // the thread pool. Overlapped stays false only if no two calls ran at once.
            var synchronized = Observable.Repeat(1, 10000, Scheduler.ThreadPool).Synchronize(recorder);
            synchronized.Subscribe(recorder);
            synchronized.Subscribe(recorder);
            Assert.False(recorder.WaitFor(20000).Overlapped);
        }

        [Fact]
        public void RemotablePassesThroughByReference()
        {
            var source = new Subject<int>();
            var recorder = source.Remotable().Record();
            source.OnNext(1);
            recorder.Subscription.Dispose();
            source.OnNext(2);
            Assert.Equal(new[] { 1 }, recorder.Values);
            // The subscription is marshalled by reference, and its lifetime service is null.
            Assert.Null(((MarshalByRefObject)recorder.Subscription).InitializeLifetimeService());
        }

        private sealed class QueueContext : SynchronizationContext
        {
            private readonly List<Action> posted = new List<Action>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                // Nothing runs at Post; Run executes the held callbacks in posting order.
                posted.Add(() => callback(state));
            }

            public void Run()
            {
                posted.ForEach(action => action());
                posted.Clear();
            }
        }
    }
}
