using System;
using System.Reactive.Linq;

// Calls the library as a user would and prints what comes back.
internal static class Program
{
    private static void Main()
    {
        Observable.Range(1, 5).Subscribe(new PrintObserver<int>("Range(1, 5)"));
        Observable.Repeat("echo", 3).Subscribe(new PrintObserver<string>("Repeat(\"echo\", 3)"));
        new[] { 2.5, 4.0 }.Subscribe(new PrintObserver<double>("array"));
    }

    private sealed class PrintObserver<T> : IObserver<T>
    {
        private readonly string name;

        public PrintObserver(string name)
        {
            this.name = name;
        }

        public void OnNext(T value)
        {
            Console.WriteLine(name + ": " + value);
        }

        public void OnError(Exception error)
        {
            Console.WriteLine(name + " failed: " + error.Message);
        }

        public void OnCompleted()
        {
            Console.WriteLine(name + " completed");
        }
    }
}
