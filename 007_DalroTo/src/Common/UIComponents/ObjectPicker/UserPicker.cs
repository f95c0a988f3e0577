/*
 * Sets up and shows a directory object picker for users. The constructor fills a scope record
 * whose flags depend on single or multiple selection. The first show call passes that record to
 * the base Init, and each call then returns the base ShowPicker result, either as is or reduced to
 * names.
 */
using System;
using System.Runtime.InteropServices;

namespace DalroTo.Common.UIComponents.ObjectPicker
{
	public class UserPicker : ObjectPicker
	{
		protected bool isInitialized;
		protected bool singleSelection;
		protected ObjectPickerTypes.DSOP_SCOPE_INIT_INFO scopeInitInfo;

		public UserPicker([MarshalAs(UnmanagedType.U1)] bool singleSelection)
		{
			isInitialized = false;
			this.singleSelection = singleSelection;

			scopeInitInfo.flType = 1023u;
			scopeInitInfo.flScope = 66u;
			scopeInitInfo.FilterFlags.Uplevel.flBothModes = 3u;
			scopeInitInfo.FilterFlags.flDownlevel = 2147483649u;

			// Multi-selection replaces the scope and both filter values, while flType stays the
			// same in both modes.
			if (!this.singleSelection)
			{
				scopeInitInfo.flScope = 198u;
				scopeInitInfo.FilterFlags.Uplevel.flBothModes = 963u;
				scopeInitInfo.FilterFlags.flDownlevel = 2147483655u;
			}

			scopeInitInfo.cbSize = (uint)Marshal.SizeOf(typeof(ObjectPickerTypes.DSOP_SCOPE_INIT_INFO));
			scopeInitInfo.pwzADsPath = null;
			scopeInitInfo.pwzDcName = null;
			scopeInitInfo.hr = 0;
		}

		public string[] ShowUserPicker(IntPtr parentWindow)
		{
			ADItem[] items = ShowUserPickerAD(parentWindow);

			if (items == null)
				return null;
			else
			{
				int elementsCount = items.Length;
				string[] result = new string[elementsCount];

				for (int i=0; i<items.Length;++i)
					result[i] = items[i].Name;

				return result;
			}
		}

		public ADItem[] ShowUserPickerAD(IntPtr parentWindow)
		{
			// Init runs once per instance, so later edits to scopeInitInfo are ignored; if Init
			// throws, the flag stays false and the next call retries.
			if (!isInitialized)
			{
				Init(scopeInitInfo, singleSelection);
				isInitialized = true;
			}


			return ShowPicker(parentWindow);
		}
	}
}
