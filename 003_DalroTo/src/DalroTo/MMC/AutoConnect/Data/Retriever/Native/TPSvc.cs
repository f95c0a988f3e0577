using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DalroTo.MMC.AutoConnect.Data.Retriever.Native
{
	/// <summary>
	/// The product's native TPSvc.dll, which reads and writes the database file of older versions.
	/// </summary>
	public static class TPSvc
	{
		private const string Library = "TPSvc.dll";

		/// <summary>
		/// The copy installed for all programs.
		/// </summary>
		public static string GlobalLibraryPath
		{
			get { return Path.Combine(Environment.SystemDirectory, Library); }
		}

		[DllImport(Library)]
		public static extern int TPADLLGetVersion();

		/// <summary>
		/// With a null buffer only len is set (the characters needed); 0 means success.
		/// </summary>
		[DllImport(Library, CharSet = CharSet.Unicode)]
		public static extern int TPADLLReadDatabase(StringBuilder buffer, ref int len, string path);

		[DllImport(Library, CharSet = CharSet.Unicode)]
		public static extern int TPADLLWriteDatabase(StringBuilder data, string path);

		/// <summary>
		/// File version of the library at path, or of the one beside this assembly for null.
		/// </summary>
		public static string ReadFileVersion(string path)
		{
			path = path ?? Path.Combine(Path.GetDirectoryName(typeof(TPSvc).Assembly.Location), Library);
			return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion : null;
		}
	}
}
