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
        LicenseStatusMode EffectiveMode { get; }
        bool IsFreeMode();
        bool IsCloudConnectEnabled();
    }

    public interface ILicenseService
    {
        ILicense GetCurrent();
    }

    public class License : ILicense
    {
        public License(LicenseStatusMode status)
        {
            EffectiveMode = status;
        }

        public LicenseStatusMode EffectiveMode { get; }
        public bool IsFreeMode() => EffectiveMode == LicenseStatusMode.Free;
        public bool IsCloudConnectEnabled() => EffectiveMode == LicenseStatusMode.Professional;
    }

    /// <summary>The program's licence: there is no activation path, so the licence is free mode.</summary>
    public class LicenseService : ILicenseService
    {
        private ILicense license = new License(LicenseStatusMode.Free);

        public ILicense GetCurrent() => license;
    }
}
