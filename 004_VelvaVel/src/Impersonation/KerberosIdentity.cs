/*
 * Impersonates a named account using a token taken from a WindowsIdentity built from the user name
 * alone, with no password. The token is obtained once in the constructor and reused for every
 * call. Both RunAsUser overloads check readiness, then run the delegate through
 * WindowsIdentity.RunImpersonated; the Action form reports failure as false, while the Func form
 * throws.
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
    internal sealed class KerberosIdentity : IIdentity
    {
        private readonly string _userName;

        /// <summary>
        /// Starts as an empty handle, which counts as invalid, so IsImpersonationReady is false
        /// until a logon succeeds.
        /// </summary>
        private SafeAccessTokenHandle _logonToken = new();

        public KerberosIdentity(string userName)
        {
            _userName = userName;
            // The result is ignored: a failed logon does not throw from the constructor and shows
            // up only through IsImpersonationReady.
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
                // Exceptions thrown by the action itself are caught here too, so false can mean
                // either a token problem or a failing action.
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
                // Throws instead of returning default(T), since there is no value to hand back.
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
                // Rethrown after logging so the caller sees the original exception.
                throw;
            }
        }

        public bool IsImpersonationReady()
        {
            return _logonToken is {IsInvalid: false, IsClosed: false};
        }

        private bool PrepareImpersonation()
        {
            try
            {
                var identity = new WindowsIdentity(_userName);
                _logonToken = identity.AccessToken;
                if (_logonToken is { IsInvalid: false, IsClosed: false })
                {
                    Log.Information("Successfully logged on user '{userName}' via Kerberos. (0x{token:X}). ", _userName,
                        _logonToken.DangerousGetHandle());
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to logon user '{userName}' via Kerberos. Exception: {exception}", _userName, e);
            }

            // Reached after an exception or an unusable token, so both cases also log this line.
            Log.Error("Failed to logon user '{userName}' via Kerberos. Error: 0x{lastError:X}",
                _userName, Marshal.GetLastWin32Error());
            return false;
        }
    }
}
