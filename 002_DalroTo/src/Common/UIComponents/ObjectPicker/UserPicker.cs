/*
 * Shows a directory user picker dialog for one or many selections, built on the ObjectPicker base
 * class. The constructor fills a scope-init struct whose scope and filter values depend on the
 * selection mode. ShowUserPickerAD passes that struct to Init on the first call only, then calls
 * ShowPicker. ShowUserPicker reduces the picked items to their names.
 */
using System;

namespace DalroTo.Common.UIComponents.ObjectPicker
{
	public class UserPicker : ObjectPicker
    {
        /// <summary>
        /// Set after the first Init call so that later calls skip it.
        /// </summary>
        protected bool isInitialized;
        protected bool singleSelection;

        protected ObjectPickerTypes.DSOP_SCOPE_INIT_INFO scopeInitInfo;

        public UserPicker(bool singleSelection)
        {
            isInitialized = false;
            this.singleSelection = singleSelection;
            scopeInitInfo.flType = 0x3FF; // all types
            scopeInitInfo.flScope = 0x42;
            scopeInitInfo.FilterFlags.Uplevel.flBothModes = 0x00000003;
            scopeInitInfo.FilterFlags.flDownlevel = 0x80000001;
            // Multiple selection replaces the scope and both filter values set just above, while
            // flType stays the same.
            if (!singleSelection)
            {
                scopeInitInfo.flScope = 0xC6;
                scopeInitInfo.FilterFlags.Uplevel.flBothModes = 0x3C3;
                scopeInitInfo.FilterFlags.flDownlevel      = 0x80000007;
            }
            // This stores the struct's marshaled (unmanaged) size, not its managed size.
            scopeInitInfo.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO));
            scopeInitInfo.pwzADsPath = null;
            scopeInitInfo.pwzDcName = null;
            scopeInitInfo.hr = 0;
        }

		public string[] ShowUserPicker(IntPtr parentWindow)
        {
            ObjectPicker.ADItem[] picked = ShowUserPickerAD(parentWindow);
            // A null result stays null and is not turned into an empty array.
            if (picked == null)
                return null;

            int numUsers = picked.Length;
            string[] users = new string[numUsers];

            for (int i = 0; i < picked.Length; i++)
                users[i] = picked[i].Name;

            return users;
        }

        public ADItem[] ShowUserPickerAD(IntPtr parentWindow)
        {
            // Changes to scopeInitInfo or singleSelection after the first show have no effect,
            // because Init does not run again.
            if (!this.isInitialized)
            {
                this.Init(scopeInitInfo, singleSelection);
                this.isInitialized = true;
            }
            return ShowPicker(parentWindow); 
        }
    }
}
