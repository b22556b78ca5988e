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

        /// <summary>The bundle as JSON: its exception's message and type name, and its number.</summary>
        public string ToJson(Newtonsoft.Json.Formatting formatting)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(new { Exception.Message, Type = Exception.GetType().FullName, CloudID }, formatting);
        }
    }
}
