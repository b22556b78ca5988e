// Stand-in for the maker's Remoting library: in-process only, the base classes the program's
// remotable services and objects derive from.
using System;

namespace Remoting
{
    public interface IClientTransport
    {
    }

    public abstract class RemotableBase : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public virtual void Dispose()
        {
            IsDisposed = true;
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
