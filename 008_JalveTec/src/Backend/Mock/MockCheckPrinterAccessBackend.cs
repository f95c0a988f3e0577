/*
 * Stands in for the printer access check: after a two-second wait it always throws the exception
 * mapped from a fixed HRESULT, whatever arguments are passed.
 */
using CheckPrinterAccessBackend;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JalveTec.Backend.Interfaces;

namespace JalveTec.Backend.Mock
{
    public class MockCheckPrinterAccessBackend : ICheckPrinterAccessBackend
    {
        public async Task CheckAccess(string printerName, WinSpool.AccessMask access)
        {
            await Task.Delay(2000);
            throw Marshal.GetExceptionForHR(-2147024891);
        }
    }
}
