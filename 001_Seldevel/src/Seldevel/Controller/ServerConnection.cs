/*
 * Bundles the services behind one server connection with the grid column definitions built from
 * them. Create is the only way to build one. The private constructor hooks the transport's
 * connection-change event, and the license service is set before the ping server because
 * SetPingServer reads License to get the effective mode. SetPingServer fetches the host stat
 * definitions and the Magneto flag, builds the target and summary column sets, and schedules
 * ResetColumnDefs to rebuild both on the UI thread. An Unloaded connection state is raised as
 * ForcefullyDisconnected.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Seldevel.Model;
using Core;
using Remoting;
using Seldevel.Licensing;
using Seldevel.Alerts;

namespace Seldevel.Controller
{
    [Obfuscation(ApplyToMembers = true)]
    public class ServerConnection
    {
        #region public IPingServer PingServer

        /// <summary>
        /// Every setter here is private, so each service is fixed once Create returns.
        /// </summary>
        IPingServer _pingServer = null;
        public IPingServer PingServer
        {
            get { return _pingServer; }
            private set { _pingServer = value; }
        }

        #endregion

        #region public ILicenseService LicenseService

        ILicenseService _licenseService = null;
        public ILicenseService LicenseService
        {
            get { return _licenseService; }
            private set { _licenseService = value; }
        }

        #endregion

        #region public IAlertSystem AlertSystem

        IAlertSystem _alertSystem = null;
        public IAlertSystem AlertSystem
        {
            get { return _alertSystem; }
            private set { _alertSystem = value; }
        }

        #endregion

        #region public IClientTransport Transport

        IClientTransport _clientTransport = null;
        public IClientTransport Transport
        {
            get { return _clientTransport; }
            private set { _clientTransport = value; }
        }

        #endregion

        #region public IScreenService ScreenService

        global::ScreenService.IScreenService _screenService = null;
        public global::ScreenService.IScreenService ScreenService
        {
            get { return _screenService; }
            private set { _screenService = value; }
        }

        #endregion


        #region public event Action ForcefullyDisconnected

        /// <summary>
        /// Raised only when the transport reports ConnectionState.Unloaded; all other states are
        /// ignored.
        /// </summary>
        public event Action ForcefullyDisconnected;

        #endregion

        #region public ColumnDefs TargetColumnDefs;

        /// <summary>
        /// Both column sets stay null until a non-null ping server is supplied, and ResetColumnDefs
        /// replaces them again later.
        /// </summary>
        public ColumnDefs TargetColumnDefs;

        #endregion

        #region public ColumnDefs SummaryColumnDefs;

        public ColumnDefs SummaryColumnDefs;

        #endregion

        #region public HostStatDefList AllStatDefs { get; private set; }

        HostStatDefList _allStatsDefs = null;
        public HostStatDefList AllStatDefs
        {
            get { return _allStatsDefs; }
            private set { _allStatsDefs = value; }
        }

        #endregion


        #region public ILicense License { get; }

        public ILicense License
        {
            // Asks LicenseService for the current license on every read, so the value can change
            // between reads; LicenseService must be set first or this throws
            // NullReferenceException.
            get { return LicenseService.GetCurrent(); }
        }

        #endregion

        #region public bool IsRemoting { get; }

        public bool IsRemoting
        {
            // IsRemoting is true exactly when Create was given a non-null transport.
            get { return Transport != null; }
        }

        #endregion


        #region private ServerConnection(IClientTransport)

        private ServerConnection(IClientTransport transport)
        {
            // The event is hooked here, before Transport is assigned, so a null transport is never
            // watched.
            if (transport != null)
                transport.ConnectionChangedEvent += Transport_ConnectionChangedEvent;
        }

        #endregion

        #region public static async Task<ServerConnection> Create(IClientTransport, IPingServer, ILicenseService, IAlertSystem, IScreenService)

        public static async Task<ServerConnection> Create(IClientTransport transport, IPingServer pingServer, ILicenseService licenseService, IAlertSystem alertSystem, global::ScreenService.IScreenService screenService)
        {
            var result = new ServerConnection(transport);

            // LicenseService must be assigned before SetPingServer, because building the column
            // definitions reads License, which calls into it.
            result.LicenseService = licenseService;
            await result.SetPingServer(pingServer);
            result.AlertSystem = alertSystem;
            // Transport is stored only after the ping server setup, so IsRemoting reads false
            // while SetPingServer runs.
            result.Transport = transport;
            result.ScreenService = screenService;

            return result;
        }

        #endregion


        #region private void Transport_ConnectionChangedEvent

        void Transport_ConnectionChangedEvent(IClientTransport transport, ConnectionState state)
        {
            if (state == ConnectionState.Unloaded)
            {
                // The null check skips raising the event when nobody has subscribed.
                if (ForcefullyDisconnected != null)
                    ForcefullyDisconnected();
            }
        }

        #endregion


        #region private async Task SetPingServer

        private async Task SetPingServer(IPingServer pingServer)
        {
            this.PingServer = pingServer;

            // Cleared first so that a null ping server leaves AllStatDefs null and builds no
            // column definitions.
            this.AllStatDefs = null;
            if (this.PingServer != null)
            {
                // Stat definitions are fetched synchronously; only the Magneto flag is awaited,
                // and it is used only for the summary grid.
                var allHostStatDefs = this.PingServer.GetAllHostStatDefs();
                var magnetoIsEnabled = await this.PingServer.IsMagnetoEnabledAsync();
                this.AllStatDefs = new HostStatDefList(allHostStatDefs);

                //Build these column definitions one time on the background thread for better performance.
                //NOTE: If the license changed (effective mode changed), we need to wipe out these rules
                //because they need to be rebuilt.
                this.TargetColumnDefs = ColumnDefsFactory.Build(GridType.SingleTarget, this.License.EffectiveMode, magnetoIsEnabled: false, targetListPreferences: null); //For single target, we don't display Target ID, so pass "false" for magnetoIsEnabled...
                // Both column sets are given the same HostStatDefList instance, so they share one
                // set of stat definitions.
                this.TargetColumnDefs.AllStatDefs = this.AllStatDefs;

                this.SummaryColumnDefs = ColumnDefsFactory.Build(GridType.Summary, this.License.EffectiveMode, magnetoIsEnabled, targetListPreferences: null);
                this.SummaryColumnDefs.AllStatDefs = this.AllStatDefs;

                //NOTE: This must be run on the UI thread.
                ColumnDefsFactory.RunOnUiThread(ResetColumnDefs);
            }
        }

        #endregion


        #region private void ResetColumnDefs()

        /// <summary>
        /// Runs on the UI thread. It replaces both column sets built on the background thread, and
        /// this time it uses the synchronous IsMagnetoEnabled for the summary; single target never
        /// shows Target ID. It is only scheduled when PingServer is non-null.
        /// </summary>
        private void ResetColumnDefs()
        {
            var magnetoIsEnabled = PingServer.IsMagnetoEnabled();

            //NOTE: If the license changed (effective mode changed), we need to wipe out these rules
            //because they need to be rebuilt.
            this.TargetColumnDefs = ColumnDefsFactory.Build(GridType.SingleTarget, this.License.EffectiveMode, magnetoIsEnabled: false, targetListPreferences: null);
            // Rebuilding replaces the column set objects, so references to the old ones taken
            // before this runs no longer match TargetColumnDefs or SummaryColumnDefs.
            this.TargetColumnDefs.AllStatDefs = this.AllStatDefs;

            this.SummaryColumnDefs = ColumnDefsFactory.Build(GridType.Summary, this.License.EffectiveMode, magnetoIsEnabled, targetListPreferences: null);
            this.SummaryColumnDefs.AllStatDefs = this.AllStatDefs;
        }

        #endregion
    }
}
