/*
 * Keeps each OnNext value with the scheduler's current time in a queue, drops values by count and
 * age, and passes every notification on to the current subscribers. Subscribe and Send share one
 * lock on the observers list, which guards the queue, the list and the terminal notification
 * together. A new subscriber is first sent the values still kept, then is either added to the list
 * or, if the subject has ended, sent the stored end notification. The first OnError or OnCompleted
 * is stored as the end notification, and any later call to OnNext, OnError or OnCompleted does
 * nothing.
 */
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Diagnostics.Contracts;

namespace System.Reactive.Subjects
{
    public sealed class ReplaySubject<T> : IObserver<T>, IObservable<T>
    {
        /// <summary>
        /// Most values kept; with zero, Trim removes each value as soon as it is added.
        /// </summary>
        private readonly int bufferSize;
        /// <summary>
        /// Age limit measured against scheduler.Now; TimeSpan.MaxValue means no age limit, since a
        /// difference of two times cannot exceed it.
        /// </summary>
        private readonly TimeSpan window;
        private readonly IScheduler scheduler;
        private readonly Queue<KeyValuePair<DateTimeOffset, T>> values = new Queue<KeyValuePair<DateTimeOffset, T>>();
        private readonly List<ScheduledObserver<T>> observers = new List<ScheduledObserver<T>>();
        /// <summary>
        /// Null while the subject is live; once set, it is sent to every later subscriber.
        /// </summary>
        private Action<IObserver<T>> terminal;

        public ReplaySubject(int bufferSize)
            : this(bufferSize, TimeSpan.MaxValue, Scheduler.Immediate)
        {
            Contract.Requires(bufferSize >= 0);
        }

        public ReplaySubject(IScheduler scheduler)
            : this(int.MaxValue, TimeSpan.MaxValue, scheduler)
        {
            Contract.Requires(scheduler != null);
        }

        public ReplaySubject(TimeSpan window)
            : this(int.MaxValue, window, Scheduler.Immediate)
        {
            Contract.Requires(window >= TimeSpan.Zero);
        }

        public ReplaySubject(int bufferSize, IScheduler scheduler)
            : this(bufferSize, TimeSpan.MaxValue, scheduler)
        {
            Contract.Requires(bufferSize >= 0);
            Contract.Requires(scheduler != null);
        }

        public ReplaySubject(int bufferSize, TimeSpan window)
            : this(bufferSize, window, Scheduler.Immediate)
        {
            Contract.Requires(bufferSize >= 0);
            Contract.Requires(window >= TimeSpan.Zero);
        }

        public ReplaySubject(TimeSpan window, IScheduler scheduler)
            : this(int.MaxValue, window, scheduler)
        {
            Contract.Requires(window >= TimeSpan.Zero);
            Contract.Requires(scheduler != null);
        }

        public ReplaySubject(int bufferSize, TimeSpan window, IScheduler scheduler)
        {
            Contract.Requires(bufferSize >= 0);
            Contract.Requires(window >= TimeSpan.Zero);
            Contract.Requires(scheduler != null);
            this.bufferSize = bufferSize;
            this.window = window;
            this.scheduler = scheduler;
        }

        public void OnNext(T value)
        {
            Send(observer => observer.OnNext(value), () => values.Enqueue(new KeyValuePair<DateTimeOffset, T>(scheduler.Now, value)));
        }

        public void OnError(Exception error)
        {
            Send(observer => observer.OnError(error), null);
        }

        public void OnCompleted()
        {
            Send(observer => observer.OnCompleted(), null);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var scheduled = new ScheduledObserver<T>(observer, scheduler);
            lock (observers)
            {
                // Trim first so expired values are not replayed: with a five-second window, a
                // value stamped seven seconds ago is dropped here.
                Trim();
                foreach (var value in values.ToArray())
                {
                    scheduled.Post(replayed => replayed.OnNext(value.Value));
                }
                if (terminal == null)
                {
                    observers.Add(scheduled);
                }
                else
                {
                    scheduled.Post(terminal);
                }
            }
            return new Disposable(() =>
            {
                lock (observers)
                {
                    observers.Remove(scheduled);
                }
            });
        }

        // record keeps a value; without one the notification is the last.
        private void Send(Action<IObserver<T>> notification, Action record)
        {
            lock (observers)
            {
                if (terminal == null)
                {
                    (record ?? (() => terminal = notification))();
                    // With bufferSize 2 and values a and b kept, enqueuing c gives a count of
                    // three, so a is removed.
                    Trim();
                    // Loops over a copy so that changes to the list during Post do not break the
                    // loop.
                    foreach (var observer in observers.ToArray())
                    {
                        observer.Post(notification);
                    }
                }
            }
        }

        private void Trim()
        {
            // The oldest value is at the head, so the loop stops at the first value that is both
            // within the count and inside the window.
            while (values.Count > bufferSize || (values.Count > 0 && scheduler.Now - values.Peek().Key > window))
            {
                values.Dequeue();
            }
        }
    }
}
