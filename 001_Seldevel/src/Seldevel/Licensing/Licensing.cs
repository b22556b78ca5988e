using System.Threading.Tasks;

namespace Seldevel.Licensing
{
    public enum LicenseStatusMode
    {
        /// <summary>No activated licence: the program runs with its free-mode limits.</summary>
        Free = 0,
        Trial,
        Standard,
        Professional
    }

    public interface ILicense
    {
        LicenseStatusMode Status { get; }
        bool IsFreeMode();
        bool IsCloudConnectEnabled();
    }

    public interface ILicenseService
    {
        ILicense GetLicense();
        /// <summary>Activates a key against the licence server.</summary>
        Task<bool> ActivateAsync(string key);
    }

    public class License : ILicense
    {
        public License(LicenseStatusMode status)
        {
            Status = status;
        }

        public LicenseStatusMode Status { get; }
        public bool IsFreeMode() => Status == LicenseStatusMode.Free;
        public bool IsCloudConnectEnabled() => Status == LicenseStatusMode.Professional;
    }

    /// <summary>
    /// The program's licence: free mode until a key is activated. Activation goes to the licence
    /// server, which these machines lack, so it is refused and free mode stays.
    /// </summary>
    public class LicenseService : ILicenseService
    {
        private ILicense license = new License(LicenseStatusMode.Free);

        public ILicense GetLicense() => license;

        public Task<bool> ActivateAsync(string key) => Task.FromResult(false);
    }
}
