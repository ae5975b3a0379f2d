/*
 * Wraps an action as an IDisposable whose action runs on the first Dispose only, even across
 * threads. Combine disposes a fixed array in order, and Empty carries no action.
 */
using System.Threading;

namespace System.Reactive
{
    // Runs its action on the first Dispose only; without one it is a flag.
    internal sealed class Disposable : IDisposable
    {
        public static readonly IDisposable Empty = new Disposable(null);

        private readonly Action dispose;
        private int disposed;

        public Disposable(Action dispose)
        {
            this.dispose = dispose;
        }

        public static IDisposable Combine(params IDisposable[] disposables)
        {
            return new Disposable(() => Array.ForEach(disposables, disposable => disposable.Dispose()));
        }

        public bool IsDisposed
        {
            get { return Volatile.Read(ref disposed) != 0; }
        }

        public void Dispose()
        {
            // Exchange returns the old flag, so of two racing calls only the one that saw 0 runs
            // the action.
            if (Interlocked.Exchange(ref disposed, 1) == 0 && dispose != null)
            {
                dispose();
            }
        }
    }
}
