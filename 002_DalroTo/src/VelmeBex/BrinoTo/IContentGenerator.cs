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

	/// <summary>
	/// Generic ContentGenerator interface. 
	/// </summary>
    public interface IContentGenerator
	{
		/// <summary>
		/// Method to check connection 
		/// </summary>
		///	<returns>
		/// true if there is an active connection.
		/// </returns>
		bool IsAvailable();

        /// <summary>
        /// Implementations may return null when the service cannot be queried.
        /// </summary>
        IClient[] Clients { get; set; }

        IServer[] Servers { get; set; }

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

        /// <summary>
        /// True when new clients are registered automatically.
        /// </summary>
        bool AutoRegisterClients
        {
            get;
            set;
        }

        /// <summary>
        /// The object the values come from; its type depends on the implementation.
        /// </summary>
        object DataSource
        {
            get;
            set;
        }
    }
}
