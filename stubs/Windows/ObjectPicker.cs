// Stand-in for the Windows AD object picker (CLSID_DsObjectPicker, IDsObjectPicker): a dialog
// listing the computers and groups of the Active Directory stand-in, with single or multiple choice
// as DSOP_INIT_INFO.flOptions asks. InvokeDialog returns an IDataObject whose GetData gives an
// HGLOBAL DS_SELECTION_LIST, or S_FALSE on cancel.
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using IDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using View = System.Windows.Forms.View;

namespace DalroTo.StandIn
{
	[ComImport, Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDsObjectPicker
	{
		[PreserveSig] int Initialize(IntPtr initInfo);
		[PreserveSig] int InvokeDialog(IntPtr parentWindow, out IDataObject selections);
	}

	[ComVisible(true), ClassInterface(ClassInterfaceType.None)]
	public sealed class ObjectPicker : IDsObjectPicker
	{
		const uint Multiselect = 1;
		static string[] nextChoice;
		bool multiselect;

		/// <summary>A test's own call: the next picker returns these objects (by name) instead of asking.</summary>
		public static void Choose(params string[] names) { nextChoice = names; }

		[StructLayout(LayoutKind.Sequential)]
		struct InitInfo
		{
			public uint cbSize;
			public IntPtr pwzTargetComputer;
			public uint cDsScopeInfos;
			public IntPtr aDsScopeInfos;
			public uint flOptions;
			public uint cAttributesToFetch;
			public IntPtr apwzAttributeNames;
		}

		public int Initialize(IntPtr initInfo)
		{
			// Only the multiselect bit of flOptions is read here. The target computer, the scope
			// list and the attributes to fetch are ignored, so cFetchedAttributes stays 0, whereas
			// the Windows picker filters by its scopes and returns the attributes asked for.
			multiselect = (((InitInfo)Marshal.PtrToStructure(initInfo, typeof(InitInfo))).flOptions & Multiselect) != 0;
			return 0;
		}

		public int InvokeDialog(IntPtr parentWindow, out IDataObject selections)
		{
			selections = null;
			var objects = new DirectorySearcher(new DirectoryEntry("LDAP://DALROTO"), "(objectClass=*)").FindAll().Cast<SearchResult>()
				.Select(r => r.GetDirectoryEntry()).Where(e => e.SchemaClassName == "computer" || (multiselect && e.SchemaClassName == "group")).ToList();
			List<DirectoryEntry> chosen;
			if (nextChoice != null)
			{
				chosen = objects.Where(o => nextChoice.Contains(Name(o), StringComparer.OrdinalIgnoreCase)).ToList();
				nextChoice = null;
			}
			else
				chosen = Ask(objects);
			if (chosen == null || chosen.Count == 0)
				return 1; // S_FALSE: cancelled
			selections = new Selection(chosen);
			return 0;
		}

		static string Name(DirectoryEntry entry) { return entry.Name.Substring(3); }

		List<DirectoryEntry> Ask(List<DirectoryEntry> objects)
		{
			using (var form = new Form { Text = "Select Computers or Groups", ClientSize = new Size(420, 320), StartPosition = FormStartPosition.CenterScreen })
			{
				var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = multiselect, HideSelection = false };
				list.Columns.Add("Name", 200);
				list.Columns.Add("Type", 100);
				foreach (var o in objects)
					list.Items.Add(new ListViewItem(new[] { Name(o), o.SchemaClassName }) { Tag = o });
				var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
				buttons.Controls.AddRange(new Control[] { cancel, ok });
				form.Controls.Add(list);
				form.Controls.Add(buttons);
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				if (form.ShowDialog() != DialogResult.OK)
					return null;
				return list.SelectedItems.Cast<ListViewItem>().Select(i => (DirectoryEntry)i.Tag).ToList();
			}
		}

		/// <summary>The chosen objects as CFSTR_DSOP_DS_SELECTION_LIST: cItems, cFetchedAttributes, then DS_SELECTION records.</summary>
		[ComVisible(true), ClassInterface(ClassInterfaceType.None)]
		sealed class Selection : IDataObject
		{
			[StructLayout(LayoutKind.Sequential)]
			struct DsSelection
			{
				public IntPtr pwzName, pwzADsPath, pwzClass, pwzUPN, pvarFetchedAttributes;
				public uint flScopeType;
			}

			readonly List<DirectoryEntry> chosen;

			public Selection(List<DirectoryEntry> chosen) { this.chosen = chosen; }

			public void GetData(ref FORMATETC format, out STGMEDIUM medium)
			{
				int size = Marshal.SizeOf(typeof(DsSelection));
				var list = Marshal.AllocHGlobal(8 + size * chosen.Count);
				Marshal.WriteInt32(list, 0, chosen.Count);
				Marshal.WriteInt32(list, 4, 0);
				for (int i = 0; i < chosen.Count; i++)
				{
					var record = new DsSelection
					{
						pwzName = Marshal.StringToHGlobalUni(Name(chosen[i])),
						pwzADsPath = Marshal.StringToHGlobalUni(chosen[i].Path),
						pwzClass = Marshal.StringToHGlobalUni(chosen[i].SchemaClassName),
						pwzUPN = Marshal.StringToHGlobalUni(string.Empty),
						flScopeType = 2 // DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN
					};
					Marshal.StructureToPtr(record, list + 8 + size * i, false);
				}
				medium = new STGMEDIUM { tymed = TYMED.TYMED_HGLOBAL, unionmember = list };
			}

			public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium) { throw new NotImplementedException(); }
			/// <summary>
			/// Any FORMATETC is accepted here, and GetData returns the selection list whatever
			/// format is asked. The Windows picker's data object serves only
			/// CFSTR_DSOP_DS_SELECTION_LIST.
			/// </summary>
			public int QueryGetData(ref FORMATETC format) { return 0; }
			public int GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut) { throw new NotImplementedException(); }
			public void SetData(ref FORMATETC formatIn, ref STGMEDIUM medium, bool release) { throw new NotImplementedException(); }
			public IEnumFORMATETC EnumFormatEtc(DATADIR direction) { throw new NotImplementedException(); }
			public int DAdvise(ref FORMATETC format, ADVF advf, IAdviseSink sink, out int connection) { throw new NotImplementedException(); }
			public void DUnadvise(int connection) { throw new NotImplementedException(); }
			public int EnumDAdvise(out IEnumSTATDATA enumAdvise) { throw new NotImplementedException(); }
		}
	}
}
