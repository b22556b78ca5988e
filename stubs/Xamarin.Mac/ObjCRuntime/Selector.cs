// Stand-in for ObjCRuntime (Xamarin.Mac), which these machines lack: a selector is its name.
namespace ObjCRuntime
{
	public class Selector
	{
		public Selector (string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
