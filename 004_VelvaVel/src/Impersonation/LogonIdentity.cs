/*
 * Impersonates an account by calling LogonUser through NativeImpersonationApi and keeping the
 * resulting token. Built-in service accounts are logged on in the NT Authority domain with an
 * empty password and the Service logon type; a named account uses its own domain and password with
 * the Batch logon type. The logon happens once in each constructor, and a failure only leaves the
 * token unusable. RunAsUser then works as in KerberosIdentity: a readiness check, RunImpersonated,
 * and false or a throw on failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
using Serilog;

namespace VelvaVel.Impersonation
{
    [SupportedOSPlatform("windows")]
    internal sealed class LogonIdentity : IIdentity
    {
        /// <summary>
        /// Selects which NT Authority account the first constructor logs on.
        /// </summary>
        public enum BuiltinAccount
        {
            LocalSystem,
            LocalService,
            NetworkService
        }

        private readonly string _userName;
        private readonly string _domainName;
        private readonly string _password;
        private readonly NativeImpersonationApi.Logon32Type _logon32Type;
        private readonly NativeImpersonationApi.Logon32Provider _logon32Provider;

        private SafeAccessTokenHandle _logonToken = new();

        public LogonIdentity(BuiltinAccount builtinAccount)
        {
            switch (builtinAccount)
            {
                case BuiltinAccount.LocalSystem:
                    _userName = "SYSTEM";
                    _domainName = "NT Authority";
                    break;
                case BuiltinAccount.LocalService:
                    _userName = "LocalService";
                    _domainName = "NT Authority";
                    break;
                case BuiltinAccount.NetworkService:
                    _userName = "NetworkService";
                    _domainName = "NT Authority";
                    break;
                default:
                    // Unknown values throw before any logon attempt.
                    throw new ArgumentOutOfRangeException(nameof(builtinAccount), builtinAccount,
                        "Unknown built-in identity.");
            }

            // Built-in accounts are logged on without a password.
            _password = String.Empty;
            // Service logon type, numeric 5.
            _logon32Type = NativeImpersonationApi.Logon32Type.Service;
            _logon32Provider = NativeImpersonationApi.Logon32Provider.Default;

            PrepareImpersonation();
        }

        public LogonIdentity(string userName, string domainName, string password)
        {
            _userName = userName;
            _domainName = domainName;
            _password = password;

            // Batch logon type, numeric 4, used for named accounts.
            _logon32Type = NativeImpersonationApi.Logon32Type.Batch;
            _logon32Provider = NativeImpersonationApi.Logon32Provider.Default;

            // Called last so every field it reads is already set; failure is logged, not thrown.
            PrepareImpersonation();
        }

        public bool RunAsUser(Action impersonatedAction)
        {
            if (!IsImpersonationReady())
            {
                return false;
            }

            Log.Information("Performing action as user '{userName}'...", _userName);
            try
            {
                // Exceptions from the action are caught too, so false covers both a bad token and
                // a failing action.
                WindowsIdentity.RunImpersonated(_logonToken, impersonatedAction);
            }
            catch (Exception e)
            {
                Log.Error("Failed to run impersonated action. Exception: {exception}", e);
                return false;
            }

            Log.Information("Performed action as user '{userName}'.", _userName);
            return true;
        }

        public T RunAsUser<T>(Func<T> impersonatedFunction)
        {
            if (!IsImpersonationReady())
            {
                // No value can be returned without a token, so this throws.
                throw new InvalidOperationException("Failed to log on user for impersonation");
            }

            Log.Information("Performing function as user '{userName}'...", _userName);
            try
            {
                var result = WindowsIdentity.RunImpersonated(_logonToken, impersonatedFunction);
                Log.Information("Performed function as user '{userName}'.", _userName);
                return result;
            }
            catch (Exception e)
            {
                Log.Error("Failed to perform impersonated function. Exception: {exception}", e);
                // Rethrown after logging so callers keep the original exception.
                throw;
            }
        }

        public bool IsImpersonationReady()
        {
            // False for a null, invalid or already closed token.
            return _logonToken is {IsInvalid: false, IsClosed: false};
        }

        private bool PrepareImpersonation()
        {
            try
            {
                // The out argument writes straight into the field, replacing the empty initial
                // handle even when the logon fails.
                int ret = NativeImpersonationApi.LogonUser(
                    _userName,
                    _domainName,
                    _password,
                    (int) _logon32Type,
                    (int) _logon32Provider,
                    out _logonToken
                );
                // A zero return, an invalid handle or a zero raw handle each count as failure.
                if (ret == 0 || _logonToken.IsInvalid || _logonToken.DangerousGetHandle() == IntPtr.Zero)
                {
                    // Read immediately after the call, which is declared with SetLastError, so the
                    // code belongs to LogonUser.
                    var err = Marshal.GetLastWin32Error();
                    Log.Error(
                        "Failed to logon user '{userName}' in '{domainName}'. Error: 0x{lastError:X}",
                        _userName, _domainName, err);
                    return false;
                }

                Log.Information("Successfully logged on user '{userName}' in '{domainName}' (0x{token:X}). ", _userName,
                    _domainName, _logonToken.DangerousGetHandle());
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Failed to logon user '{userName}' in '{domainName}'. Exception: {exception}",
                    _userName, _domainName, e);
            }

            // The exception path ends here without a Win32 error code.
            return false;
        }
    }
}
