using System;

namespace Seldevel.Settings
{
    /// <summary>How a trace window shows its data: the time graph's span and focus.</summary>
    public class DisplaySettings
    {
        /// <summary>The span of data the grid's statistics cover.</summary>
        public TimeSpan FocusPeriod { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>The span the time graph shows.</summary>
        public TimeSpan GraphPeriod { get; set; } = TimeSpan.FromMinutes(10);

        public static DisplaySettings GetDefaults() => new DisplaySettings();

        public void CopyFrom(DisplaySettings other)
        {
            FocusPeriod = other.FocusPeriod;
            GraphPeriod = other.GraphPeriod;
        }
    }
}
