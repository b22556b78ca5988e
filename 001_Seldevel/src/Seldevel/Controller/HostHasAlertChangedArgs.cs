/*
 * Plain data holder for an IHostHasAlertChangedArgs event, reporting through two unvalidated
 * settable properties whether the host with a given integer ID has an alert.
 */
using System.Reflection;
using Remoting;

namespace Seldevel.Controller
{
    [Obfuscation(ApplyToMembers = true)] [ConstructClass(ConstructType.TypeToServer)]
    public class HostHasAlertChangedArgs : IHostHasAlertChangedArgs
    {
						#region Properties

						/// <summary>
						/// GetOrSet HostID
						/// </summary>
						public int HostID { get; set; }
						/// <summary>
						/// GetOrSet HasAlert
						/// </summary>
						public bool HasAlert { get; set; }
						#endregion
    }
}
