/*
 * Declares the contracts between the app and its backends: the selection XML and its conversion to
 * printer models, process running, tool parameters, language, error reports, default printer,
 * properties dialog and access check, plus the backend kinds, the tool's call flags and the
 * spooler's access rights. In the shown code, FilePrinterBackend stores the XML through an
 * IPrinterAdapter. PrinterAdapter runs text through an IStringFilter before parsing it.
 * WinSpoolBackend serves the default-printer and access-check contracts, and
 * ErrorXmlDetailProvider builds the error report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using CheckPrinterAccessBackend;
using JalveTec.Model;

namespace JalveTec.Backend.Interfaces
{
    /// <summary>The printer selection of the session, as the selection tool's XML.</summary>
    public interface IPrinterBackend
    {
        Task<string> GetData();
        Task SetData(string printerItems);
        /// <summary>
        /// In FilePrinterBackend, Remap reads the stored XML and writes it back through SetData,
        /// and RemapUpdated only calls Remap.
        /// </summary>
        Task Remap();
        Task RemapUpdated();
    }

    /// <summary>Between the selection XML and the printer models.</summary>
    public interface IPrinterAdapter
    {
        /// <summary>
        /// The two overloads go opposite ways; PrinterAdapter writes the same element names it
        /// reads, so a list converted to text and back keeps its printers and their groups.
        /// </summary>
        ICollection<PrinterModel> Convert(string printers);
        string Convert(ICollection<PrinterModel> printers);
    }

    public interface IStringFilter
    {
        string Filter(string filter);
    }

    public interface IAsyncProcessOptions
    {
    }

    public interface IAsyncProcessCreator
    {
        string Application { get; set; }
        string Parameters { get; set; }
        IAsyncProcessHandle StartProcessAsync(IAsyncProcessOptions options, Func<int, bool> checkReturnCodeFunc);
    }

    public interface IAsyncProcessHandle : IDisposable
    {
        StreamReader Output { get; }
        StreamReader Error { get; }
        StreamWriter Input { get; }
        Task ExecutionAsync();
    }

    public interface ITpacSettingsBackend
    {
        string GetParameters(TpacParam type);
    }

    public interface ILocalizationPersistance
    {
        CultureInfo Language { get; set; }
    }

    /// <summary>The report of an error that the attention dialog copies to the clipboard.</summary>
    public interface IErrorXmlDetailProvider
    {
        string Application { get; set; }
        uint ErrorCode { get; set; }
        string Parameters { get; set; }
        string Message { get; set; }
        Exception Exception { get; set; }
        string Provide();
    }

    public interface IDefaultPrinterBackend
    {
        void SetDefaultPrinter(string printerName);
    }

    public interface IPrinterSettingBackend
    {
        void OpenPrinterPropertiesDialog(string printerName);
    }

    public interface ICheckPrinterAccessBackend
    {
        Task CheckAccess(string printerName, WinSpool.AccessMask access);
    }
}

namespace JalveTec.Backend
{
    public enum BackendType
    {
        Tpac,
        File,
        Mock
    }

    /// <summary>The calls of the selection tool; Executable is a flag of its own (TpacSettingsBackend tests it with HasFlag).</summary>
    [Flags]
    public enum TpacParam
    {
        /// <summary>
        /// Each value is its own bit so calls can be combined, e.g. Create | Executable is 8 + 16 =
        /// 24.
        /// </summary>
        Get = 1,
        Set = 2,
        Delete = 4,
        Create = 8,
        Executable = 16
    }

    public interface ITpacPreconditionGuard
    {
        void Guard(string path);
    }

    public interface IDalroToRegistryBackend
    {
        T GetValue<T>(string category, string name, T defaultValue = default(T));
    }
}

namespace CheckPrinterAccessBackend
{
    public static class WinSpool
    {
        /// <summary>The access rights of OpenPrinter (PRINTER_DEFAULTS.DesiredAccess).</summary>
        [Flags]
        public enum AccessMask : uint
        {
            /// <summary>
            /// WinSpoolBackend.CheckAccess passes the mask unchanged as DesiredAccess, so asking
            /// for both rights sends 0x4 | 0x8 = 0xC.
            /// </summary>
            PrinterAccessAdminister = 0x4,
            PrinterAccessUse = 0x8
        }
    }
}
