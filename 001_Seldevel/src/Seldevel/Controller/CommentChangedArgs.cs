/*
 * Plain data holder for an ICommentChangeArgs event, pairing the changed comment with its action
 * and a collector ID.
 */
#region

using System.Reflection;
using Remoting;
using Seldevel.Model;

#endregion

namespace Seldevel.Controller
{
	[Obfuscation(ApplyToMembers = true)] [ConstructClass(ConstructType.TypeToServer)]
	public class CommentChangedArgs : ICommentChangeArgs
	{
		#region Properties

		public IComment Comment { get; set; }

		public CommentAction Action { get; set; }

		public string CollectorID { get; set; }

		#endregion
	}
}
