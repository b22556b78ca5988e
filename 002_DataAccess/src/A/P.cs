using System.Diagnostics;

namespace A
{
    /// <summary>The storage component's log.</summary>
    public static class P
    {
        public static void A(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
