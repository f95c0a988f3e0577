/*
 * Contract for running a delegate under another Windows account and checking that its logon token
 * is usable.
 */
using System;

namespace VelvaVel.Impersonation
{
    internal interface IIdentity
    {
        public bool RunAsUser(Action action);
        public T RunAsUser<T>(Func<T> impersonatedFunction);
        public bool IsImpersonationReady();
    }
}
