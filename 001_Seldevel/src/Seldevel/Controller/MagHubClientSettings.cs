/*
 * Settings holder with a list of ClientSentinelInfo entries and the last sentinel exception bundle
 * ID, which starts at 0; the list starts empty rather than null, though the setter accepts null.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Seldevel.Controller
{
    [Obfuscation(ApplyToMembers = true)]
    public class MagHubClientSettings
    {
        public List<ClientSentinelInfo> SentinelInfos
        {
            get { return _sentinelInfos;  }
            set { _sentinelInfos = value; }
        }
        List<ClientSentinelInfo> _sentinelInfos = new List<ClientSentinelInfo>();

        public long LastSentinelExceptionBundleID
        {
            get { return _lastSentinelExceptionBundleID; }
            set { _lastSentinelExceptionBundleID = value; }
        }
        long _lastSentinelExceptionBundleID = 0;


    }
}
