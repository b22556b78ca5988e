namespace Seldevel.Controller
{
    /// <summary>One answer of a web statistics request, filled field by field.</summary>
    public class WebStatEntry : WebStatResult
    {
        public void SetAddress(string address) => Address = address;
        public void SetName(string name) => Name = name;
        public void SetCollectorName(string collectorName) => CollectorName = collectorName;
        public void SetStatValues(byte[] statValues) => StatValues = statValues;
    }

    /// <summary>The sync markers of a hub session: the last item of each kind the hub holds.</summary>
    public class SessionSyncMarkers
    {
        public string SessionID { get; private set; }
        public long LastRouteID { get; private set; }
        public long LastCommentUpdateID { get; private set; }
        public long LastExceptionBundleID { get; private set; }
        public long LastHostUpdateID { get; private set; }
        public long LastSampleSetID { get; private set; }

        public void SetSessionID(string sessionId) => SessionID = sessionId;
        public void SetLastRouteID(long lastRouteId) => LastRouteID = lastRouteId;
        public void SetLastCommentUpdateID(long lastCommentUpdateId) => LastCommentUpdateID = lastCommentUpdateId;
        public void SetLastExceptionBundleID(long lastExceptionBundleId) => LastExceptionBundleID = lastExceptionBundleId;
        public void SetLastHostUpdateID(long lastHostUpdateId) => LastHostUpdateID = lastHostUpdateId;
        public void SetLastSampleSetID(long lastSampleSetId) => LastSampleSetID = lastSampleSetId;
    }
}
