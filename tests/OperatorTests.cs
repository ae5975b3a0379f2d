using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace System.Reactive.Tests
{
    public class OperatorTests
    {
        [Fact]
        public void StartWithSendsTheValuesThenTheSource()
        {
            var recorder = Observable.Range(3, 2).StartWith(Scheduler.ThreadPool, 1, 2).Record();
            Assert.True(recorder.Done.Wait(5000));
            Assert.Equal(new[] { 1, 2, 3, 4 }, recorder.Values);
        }

        [Fact]
        public void RepeatOfASourceSubscribesInTurn()
        {
            var often = Observable.Range(0, 1).Repeat(100000).Record();
            var replaying = new ReplaySubject<int>(1);
            replaying.OnNext(1);
            var never = replaying.Repeat(0).Record();
            Assert.True(often.Completed && often.Count == 100000);
            Assert.True(never.Completed && never.Count == 0);
            var endless = Observable.Repeat(1, 2, Scheduler.ThreadPool).Repeat().Record();
            Assert.True(endless.WaitFor(100).StopsOnDispose());
        }

        [Fact]
        public void SwitchFollowsTheLatestInnerAndCompletesAfterBoth()
        {
            var outer = new Subject<IObservable<int>>();
            var first = new Subject<int>();
            var second = new Subject<int>();
            var recorder = outer.Switch().Record();
            outer.OnNext(first);
            first.OnNext(1);
            outer.OnNext(second);
            first.OnNext(2);
            second.OnNext(3);
            outer.OnCompleted();
            Assert.False(recorder.Done.IsSet);
            second.OnCompleted();
            Assert.Equal(new[] { 1, 3 }, recorder.Values);
            Assert.True(recorder.Completed);
        }

        [Fact]
        public void SwitchEndsOnAnInnerError()
        {
            var outer = new Subject<IObservable<int>>();
            var recorder = outer.Switch().Record();
            outer.OnNext(Observable.Start<int>(() => { throw new TimeoutException(); }, Scheduler.Immediate));
            outer.OnNext(Observable.Range(0, 1));
            Assert.IsType<TimeoutException>(recorder.Error);
            Assert.Equal(0, recorder.Count);
        }

        [Fact]
        public void SubscribeOnSubscribesAndDisposesThroughTheContext()
        {
            var context = new QueueContext();
            var source = new Subject<int>();
            var recorder = source.SubscribeOn(context).Record();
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
            var source = new Capture<int>();
            var recorder = source.Synchronize().Record();
            Parallel.For(0, 40000, source.Observer.OnNext);
            Assert.Equal(40000, recorder.Count);
            Assert.False(recorder.Overlapped);
        }

        [Fact]
        public void RemotablePassesThroughByReference()
        {
            var source = new Subject<int>();
            var remotable = source.Remotable();
            var recorder = remotable.Record();
            source.OnNext(1);
            recorder.Subscription.Dispose();
            source.OnNext(2);
            Assert.Equal(new[] { 1 }, recorder.Values);
            Assert.Null(((MarshalByRefObject)remotable).InitializeLifetimeService());
            Assert.Null(((MarshalByRefObject)recorder.Subscription).InitializeLifetimeService());
        }

        private sealed class QueueContext : SynchronizationContext
        {
            private readonly List<Action> posted = new List<Action>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                posted.Add(() => callback(state));
            }

            public void Run()
            {
                posted.ForEach(action => action());
                posted.Clear();
            }
        }

        private sealed class Capture<T> : IObservable<T>
        {
            public IObserver<T> Observer;

            public IDisposable Subscribe(IObserver<T> observer)
            {
                Observer = observer;
                return null;
            }
        }
    }
}
