/*
 * Supplies the TPAutoConnect executable path and the command-line parameters for its Get, Set,
 * Delete and Create operations. Parameters come from registry values under the "TPAutoConnect"
 * category, with built-in defaults, and have any embedded executable name removed. The executable
 * is found by searching for the file. Lookup failures other than an unknown type yield null.
 */
using NLog;
using System;
using System.IO;
using JalveTec.Backend.Interfaces;
using JalveTec.Extensions;

namespace JalveTec.Backend
{
    public class TpacSettingsBackend : ITpacSettingsBackend
    {
        private readonly IDalroToRegistryBackend registryBackend;

        public TpacSettingsBackend(IDalroToRegistryBackend registryBackend)
        {
            this.registryBackend = registryBackend;
        }

        public string GetParameters(TpacParam type)
        {
            var exe = GetParametersIntern(type);
            // Null, empty or whitespace results are returned untouched, so callers can receive
            // null.
            if (string.IsNullOrWhiteSpace(exe))
            {
                return exe;
            }
            // For example, a registry value of "TPAutoConnect.exe -GetPrinterSelection" becomes
            // "-GetPrinterSelection". The ".exe" form is removed first so the shorter match leaves
            // no ".exe" behind.
            if (!type.HasFlag(TpacParam.Executable))
            {
                exe = exe.ReplaceCaseInsensitive("tpautoconnect.exe", string.Empty);
                exe = exe.ReplaceCaseInsensitive("tpautoconnect", string.Empty);
            }

            exe = exe.Trim();
            return exe;
        }

        private string GetDefaultParameter(TpacParam type)
        {
            switch (type)
            {
                case TpacParam.Get:
                    return "-GetPrinterSelection";
                case TpacParam.Set:
                    return "-SetPrinterSelection";
                case TpacParam.Delete:
                    return "-d";
                case TpacParam.Create:
                    // Create has no default arguments, so the tool then runs with an empty
                    // argument string.
                    return "";
                case TpacParam.Executable:
                    // GetParametersIntern does not return this for Executable; it searches for the
                    // file instead.
                    return "TPAutoConnect.exe";
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        private string GetAutoConnectPath()
        {
            // The relative path resolves against the current working directory and is checked
            // before the common program files folder.
            if (File.Exists(@"..\TPAutoConnect.exe"))
            {
                return @"..\TPAutoConnect.exe";
            }
            var winDir = Environment.ExpandEnvironmentVariables("%CommonProgramFiles%");

            var path = System.IO.Path.Combine(winDir, "DalroTo", "TPAutoConnect.exe");
            if (!File.Exists(path))
            {
                // Empty means the tool was found in neither place; GetParameters passes it on
                // unchanged.
                return string.Empty;
            }
            return path;
        }

        private string GetParametersIntern(TpacParam type)
        {
            try
            {
                var category = "TPAutoConnect";
                // The default is computed before the switch, so an unknown type already throws
                // ArgumentOutOfRangeException here.
                var defaultValue = GetDefaultParameter(type);

                switch (type)
                {
                    case TpacParam.Delete:
                        return this.registryBackend.GetValue(category, "ListenToWTSDeleteCmd", defaultValue);
                    case TpacParam.Create:
                        return this.registryBackend.GetValue(category, "ListenToWTSCreatCmd", defaultValue);
                    case TpacParam.Get:
                        return this.registryBackend.GetValue(category, "GetPrinterSelectionCmd", defaultValue);
                    case TpacParam.Set:
                        return this.registryBackend.GetValue(category, "SetPrinterSelectionCmd", defaultValue);
                    case TpacParam.Executable:
                        return this.GetAutoConnectPath();
                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
