/*
 * Stands in for TPAutoConnect settings: Executable yields the fixed name "ErrorCode.exe", and
 * every other setting yields an empty parameter string.
 */
using System.Diagnostics.CodeAnalysis;
using JalveTec.Backend.Interfaces;

namespace JalveTec.Backend.Mock
{
    [ExcludeFromCodeCoverage]
    public class MockTpacSettingsBackend : ITpacSettingsBackend
    {
        public string GetParameters(TpacParam set)
        {
            if (set == TpacParam.Executable)
            {
                return "ErrorCode.exe";
            }
            return string.Empty;
        }
    }
}
