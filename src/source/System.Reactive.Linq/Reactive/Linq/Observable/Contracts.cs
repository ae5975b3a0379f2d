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

            return default(IObservable<Unit>);
        }

        public static IObservable<TSource> Start<TSource>(
            Func<TSource> function,
            IScheduler scheduler)
        {
            Contract.Requires(function != null);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<TSource> StartWith<TSource>(
            this IObservable<TSource> source,
            params TSource[] values)
        {
            Contract.Requires(source != null);
            Contract.Requires(values != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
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

            return default(IObservable<TSource>);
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

            var cancel = new Disposable(null);
            var run = scheduler.Schedule(() =>
            {
                using (var items = source.GetEnumerator())
                {
                    while (!cancel.IsDisposed)
                    {
                        bool next;
                        try
                        {
                            next = items.MoveNext();
                        }
                        catch (Exception error)
                        {
                            observer.OnError(error);
                            return;
                        }
                        if (!next)
                        {
                            observer.OnCompleted();
                            return;
                        }
                        observer.OnNext(items.Current);
                    }
                }
            });
            return new Disposable(() =>
            {
                cancel.Dispose();
                run.Dispose();
            });
        }

        public static IObservable<TSource> SubscribeOn<TSource>(
            this IObservable<TSource> source,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<TSource> SubscribeOn<TSource>(
            this IObservable<TSource> source,
            SynchronizationContext context)
        {
            Contract.Requires(source != null);
            Contract.Requires(context != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<Decimal?> Sum(
            this IObservable<Decimal?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Decimal?>>() != null);

            return default(IObservable<Decimal?>);
        }

        public static IObservable<Decimal> Sum(
            this IObservable<Decimal> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Decimal>>() != null);

            return default(IObservable<Decimal>);
        }

        public static IObservable<Double?> Sum(
            this IObservable<Double?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Double?>>() != null);

            return default(IObservable<Double?>);
        }

        public static IObservable<Double> Sum(
            this IObservable<Double> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Double>>() != null);

            return default(IObservable<Double>);
        }

        public static IObservable<Single?> Sum(
            this IObservable<Single?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Single?>>() != null);

            return default(IObservable<Single?>);
        }

        public static IObservable<Single> Sum(
            this IObservable<Single> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Single>>() != null);

            return default(IObservable<Single>);
        }

        public static IObservable<Int32?> Sum(
            this IObservable<Int32?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Int32?>>() != null);

            return default(IObservable<Int32?>);
        }

        public static IObservable<Int32> Sum(
            this IObservable<Int32> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Int32>>() != null);

            return default(IObservable<Int32>);
        }

        public static IObservable<Int64?> Sum(
            this IObservable<Int64?> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Int64?>>() != null);

            return default(IObservable<Int64?>);
        }

        public static IObservable<Int64> Sum(
            this IObservable<Int64> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<Int64>>() != null);

            return default(IObservable<Int64>);
        }

        public static IObservable<TSource> Switch<TSource>(
            this IObservable<IObservable<TSource>> sources)
        {
            Contract.Requires(sources != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<TSource> Synchronize<TSource>(
            this IObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<TSource> Synchronize<TSource>(
            this IObservable<TSource> source,
            object gate)
        {
            Contract.Requires(source != null);
            Contract.Requires(gate != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<IList<TSource>> Buffer<TSource, TBufferClosing>(
            this IObservable<TSource> source,
            Func<IObservable<TBufferClosing>> bufferClosingSelector)
        {
            Contract.Requires(source != null);
            Contract.Requires(bufferClosingSelector != null);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            return default(IObservable<IList<TSource>>);
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            Int32 count)
        {
            Contract.Requires(source != null);
            Contract.Requires(count > 0);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            return default(IObservable<IList<TSource>>);
        }

        public static IObservable<IList<TSource>> Buffer<TSource>(
            this IObservable<TSource> source,
            TimeSpan timeSpan)
        {
            Contract.Requires(source != null);
            Contract.Requires(timeSpan >= TimeSpan.Zero);
            Contract.Ensures(Contract.Result<IObservable<IList<TSource>>>() != null);

            return default(IObservable<IList<TSource>>);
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

            return default(IObservable<IList<TSource>>);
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

            return default(IObservable<IList<TSource>>);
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

            return default(IObservable<IList<TSource>>);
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

            return default(IObservable<IList<TSource>>);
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

            return default(IObservable<IList<TSource>>);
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

            return default(IObservable<IList<TSource>>);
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

            return default(IObservable<IList<TSource>>);
        }

        public static IObservable<Int32> Range(
            Int32 start,
            Int32 count)
        {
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

            return ToObservable(Enumerable.Range(start, count), scheduler);
        }

        public static IObservable<TSource> RefCount<TSource>(
            this IConnectableObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<TSource> Remotable<TSource>(
            this IObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<TSource> Repeat<TSource>(
            this IObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<TResult> Repeat<TResult>(
            TResult value)
        {
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            return Repeat(value, Scheduler.ThreadPool);
        }
        public static IObservable<TSource> Repeat<TSource>(
            this IObservable<TSource> source,
            int repeatCount)
        {
            Contract.Requires(source != null);
            Contract.Requires(repeatCount >= 0);
            Contract.Ensures(Contract.Result<IObservable<TSource>>() != null);

            return default(IObservable<TSource>);
        }

        public static IObservable<TResult> Repeat<TResult>(
            TResult value,
            int repeatCount)
        {
            Contract.Requires(repeatCount >= 0);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            return Repeat(value, repeatCount, Scheduler.Immediate);
        }

        public static IObservable<TResult> Repeat<TResult>(
            TResult value,
            IScheduler scheduler)
        {
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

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

            return ToObservable(Enumerable.Repeat(value, repeatCount), scheduler);
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source)
        {
            Contract.Requires(source != null);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            return default(IConnectableObservable<TSource>);
        }

        public static IObservable<TResult> Replay<TSource, TResult>(
            this IObservable<TSource> source,
            Func<IObservable<TSource>, IObservable<TResult>> selector)
        {
            Contract.Requires(source != null);
            Contract.Requires(selector != null);
            Contract.Ensures(Contract.Result<IObservable<TResult>>() != null);

            return default(IObservable<TResult>);
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source,
            int bufferSize)
        {
            Contract.Requires(source != null);
            Contract.Requires(bufferSize >= 0);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            return default(IConnectableObservable<TSource>);
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source,
            IScheduler scheduler)
        {
            Contract.Requires(source != null);
            Contract.Requires(scheduler != null);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            return default(IConnectableObservable<TSource>);
        }

        public static IConnectableObservable<TSource> Replay<TSource>(
            this IObservable<TSource> source,
            TimeSpan window)
        {
            Contract.Requires(source != null);
            Contract.Requires(window >= TimeSpan.Zero);
            Contract.Ensures(Contract.Result<IConnectableObservable<TSource>>() != null);

            return default(IConnectableObservable<TSource>);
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

            return default(IObservable<TResult>);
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

            return default(IObservable<TResult>);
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

            return default(IObservable<TResult>);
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

            return default(IConnectableObservable<TSource>);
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

            return default(IConnectableObservable<TSource>);
        }
    }
}
