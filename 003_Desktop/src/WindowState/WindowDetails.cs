using System;
using System.Collections.Generic;
using Seldevel.Common;

namespace WindowState
{
    /// <summary>A trace window's layout and focus, kept to restore the window later.</summary>
    public class TraceWindowDetails
    {
        public float SplitterBarLocation { get; set; }
        public SeldevelRect WindowPosition { get; set; }
        public string SessionID { get; set; }
        public Dictionary<string, bool> ColumnDisplayStates { get; set; } = new Dictionary<string, bool>();
        public List<int> TimeGraphHostIDs { get; set; } = new List<int>();
        public TimeSpan TimeGraphViewPeriod { get; set; }
        /// <summary>Milliseconds, or -1 for real-time focus and -2 for hide until the trace is complete.</summary>
        public double FocusPeriod { get; set; }
    }

    /// <summary>The configuration a user chose for a window.</summary>
    public class ConfigurationSelection
    {
        public string ConfigurationId { get; set; }
    }
}
