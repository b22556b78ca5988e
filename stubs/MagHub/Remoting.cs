// Stand-in for the maker's Remoting library: in-process only, the base classes the program's
// remotable services and objects derive from.
using System;

namespace Remoting
{
    public enum ConnectionState
    {
        Connected = 0,
        Disconnected,
        Unloaded
    }

    public interface IClientTransport
    {
        /// <summary>The transport's connection changed; Unloaded means the other side went away.</summary>
        event Action<IClientTransport, ConnectionState> ConnectionChangedEvent;
    }

    public abstract class RemotableBase : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    public abstract class RemotableService : RemotableBase
    {
        /// <summary>In-process only: no transport carries calls to another process.</summary>
        public IClientTransport Transport { get; protected set; }
    }
}

namespace Remoting
{
    public enum ConstructType
    {
        TypeToServer = 0
    }

    /// <summary>Marks a type that remote calls carry; in-process it only labels the type.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class ConstructClassAttribute : Attribute
    {
        public ConstructClassAttribute(ConstructType type)
        {
            Type = type;
        }

        public ConstructType Type { get; }
    }
}

namespace Remoting.Interceptor
{
    /// <summary>
    /// A proxy to a service of another process by its channel name. In-process only: no other
    /// process answers, so the action gets null.
    /// </summary>
    public class RemotingProxyWrapper<T> where T : class
    {
        public RemotingProxyWrapper(string channelName)
        {
        }

        public Func<System.Threading.Tasks.Task> UseProxyAsync(Action<T> action)
        {
            return () => { action(null); return System.Threading.Tasks.Task.CompletedTask; };
        }
    }
}

namespace Seldevel.Updater.Client
{
    /// <summary>The updater process's work: install a downloaded version.</summary>
    public interface IUpdateWork
    {
        void UpdateToVersion(byte[] installer);
    }

    public class SentinelUpdateClient
    {
        public SentinelUpdateClient(string key)
        {
        }
    }

    public class UpdateResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public byte[] bytes { get; set; }
    }

    /// <summary>Stand-in for the update server's client: the server never offers an update.</summary>
    public class UpdateClient
    {
        public UpdateClient(SentinelUpdateClient client, string accessToken, string host)
        {
        }

        public System.Threading.Tasks.Task<UpdateResult> GetVersionInstallerBytesAsync(int platform, string version)
        {
            return System.Threading.Tasks.Task.FromResult(new UpdateResult { Success = false, ErrorMessage = "no update is offered", bytes = new byte[0] });
        }
    }
}
