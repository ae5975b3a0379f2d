using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace System.Reactive.Tests
{
    public class SubjectTests
    {
        [Fact]
        public void SubjectSendsToCurrentObserversAndEndsOnce()
        {
            var subject = new Subject<int>();
            subject.OnNext(0);
            var early = subject.Record();
            var left = subject.Record();
            left.Subscription.Dispose();
            Parallel.For(1, 10001, subject.OnNext);
            subject.OnCompleted();
            subject.OnError(new Exception());
            subject.OnNext(0);
            var late = subject.Record();
            Assert.Equal(Enumerable.Range(1, 10000), early.Values.OrderBy(value => value));
            Assert.True(early.Completed && late.Completed && late.Count + left.Count == 0);
        }

        [Fact]
        public void ReplaySubjectReplaysTheNewestValuesThenTheEnd()
        {
            var subject = new ReplaySubject<int>(2);
            subject.OnNext(1);
            subject.OnNext(2);
            subject.OnNext(3);
            var live = subject.Record();
            subject.OnNext(4);
            subject.OnCompleted();
            var late = subject.Record();
            Assert.Equal(new[] { 2, 3, 4 }, live.Values);
            Assert.Equal(new[] { 3, 4 }, late.Values);
            Assert.True(late.Completed);
        }

        [Fact]
        public void ReplaySubjectDropsValuesOlderThanTheWindow()
        {
            var subject = new ReplaySubject<int>(TimeSpan.FromMilliseconds(100));
            subject.OnNext(1);
            Thread.Sleep(300);
            subject.OnNext(2);
            Assert.Equal(new[] { 2 }, subject.Record().Values);
        }

        [Fact]
        public void ReplaySubjectKeepsOrderOnTheThreadPool()
        {
            var subject = new ReplaySubject<int>(Scheduler.ThreadPool);
            var early = subject.Record();
            for (var value = 0; value < 1000; value++)
            {
                subject.OnNext(value);
            }
            var late = subject.Record();
            subject.OnCompleted();
            Assert.True(early.Done.Wait(5000) && late.Done.Wait(5000));
            Assert.Equal(Enumerable.Range(0, 1000), early.Values);
            Assert.Equal(early.Values, late.Values);
        }

        [Fact]
        public void ReplayConnectsTheSourceOnceOnConnect()
        {
            var source = new Subject<int>();
            var replay = source.Replay();
            var early = replay.Record();
            source.OnNext(0);
            var connection = replay.Connect();
            replay.Connect();
            source.OnNext(1);
            connection.Dispose();
            source.OnNext(2);
            Assert.Equal(new[] { 1 }, early.Values);
            Assert.Equal(new[] { 1 }, replay.Record().Values);
        }

        [Fact]
        public void ReplayWithSelectorConnectsEachSubscription()
        {
            var replayed = Observable.Range(1, 3).Replay(values => values, 2);
            replayed.Record();
            Assert.Equal(new[] { 1, 2, 3 }, replayed.Record().Values);
            var source = new Subject<int>();
            var disposed = source.Replay(values => values, TimeSpan.FromHours(1)).Record();
            disposed.Subscription.Dispose();
            source.OnNext(1);
            Assert.Equal(0, disposed.Count);
        }

        [Fact]
        public void RefCountConnectsWhileObserved()
        {
            var source = new Subject<int>();
            var shared = source.Replay().RefCount();
            var first = shared.Record();
            source.OnNext(1);
            first.Subscription.Dispose();
            source.OnNext(2);
            var second = shared.Record();
            source.OnNext(3);
            Assert.Equal(new[] { 1, 3 }, second.Values);
        }

        [Fact]
        public void StartRunsOnceForEveryObserver()
        {
            var calls = 0;
            var gate = new ManualResetEventSlim();
            var started = Observable.Start(() =>
            {
                gate.Wait();
                return ++calls;
            }, Scheduler.ThreadPool);
            var early = started.Record();
            gate.Set();
            Assert.True(early.Done.Wait(5000));
            Assert.Equal(new[] { 1 }, early.Values);
            Assert.Equal(new[] { 1 }, started.Record().Values);
            var failed = Observable.Start(() => { throw new InvalidOperationException(); }, Scheduler.Immediate).Record();
            Assert.IsType<InvalidOperationException>(failed.Error);
        }
    }
}
