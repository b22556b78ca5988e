/*
 * Declares the sender-only AsyncNotifier delegate, whose subscribers each return a Task.
 */
namespace App.Core
{
	public delegate System.Threading.Tasks.Task AsyncNotifier ( object sender );
}
