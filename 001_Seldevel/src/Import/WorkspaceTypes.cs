using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Progress;
using Seldevel.Controller;
using Seldevel.Persistence;
using Seldevel.ViewModel;

namespace Import
{
    /// <summary>Reads the entries of a workspace package.</summary>
    public static class ZipArchiveReader
    {
        /// <summary>The text of the named entry.</summary>
        public static string ReadText(ZipArchive archive, string entryName)
        {
            var entry = archive.GetEntry(entryName) ?? throw new FileNotFoundException(entryName);
            using (var reader = new StreamReader(entry.Open()))
                return reader.ReadToEnd();
        }

        public static byte[] ReadBytes(ZipArchive archive, ZipArchiveEntry entry)
        {
            using (var input = entry.Open())
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }

    /// <summary>A workspace as a package stores it: its squad and the sessions it shows.</summary>
    public class WorkspaceState
    {
        public string SquadGuid { get; set; }
        public string SquadDescription { get; set; }

        public static WorkspaceState FromJson(string json) => JsonConvert.DeserializeObject<WorkspaceState>(json);
    }

    /// <summary>Progress of a whole workspace load, over a known number of sessions, with its cancel.</summary>
    public class ProgressTracker
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        public int Total { get; private set; }
        public event Action<ProgressChangedEventArgs> ProgressChanged;

        public void SetTotal(int total) => Total = total;

        public CancellationTokenSource GetCancellation() => cancellation;

        public void ReportProgress(ProgressChangedEventArgs args) => ProgressChanged?.Invoke(args);

        public void Cancel() => cancellation.Cancel();
    }

    public class ImportResult
    {
        public ISquad Squad { get; private set; }
        public WorkspaceState State { get; private set; }
        public List<ICollector> Collectors { get; private set; }

        public void SetSquad(ISquad squad) => Squad = squad;
        public void SetState(WorkspaceState state) => State = state;
        public void SetCollectors(List<ICollector> collectors) => Collectors = collectors;
    }

    /// <summary>What a workspace load hands back at once: its progress and the import, run on first read.</summary>
    public class WorkspaceLoadResult
    {
        public ProgressTracker Progress { get; private set; }
        public Lazy<Task<ImportResult>> Import { get; private set; }

        public void SetProgress(ProgressTracker progress) => Progress = progress;
        public void SetImport(Lazy<Task<ImportResult>> import) => Import = import;
    }

    public static class PwsPathMapper
    {
        /// <summary>The legacy workspace file's XML.</summary>
        public static string ReadXml(string filePath) => File.ReadAllText(filePath);
    }

    /// <summary>
    /// Loads a legacy workspace's targets from the session files in its folder, one file per
    /// target named after its UniqueID, reporting progress per target.
    /// </summary>
    public class PwsSessionDocument : ProgressTracker
    {
        private readonly Lazy<Task<List<ICollector>>> load;

        public PwsSessionDocument(string workspaceDirectory, LegacyWorkspace workspace, IPingServer controller, bool liveCollection)
        {
            var targets = workspace.Targets.Where(t => File.Exists(Path.Combine(workspaceDirectory, t.UniqueID + HubSettings.HubConstants.gW()))).ToList();
            SetTotal(targets.Count);
            load = new Lazy<Task<List<ICollector>>>(async () =>
            {
                var collectors = new List<ICollector>();
                for (int i = 0; i < targets.Count; i++)
                {
                    GetCancellation().Token.ThrowIfCancellationRequested();
                    var data = File.ReadAllBytes(Path.Combine(workspaceDirectory, targets[i].UniqueID + HubSettings.HubConstants.gW()));
                    var progressInfo = controller.CreateProgressInfo();
                    GetCancellation().Token.Register(progressInfo.Cancel);
                    var sessionId = await controller.LoadPP2Async(data, progressInfo.LoaderID, -1, liveCollection, null, targets[i].TargetName, true, 0L, default(CancellationToken));
                    var collector = await controller.GetCollectorByIDAsync(sessionId);
                    if (collector != null)
                    {
                        await collector.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);
                        collectors.Add(collector);
                    }
                    ReportProgress(new ProgressChangedEventArgs { ProgressPercent = (i + 1f) / targets.Count * 100f });
                }
                return collectors;
            });
        }

        public Lazy<Task<List<ICollector>>> GetLoad() => load;
    }
}
