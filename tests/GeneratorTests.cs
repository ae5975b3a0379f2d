using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;

namespace System.Reactive.Tests
{
    public class GeneratorTests
    {
        [Fact]
        public void SubscribePushesEachItemThenCompletes()
        {
            var recorder = new Recorder<string>();
            new[] { "a", "b" }.Subscribe(recorder);
            Assert.Equal(new[] { "a", "b" }, recorder.Values);
            Assert.True(recorder.Completed);
        }

        [Fact]
        public void SubscribeSendsAnEnumerationErrorToOnError()
        {
            var recorder = new Recorder<int>();
            Throwing().Subscribe(recorder, Scheduler.Immediate);
            Assert.Equal(new[] { 1 }, recorder.Values);
            Assert.Equal("enumeration", recorder.Error.Message);
            Assert.False(recorder.Completed);
        }

        [Fact]
        public void DisposingSubscribeStopsBeforeTheNextItem()
        {
            var recorder = new Recorder<int>();
            var subscription = Enumerable.Range(0, int.MaxValue).Subscribe(recorder, Scheduler.ThreadPool);
            recorder.WaitFor(10);
            subscription.Dispose();
            var count = recorder.Count;
            Thread.Sleep(50);
            Assert.InRange(recorder.Count, count, count + 1);
            Assert.False(recorder.Done.IsSet);
        }

        [Fact]
        public void RangeRunsAfreshForEachSubscription()
        {
            var range = Observable.Range(3, 4);
            var first = new Recorder<int>();
            var second = new Recorder<int>();
            range.Subscribe(first);
            range.Subscribe(second);
            Assert.Equal(new[] { 3, 4, 5, 6 }, first.Values);
            Assert.Equal(first.Values, second.Values);
            Assert.True(second.Completed);
        }

        [Fact]
        public void RepeatCountedSendsTheValueThatManyTimes()
        {
            var three = new Recorder<char>();
            var none = new Recorder<char>();
            Observable.Repeat('x', 3).Subscribe(three);
            Observable.Repeat('x', 0, Scheduler.ThreadPool).Subscribe(none);
            Assert.Equal("xxx", new string(three.Values.ToArray()));
            Assert.True(three.Completed);
            Assert.True(none.Done.Wait(5000));
            Assert.Empty(none.Values);
        }

        [Fact]
        public void RepeatEndlessRunsUntilDisposed()
        {
            var recorder = new Recorder<int>();
            var subscription = Observable.Repeat(7).Subscribe(recorder);
            recorder.WaitFor(100);
            subscription.Dispose();
            var count = recorder.Count;
            Thread.Sleep(50);
            Assert.InRange(recorder.Count, count, count + 1);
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
            throw new InvalidOperationException("enumeration");
        }
    }
}
