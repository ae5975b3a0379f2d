namespace System.Reactive
{
    /// <summary>
    /// Holds one disposable at a time: a new one disposes the one before it,
    /// and once this is disposed every new one is disposed at once.
    /// </summary>
    internal sealed class SerialDisposable : IDisposable
    {
        private IDisposable current;
        private bool disposed;

        public bool IsDisposed
        {
            get { lock (this) return disposed; }
        }

        public void Set(IDisposable value)
        {
            IDisposable old;
            lock (this)
            {
                old = disposed ? value : current;
                current = disposed ? null : value;
            }
            old?.Dispose();
        }

        public void Dispose()
        {
            IDisposable old;
            lock (this)
            {
                disposed = true;
                old = current;
                current = null;
            }
            old?.Dispose();
        }
    }
}
