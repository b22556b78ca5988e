/*
 * Keeps one static, replaceable IClientFactory: CreateClient forwards to whatever factory
 * UseFactory last set, starting with DefaultClientFactory; also declares the generic AsyncNotifier
 * delegate.
 */
namespace App.Core
{
    public delegate System.Threading.Tasks.Task AsyncNotifier<in TMessage> ( object? sender, TMessage message );
	public interface IClientFactory { System.Net.Http.HttpClient CreateClient( string name ); }

	public class ClientFactoryHost
	{
		public static void UseFactory( IClientFactory factory ) => Factory = factory;
		public static System.Net.Http.HttpClient CreateClient( string name ) => Factory.CreateClient( name );

		private static IClientFactory Factory { get => current; set => current = value; }

		static IClientFactory current = new DefaultClientFactory();
	}
}
