/*
 * Queues notifications as actions on one observer and runs them through a scheduler in posting
 * order. At most one drain loop is active at a time.
 */
using System.Collections.Concurrent;
using System.Reactive.Concurrency;
using System.Threading;

namespace System.Reactive
{
    // Passes notifications through the scheduler one at a time, in the order posted.
    internal sealed class ScheduledObserver<T>
    {
        private readonly IObserver<T> observer;
        private readonly IScheduler scheduler;
        private readonly ConcurrentQueue<Action<IObserver<T>>> queue = new ConcurrentQueue<Action<IObserver<T>>>();
        /// <summary>
        /// Notifications posted but not yet run. Only the Post that lifts it from 0 to 1 schedules
        /// a drain.
        /// </summary>
        private int pending;

        public ScheduledObserver(IObserver<T> observer, IScheduler scheduler)
        {
            this.observer = observer;
            this.scheduler = scheduler;
        }

        public void Post(Action<IObserver<T>> notification)
        {
            queue.Enqueue(notification);
            if (Interlocked.Increment(ref pending) == 1)
            {
                scheduler.Schedule(Drain);
            }
        }

        private void Drain()
        {
            do
            {
                Action<IObserver<T>> notification;
                // Each item is enqueued before pending grows, so while pending is above zero an
                // item is waiting and TryDequeue finds it.
                queue.TryDequeue(out notification);
                notification(observer);
            }
            while (Interlocked.Decrement(ref pending) > 0);
        }
    }
}
