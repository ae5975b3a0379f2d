namespace System.Reactive
{
    // A new disposable disposes the one before it; once this is disposed, so is every new one.
    internal sealed class SerialDisposable : IDisposable
    {
        private IDisposable current;
        private bool disposed;

        public void Set(IDisposable value)
        {
            IDisposable old;
            lock (this)
            {
                old = disposed ? value : current;
                current = disposed ? null : value;
            }
            // Disposed outside the lock, so no lock is held while other code runs.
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
