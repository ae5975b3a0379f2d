/*
 * Extension operators over observables, each of which checks its arguments with code contracts and
 * then hands off to a lower-level operator or builds an AnonymousObservable itself. Many overloads
 * only supply a default scheduler, such as Immediate or ThreadPool, or a default count, and then
 * forward to the fullest overload. Buffer overloads all end in a core Buffer that takes a count, a
 * skip and a callback that opens buffers on a sink, so they differ only in when they open and
 * close buffers. Start, RefCount and the Replay overloads share state across subscribers through a
 * subject or a shared counter, while Switch keeps its state per subscription.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading;

namespace System.Reactive.Linq
{
    /// <summary>
    /// Defines overloaded extension methods.
    /// </summary>
    public static partial class Observable
    {
        public static IObservable<Unit> Start(
            Action action,
            IScheduler scheduler)
        {
            Contract.Requires(action != null);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<Unit>>() != null);

            // Wraps the action as a function that returns a Unit, so it shares the same scheduling
            // and replay path as the value-returning overload.
            return Start(() =>
            {
                action();
                return new Unit();
            }, scheduler);
        }

        public static IObservable<TSource> Start<TSource>(
            Func<TSource> function,
            IScheduler scheduler)
        {
            Contract.Requires(function != null);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            // The work is started here, once per Start call rather than once per subscriber, and
            // its outcome lands in this replay subject, so an observer that subscribes after the
            // function has finished still receives its result and completion.
            var subject = new ReplaySubject<TSource>(Scheduler.Immediate);
            Call(function).Subscribe(subject, scheduler);
            // Only the subject's Subscribe method is exposed, so callers can observe the result
            // but have no way to reach the subject's OnNext and push values of their own.
            return new AnonymousObservable<TSource>(subject.Subscribe);
        }

        public static IObservable<TSource> StartWith<TSource>(
            this IObservable<TSource> source,
            params TSource[] values)
        {
            Contract.Requires(source != null);
            Contract.Requires(values != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            // Uses the Immediate scheduler to produce the leading values.
            return StartWith(source, Scheduler.Immediate, values);
        }

        public static IObservable<TSource> StartWith<TSource>(
            this IObservable<TSource> source,
            IScheduler scheduler,
            params TSource[] values)
        {
            Contract.Requires(source != null);
            Contract.Requires(scheduler != null);
            Contract.Requires(values != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            // The leading values are placed ahead of the source in the sequence being
            // concatenated, so they are all emitted before anything from the source. For example,
            // StartWith(source, 1, 2) on a source that emits 5 gives 1, 2, 5, and an empty values
            // array leaves the source as it is.
            return Concat(new[] { ToObservable(values, scheduler), source });
        }

        public static IDisposable Subscribe<TSource>(
            this IEnumerable<TSource> source,
            IObserver<TSource> observer)
        {
            Contract.Requires(source != null);
            Contract.Requires(observer != null);
            Contract.Ensures(Contract.Result<IDisposable>() != null);

            return source.Subscribe(observer, Scheduler.Immediate);
        }

        public static IDisposable Subscribe<TSource>(
            this IEnumerable<TSource> source,
            IObserver<TSource> observer,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(observer != null);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IDisposable>() != null);

            // Serves only as a cancellation flag: it is created with no dispose action, and the
            // loop reads IsDisposed before each step.
            var cancel = new Disposable(null);
            var run = scheduler.Schedule(() =>
            {
                // The using block disposes the enumerator on every exit, whether the sequence
                // ends, MoveNext throws or the loop stops on cancellation.
                using (var items = source.GetEnumerator())
                {
                    // Cancellation is checked only between items, so an OnNext call that is
                    // already running finishes before the loop sees the flag.
                    while (!cancel.IsDisposed)
                    {
                        bool next;
                        try
                        {
                            // Only MoveNext is guarded. An exception thrown by MoveNext becomes
                            // OnError and ends the loop, but an exception thrown inside
                            // observer.OnNext is not caught here and escapes to the scheduler.
                            next = items.MoveNext();
                        }
                        catch (Exception error)
                        {
                            observer.OnError(error);
                            return;
                        }
                        if (!next)
                        {
                            // When the enumerator runs out, the observer is completed, so an empty
                            // sequence produces OnCompleted and nothing else.
                            observer.OnCompleted();
                            return;
                        }
                        observer.OnNext(items.Current);
                    }
                }
            });
            // Disposing the result both raises the cancel flag, which stops the loop at its next
            // check, and disposes the scheduled work, which covers the case where it has not
            // started yet.
            return Disposable.Combine(cancel, run);
        }

        public static IObservable<TSource> SubscribeOn<TSource>(
            this IObservable<TSource> source,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            // Forwards the scheduler's Schedule method as the function that runs the subscription.
            return SubscribeOn(source, scheduler.Schedule);
        }

        public static IObservable<TSource> SubscribeOn<TSource>(
            this IObservable<TSource> source,
            SynchronizationContext context)
        {
            Contract.Requires(source != null);
            Contract.Requires(context != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return SubscribeOn(source, action =>
            {
                // The subscription runs later on the context's own thread. The Disposable.Empty
                // returned below means a post that has already been made cannot be withdrawn.
                context.Post(state => action(), null);
                return Disposable.Empty;
            });
        }

        public static IObservable<Decimal?> Sum(
            this IObservable<Decimal?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Decimal?>>() != null);

            // A null element counts as zero and leaves the running total unchanged. For example,
            // 1.5, null and 2 sum to 3.5.
            return Sum(source, (Decimal?)0, (sum, value) => sum + (value ?? 0));
        }

        public static IObservable<Decimal> Sum(
            this IObservable<Decimal> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Decimal>>() != null);

            return Sum(source, 0m, (sum, value) => sum + value);
        }

        public static IObservable<Double?> Sum(
            this IObservable<Double?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Double?>>() != null);

            return Sum(source, (Double?)0, (sum, value) => sum + (value ?? 0));
        }

        public static IObservable<Double> Sum(
            this IObservable<Double> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Double>>() != null);

            return Sum(source, 0d, (sum, value) => sum + value);
        }

        public static IObservable<Single?> Sum(
            this IObservable<Single?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Single?>>() != null);

            return Sum(source, (Single?)0, (sum, value) => sum + (value ?? 0));
        }

        public static IObservable<Single> Sum(
            this IObservable<Single> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Single>>() != null);

            return Sum(source, 0f, (sum, value) => sum + value);
        }

        public static IObservable<Int32?> Sum(
            this IObservable<Int32?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Int32?>>() != null);

            // Checked arithmetic makes an overflow throw OverflowException rather than wrap
            // around. For example, int.MaxValue followed by 1 fails, and null elements add
            // nothing.
            return Sum(source, (Int32?)0, (sum, value) => checked(sum + (value ?? 0)));
        }

        public static IObservable<Int32> Sum(
            this IObservable<Int32> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Int32>>() != null);

            // checked is what makes int.MaxValue + 1 throw an OverflowException here instead of
            // wrapping round to int.MinValue.
            return Sum(source, 0, (sum, value) => checked(sum + value));
        }

        public static IObservable<Int64?> Sum(
            this IObservable<Int64?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Int64?>>() != null);

            // A null element counts as zero, and an overflow of the 64-bit total throws
            // OverflowException rather than wrapping.
            return Sum(source, (Int64?)0, (sum, value) => checked(sum + (value ?? 0)));
        }

        public static IObservable<Int64> Sum(
            this IObservable<Int64> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Int64>>() != null);

            // checked makes long.MaxValue + 1 throw an OverflowException instead of wrapping round
            // to a negative total.
            return Sum(source, 0L, (sum, value) => checked(sum + value));
        }

        public static IObservable<TSource> Switch<TSource>(
            this IObservable<IObservable<TSource>> sources)
        {
            Contract.Requires(sources != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return new AnonymousObservable<TSource>(observer =>
            {
                // All inner observers forward to this one observer, so every inner sequence feeds
                // the same downstream observer.
                var result = new AnonymousObserver<TSource>(observer.OnNext, observer.OnError, observer.OnCompleted);
                // Holds the subscription to the inner sequence that is currently live. Setting it
                // to a newer sequence replaces the subscription it held before.
                var inner = new SerialDisposable();
                // current and outerCompleted together decide when the output completes: the output
                // ends only after the outer sequence has completed and there is no live inner
                // sequence.
                AnonymousObserver<TSource> current = null;
                var outerCompleted = false;
                var outer = sources.Subscribe(new AnonymousObserver<IObservable<TSource>>(
                    latest =>
                    {
                        // A fresh observer is made for each inner sequence. When its sequence
                        // completes it clears current, and it completes the output only if the
                        // outer sequence has already finished.
                        var next = new AnonymousObserver<TSource>(result.OnNext, result.OnError, () =>
                        {
                            current = null;
                            if (outerCompleted)
                            {
                                result.OnCompleted();
                            }
                        }, result);
                        // The newest inner sequence is recorded before it is subscribed to, so the
                        // outer completion handler sees it as live.
                        current = next;
                        // The observer and its subscription are disposed together when a newer
                        // inner sequence takes over or the whole subscription is disposed.
                        inner.Set(Disposable.Combine(next, latest.Subscribe(next)));
                    },
                    result.OnError,
                    () =>
                    {
                        // For example, if the outer sequence emits A and then completes, the
                        // output stays open until A completes. If A completed before the outer
                        // sequence did, the output completes right away.
                        outerCompleted = true;
                        if (current == null)
                        {
                            result.OnCompleted();
                        }
                    },
                    result));
                // Disposing the result disposes both the outer subscription and the subscription
                // to the current inner sequence.
                return Disposable.Combine(outer, inner);
            });
        }

        public static IObservable<TSource> Synchronize<TSource>(
            this IObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            // Each call gets its own gate, so two sequences synchronized through this overload do
            // not share one.
            return Synchronize(source, new object());
        }

        public static IObservable<TSource> Synchronize<TSource>(
            this IObservable<TSource> source,
            object gate)
        {
            Contract.Requires(source != null);
            Contract.Requires(gate != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return new AnonymousObservable<TSource>(observer =>
                source.Subscribe(new AnonymousObserver<TSource>(observer.OnNext, observer.OnError, observer.OnCompleted, gate)));
        }

        public static IObservable<IList<TSource>> Buffer<TSource, TBufferClosing>(
            this IObservable<TSource> source,
            Func<IObservable<TBufferClosing>> bufferClosingSelector)
        {
            Contract.Requires(source != null);
            Contract.Requires(bufferClosingSelector != null);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            // No count limit and a skip of zero mean buffers end only when the closing sequence
            // signals.
            return Buffer(source, int.MaxValue, 0, sink =>
            {
                // Opens a buffer at once. Any value from a fresh closing sequence, made by calling
                // the selector, closes that buffer, and an error from the closing sequence goes to
                // the sink's OnError.
                sink.Open(close => Signal(bufferClosingSelector(), value => close(), sink.OnError), true);
                return Disposable.Empty;
            });
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            Int32 count)
        {
            Contract.Requires(source != null);
            Contract.Requires(count > 0);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            // With count and skip equal, each new buffer begins where the previous one ended, so
            // they do not overlap. For example, a count of 3 over 1 to 7 groups the values as
            // 1,2,3 then 4,5,6 then 7.
            return Buffer(source, count, count);
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            TimeSpan timeSpan)
        {
            Contract.Requires(source != null);
            Contract.Requires(timeSpan >= TimeSpan.Zero);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            return Buffer(source, timeSpan, timeSpan);
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            Int32 count,
            Int32 skip)
        {
            Contract.Requires(source != null);
            Contract.Requires(count > 0);
            Contract.Requires(skip > 0);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            // The callback opens nothing and returns Disposable.Empty, so buffers are driven only
            // by count and skip.
            return Buffer(source, count, skip, sink => Disposable.Empty);
        }

        public static IObservable<IList<TSource>> Buffer<TSource, TBufferOpening, TBufferClosing>(
            this IObservable<TSource> source,
            IObservable<TBufferOpening> bufferOpenings,
            Func<TBufferOpening, IObservable<TBufferClosing>> bufferClosingSelector)
        {
            Contract.Requires(source != null);
            Contract.Requires(bufferOpenings != null);
            Contract.Requires(bufferClosingSelector != null);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            // Each value from bufferOpenings opens a buffer, and its own closing sequence comes
            // from calling the selector with that value. An error from either the openings or a
            // closing sequence goes to the sink's OnError.
            return Buffer(source, int.MaxValue, 0, sink => Signal(
                bufferOpenings,
                opening => sink.Open(close => Signal(bufferClosingSelector(opening), value => close(), sink.OnError), false),
                sink.OnError));
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            TimeSpan timeSpan,
            Int32 count)
        {
            Contract.Requires(source != null);
            Contract.Requires(timeSpan >= TimeSpan.Zero);
            Contract.Requires(count > 0);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            // Timing runs on the thread pool scheduler by default.
            return Buffer(source, timeSpan, count, Scheduler.ThreadPool);
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            TimeSpan timeSpan,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(timeSpan >= TimeSpan.Zero);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            // Equal span and shift is the non-overlapping case that the overload below turns into
            // the count-based form.
            return Buffer(source, timeSpan, timeSpan, scheduler);
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            TimeSpan timeSpan,
            TimeSpan timeShift)
        {
            Contract.Requires(source != null);
            Contract.Requires(timeSpan >= TimeSpan.Zero);
            Contract.Requires(timeShift >= TimeSpan.Zero);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            // Timing runs on the thread pool scheduler by default.
            return Buffer(source, timeSpan, timeShift, Scheduler.ThreadPool);
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            TimeSpan timeSpan,
            Int32 count,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(count > 0);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            return Buffer(source, count, 0, sink =>
            {
                // The buffer opened here is closed after timeSpan by the scheduler. The count
                // passed above caps how many items the buffer takes.
                sink.Open(close => scheduler.Schedule(close, timeSpan), true);
                return Disposable.Empty;
            });
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            TimeSpan timeSpan,
            TimeSpan timeShift,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(timeSpan >= TimeSpan.Zero);
            Contract.Requires(timeShift >= TimeSpan.Zero);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            if (timeSpan == timeShift)
            {
                // When span and shift match, buffers follow one another back to back, so the
                // count-based overload is used with int.MaxValue, which means only time ends a
                // buffer.
                return Buffer(source, timeSpan, int.MaxValue, scheduler);
            }
            return Buffer(source, int.MaxValue, 0, sink =>
            {
                // open is declared before it is assigned so the lambda can refer to itself and
                // schedule the next opening.
                Action open = null;
                open = () =>
                {
                    // Each buffer is closed timeSpan after it opens, and the next one opens
                    // timeShift later, but only while Open returns true. For example, a span of 3s
                    // and a shift of 1s opens buffers at 0s, 1s and 2s, each closing 3s after it
                    // opened.
                    if (sink.Open(close => scheduler.Schedule(close, timeSpan), false))
                    {
                        scheduler.Schedule(open, timeShift);
                    }
                };
                // The first buffer opens right away, when the callback runs, rather than after one
                // shift.
                open();
                return Disposable.Empty;
            });
        }

        public static IObservable<Int32> Range(
            Int32 start,
            Int32 count)
        {
            // The sum is worked in long so that it cannot overflow while being checked. For
            // example, a start of int.MaxValue with a count of 1 passes, but a count of 2 gives
            // int.MaxValue + 1 and fails.
            Contract.Requires((long)start + count - 1L <= int.MaxValue);
            Contract.Requires(count >= 0);
            Contract.Ensures(Contract.Result<IObservable<Int32>>() != null);

            return Range(start, count, Scheduler.Immediate);
        }

        public static IObservable<Int32> Range(
            Int32 start,
            Int32 count,
            IScheduler scheduler)
        {
            Contract.Requires((long)start + count - 1L <= int.MaxValue);
            Contract.Requires(count >= 0);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<Int32>>() != null);

            // A count of zero gives an empty range, so the observable only completes.
            return ToObservable(Enumerable.Range(start, count), scheduler);
        }

        public static IObservable<TSource> RefCount<TSource>(
            this IConnectableObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            // These locals are created once per RefCount call, so every subscription to the
            // returned observable shares one counter and one connection.
            var gate = new object();
            var count = 0;
            IDisposable connection = null;
            return new AnonymousObservable<TSource>(observer =>
            {
                // The observer is subscribed before Connect is called, so the first subscriber
                // cannot miss values pushed while the connection starts.
                var subscription = source.Subscribe(observer);
                lock (gate)
                {
                    // Only the step from zero to one subscribers connects. After every subscriber
                    // has left, a new subscriber connects again.
                    if (++count == 1)
                    {
                        connection = source.Connect();
                    }
                }
                return new Disposable(() =>
                {
                    subscription.Dispose();
                    lock (gate)
                    {
                        // The connection is dropped only when the last subscription goes. For
                        // example, with two subscribers the first disposal leaves count at 1 and
                        // the connection open, and the second brings it to 0 and disposes it.
                        if (--count == 0)
                        {
                            connection.Dispose();
                        }
                    }
                });
            });
        }

        public static IObservable<TSource> Remotable<TSource>(
            this IObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return new Remotable<TSource>(source, Disposable.Empty);
        }

        public static IObservable<TSource> Repeat<TSource>(
            this IObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            // Concatenates an endless series of the same source, so the result never completes
            // unless the source errors or the subscription is disposed.
            return Concat(Forever(source));
        }

        public static IObservable<TResult> Repeat<TResult>(
            TResult value)
        {
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            // The endless stream is produced on the thread pool scheduler by default.
            return Repeat(value, Scheduler.ThreadPool);
        }
        public static IObservable<TSource> Repeat<TSource>(
            this IObservable<TSource> source,
            int repeatCount)
        {
            Contract.Requires(source != null);
            Contract.Requires(repeatCount >= 0);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            // A repeatCount of zero gives an empty series, so nothing from the source is emitted.
            return Concat(Enumerable.Repeat(source, repeatCount));
        }

        public static IObservable<TResult> Repeat<TResult>(
            TResult value,
            int repeatCount)
        {
            Contract.Requires(repeatCount >= 0);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            // Unlike the endless overload, the counted overload defaults to the Immediate
            // scheduler.
            return Repeat(value, repeatCount, Scheduler.Immediate);
        }

        public static IObservable<TResult> Repeat<TResult>(
            TResult value,
            IScheduler scheduler)
        {
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            // The enumerable never ends, so the stream keeps emitting value until the subscription
            // is disposed.
            return ToObservable(Forever(value), scheduler);
        }

        public static IObservable<TResult> Repeat<TResult>(
            TResult value,
            int repeatCount,
            IScheduler scheduler)
        {
            Contract.Requires(repeatCount >= 0);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            // For example, Repeat("x", 3, scheduler) emits x three times and then completes.
            return ToObservable(Enumerable.Repeat(value, repeatCount), scheduler);
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            return Replay(source, Scheduler.Immediate);
        }

        public static IObservable<TResult> Replay<TSource, TResult>(
            this IObservable<TSource> source,
            Func<IObservable<TSource>, IObservable<TResult>> selector)
        {
            Contract.Requires(source != null);
            Contract.Requires(selector != null);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            return Replay(source, selector, Scheduler.Immediate);
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source,
            int bufferSize)
        {
            Contract.Requires(source != null);
            Contract.Requires(bufferSize >= 0);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            return Replay(source, bufferSize, Scheduler.Immediate);
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            // Every subscriber to the connectable shares this one subject, so values seen after
            // Connect are replayed to later subscribers.
            return new ConnectableObservable<TSource>(source, new ReplaySubject<TSource>(scheduler));
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source,
            TimeSpan window)
        {
            Contract.Requires(source != null);
            Contract.Requires(window >= TimeSpan.Zero);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            // The subject is built with only a time window, so replay is limited by age rather
            // than by count.
            return new ConnectableObservable<TSource>(source, new ReplaySubject<TSource>(window));
        }

        public static IObservable<TResult> Replay<TSource, TResult>(
            this IObservable<TSource> source,
            Func<IObservable<TSource>, IObservable<TResult>> selector,
            int bufferSize)
        {
            Contract.Requires(source != null);
            Contract.Requires(selector != null);
            Contract.Requires(bufferSize >= 0);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            // The factory builds a new subject each time Multicast calls it, so separate uses of
            // the selector do not share replayed values.
            return Multicast(source, selector, () => new ReplaySubject<TSource>(bufferSize));
        }

        public static IObservable<TResult> Replay<TSource, TResult>(
            this IObservable<TSource> source,
            Func<IObservable<TSource>, IObservable<TResult>> selector,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(selector != null);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            // The factory builds a new subject on the given scheduler each time Multicast calls
            // it.
            return Multicast(source, selector, () => new ReplaySubject<TSource>(scheduler));
        }

        public static IObservable<TResult> Replay<TSource, TResult>(
            this IObservable<TSource> source,
            Func<IObservable<TSource>, IObservable<TResult>> selector,
            TimeSpan window)
        {
            Contract.Requires(source != null);
            Contract.Requires(selector != null);
            Contract.Requires(window >= TimeSpan.Zero);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            // The factory builds a new subject each time it is called, limited by the time window.
            return Multicast(source, selector, () => new ReplaySubject<TSource>(window));
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source,
            int bufferSize,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(bufferSize >= 0);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            // One subject limited by size and bound to the scheduler is shared by every subscriber
            // of this connectable.
            return new ConnectableObservable<TSource>(source, new ReplaySubject<TSource>(bufferSize, scheduler));
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source,
            int bufferSize,
            TimeSpan window)
        {
            Contract.Requires(source != null);
            Contract.Requires(bufferSize >= 0);
            Contract.Requires(window >= TimeSpan.Zero);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            // Replay through this shared subject is limited by both the buffer size and the time
            // window.
            return new ConnectableObservable<TSource>(source, new ReplaySubject<TSource>(bufferSize, window));
        }
    }
}
