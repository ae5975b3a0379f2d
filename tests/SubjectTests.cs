/*
 * Checks subjects and the operators built on them. A plain subject sends only to current observers
 * and ends once. A replay subject resends what its count or time window keeps. Replay connects
 * only on Connect, RefCount connects while observed, and Start runs once and shares its result.
 */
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
            // Ten thousand values arrive from parallel threads; early must see all of them without
            // overlapping calls.
            Parallel.For(1, 10001, subject.OnNext);
            subject.OnCompleted();
            // The error after completion is ignored, and a late observer gets only the completion.
            subject.OnError(new Exception());
            var late = subject.Record();
            Assert.True(early.Count == 10000 && !early.Overlapped && early.Completed);
            Assert.True(late.Completed && late.Count + left.Count == 0);
        }

        [Fact]
        public void ReplaySubjectReplaysTheValuesItKeepsThenTheEnd()
        {
            var subject = new ReplaySubject<int>(2);
            Array.ForEach(new[] { 1, 2, 3 }, subject.OnNext);
            // A count of 2 keeps 2 and 3 out of the three values sent. live gets those replayed,
            // then 4 live.
            var live = subject.Record();
            subject.OnNext(4);
            subject.OnCompleted();
            // late arrives after the end: it gets the kept 3 and 4, then the completion.
            var late = subject.Record();
            Assert.Equal(new[] { 2, 3, 4 }, live.Values);
            Assert.True(late.Values.SequenceEqual(new[] { 3, 4 }) && late.Completed);
            var windowed = new ReplaySubject<int>(TimeSpan.FromMilliseconds(100));
            windowed.OnNext(1);
            // After 300 ms, 1 lies outside the 100 ms window, so only 2 is replayed.
            Thread.Sleep(300);
            windowed.OnNext(2);
            Assert.Equal(new[] { 2 }, windowed.Record().Values);
        }

        [Fact]
        public void ReplaySubjectKeepsOrderOnTheThreadPool()
        {
            var subject = new ReplaySubject<int>(Scheduler.ThreadPool);
            var early = subject.Record();
            Array.ForEach(Enumerable.Range(0, 1000).ToArray(), subject.OnNext);
            // late subscribes after all 1000 values yet must get every one, in the same order as
            // early.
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
            // The second Connect returns the live connection rather than subscribing again, so 1
            // arrives once. 0 was sent before Connect and 2 after disposal, so both are lost.
            replay.Connect();
            source.OnNext(1);
            connection.Dispose();
            source.OnNext(2);
            Assert.Equal(new[] { 1 }, early.Values);
        }

        [Fact]
        public void ReplayWithSelectorConnectsEachSubscription()
        {
            // Each subscription replays its own fresh range, so the second still sees 0, then 1, 2
            // and 3.
            var replayed = Observable.Range(1, 3).Replay(values => values.StartWith(0), 2);
            replayed.Record();
            Assert.Equal(new[] { 0, 1, 2, 3 }, replayed.Record().Values);
        }

        [Fact]
        public void RefCountConnectsWhileObserved()
        {
            var source = new Subject<int>();
            var shared = source.Replay().RefCount();
            // The only observer leaves at once, which disconnects the source, so 1 is never
            // captured for the next observer.
            shared.Record().Subscription.Dispose();
            source.OnNext(1);
            var observer = shared.Record();
            source.OnNext(2);
            Assert.Equal(new[] { 2 }, observer.Values);
        }

        [Fact]
        public void StartRunsOnceForEveryObserver()
        {
            var calls = 0;
            var gate = new ManualResetEventSlim();
            // The function blocks until the gate opens. A later subscriber gets the same result,
            // 1, instead of causing a second call.
            var started = Observable.Start(() => gate.Wait(5000) ? ++calls : 0, Scheduler.ThreadPool);
            var early = started.Record();
            gate.Set();
            Assert.True(early.Done.Wait(5000) && early.Values.SequenceEqual(new[] { 1 }));
            Assert.Equal(new[] { 1 }, started.Record().Values);
            Assert.IsType<TimeoutException>(Observable.Start(() => { throw new TimeoutException(); }, Scheduler.Immediate).Record().Error);
        }
    }
}
