using System;

namespace Seldevel.Persistence
{
    /// <summary>
    /// A session file failed its check on load, or, with isCrcError false, the load was refused
    /// before the file was read.
    /// </summary>
    public class CrcValidationFailedException : Exception
    {
        public CrcValidationFailedException(bool isCrcError)
        {
            IsCrcError = isCrcError;
        }

        public bool IsCrcError { get; }
    }

    /// <summary>The session store could not read or write a record.</summary>
    public class RepositoryException : Exception
    {
        public RepositoryException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>A stored record was asked for and is not there.</summary>
    public class LookupException : Exception
    {
        public LookupException(string message) : base(message)
        {
        }
    }

    /// <summary>Another process holds the squad.</summary>
    public class SessionAlreadyInUseException : Exception
    {
        public SessionAlreadyInUseException(string message) : base(message)
        {
        }
    }
}
