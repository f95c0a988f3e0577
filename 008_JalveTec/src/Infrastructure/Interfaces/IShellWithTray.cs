/*
 * Contracts of the WPF app: run and activate its tray shell, and take the arguments that a later
 * instance passes on.
 */
using System.Collections.Generic;

namespace JalveTec.Infrastructure.Interfaces
{
    public interface IShellWithTray
    {
        void Run();
        void Activate();
    }

    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
