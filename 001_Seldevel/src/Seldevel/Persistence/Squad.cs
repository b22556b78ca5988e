using System;
using System.Collections.Generic;

namespace Seldevel.Persistence
{
    /// <summary>A stored workspace: the group of sessions and summaries opened together.</summary>
    public interface ISquad
    {
        int DbID { get; }
        Guid Guid { get; }
        string Description { get; }
        bool IsCurrentlyRunning { get; set; }
        bool IsNewlyCreated { get; set; }
    }

    /// <summary>A session as a squad keeps it, with what reopening it needs.</summary>
    public interface ISquadSession
    {
        string SessionID { get; }
        string ConfigID { get; }
        int TraceInterval { get; }
        CollectorRunState RunningState { get; }
    }

    public class Squad : ISquad
    {
        public int DbID { get; set; }
        public Guid Guid { get; set; }
        public string Description { get; set; }
        public bool IsCurrentlyRunning { get; set; }
        public bool IsNewlyCreated { get; set; }
    }

    public class SquadSession : ISquadSession
    {
        public int SquadDbID { get; set; }
        public string SessionID { get; set; }
        public string ConfigID { get; set; }
        public int TraceInterval { get; set; }
        public byte RunningState { get; set; }

        CollectorRunState ISquadSession.RunningState => (CollectorRunState)RunningState;
    }

    public class SquadSummary
    {
        public int DbID { get; set; }
        public Guid Guid { get; set; }
        public string Description { get; set; }
        public bool IsAllTargets { get; set; }
        public List<SquadSummaryEntry> Entries { get; } = new List<SquadSummaryEntry>();
    }

    public class SquadSummaryEntry
    {
        public int DbID { get; set; }
        public string SessionID { get; set; }
        public int HostID { get; set; }
    }
}
