/*
 * Copies the local Connection Service configuration to another server over WMI, doing all of its
 * work in the constructor. The constructor opens WMIMethods for the target and pushes the setup
 * values that differ. It then makes the target's session list match the given sessions by
 * deleting, editing and creating entries. Setup is processed first, so a target whose setup query
 * returns null raises TargetHostNotAccessibleException before any session is touched. The object
 * holds no result and is built only for its side effects.
 */
using System;
using System.Management;

namespace Dalroto.VelmeBex.BrinoTo
{
    public class ChangeServerData
    {
        /// <summary>
        /// This is WMI access to the target server; the caller's data arrives as the two
        /// collections.
        /// </summary>
        private readonly WMIMethods m_wmimethods;

        public ChangeServerData( string serverName, ManagementObjectCollection setupData, ManagementObjectCollection activeSessions )
        {
            m_wmimethods = new WMIMethods( serverName );
            CheckSetupData( setupData );
            CheckActiveSessions( activeSessions );
        }

        /// <summary>
        /// Each source object is compared with each target object, so with one setup object on each
        /// side every setting is checked once. Only settings that differ are written.
        /// </summary>
        private void CheckSetupData( ManagementObjectCollection setupData )
        {
            ManagementObjectCollection localData = m_wmimethods.GetSetupData();

            if( localData == null )
            {
                // Null from the query means the target could not be read; the exception carries no
                // host name.
                throw new TargetHostNotAccessibleException( null );
            }

            foreach( ManagementObject obj in setupData )
            {
                foreach( ManagementObject localObj in localData )
                {
                    if( obj["Standalone"].ToString() != localObj["Standalone"].ToString() )
                    {
                        m_wmimethods.InsertStringSetupData( "Standalone", obj["Standalone"].ToString() );
                    }

                    if( obj["SessionTO"].ToString() != localObj["SessionTO"].ToString() )
                    {
                        m_wmimethods.InsertStringSetupData( "SessionTO", obj["SessionTO"].ToString() );
                    }

                    if( obj["FirstConnectTO"].ToString() != localObj["FirstConnectTO"].ToString() )
                    {
                        m_wmimethods.InsertStringSetupData( "FirstConnectTO", obj["FirstConnectTO"].ToString() );
                    }

                    if( obj["ReconnectTO"].ToString() != localObj["ReconnectTO"].ToString() )
                    {
                        m_wmimethods.InsertStringSetupData( "ReconnectTO", obj["ReconnectTO"].ToString() );
                    }

                    // Ports and keep-alive are compared as numbers, so "080" and "80" count as
                    // equal and nothing is written. A non-numeric value throws FormatException.
                    // The timeouts above are compared as plain strings.
                    if( Convert.ToInt32( obj["ServerPort"].ToString() ) != Convert.ToInt32( localObj["ServerPort"].ToString() ) )
                    {
                        m_wmimethods.InsertStringSetupData( "ServerPort", obj["ServerPort"].ToString() );
                    }

                    if( Convert.ToInt32( obj["ClientPort"].ToString() ) != Convert.ToInt32( localObj["ClientPort"].ToString() ) )
                    {
                        m_wmimethods.InsertStringSetupData( "ClientPort", obj["ClientPort"].ToString() );
                    }

                    if( Convert.ToInt32( obj["KeepAliveTO"].ToString() ) != Convert.ToInt32( localObj["KeepAliveTO"].ToString() ) )
                    {
                        m_wmimethods.InsertStringSetupData( "KeepAliveTO", obj["KeepAliveTO"].ToString() );
                    }

                    // A missing IPList on either side is treated as an empty array. SequenceEqual
                    // is order-sensitive, so the same addresses in another order are written
                    // again.
                    string[] ipList = (string[])obj["IPList"] ?? new string[0];
                    if( !System.Linq.Enumerable.SequenceEqual( ipList, (string[])localObj["IPList"] ?? new string[0] ) )
                    {
                        m_wmimethods.InsertStringArraySetupData( "IPList", ipList );
                    }
                }
            }
        }

        /// <summary>
        /// Makes two passes over both lists, matched by TPUID. The first deletes target sessions
        /// that are absent from the source; the second edits or creates each source session on the
        /// target.
        /// </summary>
        private void CheckActiveSessions( System.Collections.IEnumerable activeSessions )
        {
            // A server without valid sessions answers with no result. The target was reached for
            // its setup data already, so no result means an empty list on either side.
            System.Collections.IEnumerable localData = (System.Collections.IEnumerable)m_wmimethods.GetInstances() ?? new ManagementObject[0];
            activeSessions = activeSessions ?? new ManagementObject[0];

            // localData is read once, before any deletion, so the second loop still sees deleted
            // entries. Those entries have no source match, so they trigger nothing.
            foreach( ManagementObject localObj in localData )
            {
                bool bfound = false;
                foreach( ManagementObject activeObj in activeSessions )
                {
                    // TPUIDs are parsed as UInt32 on both sides. A value outside that range throws
                    // OverflowException and stops the sync part-way.
                    if( Convert.ToUInt32( localObj["TPUID"].ToString() ) ==
                        Convert.ToUInt32( activeObj["TPUID"].ToString() ) )
                    {
                        bfound = true;
                    }
                }

                if( !bfound )
                {
                    // delete instance
                    m_wmimethods.DeleteInstance( Convert.ToUInt32( localObj["TPUID"].ToString() ) );
                }
            }

            foreach( ManagementObject activeObj in activeSessions )
            {
                bool found = false;
                bool edit = false;

                // If several target entries share a TPUID, found stays true once any of them
                // matched, but edit reflects only the last matching entry.
                foreach( ManagementObject localObj in localData )
                {
                    if( Convert.ToUInt32( activeObj["TPUID"].ToString() ) ==
                        Convert.ToUInt32( localObj["TPUID"].ToString() ) )
                    {
                        // The key is parsed as an unsigned number, matching the type passed on
                        // edit and create.
                        if( Convert.ToUInt32( activeObj["AuthKey"].ToString() ) ==
                            Convert.ToUInt32( localObj["AuthKey"].ToString() ) )
                        {
                            // tpuid and authkey were existing
                            found = true;
                            edit = false;
                        }
                        else
                        {
                            // tpuid was existing but authkey changed
                            edit = true;
                        }
                    }
                }

                // For example, source TPUID 5 with key 10 against target TPUID 5 with key 11 gives
                // EditInstance(5, 10). A source TPUID 7 with no target entry gives CreateInstance
                // with its key, and matching keys do nothing.
                if( edit )
                {
                    m_wmimethods.EditInstance( Convert.ToUInt32( activeObj["TPUID"].ToString() ),
                                               Convert.ToUInt32( activeObj["AuthKey"].ToString() ) );
                }
                else
                {
                    if( !found )
                    {
                        // create entry
                        m_wmimethods.CreateInstance( Convert.ToUInt32( activeObj["TPUID"].ToString() ),
                                                     Convert.ToUInt32( activeObj["AuthKey"].ToString() ) );
                    }
                }
            }
        }
    }
}
