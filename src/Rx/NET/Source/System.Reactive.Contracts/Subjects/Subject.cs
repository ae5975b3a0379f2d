/*
 * Forwards every call to a ReplaySubject with buffer size zero, so subscribers get only the values
 * sent after they subscribe, plus the end notification if the subject has already finished.
 */
namespace System.Reactive.Subjects
{
    public sealed class Subject<T> : IObserver<T>, IObservable<T>
    {
        // A replay subject that keeps no values.
        private readonly ReplaySubject<T> subject = new ReplaySubject<T>(0);

        public void OnNext(T value)
        {
            subject.OnNext(value);
        }

        public void OnError(Exception error)
        {
            subject.OnError(error);
        }

        public void OnCompleted()
        {
            subject.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subject.Subscribe(observer);
        }
    }
}
