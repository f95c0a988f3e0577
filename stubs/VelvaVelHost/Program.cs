// Stand-in for the Windows service host that starts VelvaVel (004) as the service "VelvaVel": the
// generic host with LpdBackgroundService, as VelvaVel's RunService builds it (off Windows,
// VelvaVel.exe itself refuses to run the service). The settings come from VelvaVel.conf beside
// the program.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using VelvaVel;

// As VelvaVel's Main does first: its logger (Serilog) with the DebugFile and DebugLevel settings.
typeof(LpdBackgroundService).Assembly.GetType("VelvaVel.Program")!
    .GetMethod("SetupLogger", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
var builder = Host.CreateApplicationBuilder();
builder.Services.AddHostedService<LpdBackgroundService>();
await builder.Build().RunAsync();
