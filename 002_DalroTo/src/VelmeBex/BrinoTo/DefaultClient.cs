/*
 * Holds one Connection Service session as an IClient, filled once from a WMI session object and
 * then kept in memory; setters change only this copy. The constructor converts TPUID, key and
 * address, and turns the DMTF begin and end times into UTC. It also folds the four Is* booleans
 * into the ClientStatus bit field.
 */
using System;
using System.Management;

namespace Dalroto.VelmeBex.BrinoTo
{
    /// <summary>
    /// Actual ClientStatus definition (CS is client status):
    /// g_csValid = 1;
    /// g_csConnected = 2;
    /// g_csLocked = 4;
    /// g_csThinClient = 8;
    /// </summary>
    public class DefaultClient : IClient
    {
        public DefaultClient(ManagementObject source)
        {
            // A null source leaves every field at its default: TPUID 0, null strings, DateTime
            // tick 0 and no flags.
            if (source != null)
            {
                m_tpuid = Convert.ToUInt32(source["TPUID"]);
                m_authid = Convert.ToString(source["AuthKey"]);
                // Convert.ToString of a null property gives an empty string, not null.
                // BindingSourceClient.Address maps that empty string to null.
                m_address = Convert.ToString(source["ClientAddress"]);

                string begin = (string)source["Begin"];
                string end = (string)source["ConnEnd"];

                if (begin != null)
                {
                    // ManagementDateTimeConverter returns local time for the DMTF string, and
                    // ToUniversalTime then stores it as UTC.
                    DateTime tmp = ManagementDateTimeConverter.ToDateTime(begin);
                    m_connStart = tmp;
                    tmp = m_connStart.ToUniversalTime();
                    m_connStart = tmp;
                }
                else
                {
                    // A missing time is stored as DateTime.MinValue, which is tick 0.
                    DateTime ds = new DateTime(0);
                    m_connStart = ds;
                }
                if (end != null)
                {
                    DateTime tmp = ManagementDateTimeConverter.ToDateTime(end);
                    m_connEnd = tmp;
                    tmp = m_connEnd.ToUniversalTime();
                    m_connEnd = tmp;
                }
                else
                {
                    DateTime ds = new DateTime(0);
                    m_connEnd = ds;
                }

                // Flags are ORed in one by one, so any combination of the four can be set. For
                // example, IsValid and IsLocked true give Valid|Locked.
                m_status = 0;

                if (Convert.ToBoolean(source["IsValid"]))
                {
                    m_status |= (short)ClientStatus.Valid;
                }

                if (Convert.ToBoolean(source["IsConnected"]))
                {
                    m_status |= (short)ClientStatus.Connected;
                }

                if (Convert.ToBoolean(source["IsLocked"]))
                {
                    m_status |= (short)ClientStatus.Locked;
                }

                if (Convert.ToBoolean(source["IsThinClient"]))
                {
                    m_status |= (short)ClientStatus.ThinClient;
                }
            }
        }

        public virtual string Address
        {
            get
            {
                return m_address;
            }
            set
            {
                // Empty input is stored as null, and other input is trimmed.
                m_address = string.IsNullOrEmpty(value) ? null : value.Trim();
            }
        }

        public virtual uint TPUID
        {
            get
            {
                return m_tpuid;
            }

            set
            {
                m_tpuid = value;
            }
        }

        public virtual string AuthId
        {
            get
            {
                return m_authid;
            }
            set
            {
                // A value that Convert.ToUInt32 cannot parse, or that is out of range, is rejected
                // by rethrowing before storing, so m_authid keeps its old value. A null value
                // converts to 0 and is stored.
                try
                {
                    Convert.ToUInt32(value);
                }
                catch (Exception e)
                {
                    throw e;
                }
                m_authid = value;
            }
        }

        public virtual DateTime LastConnectionStartTime
        {
            get
            {
                return m_connStart;
            }
            set
            {
                m_connStart = value;
            }
        }

        public virtual DateTime LastConnectionEndTime
        {
            set
            {
                m_connEnd = value;
            }
            get
            {
                return m_connEnd;
            }
        }

        public virtual ClientStatus StatusFlags
        {
            get
            {
                // The short is widened through ushort, so the stored bits are read back without
                // sign extension.
                return (ClientStatus)(ushort)m_status;
            }
            set
            {
                m_status = (short)value;
            }
        }

        private uint m_tpuid;
        private string m_authid;
        private string m_address;
        private DateTime m_connStart;
        private DateTime m_connEnd;
        private short m_status;
    }
}
