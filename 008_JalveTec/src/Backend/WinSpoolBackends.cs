/*
 * Wraps winspool.drv calls for the default printer and an access check, starts the printer
 * properties dialog and renders the error report as XML. SetDefaultPrinter turns a failed call
 * into DefPrinterBackendException. CheckAccess opens the printer with the requested rights on a
 * pool thread and closes it at once, so its Task succeeds only when the spooler grants those
 * rights and faults with a Win32Exception otherwise.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CheckPrinterAccessBackend;
using JalveTec.Backend.Exceptions;
using JalveTec.Backend.Interfaces;

namespace JalveTec.Backend
{
    /// <summary>The Windows spooler calls: default printer, access check.</summary>
    public class WinSpoolBackend : IDefaultPrinterBackend, ICheckPrinterAccessBackend
    {
        /// <summary>
        /// Field order and Unicode marshaling follow PRINTER_DEFAULTS; a null DataType and a zero
        /// DevMode leave those to the printer's defaults.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PrinterDefaults
        {
            public string DataType;
            public IntPtr DevMode;
            public uint DesiredAccess;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetDefaultPrinterW(string printerName);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinterW(string printerName, out IntPtr printer, ref PrinterDefaults defaults);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);

        public void SetDefaultPrinter(string printerName)
        {
            if (!SetDefaultPrinterW(printerName))
                throw new DefPrinterBackendException();
        }

        public Task CheckAccess(string printerName, WinSpool.AccessMask access)
        {
            return Task.Run(() =>
            {
                var defaults = new PrinterDefaults { DesiredAccess = (uint)access };
                // GetLastWin32Error is read directly after the call, before any other P/Invoke can
                // overwrite the thread's last error.
                if (!OpenPrinterW(printerName, out IntPtr printer, ref defaults))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                // On failure no handle was opened, so the handle is closed only on this path.
                ClosePrinter(printer);
            });
        }
    }

    /// <summary>Opens the printer's properties dialog (printui).</summary>
    public class PrinterSettingBackend : IPrinterSettingBackend
    {
        public void OpenPrinterPropertiesDialog(string printerName)
        {
            // The quotes keep a printer name with spaces as one /n argument; Process.Start returns
            // without waiting for the dialog to close.
            Process.Start("rundll32.exe", $"printui.dll,PrintUIEntry /p /n \"{printerName}\"");
        }
    }

    /// <summary>The error report as XML.</summary>
    public class ErrorXmlDetailProvider : IErrorXmlDetailProvider
    {
        public string Application { get; set; }
        public uint ErrorCode { get; set; }
        public string Parameters { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }

        public string Provide()
        {
            // Null properties become empty elements, so every report has all five children in the
            // same order, and the exception element holds the exception's full ToString text.
            return new System.Xml.Linq.XElement("Error",
                new System.Xml.Linq.XElement("Application", Application ?? string.Empty),
                new System.Xml.Linq.XElement("ErrorCode", ErrorCode),
                new System.Xml.Linq.XElement("Parameters", Parameters ?? string.Empty),
                new System.Xml.Linq.XElement("Message", Message ?? string.Empty),
                new System.Xml.Linq.XElement("Exception", Exception?.ToString() ?? string.Empty)).ToString();
        }
    }
}
