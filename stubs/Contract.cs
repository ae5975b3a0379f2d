// Stand-in for the Code Contracts rewriter's run-time checking, which this build lacks:
// a broken Contract.Requires throws at the call. Ensures and Result check nothing.
namespace System.Diagnostics.Contracts
{
    internal static class Contract
    {
        public static void Requires(bool condition)
        {
            if (!condition)
            {
                // This throws ArgumentException. The library's Requires reports a contract failure
                // instead.
                throw new ArgumentException("Precondition failed.");
            }
        }

        public static void Ensures(bool condition)
        {
        }

        public static T Result<T>()
        {
            return default(T);
        }
    }
}
