/*
 * Creates a new HttpClient on every call and ignores the name argument.
 */
namespace App.Core
{
	public class DefaultClientFactory : IClientFactory
	{
		public System.Net.Http.HttpClient CreateClient( string name ) => new System.Net.Http.HttpClient();
	}
}
