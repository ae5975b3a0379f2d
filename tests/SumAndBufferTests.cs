/*
 * Checks Sum and the Buffer overloads by count, time and signal. Text shows buffers with each
 * buffer's values run together and spaces between buffers.
 */
namespace System.Reactive.Tests
{
    public class SumAndBufferTests
    {
        [Fact]
        public void SumTotalsSkippingNullsAndFailsOnOverflow()
        {
            Assert.Equal(new[] { 6 }, Observable.Range(1, 3).Sum().Record().Values);
            // Nulls are skipped: 1 and 2 with two nulls total 3, and only nulls give 0.
            Assert.Equal(new int?[] { 3 }, Observable.Repeat((int?)null, 2).StartWith(1, 2).Sum().Record().Values);
            Assert.Equal(new long?[] { 0 }, Observable.Repeat((long?)null, 2).Sum().Record().Values);
            // int.MaxValue twice overflows, which must end in OverflowException with no sum sent.
            var overflow = Observable.Repeat(int.MaxValue, 2).Sum().Record();
            Assert.True(overflow.Error is OverflowException && overflow.Count == 0);
        }

        [Fact]
        public void BufferByCountOpensOnEverySkipthValue()
        {
            Assert.Equal("12 34 5", Text(Observable.Range(1, 5).Buffer(2).Record()));
            // Count 3, skip 1: a buffer opens at every value. 123 and 234 close full; 34 and 4 are
            // still open and are sent at completion.
            Assert.Equal("123 234 34 4", Text(Observable.Range(1, 4).Buffer(3, 1).Record()));
            // Skip 3 opens buffers at 1, 4 and 7, so 3 and 6 fall between buffers.
            Assert.Equal("12 45 7", Text(Observable.Range(1, 7).Buffer(2, 3).Record()));
        }

        [Fact]
        public void BufferByTimeSendsAtTheEndOfEachSpan()
        {
            var source = new Subject<int>();
            var backToBack = source.Buffer(TimeSpan.FromMilliseconds(20)).Record();
            // An hour-long buffer opens every 20 ms, so several open ones hold 1, 2 and 3 when the
            // source completes.
            var shifted = source.Buffer(TimeSpan.FromHours(1), TimeSpan.FromMilliseconds(20)).Record();
            // Only the first 20 ms buffer opens before the end, and it closes empty.
            var once = source.Buffer(TimeSpan.FromMilliseconds(20), TimeSpan.FromHours(1)).Record();
            // The first buffer closes full at 2; the next opens at once and holds 3 at completion.
            var counted = source.Buffer(TimeSpan.FromHours(1), 2).Record();
            Thread.Sleep(100);
            Array.ForEach(new[] { 1, 2, 3 }, source.OnNext);
            // Waiting for three more buffers ensures the ones holding 1 to 3 have been sent.
            backToBack.WaitFor(backToBack.Count + 3);
            source.OnCompleted();
            Assert.True(Text(backToBack).Replace(" ", "") == "123" && backToBack.Count > 4);
            Assert.True(shifted.Values.Count(buffer => buffer.Count == 3) > 1);
            Assert.True(once.Count == 1 && once.Values[0].Count == 0);
            Assert.Equal("12 3", Text(counted));
        }

        [Fact]
        public void BufferBySignalsSendsOnTheFirstClosingValue()
        {
            var source = new Subject<int>();
            var openings = new Subject<int>();
            var closings = new Subject<int>();
            var sequential = source.Buffer(() => closings).Record();
            var overlapping = source.Buffer(openings, opening => closings).Record();
            openings.OnNext(0);
            source.OnNext(1);
            openings.OnNext(0);
            source.OnNext(2);
            // The closing value ends both overlapping buffers, 12 and 2, and the sequential 12,
            // which then reopens for 3. The error later drops that 3.
            closings.OnNext(0);
            source.OnNext(3);
            closings.OnError(new TimeoutException());
            Assert.True(Text(sequential) == "12" && sequential.Error is TimeoutException);
            Assert.Equal("12 2", Text(overlapping));
        }

        private static string Text(Recorder<IList<int>> recorder)
        {
            return string.Join(" ", recorder.Values.Select(buffer => string.Concat(buffer)));
        }
    }
}
