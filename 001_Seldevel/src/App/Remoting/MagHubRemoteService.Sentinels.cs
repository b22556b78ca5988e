using System;
using Seldevel.Controller;

namespace App.Remoting
{
    /// <summary>A remote agent going offline or coming back online.</summary>
    public interface IMagnetoSentinelOnlineStatusChangedArgs
    {
        string SentinelUniqueID { get; }
        bool IsOnline { get; }
    }

    public class MagnetoSentinelOnlineStatusChangedArgs : IMagnetoSentinelOnlineStatusChangedArgs
    {
        public string SentinelUniqueID { get; set; }
        public bool IsOnline { get; set; }
    }

    /// <summary>The sentinel the user picked in the program's sentinel list.</summary>
    public class SentinelSelection
    {
        public ClientSentinelInfo Selected { get; set; }
    }

    public partial class MagHubRemoteService
    {
        public SentinelSelection Sentinels { get; } = new SentinelSelection();

        private Action<IMagnetoSentinelOnlineStatusChangedArgs> sentinelStatusChanged;

        /// <summary>
        /// The hub's sentinel online/offline notices, as the ping server passes them on through
        /// its sentinel-online handlers.
        /// </summary>
        public event Action<IMagnetoSentinelOnlineStatusChangedArgs> SentinelStatusChanged
        {
            add
            {
                lock (collectors)
                {
                    if (sentinelStatusChanged == null)
                        AddSentinelOnlineChanged(OnSentinelOnlineStatusChanged);
                    sentinelStatusChanged += value;
                }
            }
            remove
            {
                lock (collectors)
                {
                    sentinelStatusChanged -= value;
                    if (sentinelStatusChanged == null)
                        RemoveSentinelOnlineChanged(OnSentinelOnlineStatusChanged);
                }
            }
        }

        internal void OnSentinelOnlineStatusChanged(string sentinelId, bool online)
        {
            sentinelStatusChanged?.Invoke(new MagnetoSentinelOnlineStatusChangedArgs { SentinelUniqueID = sentinelId, IsOnline = online });
        }
    }
}
