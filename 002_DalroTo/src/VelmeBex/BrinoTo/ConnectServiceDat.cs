/*
 * Adapts WMIMethods to IContentGenerator. Client rows come from a fresh session query on every
 * read. The server list, ports and flags come from the first setup object, which is cached after
 * the first non-empty query. All setters are empty, so values assigned through the interface are
 * dropped. TargetHostNotAccessibleException signals that a setup query returned null; it is raised
 * both here and by ChangeServerData.
 */
using System;
using System.Management;

namespace Dalroto.VelmeBex.BrinoTo
{
	[Serializable]
	[System.Runtime.InteropServices.ComVisible( true )]
	public class TargetHostNotAccessibleException : Exception
	{
		/// <summary>
		/// The host name becomes the exception message and may be null.
		/// </summary>
		public TargetHostNotAccessibleException( string hostName ) : base( hostName )
		{
		}
	}

	public class WMIContentGenerator : IContentGenerator
	{
		public WMIContentGenerator( WMIMethods wmiSource )
		{
			m_wmi = wmiSource;
		}

		/// <summary>
		/// Runs a new setup query on each call; it neither fills nor uses m_cache_setupData.
		/// </summary>
		public bool IsAvailable()
		{
            if (m_wmi.GetSetupData() != null)
            {
                return true;
            }
            else
            {
                return false;
            }
		}

        public virtual IClient[] Clients
		{
            get
            {
                // Builds one DefaultClient per session object, in enumeration order. Returns null,
                // not an empty array, when the query fails.
                ManagementObjectCollection instances = m_wmi.GetInstances();
                if (instances != null)
                {
                    IClient[] ret = new IClient[instances.Count];
                    int ix = 0;
                    foreach (ManagementObject obj in instances)
                    {
                        ret[ix] = new DefaultClient(obj);
                        ++ix;
                    }

                    return ret;
                }
                else
                {
                    return null;
                }
            }
            set
            {
            }
		}

        public virtual IServer[] Servers
		{
            get
            {
                // GetSetupData throws when the setup query fails, so the null branches below cover
                // only an empty result or an IPList that is missing or not a string array.
                ManagementObject setupData = GetSetupData();

                if (setupData != null)
                {
                    // Each IPList entry becomes a DefaultServer. Any other type, including null,
                    // yields null.
                    object serverList = setupData["IPList"];

                    if (serverList is string[])
                    {
                        string[] servers = (string[])serverList;
                        int numberOfServers = servers.Length;
                        IServer[] ret = new IServer[numberOfServers];

                        for (int i = 0; i < servers.Length; i++)
                        {
                            string address = servers[i];
                            ret[i] = new DefaultServer(address);
                        }
                        GC.KeepAlive(this);
                        return ret;
                    }
                    GC.KeepAlive(this);
                    return null;
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            set
            {
            }
		}

        public virtual bool ServerListDisabled
		{
            get
            {
                ManagementObject setupData = GetSetupData();
                if (setupData != null)
                {
                    try
                    {
                        // A missing property, or one that Convert cannot read as bool, is logged
                        // and reported as false.
                        return Convert.ToBoolean((setupData["DisableIPList"]));
                    }
                    catch (Exception e)
                    {
                        DalroTo.Common.CDbgLog.GetInstance().Log("ContentGenerator.cpp", 118, DalroTo.Common.LogLevel.Error, "Failed to get WMI-Attribute 'DisableIPList'. Incompatible Connection Service? Exception:" + e.Message, new object[] { });
                    }
                }
                return false;
            }
            set
            {
            }
		}

        public virtual int ClientPort
		{
            get
            {
                ManagementObject setupData = GetSetupData();
                if (setupData != null)
                {
                    // Convert.ToInt32 of a null property gives 0, the same result as a missing
                    // setup object.
                    return Convert.ToInt32(setupData["ClientPort"]);
                }
                return 0;
            }
            set
            {
            }
		}

        public virtual int ServerPort
		{
            get
            {
                ManagementObject setupData = GetSetupData();
                if (setupData != null)
                {
                    return Convert.ToInt32(setupData["ServerPort"]);
                }
                return 0;
            }
            set
            {
            }
		}

        public virtual bool AutoRegisterClients
		{
            get
            {
                ManagementObject setupData = GetSetupData();
                if (setupData != null)
                {
                    // Reports true whenever a setup object exists; no property is read.
                    return true;
                }
                return false;
            }
            set
            {
            }
		}

        public virtual object DataSource
		{
			get
			{
				return m_wmi;
			}
			set 
			{ 
			}
		}
		
		/// <summary>
		/// Refills the cache when it is null or empty and throws when the query returns null. It
		/// returns the first setup object, or null if there is none. Once a non-empty result is
		/// cached, it is reused for the generator's lifetime, so later changes on the server are
		/// not seen.
		/// </summary>
		private ManagementObject GetSetupData()
		{
            ManagementObjectCollection instances = m_cache_setupData;
            ManagementObjectCollection tmp;

            // fill cache if uninitialized
            if (instances == null || instances.Count == 0)
            {
                tmp = m_wmi.GetSetupData();
                m_cache_setupData = tmp;
                if (tmp == null)
                {
                    throw new TargetHostNotAccessibleException(null);
                }
            }

            if (m_cache_setupData.Count >= 1)
            {
                foreach (ManagementObject setupData in m_cache_setupData)
                {
                    // Returns on the first element enumerated.
                    return setupData;
                }
            }
            return null;
        }

		private WMIMethods m_wmi;
        ManagementObjectCollection m_cache_setupData;
	}
}
