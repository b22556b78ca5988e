using System.Collections.Generic;

namespace Seldevel.Alerts.Actions
{
    /// <summary>An attach tag found in a template: its name, parameters and the content id it left in the body.</summary>
    public class AttachToken
    {
        public string Token { get; set; }
        public Dictionary<string, object> Params { get; set; }
        public string ContentId { get; set; }
    }
}
