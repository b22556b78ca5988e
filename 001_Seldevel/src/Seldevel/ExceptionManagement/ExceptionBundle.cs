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

        /// <summary>The bundle's number in the hub's exception report.</summary>
        public long CloudID { get; set; }
    }
}
