/*
 * Keeps one ResourceManager per managed thread in a shared static dictionary, so strings and
 * objects come from whatever resource base name the current thread registered. Initialize must run
 * on a thread before GetString or GetObject return anything there; until then they give an empty
 * string or null. Cleanup releases that thread's manager and drops its entry. Every access to the
 * dictionary takes the same lock, because threads share the map.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using DalroTo.Common.Logging;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace DalroTo.Common.Localization
{
    [ComVisible(false)]
    public class LocalizedResources : IDisposable
    {
        /// <summary>
        /// Keyed by Thread.ManagedThreadId; calling Initialize again on the same thread replaces
        /// that thread's entry.
        /// </summary>
        static protected Dictionary<int, ResourceManager> resources = new Dictionary<int, ResourceManager>();
        /// <summary>
        /// The bool is boxed once at type load, and that one object is the monitor for every access
        /// to resources.
        /// </summary>
        static protected ValueType lockObject = false;


        [return: MarshalAs(UnmanagedType.U1)]
        public static bool
        Initialize(string strResourceFile)
        {
            if (string.IsNullOrEmpty(strResourceFile))
                return false;

            // The manager searches the assembly that called Initialize, so strResourceFile must be
            // the fully qualified base name of resources embedded there.
            Assembly callingAssembly = Assembly.GetCallingAssembly();
            ResourceManager resManager = new ResourceManager(strResourceFile, callingAssembly);
            if (null == resManager)
                return false;

            lock (lockObject)
            {
                resources[Thread.CurrentThread.ManagedThreadId] = resManager;
            }

            return true;
        }

        public static void
        Cleanup()
        {
            ResourceManager resManager;
            lock (lockObject)
            {
                // A thread that never initialized, or has already cleaned up, has nothing to
                // release.
                if (false == resources.TryGetValue(Thread.CurrentThread.ManagedThreadId, out resManager))
                    return;

                resManager.ReleaseAllResources();
                resources.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }

        public static string
        GetString(string strIdentifier)
        {
            if (null == strIdentifier)
                return string.Empty;

            // The lookup below follows the current thread's UI culture, which
            // TPLocal.SetCurrentUICulture can set beforehand.
            ResourceManager resManager = GetResourceStream();
            if (null == resManager)
                return string.Empty;

            // An identifier that is not in the resources yields null from
            // ResourceManager.GetString, so Replace throws and the catch turns it into a logged
            // error and an empty string.
            try
            {
                // Resource text stores line breaks as a backslash followed by n; "A\nB" comes back
                // as A, the platform newline, then B.
                return resManager.GetString(strIdentifier).Replace("\\n", Environment.NewLine);
            }
            catch (Exception e)
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "LocalizedResources.cpp", 81, "Loading string resource '{0}' failed with error '{1}'.", strIdentifier, e.Message);
            }

            return string.Empty;
        }

        public static object
        GetObject(string strIdentifier)
        {
            if (null == strIdentifier)
                return null;

            ResourceManager resManager = GetResourceStream();
            if (null == resManager)
                return null;

            try
            {
                // Unlike GetString, the stored object is returned as it is, with no text
                // processing.
                return resManager.GetObject(strIdentifier);
            }
            catch (Exception e)
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "LocalizedResources.cpp", 106, "Loading resource '{0}' failed with error '{1}'.", strIdentifier, e.Message);
            }

            return null;
        }


        protected LocalizedResources()
        {
        }
        private void r()
        {
        }

        /// <summary>
        /// Returns the calling thread's manager, or null when it has none. The lookup happens under
        /// the lock, but the manager is used after the lock is released.
        /// </summary>
        protected static ResourceManager
        GetResourceStream()
        {
            ResourceManager resManager;
            lock (lockObject)
            {
                if (false == resources.TryGetValue(Thread.CurrentThread.ManagedThreadId, out resManager))
                    return null;
            }

            return resManager;
        }


        protected virtual void
        Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
        }

        public void
        Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
