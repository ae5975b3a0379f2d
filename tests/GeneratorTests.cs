/*
 * Checks the sources that produce values from enumerables, ranges, repeats and timers. Each
 * subscription must run from the start, and an enumerator's exception must arrive as OnError after
 * the values before it. Broken argument rules must throw at the call, and thread pool timers must
 * run unless disposed.
 */
namespace System.Reactive.Tests
{
    public class GeneratorTests
    {
        [Fact]
        public void SubscribePushesEachItemThenCompletesOrFails()
        {
            var items = new Recorder<int>();
            var failing = new Recorder<int>();
            new[] { 1, 2 }.Subscribe(items);
            Throwing().Subscribe(failing, Scheduler.Immediate);
            Assert.True(items.Values.SequenceEqual(new[] { 1, 2 }) && items.Completed);
            Assert.True(failing.Values.SequenceEqual(new[] { 1 }) && failing.Error is InvalidOperationException);
        }

        [Fact]
        public void RangeRunsAfreshForEachSubscription()
        {
            var range = Observable.Range(3, 4);
            // The first subscription's values are thrown away; the second must still see all of 3
            // to 6.
            range.Record();
            Assert.Equal(new[] { 3, 4, 5, 6 }, range.Record().Values);
        }

        [Fact]
        public void RepeatOfAValueSendsItThatManyTimesOrUntilDisposed()
        {
            Assert.Equal(new[] { 'x', 'x', 'x' }, Observable.Repeat('x', 3).Record().Values);
            Assert.True(Observable.Repeat('x', 0).Record().Completed);
            // Repeat without a count never ends, so the test waits for 100 values and then checks
            // that disposing stops it.
            Assert.True(Observable.Repeat(7).Record().WaitFor(100).StopsOnDispose());
        }

        [Fact]
        public void BrokenArgumentRulesThrowAtTheCall()
        {
            Assert.Throws<ArgumentException>(() => Observable.Repeat(1, -1));
        }

        [Fact]
        public void ThreadPoolRunsUnheldTimersAndCancelsDisposedOnes()
        {
            var ran = new ManualResetEventSlim();
            var disposedRan = false;
            Scheduler.ThreadPool.Schedule(ran.Set, TimeSpan.FromMilliseconds(50));
            Scheduler.ThreadPool.Schedule(() => disposedRan = true, TimeSpan.FromMilliseconds(20)).Dispose();
            // The first handle is never kept, so collecting garbage here shows its timer still
            // fires.
            GC.Collect();
            Assert.True(ran.Wait(5000) && !disposedRan);
        }

        private static IEnumerable<int> Throwing()
        {
            yield return 1;
            throw new InvalidOperationException();
        }
    }
}
