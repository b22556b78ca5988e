namespace Seldevel.Controller
{
    /// <summary>One answer of a web statistics request, filled field by field.</summary>
    public class eb : WebStatResult
    {
        public void a(string address) => Address = address;
        public void A(string name) => Name = name;
        public void B(string collectorName) => CollectorName = collectorName;
        public void A(byte[] statValues) => StatValues = statValues;
    }

    /// <summary>The sync markers of a hub session: the last item of each kind the hub holds.</summary>
    public class EJ
    {
        public string SessionID { get; private set; }
        public long LastRouteID { get; private set; }
        public long LastCommentUpdateID { get; private set; }
        public long LastExceptionBundleID { get; private set; }
        public long LastHostUpdateID { get; private set; }
        public long LastSampleSetID { get; private set; }

        public void A(string sessionId) => SessionID = sessionId;
        public void c(long lastRouteId) => LastRouteID = lastRouteId;
        public void B(long lastCommentUpdateId) => LastCommentUpdateID = lastCommentUpdateId;
        public void b(long lastExceptionBundleId) => LastExceptionBundleID = lastExceptionBundleId;
        public void C(long lastHostUpdateId) => LastHostUpdateID = lastHostUpdateId;
        public void D(long lastSampleSetId) => LastSampleSetID = lastSampleSetId;
    }
}
