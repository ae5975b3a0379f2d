using System.Collections.Generic;
using System.Reactive.Concurrency;

namespace System.Reactive.Linq
{
    public static partial class Observable
    {
        private static IObservable<TSource> ToObservable<TSource>(IEnumerable<TSource> source, IScheduler scheduler)
        {
            return new AnonymousObservable<TSource>(observer => source.Subscribe(observer, scheduler));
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
