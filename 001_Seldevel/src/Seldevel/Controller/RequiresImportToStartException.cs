using System;
using System.Reflection;

namespace Seldevel.Controller
{
    /// <summary>
    /// Exception for when a importing from another instance is required to start up
    /// </summary>
    [Obfuscation(ApplyToMembers = true)]
    public class RequiresImportToStartException : Exception
    {
        /// <summary>
        /// Exception for when a importing from another instance is required to start up
        /// </summary>
        public RequiresImportToStartException() : base(HubSettings.HubConstants.GS())
        {
            
        }
        /// <summary>
        /// Exception for when a importing from another instance is required to start up
        /// </summary>
        public RequiresImportToStartException(string msg, Exception inner) : base(msg, inner)
        {
        }
    }
}
