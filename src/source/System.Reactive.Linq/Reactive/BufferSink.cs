/*
 * Collects source values into lists and sends them on. A list opens every skip-th value, or
 * whenever Open is called. It is sent when it holds count items, when its closing action fires, or
 * when the source completes. Every open list gets every value, so lists overlap when more than one
 * is open. The wrapped observer locks the same list, so sending cannot interleave with OnNext or a
 * timer's close.
 */
using System.Collections.Generic;

namespace System.Reactive
{
    // One gate serializes the source, the timers and the signals; after the end it opens nothing.
    internal sealed class BufferSink<T> : IObserver<T>, IDisposable
    {
        private readonly List<Buffer> buffers = new List<Buffer>();
        private readonly AnonymousObserver<IList<T>> observer;
        private readonly int count;
        private readonly int skip;
        /// <summary>
        /// Values still to pass before the next count-driven buffer opens. Because it starts at
        /// zero, the first value opens one.
        /// </summary>
        private int index;
        private bool stopped;

        public BufferSink(IObserver<IList<T>> observer, int count, int skip)
        {
            this.observer = new AnonymousObserver<IList<T>>(observer.OnNext, observer.OnError, observer.OnCompleted, buffers);
            this.count = count;
            this.skip = skip;
        }

        // Opens a buffer that closing(close) sends; with again, its close opens the next at once.
        public bool Open(Func<Action, IDisposable> closing, bool again)
        {
            lock (buffers)
            {
                if (stopped)
                {
                    return false;
                }
                var buffer = new Buffer { Next = again ? closing : null };
                buffers.Add(buffer);
                // If closing fires Close at once, Close disposes Closing first. The handle set
                // afterwards is then disposed immediately.
                buffer.Closing.Set(closing(() => Close(buffer)));
                return true;
            }
        }

        public void OnNext(T value)
        {
            lock (buffers)
            {
                // Example with count 2, skip 3 and values 1 to 7: buffers open at 1, 4 and 7. 12
                // and 45 close full, and 7 is sent at completion. Values 3 and 6 fall into no
                // buffer.
                if (skip > 0 && index-- == 0)
                {
                    index = skip - 1;
                    Open(close => Disposable.Empty, false);
                }
                buffers.ForEach(buffer => buffer.Add(value));
                // Buffers stay oldest first and all get the same values, so only the front one can
                // fill first.
                while (buffers.Count > 0 && buffers[0].Count == count)
                {
                    Close(buffers[0]);
                }
            }
        }

        public void OnError(Exception error)
        {
            observer.OnError(error);
            Dispose();
        }

        public void OnCompleted()
        {
            lock (buffers)
            {
                // Open buffers are sent oldest first before completion, even partial or empty
                // ones.
                buffers.ForEach(observer.OnNext);
                observer.OnCompleted();
                Dispose();
            }
        }

        public void Dispose()
        {
            lock (buffers)
            {
                stopped = true;
                buffers.ForEach(buffer => buffer.Closing.Dispose());
                buffers.Clear();
            }
        }

        private void Close(Buffer buffer)
        {
            lock (buffers)
            {
                // Remove fails for a buffer already sent or cleared by Dispose. A timer that fires
                // after a count close therefore sends nothing.
                if (buffers.Remove(buffer))
                {
                    observer.OnNext(buffer);
                    buffer.Closing.Dispose();
                    if (buffer.Next != null)
                    {
                        // The replacement goes to the end of the list. After Dispose, Open returns
                        // false and nothing reopens.
                        Open(buffer.Next, true);
                    }
                }
            }
        }

        private sealed class Buffer : List<T>
        {
            public readonly SerialDisposable Closing = new SerialDisposable();
            public Func<Action, IDisposable> Next;
        }
    }
}
