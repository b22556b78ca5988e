using System;
using TraceTargets;

namespace Seldevel.ImportExport
{
    /// <summary>A target or session file a window traces: the target as typed and its alias.</summary>
    public class TraceFileRef
    {
        private TraceFileRef(string targetName, string mode, bool isFile)
        {
            TargetName = targetName;
            Mode = mode;
            IsFile = isFile;
        }

        /// <summary>The target as typed, host first, then the alias when there is one.</summary>
        public string TargetName { get; }

        /// <summary>The name the trace goes by: empty for a typed target, which goes by the target as typed.</summary>
        public string Mode { get; }

        public bool IsFile { get; }

        /// <summary>Throws TraceFileException for text that names no host.</summary>
        public static TraceFileRef Create(string target, bool isFile)
        {
            if (isFile)
                return new TraceFileRef(target, string.Empty, true);
            try
            {
                TargetDescriptor descriptor = TargetDescriptor.Parse(target, false);
                string alias = descriptor.Alias ?? string.Empty;
                return new TraceFileRef(alias.Length == 0 ? descriptor.Host : descriptor.Host + " " + alias, string.Empty, false);
            }
            catch (TraceTargetException ex)
            {
                throw new TraceFileException(ex.Target, ex);
            }
        }
    }

    public class TraceFileException : Exception
    {
        public TraceFileException(string target, Exception inner) : base(target, inner)
        {
        }
    }

    /// <summary>The time range of an export, in ticks.</summary>
    public class ExportOptions
    {
        public long StartTicks { get; set; }
        public long EndTicks { get; set; }
    }
}
