namespace Desktop
{
	/// <summary>
	/// The context handed to the dynamic store when NetworkReachabilityMonitor creates it; the
	/// monitor passes no info with it.
	/// </summary>
	public struct DynamicStoreContext
	{
	}
}
