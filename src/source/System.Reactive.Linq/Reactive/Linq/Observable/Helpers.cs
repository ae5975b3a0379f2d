using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading;

namespace System.Reactive.Linq
{
    public static partial class Observable
    {
        private static IObservable<TSource> ToObservable<TSource>(IEnumerable<TSource> source, IScheduler scheduler)
        {
            return new AnonymousObservable<TSource>(observer => source.Subscribe(observer, scheduler));
        }

        // Each subscription gets a subject of its own, the selector's sequence over it, then the source.
        private static IObservable<TResult> Multicast<TSource, TResult>(
            IObservable<TSource> source,
            Func<IObservable<TSource>, IObservable<TResult>> selector,
            Func<ReplaySubject<TSource>> subjectFactory)
        {
            return new AnonymousObservable<TResult>(observer =>
            {
                var subject = subjectFactory();
                var subscription = selector(subject).Subscribe(observer);
                return Disposable.Combine(subscription, source.Subscribe(subject));
            });
        }

        // Subscribes to each source once the one before it completes, in a loop rather than by recursion,
        // so that sources completing inside their Subscribe call do not deepen the stack.
        private static IObservable<TSource> Concat<TSource>(IEnumerable<IObservable<TSource>> sources)
        {
            return new AnonymousObservable<TSource>(observer =>
            {
                var items = sources.GetEnumerator();
                var current = new SerialDisposable();
                var pending = 0;
                Action next = null;
                next = () =>
                {
                    if (Interlocked.Increment(ref pending) > 1)
                    {
                        return;
                    }
                    do
                    {
                        if (!items.MoveNext())
                        {
                            observer.OnCompleted();
                            return;
                        }
                        current.Set(items.Current.Subscribe(new AnonymousObserver<TSource>(observer.OnNext, observer.OnError, next)));
                    }
                    while (Interlocked.Decrement(ref pending) > 0 && !current.IsDisposed);
                };
                next();
                return current;
            });
        }

        // Subscribes through schedule, and disposes through it too.
        private static IObservable<TSource> SubscribeOn<TSource>(IObservable<TSource> source, Func<Action, IDisposable> schedule)
        {
            return new AnonymousObservable<TSource>(observer =>
            {
                var subscription = new SerialDisposable();
                var subscribing = schedule(() => subscription.Set(source.Subscribe(observer)));
                return new Disposable(() =>
                {
                    subscribing.Dispose();
                    schedule(subscription.Dispose);
                });
            });
        }

        private static IEnumerable<TSource> Forever<TSource>(TSource value)
        {
            while (true)
            {
                yield return value;
            }
        }
    }
}
