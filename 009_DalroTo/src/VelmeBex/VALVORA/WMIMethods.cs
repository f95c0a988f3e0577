/*
 * Wraps WMI access to the TPVCGateway class in the root\dalroto namespace of one server.
 * GetVCGData queries all its instances, while SetIPList and SetTCPPort write one property to every
 * instance and commit each with Put. Failures are logged and turned into null or false instead of
 * being thrown.
 */
using System;
using DalroTo.Common;
using System.Management;
using ApplicationShared = DalroTo.Common.ApplicationShared;

namespace DalroTo.VelmeBex.VALVORA
{
	/// <summary>
	///		class WMIMethods
	/// </summary>
    public class WMIMethods
	{


		/// <summary>
		/// Targets the root\dalroto namespace on the given server, and the path names the
		/// TPVCGateway class.
		/// </summary>
		public WMIMethods( string server )
		{
			m_server = server;
			// Builds the UNC-style path \\server\root\dalroto from the server name given to the
			// constructor.
			m_path = new ManagementPath("\\\\" + m_server + "\\root\\dalroto");
			m_scope = new ManagementScope(m_path);
			// Set after the scope is built, and used by SetIPList and SetTCPPort to bind a
			// ManagementClass to TPVCGateway.
			m_path.ClassName = "TPVCGateway";
			m_tryWmi = 0;
		}

		
		public ManagementObjectCollection GetVCGData()
		{
			try
			{
				m_scope.Connect();
			}
			catch( Exception exception )
			{
				DalroTo.Common.CDbgLog.GetInstance().Log( "WMIMethods.cpp", 58, DalroTo.Common.LogLevel.eError, string.Format(Localization.GetInstance().GetResourceString("FAIL_CONN_WMI") + "\"{0}\"",exception.Message) );
				return null;
			}

			ObjectQuery wmiQuery = null;

			try
			{
				wmiQuery = new ObjectQuery("SELECT * FROM TPVCGateway");
			}
			catch( Exception ex )
			{

				DalroTo.Common.CDbgLog.GetInstance().Log( "WMIMethods.cpp", 70, DalroTo.Common.LogLevel.eError, string.Format("ObjectQuery initialization Failed : \"{0}\"", ex.Message) );
				return null;
			}
			ManagementObjectSearcher searcher = null;

			try
			{
				searcher = new ManagementObjectSearcher(m_scope, wmiQuery);
			}
			catch( Exception ex )
			{

				DalroTo.Common.CDbgLog.GetInstance().Log( "WMIMethods.cpp", 82, DalroTo.Common.LogLevel.eError, string.Format("Building Query failed : \"{0}\"", ex.Message) );
				return null;
			}

			try
			{
				ManagementObjectCollection queryCollection = searcher.Get();

				m_retCollection = queryCollection;

				// An empty result is logged and returned as null, the same value the error cases
				// return.
				if( 0 == queryCollection.Count )
				{
					DalroTo.Common.CDbgLog.GetInstance().Log( "WMIMethods.cpp", 92, DalroTo.Common.LogLevel.eError, "Query returned 0 results" );
                    return null;
				}
                return m_retCollection;
            }
			catch( Exception ex )
			{
				// The first three retrieval failures return null without logging and raise
				// m_tryWmi; later ones are logged. The counter is only raised in this class, so
				// once it reaches 3 every further failure is logged.
				if( m_tryWmi < 3 )
				{
					m_tryWmi++;
					return null;
				}
				else
				{

					DalroTo.Common.CDbgLog.GetInstance().Log( "WMIMethods.cpp", 104, DalroTo.Common.LogLevel.eError, "Error retrieving results. Exception: " + ex.Message );
					return null;
				}
			}
		}

		public bool SetIPList( string [] value )
		{
			try
			{
				ManagementClass mc = new ManagementClass(m_path);
				m_class = mc;

				// Writes the whole array to each instance; an exception on any instance stops the
				// loop with earlier instances already updated, and the method returns false.
				foreach(ManagementObject MyObject in mc.GetInstances())
				{
                    MyObject.SetPropertyValue("IPList", value);
                    MyObject.Put();
				}
			}
			catch( Exception exception )
			{

				DalroTo.Common.CDbgLog.GetInstance().Log( "WMIMethods.cpp", 137, DalroTo.Common.LogLevel.eError, "Error SetIPList. Exception: " + exception.Message );
				return false;
			}

			return true;
		}

		public bool SetTCPPort( int value )
		{
			try
			{
				ManagementClass mc = new ManagementClass(m_path);
				m_class = mc;

				if(mc == null)
				{
					Localization.GetInstance().GetResourceString("Connection failed to " + m_server);
					return false;
				}

				// A 2-second timeout and shallow enumeration bound the instance listing to
				// TPVCGateway itself, without subclasses.
				EnumerationOptions enumOptions = new EnumerationOptions();
				TimeSpan t = new TimeSpan(0,0,2);
				enumOptions.Timeout = t;
				enumOptions.EnumerateDeep = false;

				foreach(ManagementObject MyObject in m_class.GetInstances(enumOptions))
				{
					MyObject.SetPropertyValue("VCGPort", value);
					MyObject.Put();
				}
			}
			catch(Exception exception)
			{

				DalroTo.Common.CDbgLog.GetInstance().Log( "WMIMethods.cpp", 169, DalroTo.Common.LogLevel.eError, "Error SetIPList. Exception: " + exception.Message );
				return false;
			}

			return true;
		}


		/// <summary>
		/// Lets callers see how many silent retrieval failures GetVCGData has counted, from 0 to 3.
		/// </summary>
		public int GetWMITry()
		{
			return m_tryWmi;
		}

		#region members
		private System.Management.ManagementPath m_path;
		private System.Management.ManagementClass m_class;
		private System.Management.ManagementScope m_scope;
		private System.Management.ManagementObjectCollection m_retCollection;
		string								m_server;
		int									m_tryWmi;
		#endregion
	}

} 
