/*
 * Private building blocks that the Observable operators compose. Each returns an
 * AnonymousObservable, so its lambda runs anew on every Subscribe call. Its state, such as an
 * enumerator, subject, running total or buffer sink, belongs to that one subscription.
 * SerialDisposable swaps or ends the current inner subscription, Disposable.Combine ends several
 * at once, and AnonymousObserver drops calls after an end.
 */
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;

namespace System.Reactive.Linq
{
    public static partial class Observable
    {
        private static IObservable<TSource> ToObservable<TSource>(IEnumerable<TSource> source, IScheduler scheduler)
        {
            // The enumerable extension is called once per subscription, not once for the
            // observable.
            return new AnonymousObservable<TSource>(observer => source.Subscribe(observer, scheduler));
        }

        private static IObservable<TResult> Multicast<TSource, TResult>(
            IObservable<TSource> source,
            Func<IObservable<TSource>, IObservable<TResult>> selector,
            Func<ReplaySubject<TSource>> subjectFactory)
        {
            return new AnonymousObservable<TResult>(observer =>
            {
                var subject = subjectFactory();
                // The selector's pipeline listens on the subject before the source is subscribed,
                // so no source value is sent before it listens. subjectFactory runs per call,
                // giving each subscriber its own subject.
                return Disposable.Combine(selector(subject).Subscribe(observer), source.Subscribe(subject));
            });
        }

        // Steps posted on Immediate run in turn: a source ending inside Subscribe does not recurse.
        private static IObservable<TSource> Concat<TSource>(IEnumerable<IObservable<TSource>> sources)
        {
            return new AnonymousObservable<TSource>(observer =>
            {
                var items = sources.GetEnumerator();
                var current = new SerialDisposable();
                // With Immediate, the first Post drains on this thread, inside Subscribe.
                var steps = new ScheduledObserver<TSource>(observer, Scheduler.Immediate);
                Action<IObserver<TSource>> next = null;
                next = target =>
                {
                    if (!items.MoveNext())
                    {
                        target.OnCompleted();
                        return;
                    }
                    // An inner that completes inside Subscribe posts next while the drain is still
                    // running. Pending goes from 1 to 2, no new drain starts, and the running loop
                    // takes next once Subscribe returns. A long chain therefore loops instead of
                    // deepening the stack.
                    current.Set(items.Current.Subscribe(new AnonymousObserver<TSource>(target.OnNext, target.OnError, () => steps.Post(next))));
                };
                steps.Post(next);
                // Disposing this ends the current inner, and any inner set after that is disposed
                // at once.
                return current;
            });
        }

        private static IObservable<TSource> SubscribeOn<TSource>(IObservable<TSource> source, Func<Action, IDisposable> schedule)
        {
            return new AnonymousObservable<TSource>(observer =>
            {
                var subscription = new SerialDisposable();
                // Subscribing happens whenever schedule runs the action, and its result lands in
                // the SerialDisposable.
                var subscribing = schedule(() => subscription.Set(source.Subscribe(observer)));
                return new Disposable(() =>
                {
                    subscribing.Dispose();
                    // Unsubscribing also goes through schedule. A subscription set after that
                    // dispose has run is disposed at once.
                    schedule(subscription.Dispose);
                });
            });
        }

        private static IObservable<TSum> Sum<TSource, TSum>(IObservable<TSource> source, TSum zero, Func<TSum, TSource, TSum> add)
        {
            return new AnonymousObservable<TSum>(observer =>
            {
                var sum = zero;
                // Declared first so the value lambda can refer to the observer it belongs to.
                AnonymousObserver<TSource> totalling = null;
                totalling = new AnonymousObserver<TSource>(
                    value =>
                    {
                        try
                        {
                            // Example: with zero 0, values 1, 2 and 3 give running totals 1, 3 and
                            // 6, and 6 is sent at completion.
                            sum = add(sum, value);
                        }
                        catch (OverflowException error)
                        {
                            // Routing the overflow through totalling stops it, so later values and
                            // the completion are dropped and no sum is sent. Exceptions other than
                            // overflow are not caught here.
                            totalling.OnError(error);
                        }
                    },
                    observer.OnError,
                    () =>
                    {
                        observer.OnNext(sum);
                        observer.OnCompleted();
                    });
                return source.Subscribe(totalling);
            });
        }

        // start opens the first buffers and returns what else it subscribed.
        private static IObservable<IList<TSource>> Buffer<TSource>(
            IObservable<TSource> source,
            int count,
            int skip,
            Func<BufferSink<TSource>, IDisposable> start)
        {
            return new AnonymousObservable<IList<TSource>>(observer =>
            {
                var sink = new BufferSink<TSource>(observer, count, skip);
                // start runs before the source is subscribed, so the first buffers exist for the
                // first value. Disposal follows the same order and ends with the sink, which stops
                // any reopening.
                return Disposable.Combine(start(sink), source.Subscribe(sink), sink);
            });
        }

        private static IDisposable Signal<TSignal>(IObservable<TSignal> signal, Action<TSignal> onValue, Action<Exception> onError)
        {
            // A completing signal is ignored; only its values and errors are passed on.
            return signal.Subscribe(new AnonymousObserver<TSignal>(onValue, onError, () => { }));
        }

        // Enumerating it calls the function, so that what it throws goes to OnError.
        private static IEnumerable<TResult> Call<TResult>(Func<TResult> function)
        {
            yield return function();
        }

        private static IEnumerable<TSource> Forever<TSource>(TSource value)
        {
            // Never ends; it stops only when the consumer stops pulling.
            while (true)
            {
                yield return value;
            }
        }
    }
}
