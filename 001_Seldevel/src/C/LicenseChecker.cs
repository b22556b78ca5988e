using Seldevel.Licensing;

namespace C
{
    public static class LicenseChecker
    {
        /// <summary>True for every licence level above free mode.</summary>
        public static bool IsLicensed(LicenseStatusMode mode) => mode != LicenseStatusMode.Free;
    }
}
