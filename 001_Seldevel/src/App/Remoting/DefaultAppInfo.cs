using System;
using System.Net.NetworkInformation;
using Core;
using System.Runtime.CompilerServices;
using Seldevel.Common;

namespace App.Remoting
{
    public class DefaultAppInfo : AppInfoBase
    {
        /// <summary>
        /// Built once per instance, so its timestamp is the UTC time the object was created, not
        /// the time GetInfo is called.
        /// </summary>
        private BuildInfo _licenseInformation = new BuildInfo(HubSettings.HubConstants.jy(), HubSettings.HubConstants.jZ(), DateTime.UtcNow);

        public BuildInfo GetInfo()
        {
            return _licenseInformation;
        }

        public void SetInfo(BuildInfo licenseInformation)
        {
            _licenseInformation = licenseInformation;
        }

        public string GetDisplayName()
        {
            return HubSettings.HubConstants.jy();
        }

        public string GetShortName()
        {
            return HubSettings.HubConstants.jy();
        }

        public ProductOS GetProductOS()
        {
            return ProductOS.NotSpecified;
        }

        public string GetPublisher()
        {
            return HubSettings.HubConstants.jy();
        }

        public string GetCopyright()
        {
            return HubSettings.HubConstants.jy();
        }

        public AppKind GetAppKind() => AppKind.Desktop;
    }
}
