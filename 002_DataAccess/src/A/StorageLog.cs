using System.Diagnostics;

namespace A
{
    /// <summary>The storage component's log.</summary>
    public static class StorageLog
    {
        public static void Write(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
