/*
 * Builds a directory object picker scope for users, choosing different scope and filter flag
 * values for single or multiple selection, and shows it through the base ObjectPicker. The scope
 * is filled in once by the constructor. The first ShowUserPickerAD call passes it to the base
 * Init, and later calls skip that step. ShowUserPicker reduces the returned ADItem array to names.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using DalroTo.Common.Native;
using DalroTo.Common.UIComponents.ObjectPicker;

namespace DalroTo.Common.UIComponents.ObjectPicker
{
    [ComVisible(false)]
    public class UserPicker : ObjectPicker
    {
        /// <summary>
        /// Ensures Init runs once per instance, on the first show.
        /// </summary>
        protected bool isInitialized;

        protected bool singleSelection;

        protected ObjectPickerTypes.DSOP_SCOPE_INIT_INFO scopeInitInfo;

        /// <summary>
        /// The single-selection flag values are set first and then overwritten for multiple
        /// selection; cbSize comes from the marshaled size of the structure.
        /// </summary>
        public UserPicker([MarshalAs(UnmanagedType.U1)] bool singleSelection)
        {
            isInitialized = false;
            this.singleSelection = singleSelection;
            scopeInitInfo.flType = 1023u;
            scopeInitInfo.flScope = 66u;
            scopeInitInfo.FilterFlags.Uplevel.flBothModes = 3u;
            scopeInitInfo.FilterFlags.flDownlevel =  2147483649u;
            if (!singleSelection)
            {
                // Multiple selection replaces only the scope and the two filter values; flType is
                // kept.
                scopeInitInfo.flScope = 198u;
                scopeInitInfo.FilterFlags.Uplevel.flBothModes = 963u;
                scopeInitInfo.FilterFlags.flDownlevel = 2147483655u;
            }
            scopeInitInfo.cbSize = (uint)Marshal.SizeOf(typeof(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO));
            scopeInitInfo.pwzADsPath = null;
            scopeInitInfo.pwzDcName = null;
            scopeInitInfo.hr = 0;
        }

        /// <summary>
        /// ShowUserPicker
        /// </summary>
        /// <param name="parentWindow">handle to the parent window</param>
        /// <returns>selected user names</returns>
        public string[] ShowUserPicker(IntPtr parentWindow)
        {
            ADItem[] ADItems = ShowUserPickerAD(parentWindow);

            // A null result stays null, while an empty array gives an empty name array.
            if (ADItems == null)
            {
                return null;
            }

            int count = ADItems.Length;
            string[] userNames = new string[count];

            for (int index = 0; index < count; ++index)
            {
                userNames[index] = ADItems[index].Name;
            }
            return userNames;
        }

        /// <summary>
        /// ShowUserPickerAD
        /// </summary>
        /// <param name="parentWindow">handle to the parent window</param>
        /// <returns>selected ActiveDirectory objects</returns>
        public ADItem[] ShowUserPickerAD(IntPtr parentWindow)
        {
            // Changes made to scopeInitInfo after the first show never reach Init.
            if (!isInitialized)
            {
                Init(scopeInitInfo, singleSelection);
                isInitialized = true;
            }

            return ShowPicker(parentWindow);
        }
    }
}
