using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using Xunit;

namespace System.Reactive.Tests
{
    public class GeneratorTests
    {
        [Fact]
        public void SubscribePushesEachItemThenCompletesOrFails()
        {
            var items = new Recorder<string>();
            var failing = new Recorder<int>();
            new[] { "a", "b" }.Subscribe(items);
            Throwing().Subscribe(failing, Scheduler.Immediate);
            Assert.Equal(new[] { "a", "b" }, items.Values);
            Assert.True(items.Completed);
            Assert.Equal(new[] { 1 }, failing.Values);
            Assert.IsType<InvalidOperationException>(failing.Error);
        }

        [Fact]
        public void DisposingSubscribeStopsBeforeTheNextItem()
        {
            var recorder = new Recorder<int>();
            recorder.Subscription = Enumerable.Range(0, int.MaxValue).Subscribe(recorder, Scheduler.ThreadPool);
            Assert.True(recorder.WaitFor(10).StopsOnDispose());
        }

        [Fact]
        public void RangeRunsAfreshForEachSubscription()
        {
            var range = Observable.Range(3, 4);
            range.Record();
            var second = range.Record();
            Assert.Equal(new[] { 3, 4, 5, 6 }, second.Values);
            Assert.True(second.Completed);
        }

        [Fact]
        public void RepeatOfAValueSendsItThatManyTimesOrUntilDisposed()
        {
            var three = Observable.Repeat('x', 3).Record();
            var none = Observable.Repeat('x', 0).Record();
            Assert.Equal("xxx", new string(three.Values.ToArray()));
            Assert.True(three.Completed && none.Completed && none.Count == 0);
            Assert.True(Observable.Repeat(7).Record().WaitFor(100).StopsOnDispose());
        }

        [Fact]
        public void BrokenArgumentRulesThrowAtTheCall()
        {
            Assert.Throws<ArgumentException>(() => Observable.Range(0, -1));
            Assert.Throws<ArgumentException>(() => Observable.Range(int.MaxValue, 2));
            Assert.Throws<ArgumentException>(() => Observable.Repeat(1, 1, null));
        }

        [Fact]
        public void ThreadPoolScheduleRunsUnheldTimersAndCancelsOnDispose()
        {
            var ran = new ManualResetEventSlim();
            var cancelled = false;
            Scheduler.ThreadPool.Schedule(ran.Set, TimeSpan.FromMilliseconds(50));
            Scheduler.ThreadPool.Schedule(() => cancelled = true, TimeSpan.FromMilliseconds(20)).Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.True(ran.Wait(5000));
            Assert.False(cancelled);
        }

        private static IEnumerable<int> Throwing()
        {
            yield return 1;
            throw new InvalidOperationException();
        }
    }
}
