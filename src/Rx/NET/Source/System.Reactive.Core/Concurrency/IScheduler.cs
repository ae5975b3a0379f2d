/*
 * Declares a scheduler: a clock, plus running an action now or after a delay.
 */
namespace System.Reactive.Concurrency
{
    public interface IScheduler
    {
        DateTimeOffset Now { get; }

        IDisposable Schedule(Action action);

        IDisposable Schedule(Action action, TimeSpan dueTime);
    }
}
