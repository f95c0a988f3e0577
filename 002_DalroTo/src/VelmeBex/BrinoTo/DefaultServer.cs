/*
 * Holds one server address for the server list; the Address setter ignores assigned values.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
	public class DefaultServer : IServer
	{
		public DefaultServer( string s )
		{
            m_address = s;
		}

        public virtual string Address
		{
            get
            {
                return m_address;
            }
            set
            {
            }
		}

        private string m_address;
	}
}
