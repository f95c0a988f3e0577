/*
 * Runs the LPD background service in-process and drives it over loopback TCP with raw LPD
 * commands, then checks the replies and what lands in the spool folder. The class fixture writes
 * the printers list and the configuration file before it builds and starts the host, so the
 * service sees both. One fixture instance is shared by every test here. Jobs, queue queries and
 * removals each open their own connection through Send. The last test launches the built program
 * with an sc command taken from the stubs folder and reads what it records.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using VelvaVel.Configuration;
using Xunit;

namespace VelvaVel.Tests
{
	/// <summary>
	/// The service as the Windows service host starts it, with VelvaVel.conf beside the program and
	/// the spooler stand-in listing the printer "Accounting".
	/// </summary>
	public sealed class LpdService : IDisposable
	{
		/// <summary>The stand-ins' state folder, which the native spooler stand-in reads from the process
		/// environment (test.sh sets DALROTO_STATE to a temporary folder).</summary>
		public readonly string State = Environment.GetEnvironmentVariable("DALROTO_STATE") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dalroto");
		/// <summary>
		/// A fresh temporary folder per fixture, so job folders from earlier runs cannot mix with
		/// these.
		/// </summary>
		public readonly string Spool = Directory.CreateTempSubdirectory("velvavel-spool").FullName;
		public readonly int Port;
		readonly IHost host;

		public LpdService()
		{
			Directory.CreateDirectory(State);
			// Two queues; the tests use "Accounting" for jobs and "Drücker" to check names beyond
			// ASCII.
			File.WriteAllText(Path.Combine(State, "printers"), "Accounting\nDrücker\n");
			// Port 0 lets the OS choose a free loopback port, which is freed again for the service
			// to bind.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			// GCInterval=1 keeps the garbage-collector test's wait short; the settings test
			// expects the allowed addresses split at the comma with the space dropped.
			File.WriteAllText(FileConfiguration.FilePath, $"LprPort={Port}\nPrintFilePath={Spool}\nGCInterval=1\nAllowedIpAddresses=10.0.0.5, 10.0.0.6\n");
			// Empty nested folders for a client that never sends anything, which the collector is
			// expected to remove.
			Directory.CreateDirectory(Path.Combine(Spool, "10.9.9.9", "Old", "Empty"));
			var builder = Host.CreateApplicationBuilder();
			builder.Services.AddHostedService<LpdBackgroundService>();
			host = builder.Build();
			host.Start();
		}

		/// <summary>Sends a primary command and, for a job, its files; returns the acks and the reply.</summary>
		public string Send(string command, params (string name, string content)[] files)
		{
			using var client = new TcpClient("127.0.0.1", Port);
			var stream = client.GetStream();
			var reply = new StringBuilder();
			// Latin1 turns each char into one byte, so "ü" goes out as a single byte.
			stream.Write(Encoding.Latin1.GetBytes(command + "\n"));
			// Any command other than receive-job (0x02) gets a text answer, read until the server
			// closes the connection.
			if (command[0] != '\u0002')
			{
				var buffer = new byte[4096];
				for (int read; (read = stream.Read(buffer)) > 0;)
					reply.Append(Encoding.Latin1.GetString(buffer, 0, read));
				return reply.ToString();
			}
			// ReadByte gives an int, appended as digits: ack 0 becomes "0", and end of stream
			// would give "-1".
			reply.Append(stream.ReadByte());
			foreach (var (name, content) in files)
			{
				// Control files ("cf…") use subcommand 2 and data files 3; Length counts chars,
				// which under Latin1 equals bytes.
				stream.Write(Encoding.Latin1.GetBytes($"{(name.StartsWith("cf") ? '\u0002' : '\u0003')}{content.Length} {name}\n"));
				reply.Append(stream.ReadByte());
				// The trailing zero byte ends the file data, and the server acknowledges it.
				stream.Write(Encoding.Latin1.GetBytes(content + "\0"));
				reply.Append(stream.ReadByte());
			}
			return reply.ToString();
		}

		public void Dispose()
		{
			// The host stops before the configuration file is deleted.
			host.StopAsync().Wait();
			host.Dispose();
			File.Delete(FileConfiguration.FilePath);
		}
	}

	public class LpdServiceTests : IClassFixture<LpdService>
	{
		readonly LpdService service;

		public LpdServiceTests(LpdService service) { this.service = service; }

		/// <summary>
		/// One command ack plus two acks per file, so a fully accepted job reads "00000".
		/// </summary>
		string SendJob(string queue) { return service.Send("\u0002" + queue, ("cfA001client", "Hclient\nPalice\nNreport.txt\nldfA001client\n"), ("dfA001client", "hello printer\n")); }

		[Fact]
		public void TheSettingsComeFromTheFileBesideTheProgramWithTheDefaultsForTheRest()
		{
			// File values override the registry defaults for the three keys set; the last two
			// asserts check defaults.
			var settings = ConfigurationFactory.GetConfiguration(new RegistryConfigurationDefaults(), ConfigurationType.Registry);
			Assert.Equal(service.Port, settings.LprPort);
			Assert.Equal(service.Spool, settings.PrintFilePath);
			Assert.Equal(new[] { "10.0.0.5", "10.0.0.6" }, settings.AllowedIpAddresses);
			Assert.True(settings.AutoDeleteJobs);
			Assert.Equal("DalroTo Spooler Watchdog", settings.HiddenWdQueues);
		}

		[Fact]
		public void AJobIsStoredUnderTheClientAndTheQueue()
		{
			Assert.Equal("00000", SendJob("Accounting"));
			var job = Directory.GetDirectories(Path.Combine(service.Spool, "127.0.0.1", "Accounting")).Last();
			Assert.Equal("hello printer\n", File.ReadAllText(Path.Combine(job, "dfA001client")));
			Assert.StartsWith("Hclient", File.ReadAllText(Path.Combine(job, "cfA001client")));
		}

		[Fact]
		public void AnUnknownQueueIsRefused()
		{
			// With no files, Send returns only the ack for the queue name.
			Assert.Equal("3", service.Send("\u0002Nowhere"));
			// Names beyond ASCII are compared as they are, not all as the same replacement character.
			Assert.Equal("3", service.Send("\u0002Dröcker"));
			Assert.Equal("0", service.Send("\u0002Drücker"));
		}

		[Fact]
		public void TheQueueStateAnswersShortAndLong()
		{
			Assert.EndsWith("Queue Accounting is empty", service.Send("\u0003Accounting"));
			Assert.EndsWith("Queue Accounting is empty", service.Send("\u0004Accounting"));
			Assert.Equal("Queue Nowhere does not exist", service.Send("\u0003Nowhere"));
		}

		[Fact]
		public void RemoveDeletesTheNamedJob()
		{
			SendJob("Accounting");
			var job = Directory.GetDirectories(Path.Combine(service.Spool, "127.0.0.1", "Accounting")).Last();
			// Remove names the queue, the agent "root" and the job folder's name.
			service.Send("\u0005Accounting root " + Path.GetFileName(job));
			Assert.False(Directory.Exists(job));
		}

		[Fact]
		public void TheGarbageCollectorRemovesEmptyFolders()
		{
			// Polls for up to ten seconds because the collector runs on its interval, not on
			// demand.
			var deadline = DateTime.UtcNow.AddSeconds(10);
			while (Directory.Exists(Path.Combine(service.Spool, "10.9.9.9")) && DateTime.UtcNow < deadline)
				Thread.Sleep(50);
			Assert.False(Directory.Exists(Path.Combine(service.Spool, "10.9.9.9")));
		}

		[Fact]
		public void InstallRecordsTheServiceThroughScAndInstallWithUninstallIsRefused()
		{
			int Run(string arguments)
			{
				var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "VelvaVel.dll") + " " + arguments) { RedirectStandardOutput = true };
				// The sc folder is put first on PATH, joined with ':', so the program's sc calls
				// reach it.
				start.Environment["PATH"] = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "stubs", "sc")) + ":" + Environment.GetEnvironmentVariable("PATH");
				using var process = Process.Start(start)!;
				// Draining stdout before WaitForExit keeps a full pipe from blocking the child.
				process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode;
			}
			Assert.Equal(0, Run("-i"));
			var table = File.ReadAllText(Path.Combine(service.State, "machines", "local.xml"));
			Assert.Contains("name=\"VelvaVel\" displayName=\"DalroTo LPD Service\" status=\"Stopped\" startMode=\"Manual\"", table);
			// Asking to install and uninstall at once exits with 1.
			Assert.Equal(1, Run("-i -u"));
		}
	}
}
