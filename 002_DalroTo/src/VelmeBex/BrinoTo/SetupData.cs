/*
 * Holds one set of connection settings as plain get and set properties with no checks: two ports,
 * an integer DisableIPList value and an address list. WMIMethods.InsertSetupData copies each
 * value, a null list included, onto the TPConnect instances.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    public class SetupData
    {
        private int m_serverPort;
        private int m_clientPort;
        private int m_disableIPList;
        private string[] m_ipList;

        public SetupData()
        {
            // Sets the numbers to zero and the list to null, the same as C# field defaults. A
            // caller that sets nothing therefore writes zeros and a null list.
            this.m_serverPort = 0;
            this.m_clientPort = 0;
            this.m_disableIPList = 0;
            this.m_ipList = null;
        }

        public int ClientPort
        {
            get
            {
                return this.m_clientPort;
            }
            set
            {
                this.m_clientPort = value;
            }
        }

        public int DisableIPList
        {
            get
            {
                return this.m_disableIPList;
            }
            set
            {
                this.m_disableIPList = value;
            }
        }

        public string[] IPList
        {
            get
            {
                return this.m_ipList;
            }
            set
            {
                this.m_ipList = value;
            }
        }

        public int ServerPort
        {
            get
            {
                return this.m_serverPort;
            }
            set
            {
                this.m_serverPort = value;
            }
        }
    }
}
