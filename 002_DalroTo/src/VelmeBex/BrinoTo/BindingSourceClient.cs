/*
 * Wraps an IClient as a row for MMC data binding: each property carrying BindingSourceColumn
 * passes reads and writes through to the wrapped client. The address is trimmed, the auth id is
 * masked, and the status bit field is split into four bool columns. The two nested comparers order
 * rows by address or by TPUID, ascending or, when built with desc true, descending by swapping
 * their arguments. GetBackingData hands the wrapped object back, so edits made through the wrapper
 * can be passed on.
 */
namespace Dalroto.VelmeBex.BrinoTo
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// data provider for MMC controls
    /// </summary>
    public class BindingSourceClient
    {
        /// <summary>
        /// Orders rows by Address string comparison. A null row, or a null address on either side,
        /// counts as equal and gives 0.
        /// </summary>
        public class ClientAddressComparer : IComparer<BindingSourceClient>
        {
            public ClientAddressComparer([MarshalAs(UnmanagedType.U1)] bool desc)
            {
                this.desc = desc;
            }

            public virtual int Compare(BindingSourceClient a, BindingSourceClient b)
            {
                if (a != null && b != null)
                {
                    // Swapping a and b flips the sign of the result, which gives descending order
                    // without a second comparison path.
                    if (desc)
                    {
                        // swap arguments in query
                        BindingSourceClient swap = a;
                        a = b;
                        b = swap;
                    }

                    // Address returns null for an empty wrapped address, so such rows compare
                    // equal to every other row.
                    if (a.Address != null && b.Address != null)
                    {
                        return a.Address.CompareTo(b.Address);
                    }
                    return 0;
                }
                return 0;
            }
            bool desc;
        }

        /// <summary>
        /// Orders rows by the unsigned TPUID. For example, TPUIDs 3 and 10 give a negative result
        /// ascending and a positive one with desc true. A null row compares equal.
        /// </summary>
        public class ClientTPUIDComparer : IComparer<BindingSourceClient>
        {
            public ClientTPUIDComparer([MarshalAs(UnmanagedType.U1)] bool desc)
            {
                this.desc = desc;
            }

            public virtual int Compare(BindingSourceClient a, BindingSourceClient b)
            {
                if (a != null && b != null)
                {
                    if (desc)
                    {
                        // swap arguments in query
                        BindingSourceClient swap = a;
                        a = b;
                        b = swap;
                    }
                    uint tmp = a.TPUID;
                    return tmp.CompareTo(b.TPUID);
                }
                return 0;
            }

            bool desc;
        }

		/// <summary>
		/// The wrapper keeps no copy of the values: every getter and setter reads or writes s
		/// directly, so a null s makes every property throw.
		/// </summary>
		public BindingSourceClient( IClient s )
		{
            m_client = s;
		}

        [BindingSourceColumn(ResourceId = "PROPERTY_CLIENT_Address")]
        public string Address
        {
            get
            {
                // Empty addresses become null and others lose surrounding white space. The setter
                // stores value unchanged.
                return string.IsNullOrEmpty(m_client.Address) ? null : m_client.Address.Trim();
            }
            set
            {
                m_client.Address = value;
            }
        }

        [BindingSourceColumn(ResourceId = "PROPERTY_CLIENT_TPUID")]
        public uint TPUID
        {
            get
            {
                return m_client.TPUID;
            }
            set
            {
                m_client.TPUID = value;
            }
        }

        [BindingSourceColumn(ResourceId = "PROPERTY_CLIENT_AuthId")]
        public string AuthId
        {
            get
            {
                // The stored id is never shown. Any value other than null, empty or "0" displays
                // as ten asterisks, and the rest display as "<not set>". Assigning through the
                // setter still writes the real value.
                return m_client.AuthId != "0" && !string.IsNullOrEmpty(m_client.AuthId) ? "**********" : "<not set>";
            }
            set
            {
                m_client.AuthId = value;
            }
        }

        [BindingSourceColumn(ResourceId = "PROPERTY_CLIENT_LastConnectionStartTime")]
        public DateTime LastConnectionStartTime
        {
            get
            {
                return m_client.LastConnectionStartTime;
            }
            set
            {
                m_client.LastConnectionStartTime = value;
            }
        }

        [BindingSourceColumn(ResourceId = "PROPERTY_CLIENT_LastConnectionEndTime")]
        public DateTime LastConnectionEndTime
        {
            get
            {
                return m_client.LastConnectionEndTime;
            }
            set
            {
                m_client.LastConnectionEndTime = value;
            }
        }

        [BindingSourceColumn(ResourceId = "PROPERTY_CLIENT_Valid")]
        public bool Valid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Each bool column tests one bit of StatusFlags, and the other bits do not affect
                // it.
                return (m_client.StatusFlags & ClientStatus.Valid) != 0 ? true : false;
            }
            set
            {
                Flag(value, ClientStatus.Valid);
            }
        }

        [BindingSourceColumn(ResourceId = "PROPERTY_CLIENT_Connected")]
        public bool Connected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (m_client.StatusFlags & ClientStatus.Connected) != 0 ? true : false;
            }
            set
            {
                Flag(value, ClientStatus.Connected);
            }
        }

        [BindingSourceColumn(ResourceId = "PROPERTY_CLIENT_Locked")]
        public bool Locked
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (m_client.StatusFlags & ClientStatus.Locked) != 0 ? true : false;
            }
            set
            {
                Flag(value, ClientStatus.Locked);
            }
        }

        [BindingSourceColumn(ResourceId = "PROPERTY_CLIENT_ThinClient")]
        public bool ThinClient
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (m_client.StatusFlags & ClientStatus.ThinClient) != 0 ? true : false;
            }
            set
            {
                Flag(value, ClientStatus.ThinClient);
            }
        }

        /// <summary>
        /// Gives callers the wrapped IClient itself, so changes made through the wrapper are
        /// visible there.
        /// </summary>
        public IClient GetBackingData()
        {
            return m_client;
        }

        /// <summary>
        /// Sets or clears only the given bit with a read-modify-write of StatusFlags, leaving the
        /// other flags as they were. For example, clearing Locked on Valid|Locked leaves Valid.
        /// </summary>
        private void Flag([MarshalAs(UnmanagedType.U1)] bool set, ClientStatus flag)
        {
            if (set)
            {
                m_client.StatusFlags |= flag;
            }
            else
            {
                m_client.StatusFlags &= ~flag;
            }
        }

        private IClient m_client;
	}
}
