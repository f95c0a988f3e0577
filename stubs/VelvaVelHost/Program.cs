// Stand-in for the Windows service host that starts VelvaVel (004) as the service "VelvaVel": the
// generic host with LpdBackgroundService, as VelvaVel's RunService builds it (off Windows,
// VelvaVel.exe itself refuses to run the service). The settings come from VelvaVel.conf beside
// the program.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using VelvaVel;

var builder = Host.CreateApplicationBuilder();
builder.Services.AddHostedService<LpdBackgroundService>();
await builder.Build().RunAsync();
