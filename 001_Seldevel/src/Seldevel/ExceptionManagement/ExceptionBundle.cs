using System;

namespace Seldevel.ExceptionManagement
{
    /// <summary>An exception packed for the hub's exception report.</summary>
    public class ExceptionBundle
    {
        public ExceptionBundle(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
