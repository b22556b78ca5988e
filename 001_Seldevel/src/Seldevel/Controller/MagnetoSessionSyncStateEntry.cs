/*
 * Mutable record that ties a Magneto unique ID string to a sentinel ID, a session ID and a
 * MagnetoSessionSyncState, with plain get/set properties over backing fields.
 */
using System.Reflection;
using MagHubShared.SessionSyncState;

namespace Seldevel.Controller
{
    #region MagnetoSessionSyncStateEntry class

    [Obfuscation(ApplyToMembers = true)]
    public class MagnetoSessionSyncStateEntry
    {
        #region public string MagnetoUniqueID { get; set; } = null

        /// <summary>
        /// Starts null until assigned, and the setter does not check the value.
        /// </summary>
        private string _magnetoUniqueID = null;
        public string MagnetoUniqueID
        {
            get { return _magnetoUniqueID; }
            set { _magnetoUniqueID = value; }
        }

        #endregion

        #region public long SentinelID { get; set; }

        /// <summary>
        /// SentinelID and SessionID both default to 0, so an unset entry cannot be told apart from
        /// one that was given ID 0.
        /// </summary>
        private long _sentinelID;
        public long SentinelID
        {
            get { return _sentinelID; }
            set { _sentinelID = value; }
        }

        #endregion

        #region public long SessionID { get; set; }

        private long _sessionID = 0;
        public long SessionID
        {
            get { return _sessionID; }
            set { _sessionID = value; }
        }

        #endregion

        #region public MagnetoSessionSyncState SessionSyncState { get; set; }

        /// <summary>
        /// Null until assigned, so readers must check it before use.
        /// </summary>
        private MagnetoSessionSyncState _sessionSyncState;
        public MagnetoSessionSyncState SessionSyncState
        {
            get { return _sessionSyncState; }
            set { _sessionSyncState = value; }
        }

        #endregion


    }

    #endregion
}
