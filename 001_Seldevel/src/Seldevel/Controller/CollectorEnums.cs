namespace Seldevel.Controller
{
    /// <summary>How a collector runs: locally, for the hub (Magneto controller or Sentinel agent),
    /// or offline over stored data.</summary>
    public enum CollectorMode
    {
        AnalyzeLocally = 0,
        Diagnostic,
        Magneto,
        Sentinel,
        PersistAndStream,
        Offline
    }

    public enum CollectorStatus
    {
        Uninitialized = 0,
        Running,
        Paused,
        AdminPaused,
        Closed
    }

    /// <summary>Coarse state used to filter collectors; Any matches every state.</summary>
    public enum CollectorState
    {
        Any = 0,
        Running,
        Paused,
        Stopped
    }

    public enum ConnectionType
    {
        Local = 0,
        Cloud
    }
}
