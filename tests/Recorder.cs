using System.Collections.Generic;
using System.Threading;

namespace System.Reactive.Tests
{
    /// <summary>
    /// Records what an observable sends; Done is set by OnError or OnCompleted.
    /// </summary>
    public sealed class Recorder<T> : IObserver<T>
    {
        public readonly List<T> Values = new List<T>();
        public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        public Exception Error;
        public bool Completed;

        public int Count
        {
            get { lock (Values) return Values.Count; }
        }

        public void OnNext(T value)
        {
            lock (Values) Values.Add(value);
        }

        public void OnError(Exception error)
        {
            Error = error;
            Done.Set();
        }

        public void OnCompleted()
        {
            Completed = true;
            Done.Set();
        }

        public void WaitFor(int count)
        {
            Assert.True(SpinWait.SpinUntil(() => Count >= count, 5000));
        }
    }
}
