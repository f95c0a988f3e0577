using Serilog;
using static System.Runtime.InteropServices.Marshal;
using StringComparison = System.StringComparison;
using static VelvaVel.Printing.NativePrintingAPIs;
using System.Text;

namespace VelvaVel.Printing;

/// <summary>
/// Maps an ASCII printer name coming in to a potentially UTF-8 printer queue name in local registry.
/// </summary>
internal class PrinterNameMap
{
    /// <summary>
    /// The printer name map
    /// </summary>
    private static readonly Dictionary<string, string> _printerNameCache = [];

    /// <summary>
    /// Returns an UTF-8 formatted queue name from an ASCII one through an enumeration of all existing print queues.
    /// </summary>
    /// <param name="asciiPrinterName">Name of the printer.</param>
    /// <returns>
    /// UTF-8 queue name
    /// </returns>
    public static string FromAsciiName(string asciiPrinterName)
    {
        // 1. Search cache:
        if (_printerNameCache.TryGetValue(asciiPrinterName, out string? value))
        {
            // Only successful lookups are cached. A name with no match is searched again by
            // enumeration on every call.
            Log.Debug("Printer name {asciiPrinterName} found in cache.", asciiPrinterName);
            return value;
        }

        // 2. Add if not found:
        AddCacheEntry(asciiPrinterName);

        // 3. Search cache:
        if (!_printerNameCache.TryGetValue(asciiPrinterName, out value))
        {
            // string.Empty signals that no local queue matched.
            return string.Empty;
        }
        return value;
    }

    /// <summary>
    /// Sets an entry in the internal printer name map
    /// </summary>
    /// <param name="asciiPrinterName"></param>
    private static void AddCacheEntry(string asciiPrinterName)
    {
        // 1. Figure out required buffer size:
        Log.Information("Generating printer name cache entry for {asciiPrinterName} ...", asciiPrinterName);
        uint bytesRead = 0;
        uint bytesToRead = 10 * 1024;
        uint bytesNeeded = bytesToRead;
        // The first guess is 10 KiB, grown to whatever size EnumPrinters reports as needed.
        nint pPrinterEnum = AllocHGlobal((int)bytesToRead);

        // 2. Allocate more space whenever EnumPrinters reports an insufficient buffer:
        while (!EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_LOCAL, string.Empty, 0x00000004, pPrinterEnum, bytesToRead, ref bytesNeeded, ref bytesRead))
        {
            if (GetLastWin32Error() != NativePrintingAPIs.ERROR_INSUFFICIENT_BUFFER)
            {
                Log.Error("Failed to get enumerate printers level {printerInfoLevel}. Error: 0x{win32Error:X}",
                    4u, GetLastWin32Error());
                FreeHGlobal(pPrinterEnum);
                return;
            }

            FreeHGlobal(pPrinterEnum);
            bytesToRead = bytesNeeded;
            pPrinterEnum = AllocHGlobal((int)bytesToRead);
        }

        // Level 4 records carry only name, server and attributes. The last EnumPrinters argument
        // receives the number of records, which bounds the loop below.
        int printerInfo4Size = SizeOf(typeof(PRINTER_INFO_4W));
        nint resultPtr = pPrinterEnum;         // We are getting a list of PRINTER_INFO_4W as proto-like struct(!)
        for (int i = 0; i < bytesRead; i++)
        {
            PRINTER_INFO_4W oEnumPrinterInfo = (PRINTER_INFO_4W)PtrToStructure(resultPtr, typeof(PRINTER_INFO_4W))!;
            // The local name is folded to Latin-1 and compared ignoring case, so a queue named
            // "Drucker-Süd" matches an incoming "DRUCKER-SÜD".
            if (string.Equals(Utf8ToExtendedAscii(oEnumPrinterInfo.pPrinterName!), asciiPrinterName, StringComparison.OrdinalIgnoreCase))
            {
                // TryAdd keeps any existing entry. The stored value is the unmodified local queue
                // name.
                _printerNameCache.TryAdd(asciiPrinterName, oEnumPrinterInfo.pPrinterName!);
                Log.Information("Added printer name cache entry for {asciiPrinterName} --> {utf8PrinterName}", asciiPrinterName, oEnumPrinterInfo.pPrinterName);
                FreeHGlobal(pPrinterEnum);
                return;
            }

            resultPtr += printerInfo4Size;
        }

        FreeHGlobal(pPrinterEnum);
        Log.Warning("No matching local printer queue name found for {asciiPrinterName}.", asciiPrinterName);
    }

    /// <summary>
    /// Convert UTF-8 multi-byte-sequence into a single byte, and check for some Windows-1252.
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    private static string Utf8ToExtendedAscii(string text)
    {
        // Convert UTF-8 multi byte sequence to single byte
        byte[] utf8Bytes = Encoding.UTF8.GetBytes(text);
        Encoding destEncoding = Encoding.GetEncoding("ISO-8859-1");
        // Encoding.Convert decodes the UTF-8 bytes and re-encodes them as ISO-8859-1, so
        // characters outside Latin-1 turn into '?', e.g. "Ω" becomes "?".
        byte[] targetBytes = Encoding.Convert(Encoding.UTF8, destEncoding, utf8Bytes);
        return destEncoding.GetString(targetBytes);
    }
}
