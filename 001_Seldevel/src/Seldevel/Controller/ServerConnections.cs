/*
 * List of ServerConnection objects that adds only an empty parameterless constructor.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Seldevel.Controller
{
    [Obfuscation(ApplyToMembers = true)]
    public class ServerConnections : List<ServerConnection>
    {
        public ServerConnections()
            : base()
        {

        }
    }
}
