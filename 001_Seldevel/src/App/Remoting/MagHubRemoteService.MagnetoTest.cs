using System;
using System.Threading.Tasks;
using HubSettings;
using MagHubClientConnectionState = MagHubClient.MagHubClientConnectionState;

namespace App.Remoting
{
    public partial class MagHubRemoteService
    {
        /// <summary>
        /// Lets the user test a Magneto configuration, as TestSentinelConfiguration does for a
        /// Sentinel: an empty answer means every check passed; each failure appends a line.
        /// </summary>
        public Task<string> TestMagnetoConfiguration(string httpAddress)
        {
            var failTest = "";
            if (!Uri.TryCreate(httpAddress, UriKind.Absolute, out Uri address) ||
                (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps))
                failTest += Environment.NewLine + HubConstants.MagnetoConfigUrlInvalidMessage();

            if (hubService?.MagnetoClient == null || hubService.MagnetoClient.ConnectionState != MagHubClientConnectionState.AUTHORIZED)
                failTest += Environment.NewLine + HubConstants.MagnetoNotAuthorizedMessage();

            return Task.FromResult(failTest);
        }
    }
}
