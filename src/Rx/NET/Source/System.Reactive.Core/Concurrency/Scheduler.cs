/*
 * Provides two schedulers built from one clock type. Immediate blocks the caller for the delay and
 * then runs the action on that same thread. ThreadPool waits with Task.Delay and runs the action
 * as a continuation on the default task scheduler. Disposing a ThreadPool handle cancels the
 * token, so an action whose delay has not yet ended never runs.
 */
using System.Threading;
using System.Threading.Tasks;

namespace System.Reactive.Concurrency
{
    public static class Scheduler
    {
        public static readonly IScheduler Immediate = new ClockScheduler(false);

        public static readonly IScheduler ThreadPool = new ClockScheduler(true);

        private sealed class ClockScheduler : IScheduler
        {
            private readonly bool pooled;

            public ClockScheduler(bool pooled)
            {
                this.pooled = pooled;
            }

            public DateTimeOffset Now
            {
                get { return DateTimeOffset.Now; }
            }

            public IDisposable Schedule(Action action)
            {
                return Schedule(action, TimeSpan.Zero);
            }

            // Task.Delay's timer stays rooted until it fires.
            public IDisposable Schedule(Action action, TimeSpan dueTime)
            {
                // The action has already run by the time the handle comes back, so there is
                // nothing left to cancel.
                if (!pooled)
                {
                    Thread.Sleep(dueTime);
                    action();
                    return Disposable.Empty;
                }
                var cancel = new CancellationTokenSource();
                // OnlyOnRanToCompletion skips the action when the delay ended by cancellation
                // rather than by running out.
                Task.Delay(dueTime, cancel.Token).ContinueWith(
                    task => action(),
                    cancel.Token,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.Default);
                return new Disposable(cancel.Cancel);
            }
        }
    }
}
