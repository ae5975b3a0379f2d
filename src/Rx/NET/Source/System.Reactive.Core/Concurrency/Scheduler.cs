using System.Threading;
using System.Threading.Tasks;

namespace System.Reactive.Concurrency
{
    public static class Scheduler
    {
        public static readonly IScheduler Immediate = new ImmediateScheduler();

        public static readonly IScheduler ThreadPool = new ThreadPoolScheduler();

        private abstract class ClockScheduler : IScheduler
        {
            public DateTimeOffset Now
            {
                get { return DateTimeOffset.Now; }
            }

            public IDisposable Schedule(Action action)
            {
                return Schedule(action, TimeSpan.Zero);
            }

            public abstract IDisposable Schedule(Action action, TimeSpan dueTime);
        }

        private sealed class ImmediateScheduler : ClockScheduler
        {
            public override IDisposable Schedule(Action action, TimeSpan dueTime)
            {
                Thread.Sleep(dueTime);
                action();
                return Disposable.Empty;
            }
        }

        private sealed class ThreadPoolScheduler : ClockScheduler
        {
            // Task.Delay's timer stays rooted until it fires, so nobody needs to hold it.
            public override IDisposable Schedule(Action action, TimeSpan dueTime)
            {
                var cancel = new CancellationTokenSource();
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
