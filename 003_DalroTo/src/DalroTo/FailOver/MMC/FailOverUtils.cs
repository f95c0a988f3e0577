/*
 * Converts WMI group instances into failover or load-balanced data entities and writes them back,
 * along with the stored mode setting. RetrieveData reads the mode from the global extension class
 * and fills only the list that matches that mode. PushData writes the mode, deletes every group
 * instance it found, then creates one instance for each entity in the list that matches the mode.
 * The extension methods copy Name and Clients between the two entity types, and WmiClassConstants
 * holds the WMI property names that both paths use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Reflection;
using config = DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.FailOver.MMC.Data;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.FailOver.MMC
{
    /// <summary>
    /// WMI property names, used as indexer keys and GetValue/SetValue names against the group and
    /// settings classes.
    /// </summary>
    public static class WmiClassConstants
    {
        public static readonly string GROUPS_NAME = "Name";
        public static readonly string GROUPS_MEMBERS = "Members";

        public static readonly string SETTINGS_MODE = "HA3Mode";
        public static readonly string SETTINGS_GP_MODE = "isgp_HA3Mode";
        public static readonly string SETTINGS_GP_GROUPS = "isgp_HA3Groups";
	}

	/// <summary>
	/// Some tools used to handle some of the fancy stuff in one place
	/// </summary>
	public static class FailOverUtils
	{
		/// <summary>
		/// Takes the first member of T whose name matches and returns the text of its
		/// DisplayNameAttribute, or an empty string when that member carries no such attribute.
		/// </summary>
		public static string GetDisplayName<T>(this string memberName)
		{
			Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "GetDisplayName");

			var attr = typeof(T).GetMember(memberName).FirstOrDefault().GetCustomAttribute(typeof(System.ComponentModel.DisplayNameAttribute)) as System.ComponentModel.DisplayNameAttribute;

			if (attr != null)
			{
				return attr.DisplayName;
			}

			Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "GetDisplayName");
			return string.Empty;
		}

		/// <summary>
		/// Name and Members are read with `as string`, so a property that is not a string becomes
		/// null instead of throwing.
		/// </summary>
		public static FailOverDataEntity CreateFailOverDataEntity(ManagementObject mObj)
		{
			Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "CreateFailOverDataEntity");

			var name = mObj.GetPropertyValue(WmiClassConstants.GROUPS_NAME) as string;
			var members = mObj.GetPropertyValue(WmiClassConstants.GROUPS_MEMBERS) as string;
			var failOverEntity = new FailOverDataEntity(name)
				{
					Clients = members,
				};

			Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "CreateFailOverDataEntity");

			return failOverEntity;
		}

		/// <summary>
		/// Copies the same Name and Clients values into a new FailOverDataEntity; no other fields
		/// are carried over.
		/// </summary>
		public static FailOverDataEntity ToFailOverDataEntity(this LoadBalancedDataEntity loadDataEntity)
		{
			return new FailOverDataEntity(loadDataEntity.Name)
				{
					Clients = loadDataEntity.Clients
				};
		}

		/// <summary>
		/// Mirrors CreateFailOverDataEntity and reads the same two properties, so a group instance
		/// can become either entity type.
		/// </summary>
		public static LoadBalancedDataEntity CreateLoadBalancedDataEntity(ManagementObject mObj)
		{
			Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "CreateLoadBalancedDataEntity");

			var name = mObj.GetPropertyValue(WmiClassConstants.GROUPS_NAME) as string;
			var members = mObj.GetPropertyValue(WmiClassConstants.GROUPS_MEMBERS) as string;
			var loadDateEntity = new LoadBalancedDataEntity(name)
				{
					Clients = members,
				};

			Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "CreateLoadBalancedDataEntity");

			return loadDateEntity;
		}

		/// <summary>
		/// Reverse of ToFailOverDataEntity, copying only Name and Clients.
		/// </summary>
		public static LoadBalancedDataEntity ToLoadBalancedDataEntity(this FailOverDataEntity failDataEntity)
		{
			return new LoadBalancedDataEntity(failDataEntity.Name)
				{
					Clients = failDataEntity.Clients
				};
		}

        /// <summary>
        /// Only the list for the stored mode is assigned, and the other list keeps whatever
        /// RootDataEntity sets by default.
        /// </summary>
        public static RootDataEntity RetrieveData(WmiDataSource wmiSource)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "RetrieveData");

            var rootData = new RootDataEntity();

            // With no source, an empty RootDataEntity is returned instead of null.
            if (wmiSource == null)
            {
                Log.Err("No wmiSource was given", "RetrieveData");

                Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "RetrieveData");
                return rootData;
            }

            // The stored number is cast straight to EntityDataType, so PushData's 0 or 1 comes
            // back as the enum member with that number.
            var retrievedMode = (config.EntityDataType)wmiSource.GetValue(WmiClassConstants.SETTINGS_MODE, ClassType.DalroToServerGlobalExtension);
            // This query runs outside the try, so a failure here reaches the caller rather than
            // being logged.
            var retrievedGroups = wmiSource.QueryInstances(ClassType.HighAvailability3Groups, string.Empty, string.Empty);

            // If building an entity throws, the error is logged and the partly filled list is
            // still returned.
            try
            {
                switch (retrievedMode)
                {
                    case config.EntityDataType.LoadBalanced:
                        rootData.LoadBalancedList = new Collection<LoadBalancedDataEntity>();
                        foreach (var mObj in retrievedGroups)
                        {
                            rootData.LoadBalancedList.Add(CreateLoadBalancedDataEntity(mObj));
                        }
                        break;
                    case config.EntityDataType.FailOver:
                    // Any mode other than LoadBalanced, including numbers with no enum member,
                    // falls through to the failover list.
                    default:

                        rootData.FailOverList = new Collection<FailOverDataEntity>();

                        foreach (var mObj in retrievedGroups)
                        {
                            rootData.FailOverList.Add(CreateFailOverDataEntity(mObj));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Err(ex);
            }

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "RetrieveData");

            return rootData;
        }

        /// <summary>
        /// Writes the mode, then replaces every stored group with the list matching that mode.
        /// Returns false when no source is given or the group update fails; mode failures are logged
        /// and still return true.
        /// </summary>
        public static bool PushData(WmiDataSource wmiSource, DalroTo.MMC.CoreUI.Tools.Tuple<config.EntityDataType, RootDataEntity> dataTuple)
        {
            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...Begin", "PushData");

            if (wmiSource == null)
            {
                Log.Err("No wmiSource was given", "PushData");

                Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "PushData");

                return false;
            }

            // The tuple's First is the mode to write and Second holds both entity lists.
            var rootEntity = dataTuple.Second;
            var dataMode = dataTuple.First;

            // The existing groups are captured before anything is written, and this snapshot is
            // what gets deleted below.
            var retrievedGroups = wmiSource.QueryInstances(ClassType.HighAvailability3Groups, string.Empty, string.Empty);
            List<HADataEntity> newGroups;

            switch (dataMode)
            {
                case config.EntityDataType.LoadBalanced:

                    try
                    {
                        // A failure to write the mode is only logged, and the groups are still
                        // replaced.
                        wmiSource.SetValue(WmiClassConstants.SETTINGS_MODE, (uint)0, true, ClassType.DalroToServerGlobalExtension);
                    }
                    catch (Exception ex)
                    {
                        Log.Err(ex, "Setting LoadBalanced mode via WMI failed", "PushData");
                    }
                    // Only the load-balanced list is pushed in this mode, and FailOverList is
                    // ignored.
                    newGroups = new List<HADataEntity>(rootEntity.LoadBalancedList.Cast<HADataEntity>());
                    break;
                case config.EntityDataType.FailOver:
                default:
                    try
                    {
                        // FailOver and any other mode are stored as 1.
                        wmiSource.SetValue(WmiClassConstants.SETTINGS_MODE, (uint)1, true, ClassType.DalroToServerGlobalExtension);
                    }
                    catch (Exception ex)
                    {
                        Log.Err(ex, "Setting FailOver mode via WMI failed", "PushData");
                    }
                    newGroups = new List<HADataEntity>(rootEntity.FailOverList.Cast<HADataEntity>());
                    break;
            }

            // Deletion and creation share one try, so an exception partway leaves the groups
            // deleted or created so far in place and returns false.
            try
            {
                //remove all
                foreach (var retrievedGroup in retrievedGroups)
                {
                    retrievedGroup.Delete();
                }

                //create news
                foreach (var group in newGroups)
                {
                    var mObj = wmiSource.CreateInstance(ClassType.HighAvailability3Groups);
                    // A null from CreateInstance skips that group without any error or a false
                    // result.
                    if (mObj != null)
                    {
                        mObj[WmiClassConstants.GROUPS_NAME] = group.Name;
                        mObj[WmiClassConstants.GROUPS_MEMBERS] = group.Clients;
                        // UpdateOrCreate writes the instance whether or not one with the same key
                        // already exists.
                        mObj.Put(new PutOptions { Type = System.Management.PutType.UpdateOrCreate });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Err(ex, "Setting groups via WMI failed", "PushData");

                Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "PushData");

                return false;
            }

            Log.Trace(MethodBase.GetCurrentMethod().Name + " ...End", "PushData");

            return true;
        }
    }
}
