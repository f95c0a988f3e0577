// Stand-in for MMC 3.0: the namespace Microsoft.ManagementConsole.Internal, home of the console
// engine (ConsoleEngine.cs) and window (ConsoleWindow.cs).
