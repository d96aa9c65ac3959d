/*
 * Base of the proxy interfaces. Dispose is declared without inheriting IDisposable, so a using
 * statement on an IProxy-typed variable will not compile.
 */
namespace OXPd.Helpers
{
	using OXPd.Domain.ServiceDiscovery;
	
	
	public interface IProxy
	{
		string AdminPassword
		{
			get;
			set;
		}
		
		string Hostname
		{
			get;
		}
		
		void Close();
		void Dispose();
		string ToString();
	}
}
