/*
 * Groups a label, a host record and an enabled flag as public fields.
 */
#pragma warning disable 109
namespace Import {
    using App.Remoting;
    public class Descriptor {
        public string Label;
        public HostRecord Host;
        public bool Enabled;
    }
}
