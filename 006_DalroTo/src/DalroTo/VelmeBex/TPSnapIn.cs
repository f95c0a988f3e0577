/*
 * Hosts a management console snap-in. The constructor sets up logging, UI culture, localized
 * resources and the small and large images. OnInitialize creates the root scope node, publishes a
 * remotable register object and subscribes HandleSetModified, but only for the first instance in
 * the process, which is tracked by the static _mounted flag. Any code can call the static
 * TriggerSetModified to mark the console document as changed. OnSaveCustomData writes a versioned
 * binary record of the mounted extensions, and OnLoadCustomData reads that layout back into
 * _persistedExtensions. OnShutdown undoes the first instance's setup so that a later instance can
 * mount again.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;

using System.Diagnostics;

using System.Drawing;

using System.IO;


using System.Windows.Forms;

using Microsoft.ManagementConsole;

using Microsoft.ManagementConsole.Advanced;
 



using DalroTo.Common.Logging;

using DalroTo.Common.Localization;

 



namespace DalroTo.VelmeBex
{
    /// <summary>
    /// The attributes register the snap-in with the console: its identity, about information and
    /// help files taken from files resolved relative to the application base, and the node type it
    /// publishes.
    /// </summary>
    [SnapInSettings("{2F444B72-9A4C-46e9-9407-335A24AFA825}",
                    DisplayName = "DalroTo",
                    Vendor = "DalroTo GmbH")]

    [SnapInAbout("LorlaTia.dll",
                 ApplicationBaseRelative = true,
                 IconId = 101,
                 LargeFolderBitmapId = 108,
                 SmallFolderBitmapId = 109,
                 SmallFolderSelectedBitmapId = 109,
                 FolderBitmapsColorMask = ((uint)0xff00ff)
    )]

    [SnapInHelpTopic("LorlaTia.chm", ApplicationBaseRelative = true)]

    [SnapInLinkedHelpTopic("LorlaTia.chm", ApplicationBaseRelative = true)]

    [PublishesNodeType("{53F21A59-11E5-4ee3-8ED2-3D4337FC854A}", Description = "DalroTo Root Node")]


    public class TPSnapIn : SnapIn, IDisposable
    {
        /// <summary>
        /// Only the explicit path, with disposing true, runs destruct. The class declares no
        /// finalizer, so the false path does nothing here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destruct();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Parameterless delegate type for the static SetModified event.
        /// </summary>
        private delegate void SetModifiedEventHandler();




        /// <summary>
        /// Public, and only appended to here, by OnLoadCustomData, with one MachineNode per
        /// persisted record.
        /// </summary>
        public List<MachineNode> _persistedExtensions;

        /// <summary>
        /// Static, so every snap-in instance in the process shares it. It is true from the first
        /// OnInitialize until that instance's OnShutdown, which keeps later instances from creating
        /// another root node, publishing another remotable object or subscribing again.
        /// </summary>
        private static bool _mounted = false;

        /// <summary>
        /// Static so that the static TriggerSetModified can reach the instance that subscribed
        /// HandleSetModified.
        /// </summary>
        private static event SetModifiedEventHandler SetModified;


        /// <summary>
        /// Per instance and true only for the instance that set _mounted; it gates the
        /// initialization wizard and the shutdown cleanup.
        /// </summary>
        private bool _firstInstance;



        public TPSnapIn()
        {
            DbgLog.GetInstance().Initialize();

            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 66, "Entered TPSnapIn::CTOR()");
            // The UI culture is set before the resource lookups below, which depend on the current
            // UI culture.
            TPLocal.SetCurrentUICulture(false);

            ComponentResourceManager l_resourcemanager = new ComponentResourceManager(typeof(TPFormViewContent));
            l_resourcemanager.GetObject("imageList1.ImageStream");
            l_resourcemanager.ReleaseAllResources();

            // The images and all status titles come from LocalizedResources, so a failed
            // initialization aborts construction with an exception.
            if (!LocalizedResources.Initialize("DalroTo.VelmeBex.TPSnapInRes"))
            {
                throw new Exception("Localization failed!");
            }

            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 82, "Entered TPSnapIn::CTOR()");

            _persistedExtensions = new List<MachineNode>();

            // Add the SnapInImages we have to the set
            Color l_transColor;
            // Magenta pixels are treated as transparent when the images go into the console's
            // image lists.
            l_transColor = Color.Magenta;
            SmallImages.Add((Image)LocalizedResources.GetObject("dalroto_2015_16x16"), l_transColor);

            l_transColor = Color.Magenta;
            LargeImages.Add((Image)LocalizedResources.GetObject("dalroto_2015_32x32"), l_transColor);

            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 108, "Leaved TPSnapIn::CTOR()");
        }




        private void destruct()
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 116, "Entered TPSnapIn::~CTOR()");
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 117, "Leaved TPSnapIn::~CTOR()");
        }




        /// <summary>
        /// Does nothing while no handler is subscribed, that is, before the first OnInitialize or
        /// after the mounting instance's OnShutdown.
        /// </summary>
        public static void TriggerSetModified()
        {
            RaiseSetModified();
        }


        private static void RaiseSetModified()
        {
            // Copying the event to a local first means an unsubscribe between the null check and
            // the call cannot leave a null delegate being invoked.
            SetModifiedEventHandler l_handler = SetModified;
            if (l_handler != null)
            {
                l_handler();
            }
        }




        protected override void OnInitialize()
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 125, "Entered TPSnapIn::OnInitialize()");

            // Later instances skip all of this while _mounted stays true.
            if (!_mounted)
            {
                _mounted = true;
                _firstInstance = true;

                RootNode = new TPScopeNode();

                //remoting interface to access snapin directly from extension snapins
                RemotingManager.PublishRemotableObject(new EVTERIARegisterNET());
            


                // Subscribing here and unsubscribing in OnShutdown under the same first-instance
                // condition keeps one handler attached.
                SetModified += HandleSetModified;
            }

            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 152, "Leaved TPSnapIn::OnInitialize()");
        }





        protected override bool OnShowInitializationWizard()
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 160, "Entered TPSnapIn::OnShowInitializationWizard()");

            // The wizard is requested only by the instance that mounted.
            if (_firstInstance)
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        /// <summary>
        /// Reads the layout written by OnSaveCustomData: a UInt32 revision that must be 1, an Int32
        /// count, and then for each extension an Int32 length followed by that many bytes. For
        /// example, revision 1, count 2 and lengths 10 and 4 consume 4+4+(4+10)+(4+4) = 30 bytes
        /// and add two MachineNodes.
        /// </summary>
        protected override void OnLoadCustomData(AsyncStatus status, byte[] persistenceData)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 179, "Entered TPSnapIn::OnLoadCustomData()");

            status.Title = LocalizedResources.GetString("TPSNAPIN_ONLOAD_STATUS");

            // Check whether data were successfully saved before
            if ((persistenceData != null) && (0 < persistenceData.Length))
            {
                // If the stream ends while a length is being read, ReadInt32 throws
                // EndOfStreamException, which is caught and logged below. Nodes added before the
                // failure stay in _persistedExtensions.
                try
                {
                    // Now load extension data
                    BinaryReader l_reader = new BinaryReader(new MemoryStream(persistenceData), System.Text.Encoding.Unicode);

                    // Get & check revision
                    uint l_revisionOfCustomDataFormat = l_reader.ReadUInt32();
                    // Any other revision stops loading with nothing added.
                    if (l_revisionOfCustomDataFormat != 1)
                    {
                        DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPSnapIn.cpp", 198, "Retrieved stream with unsupported revision {0}.", l_revisionOfCustomDataFormat);
                        return;
                    }
                    else
                    {
                        // Read amount of extensions serialized in binary stream
                        int l_amountOfExtensions = l_reader.ReadInt32();

                        // A zero or negative count means there is nothing to restore.
                        if (l_amountOfExtensions <= 0)
                        {
                            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 206, "No extensions serialized {0}.", l_amountOfExtensions);
                            return;
                        }
                        else
                        {
                            // Loop over amount of extensions
                            for (int i = 0; i < l_amountOfExtensions; i++)
                            {
                                // Read persisted data for each extension
                                int l_iDataSize = l_reader.ReadInt32();
                                // ReadBytes returns fewer bytes than requested, rather than
                                // throwing, when the stream ends early.
                                byte[] l_persistData = l_reader.ReadBytes(l_iDataSize);
                                _persistedExtensions.Add(new MachineNode(l_persistData));
                            }

                            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 217, "Loaded {0} extensions from MSC", l_amountOfExtensions);
                        }
                    }
                }
                catch (Exception e)
                {
                    DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPSnapIn.cpp", 221, "Exception while reading data '{0}'.", e.Message);
                }

                // The status is completed both after a successful read and after a caught
                // exception.
                status.Complete(string.Empty, true);
            }
            else
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPSnapIn.cpp", 185, "Retrieved invalid persistence data.");
            }
        }





        /// <summary>
        /// Writes revision 1, then the count of mounted extensions in EVTERIARegister, then each
        /// node's byte length and bytes, in the order OnLoadCustomData reads them. With no mounted
        /// extensions the written payload is just the revision and a zero count, which is eight
        /// bytes.
        /// </summary>
        protected override byte[] OnSaveCustomData(SyncStatus status)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 247, "Entered TPSnapIn::OnSaveCustomData()");
            status.Title = LocalizedResources.GetString("TPSNAPIN_ONSAVE_STATUS");

            try
            {
                // Create memory stream which will hold persistence data
                MemoryStream l_ms = new MemoryStream();

                BinaryWriter l_writer = new BinaryWriter(l_ms, System.Text.Encoding.Unicode);

                //revision of custom data format
                uint l_revisionOfCustomDataFormat = 1;
                // Write format
                l_writer.Write(l_revisionOfCustomDataFormat);

                //persist extensions
                l_writer.Write(EVTERIARegister.Instance.MountedExtensions.Count);
                foreach (MachineNode l_node in EVTERIARegister.Instance.MountedExtensions)
                {
                    byte[] l_pNodeData = l_node.ToByteArray();
                    l_writer.Write(l_pNodeData.Length);
                    l_writer.Write(l_pNodeData);
                }

                l_writer.Flush();

                byte[] l_buffer = l_ms.GetBuffer();

                DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 273, "Saving {0} bytes in MSC", l_buffer.Length);

                // Return stream buffer

                status.Complete(string.Empty, true);

                return l_buffer;
            }
            catch (Exception e)
            {
                DbgLog.GetInstance().Log(DbgLog.LogLevel.Error, "TPSnapIn.cpp", 280, "Exception while writing data '{0}'.", e.Message);
            }

            // Reached only after an exception was caught, so null is returned once the status is
            // completed.
            status.Complete(string.Empty, true);

            // Failed
            return null;
        }




        /// <summary>
        /// Only the mounting instance tears down. Clearing _mounted lets a later instance mount,
        /// unsubscribing stops TriggerSetModified from reaching this instance, and both extension
        /// lists in the register singleton are emptied.
        /// </summary>
        protected override void OnShutdown(AsyncStatus status)
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 330, "Entered TPSnapIn::OnShutdown()");
            status.Title = LocalizedResources.GetString("TPSNAPIN_ONSHUT_STATUS");

            if (_firstInstance)
            {
                _mounted = false;

                SetModified -= HandleSetModified;

                EVTERIARegister.Instance.MountedExtensions.Clear();
                EVTERIARegister.Instance.RegisteredExtensions.Clear();
            }

            status.Complete(string.Empty, true);

            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 347, "Leaved TPSnapIn::OnShutdown()");
        }

        protected virtual void DomainUnloadEventHandler(object sender, EventArgs e)
        {

            // The sender must be an AppDomain, or this cast throws InvalidCastException.
            AppDomain l_appDomain = (AppDomain)sender;

            Debug.WriteLine(string.Format("Unloading appDomain: {0}, Id: {1}.", l_appDomain.FriendlyName, l_appDomain.Id));
        }



        private void HandleSetModified()
        {
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 355, "Entered TPSnapIn::HandleSetModified()");
            // Marks the snap-in as having unsaved changes, so the console treats its document as
            // modified.
            IsModified = true;
            DbgLog.GetInstance().Log(DbgLog.LogLevel.Trace, "TPSnapIn.cpp", 359, "Leaved TPSnapIn::HandleSetModified()");
        }
    }
}
