/*
 * Extends IObservable with Connect, which hands back a disposable connection.
 */
namespace System.Reactive.Subjects
{
    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }
}
