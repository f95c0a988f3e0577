/*
 * Sets up .NET Remoting IPC channels for the current process. PublishRemotableObject exposes an
 * EVTERIARegisterNET on a server port named from the process id. ConnectRemoteObject returns a
 * proxy to an ITPSnapInExtNET at a port named from the process id and a guid. Each public method
 * first looks up an existing channel by its default name and registers a new one only when none is
 * found, so repeated calls reuse it. The two static channel fields are overwritten by every
 * lookup. ShutDown unregisters every channel in the process.
 */
using DalroTo.Common.Logging;
using DalroTo.VelmeBex.INC;
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

using System.Runtime.Versioning;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace DalroTo.VelmeBex
{
	public class RemotingManager
	{
		static private IpcServerChannel _ipcServerChannel;
		static private IpcClientChannel _ipcClientChannel;

		private RemotingManager() { }

		static private IpcServerChannel RegisterIpcServerChannel(bool exclusiveAddressUse, bool secureSecurity)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 40, "Entered RemotingManager::RegisterIpcServerChannel()");
			IDictionary properties = new Hashtable();
			// The port name embeds the process id: for process 4120 it becomes "LORLATIA-4120".
			properties["portName"] = string.Format("LORLATIA-{0}", Process.GetCurrentProcess().Id);
			properties["exclusiveAddressUse"] = exclusiveAddressUse;
			_ipcServerChannel = new IpcServerChannel(properties, null);
			// The second flag is passed to RegisterChannel as its ensureSecurity argument.
			ChannelServices.RegisterChannel(_ipcServerChannel, secureSecurity);
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 49, "Returning RemotingManager::RegisterIpcServerChannel()");
			return _ipcServerChannel;
		}

		static private IpcClientChannel RegisterIpcClientChannel(bool exclusiveAddressUse, bool ensureSecurity)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 59, "Entered RemotingManager::RegisterIpcClientChannel()");
			IDictionary properties = new Hashtable();
			// The client port name combines the process id with a fixed guid string, so it never
			// collides with the server port name.
			properties["portName"] = string.Format("LORLATIA-{0}-{1}", Process.GetCurrentProcess().Id, "2F444B72-9A4C-46e9-9407-335A24AFA825");
			properties["exclusiveAddressUse"] = exclusiveAddressUse;
			_ipcClientChannel = new IpcClientChannel(properties, null);
			ChannelServices.RegisterChannel(_ipcClientChannel, ensureSecurity);
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 68, "Returning RemotingManager::RegisterIpcClientChannel()");
			return _ipcClientChannel;
		}

		static public void PublishRemotableObject(EVTERIARegisterNET evteRiaRegisterNET)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 78, "Entered RemotingManager::PublishRemotableObject()");
			// If a server channel already exists, nothing is marshaled, and the object passed on
			// this call is not published.
			_ipcServerChannel = (IpcServerChannel)ChannelServices.GetChannel("ipc server");
			if (null == _ipcServerChannel)
			{
				RegisterIpcServerChannel(false, false);
				RemotingServices.Marshal(evteRiaRegisterNET, "EVTERIARegisterNET");
			}
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 90, "Returning RemotingManager::PublishRemotableObject()");
		}

		static public ITPSnapInExtNET ConnectRemoteObject(string guid)
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 98, "Entered RemotingManager::ConnectRemoteObject()");
			_ipcClientChannel = (IpcClientChannel)ChannelServices.GetChannel("ipc client");
			if (null == _ipcClientChannel)
			{
				RegisterIpcClientChannel(false, false);
			}

			String uri = string.Format("ipc://LORLATIA-{0}-{1}/TPSnapInExtNET", Process.GetCurrentProcess().Id, guid);
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 109, "Returning RemotingManager::ConnectRemoteObject()");
			// Connect only builds a proxy; a missing server shows up as an exception on the first
			// call made through it.
			return(ITPSnapInExtNET) RemotingServices.Connect(typeof(ITPSnapInExtNET), uri);
		}

		static public void ShutDown()
		{
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 118, "Entered RemotingManager::ShutDown()");
			// RegisteredChannels returns an array, so unregistering channels inside the loop does
			// not disturb the iteration.
			IChannel[] channels = ChannelServices.RegisteredChannels;
			int i;
			for (i = 0; i < channels.Length; ++i)
			{
				// The static fields are not cleared, but the next Publish or Connect call finds no
				// channel by name and registers a new one.
				ChannelServices.UnregisterChannel(channels[i]);
			}
			DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "RemotingManager.cpp", 125, "Returning RemotingManager::ShutDown()");
		}
	}
}
