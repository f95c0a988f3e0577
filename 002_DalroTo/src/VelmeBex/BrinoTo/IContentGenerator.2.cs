namespace Dalroto.VelmeBex.BrinoTo
{
	/// <summary>
	/// Names the kinds of content a generator can supply.
	/// </summary>
	public enum ContentType 
	{
		Clients,
		TCPPortClient,
		TCPPortServer,
		AuthPrnSrvEnabled,
		AuthPrnSrvList
	}

	/// <summary>
	/// Lets callers get a fresh generator without knowing its concrete type.
	/// </summary>
	public delegate Dalroto.VelmeBex.BrinoTo.IContentGenerator
		CreateNewContentGeneratorDelegate();

	public interface IContentGenerator
	{
		IClient[] Clients
		{
			get;
			set;
		}

		IServer[] Servers
		{
			get;
			set;
		}
		
		bool ServerListDisabled
		{
			get;
			set;
		}

		int ClientPort
		{
			get;
			set;
		}

		int ServerPort
		{
			get;
			set;
		}

		bool AutoRegisterClients
		{
			get;
			set;
		}

		object DataSource
		{
			get;
			set;
		}
	}
}
