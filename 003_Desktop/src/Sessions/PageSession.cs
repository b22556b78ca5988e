namespace Sessions
{
	/// <summary>The session a page host shows; the delegate's active context.</summary>
	public class PageSession
	{
	}
}
