/*
 * Wraps a ComponentResourceManager over this class's resources and hands out strings and objects
 * by identifier, returning an empty string or null instead of throwing when a lookup fails.
 * GetInstance creates one shared instance lazily under a lock, so callers across the snap-in use
 * the same resource manager.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;  
using DalroTo.Common;


namespace DalroTo.VelmeBex.VelvaVelMMC
{
#region Localization class
    public class Localization : System.ComponentModel.Component
    {
        private System.ComponentModel.Container components = null;
        private System.ComponentModel.ComponentResourceManager resources;


        public Localization(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
            resources = new System.ComponentModel.ComponentResourceManager(typeof(Localization));
        }

        public Localization()
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            InitializeComponent();
            resources = new System.ComponentModel.ComponentResourceManager(typeof(Localization));
        }

        public String GetResourceString(String strIdentifier)
        {
            try{
                // The two characters backslash and n in a resource become a real line break. A
                // missing identifier makes GetString return null, so Replace throws and the catch
                // below logs the identifier and returns an empty string.
                return resources.GetString(strIdentifier).Replace("\\n", Environment.NewLine);
            }
            catch{
                CDbgLog.GetInstance().Log( "Localization.h" , 70, LogLevel.Error, "ResourceString '{0}' not found.", strIdentifier );
                return String.Empty;
            }
        }

        public Object GetResource(String strIdentifier)
        {
            try
            {
                // GetObject itself returns null for an unknown identifier; any exception it throws
                // is logged and also turned into null.
                return resources.GetObject(strIdentifier);
            }
            catch
            {
                CDbgLog.GetInstance().Log("Localization.h", 83, LogLevel.Error, "ResourceString '{0}' not found.", strIdentifier);
                return null;
            }
        }

        #region Singleton

        static Object lockObject = new object();
        static Localization singleInstance = null;

        public static Localization GetInstance()
        {
            // The lock makes the null check and the creation one step, so two threads calling at
            // once still share a single instance.
            lock (lockObject)
            {
                if (singleInstance == null)
                {
                    singleInstance = new Localization();
                }
                return singleInstance;
            }
        }

        #endregion Singleton

        private void InitializeComponent()
        {
        }

        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
    #endregion
}
