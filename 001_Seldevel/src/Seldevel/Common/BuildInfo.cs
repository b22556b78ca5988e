using System;

namespace Seldevel.Common
{
    /// <summary>
    /// The program's build: its version, the machine it runs on and when it was made.
    /// </summary>
    public class BuildInfo
    {
        private readonly string version;
        private readonly string machineId;

        public BuildInfo(string version, string machineId, DateTime date)
        {
            this.version = version;
            this.machineId = machineId;
        }

        public string GetVersion()
        {
            return version;
        }

        public string GetMachineId()
        {
            return machineId;
        }
    }
}
