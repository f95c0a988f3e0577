/*
 * Call InitializeAsFirstInstance once at startup and Cleanup at exit. The mutex and channel live
 * in static fields shared per closed type T, and the reference in the field keeps the mutex held
 * while the app runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows;
using JalveTec.Infrastructure.Interfaces;

namespace JalveTec.Infrastructure
{
    /// <summary>
    /// One instance of the app per user: the first holds a named mutex and serves an IPC channel;
    /// a later one hands its arguments to the first (SignalExternalCommandLineArgs on its dispatcher).
    /// </summary>
    public static class SingleInstance<T> where T : Application, ISingleInstanceApp
    {
        private const string Uri = "SingleInstanceApplicationService";
        private static Mutex mutex;
        private static IpcServerChannel channel;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            // The user name is appended, so each user gets a separate mutex and channel: "Shell"
            // for user "u1" gives "Shellu1".
            var id = uniqueName + Environment.UserName;
            mutex = new Mutex(true, id, out bool first);
            if (first)
            {
                channel = new IpcServerChannel(id);
                ChannelServices.RegisterChannel(channel, true);
                RemotingServices.Marshal(new Service(), Uri);
            }
            else
            {
                // A later instance calls the first one through a remoting proxy and then returns
                // false; GetCommandLineArgs includes the executable path as its first element.
                var service = (Service)RemotingServices.Connect(typeof(Service), "ipc://" + id + "/" + Uri);
                service.Signal(Environment.GetCommandLineArgs());
            }
            return first;
        }

        public static void Cleanup()
        {
            if (channel != null)
                ChannelServices.UnregisterChannel(channel);
            mutex?.Close();
            channel = null;
            mutex = null;
        }

        private class Service : MarshalByRefObject
        {
            public void Signal(IList<string> args)
            {
                // The remoting call arrives off the UI thread, so it is queued on the dispatcher;
                // with no current Application the arguments are dropped.
                Application.Current?.Dispatcher.BeginInvoke(new Action(() => ((T)Application.Current).SignalExternalCommandLineArgs(args)));
            }

            /// <summary>
            /// A null lease keeps the served object alive while the process runs; otherwise its
            /// lease could expire and later instances would fail to connect.
            /// </summary>
            public override object InitializeLifetimeService() => null;
        }
    }
}
