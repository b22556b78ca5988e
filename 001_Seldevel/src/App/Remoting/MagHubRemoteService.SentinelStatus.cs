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

    public partial class MagHubRemoteService
    {
        private Action<IMagnetoSentinelOnlineStatusChangedArgs> sentinelStatusChanged;

        /// <summary>
        /// The hub's sentinel online/offline notices, as the ping server passes them on through
        /// its message-sent handlers.
        /// </summary>
        public event Action<IMagnetoSentinelOnlineStatusChangedArgs> SentinelStatusChanged
        {
            add
            {
                lock (collectors)
                {
                    if (sentinelStatusChanged == null)
                        AddMessageSent(OnSentinelOnlineStatusChanged);
                    sentinelStatusChanged += value;
                }
            }
            remove
            {
                lock (collectors)
                {
                    sentinelStatusChanged -= value;
                    if (sentinelStatusChanged == null)
                        RemoveMessageSent(OnSentinelOnlineStatusChanged);
                }
            }
        }

        internal void OnSentinelOnlineStatusChanged(string sentinelId, bool online)
        {
            sentinelStatusChanged?.Invoke(new MagnetoSentinelOnlineStatusChangedArgs { SentinelUniqueID = sentinelId, IsOnline = online });
        }
    }
}
