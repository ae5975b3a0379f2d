using System.Collections.Generic;
using System.Reactive.Concurrency;

namespace System.Reactive
{
    /// <summary>
    /// Passes notifications to an observer through a scheduler, one at a time and in the order posted.
    /// </summary>
    internal sealed class ScheduledObserver<T>
    {
        private readonly IObserver<T> observer;
        private readonly IScheduler scheduler;
        private readonly Queue<Action<IObserver<T>>> queue = new Queue<Action<IObserver<T>>>();
        private bool running;

        public ScheduledObserver(IObserver<T> observer, IScheduler scheduler)
        {
            this.observer = observer;
            this.scheduler = scheduler;
        }

        public void Post(Action<IObserver<T>> notification)
        {
            lock (queue)
            {
                queue.Enqueue(notification);
                if (running)
                {
                    return;
                }
                running = true;
            }
            scheduler.Schedule(Drain);
        }

        private void Drain()
        {
            while (true)
            {
                Action<IObserver<T>> notification;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        running = false;
                        return;
                    }
                    notification = queue.Dequeue();
                }
                notification(observer);
            }
        }
    }
}
