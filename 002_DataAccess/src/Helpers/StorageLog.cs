using System.Diagnostics;

namespace Helpers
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
