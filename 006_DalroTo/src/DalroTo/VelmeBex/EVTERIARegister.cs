using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using DalroTo.Common.Logging;
using DalroTo.VelmeBex.INC;

namespace DalroTo.VelmeBex
{
	/// <summary>
	/// The register of the add-on snap-ins (extensions) and of the computer nodes mounted for them.
	/// Add-ons register over IPC (EVTERIARegisterNET), so the IPC thread and the snap-in's thread
	/// both use it; every list is touched under the register's lock.
	/// </summary>
	[ComVisible(true)]
	public class EVTERIARegister
	{
		private static readonly EVTERIARegister _instance = new EVTERIARegister();

		private readonly object _lock = new object();
		private readonly List<MachineNode> _mountedExtensions = new List<MachineNode>();
		private Dictionary<string, Extension> _registeredExtensions = new Dictionary<string, Extension>();

		/// <summary>
		/// Raised when an add-on registers, and by TriggerNewExtensionRegistered; the form view
		/// rebuilds its list of add-ons.
		/// </summary>
		public static event EventHandler NewExtensionRegistered;

		private EVTERIARegister()
		{
		}

		public static EVTERIARegister Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// The mounted (add-on, computer) pairs, saved in the console file.
		/// </summary>
		public List<MachineNode> MountedExtensions
		{
			get { return _mountedExtensions; }
		}

		/// <summary>
		/// The registered add-ons by their guid.
		/// </summary>
		public Dictionary<string, Extension> RegisteredExtensions
		{
			get { lock (_lock) return _registeredExtensions; }
			set { lock (_lock) _registeredExtensions = value; }
		}

		public void TriggerNewExtensionRegistered()
		{
			EventHandler handler = NewExtensionRegistered;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The icon handle belongs to the caller's icon, so the image is copied at once.
		/// </summary>
		public void RegisterExtension(string name, int singleton, string guid, ulong priority, ulong hIcon, ITPSnapInExt snapInExt)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered EVTERIARegister::RegisterExtension({0})", name);
			Image image = Icon.FromHandle(new IntPtr((long)hIcon)).ToBitmap();
			lock (_lock)
			{
				_registeredExtensions[guid] = new Extension(name, singleton != 0, priority, snapInExt, image);
			}
			TriggerNewExtensionRegistered();
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Leaved EVTERIARegister::RegisterExtension()");
		}

		/// <summary>
		/// Asks the add-on to add its node for the computer ("" is this computer) and keeps the
		/// mounted node; false when the add-on could not be reached or refused.
		/// </summary>
		public bool AddChildNode(string guid, string machine)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered EVTERIARegister::AddChildNode({0}, {1})", guid, machine);
			try
			{
				ulong hNode;
				Extension extension = GetExtension(guid);
				if (extension != null && extension._pSnapInExt != null)
				{
					extension._pSnapInExt.AddMachine(machine, out hNode);
				}
				else
				{
					RemotingManager.ConnectRemoteObject(guid).AddMachine(machine, out hNode);
				}

				lock (_lock)
				{
					_mountedExtensions.Add(new MachineNode(guid, machine, hNode));
				}
				TPSnapIn.TriggerSetModified();
				return true;
			}
			catch (Exception e)
			{
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "Mounting add-on {0} for '{1}' failed: {2}", guid, machine, e.ToString());
				return false;
			}
		}

		public bool IsSingleton(string guid)
		{
			Extension extension = GetExtension(guid);
			return extension != null && extension._singleton;
		}

		public bool IsMounted(string guid)
		{
			lock (_lock)
			{
				return _mountedExtensions.Any(n => n._guid == guid);
			}
		}

		public bool Contains(string guid, string machine)
		{
			lock (_lock)
			{
				return _mountedExtensions.Any(n => n._guid == guid && string.Equals(n._machine, machine, StringComparison.OrdinalIgnoreCase));
			}
		}

		/// <summary>
		/// Called by the add-on when its node is removed: the add-on removes the node, the link of
		/// the add-on is enabled again. An unknown node (as the probe RemoveMachine(null, 0)) is
		/// ignored.
		/// </summary>
		public void RemoveMachine(string guid, ulong hNode)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "Entered EVTERIARegister::RemoveMachine({0}, {1})", guid, hNode);
			MachineNode node;
			lock (_lock)
			{
				node = _mountedExtensions.FirstOrDefault(n => n._guid == guid && n._hNode == hNode);
			}
			if (node == null)
			{
				return;
			}

			try
			{
				Extension extension = GetExtension(guid);
				if (extension != null && extension._pSnapInExt != null)
				{
					extension._pSnapInExt.RemoveMachine(hNode);
				}
				else
				{
					RemotingManager.ConnectRemoteObject(guid).RemoveMachine(hNode);
				}
			}
			catch (Exception e)
			{
				DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "Removing node {0} of add-on {1} failed: {2}", hNode, guid, e.ToString());
			}

			lock (_lock)
			{
				_mountedExtensions.Remove(node);
			}
			TPFormViewContent.TriggerEnabledProperty(guid);
			TPSnapIn.TriggerSetModified();
		}

		private Extension GetExtension(string guid)
		{
			Extension extension;
			lock (_lock)
			{
				return guid != null && _registeredExtensions.TryGetValue(guid, out extension) ? extension : null;
			}
		}
	}
}
