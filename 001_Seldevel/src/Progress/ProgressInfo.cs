using System;
using System.Threading;

namespace Progress
{
    public class ProgressChangedEventArgs
    {
        public float ProgressPercent { get; set; }
        public string StatusMessage { get; set; }
    }

    /// <summary>A load's progress as its watcher sees it.</summary>
    public interface IProgressInfo
    {
        string LoaderID { get; }
        event Action<ProgressChangedEventArgs> ProgressChanged;
        void Cancel();
    }

    /// <summary>
    /// Progress of one load or save, found by LoaderID; it reports progress, carries the cancel,
    /// and tells when its operations are done.
    /// </summary>
    public class ProgressInfo : Remoting.RemotableBase, IProgressInfo, IDisposable
    {
        public ProgressInfo(object transport)
        {
        }

        public string LoaderID { get; } = Guid.NewGuid().ToString("N");
        public CancellationTokenSource CancelTokenSource { get; } = new CancellationTokenSource();
        public event Action<ProgressChangedEventArgs> ProgressChanged;
        public event Action CurrentOperationsCompleted;

        public void UpdateProgress(float percent, string statusMessage)
        {
            ProgressChanged?.Invoke(new ProgressChangedEventArgs { ProgressPercent = percent, StatusMessage = statusMessage });
        }

        public void Cancel() => CancelTokenSource.Cancel();

        public void SetCurrentOperationCompleted() => CurrentOperationsCompleted?.Invoke();

        public override void Dispose()
        {
            CurrentOperationsCompleted?.Invoke();
        }
    }
}
