/*
 * Subscribes one printing observer to each of three sources: a range, a repeated string and an
 * array of doubles. Each value, an error's message, or the word completed is written to the
 * console as it arrives.
 */
using System;
using System.Reactive.Linq;

// Calls the library as a user would and prints what comes back.
internal static class Program
{
    private static void Main()
    {
        Observable.Range(1, 5).Subscribe(new PrintObserver<int>());
        Observable.Repeat("echo", 3).Subscribe(new PrintObserver<string>());
        new[] { 2.5, 4.0 }.Subscribe(new PrintObserver<double>());
    }

    private sealed class PrintObserver<T> : IObserver<T>
    {
        public void OnNext(T value)
        {
            Console.WriteLine(value);
        }

        public void OnError(Exception error)
        {
            Console.WriteLine(error.Message);
        }

        public void OnCompleted()
        {
            Console.WriteLine("completed");
        }
    }
}
