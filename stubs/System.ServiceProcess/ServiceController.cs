// Stand-in for the Windows service control manager (System.ServiceProcess): a table of services per
// machine (the <services> of its state file, see DalroTo.StandIn.MachineState) with status and start
// mode. Start and Stop change the status at once.
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using DalroTo.StandIn;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus { Stopped = 1, StartPending = 2, StopPending = 3, Running = 4, ContinuePending = 5, PausePending = 6, Paused = 7 }

	public enum ServiceStartMode { Boot = 0, System = 1, Automatic = 2, Manual = 3, Disabled = 4 }

	public class TimeoutException : SystemException
	{
		public TimeoutException(string message) : base(message) { }
	}

	public class ServiceController : Component
	{
		public ServiceController() { MachineName = "."; }
		public ServiceController(string name) : this(name, ".") { }
		public ServiceController(string name, string machineName) { ServiceName = name; MachineName = machineName; }

		public string ServiceName { get; set; }
		public string MachineName { get; set; }
		public string DisplayName { get { return (string)Use(false, s => s.Attribute("displayName")) ?? ServiceName; } }
		public ServiceStartMode StartType { get { return (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), (string)Use(false, s => s.Attribute("startMode"))); } }
		public ServiceControllerStatus Status { get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)Use(false, s => s.Attribute("status"))); } }

		static string Machine(string machineName)
		{
			var machine = MachineState.Resolve(machineName);
			if (machine == null)
				throw new InvalidOperationException(string.Format("Cannot open Service Control Manager on computer '{0}'. This operation might require other privileges.", machineName), new Win32Exception(1722));
			return machine;
		}

		public static ServiceController[] GetServices() { return GetServices("."); }

		public static ServiceController[] GetServices(string machineName)
		{
			return MachineState.Use(Machine(machineName), false, root => Services(root).Elements("service")
				.Select(s => new ServiceController((string)s.Attribute("name"), machineName)).ToArray());
		}

		static XElement Services(XElement machine)
		{
			var services = machine.Element("services");
			if (services == null)
				machine.Add(services = new XElement("services"));
			return services;
		}

		T Use<T>(bool write, Func<XElement, T> use)
		{
			return MachineState.Use(Machine(MachineName), write, root =>
			{
				var service = Services(root).Elements("service").FirstOrDefault(s => string.Equals((string)s.Attribute("name"), ServiceName, StringComparison.OrdinalIgnoreCase));
				if (service == null)
					throw new InvalidOperationException(string.Format("Cannot open {0} service on computer '{1}'.", ServiceName, MachineName), new Win32Exception(1060));
				return use(service);
			});
		}

		void Change(ServiceControllerStatus from, ServiceControllerStatus to, string verb, int error)
		{
			Use(true, service =>
			{
				var status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)service.Attribute("status"));
				if (status != from && !(to == ServiceControllerStatus.Stopped && status == ServiceControllerStatus.Paused))
					throw new InvalidOperationException(string.Format("Cannot {0} {1} service on computer '{2}'.", verb, ServiceName, MachineName), new Win32Exception(error));
				if ((string)service.Attribute("startMode") == "Disabled" && to == ServiceControllerStatus.Running)
					throw new InvalidOperationException(string.Format("Cannot {0} {1} service on computer '{2}'.", verb, ServiceName, MachineName), new Win32Exception(1058));
				service.SetAttributeValue("status", to.ToString());
				return true;
			});
		}

		public void Start() { Change(ServiceControllerStatus.Stopped, ServiceControllerStatus.Running, "start", 1056); }
		public void Stop() { Change(ServiceControllerStatus.Running, ServiceControllerStatus.Stopped, "stop", 1062); }
		public void Continue() { Change(ServiceControllerStatus.Paused, ServiceControllerStatus.Running, "continue", 1062); }
		/// <summary>
		/// Status, StartType and DisplayName read the state file on every access here, so Refresh
		/// has nothing to drop and Close has no handle to free; the .NET class caches the status
		/// until Refresh is called.
		/// </summary>
		public void Refresh() { }
		public void Close() { }

		public void WaitForStatus(ServiceControllerStatus desiredStatus) { WaitForStatus(desiredStatus, TimeSpan.MaxValue); }

		/// <summary>Waits as Windows does, polling every 250 ms; throws when the status does not come in time.</summary>
		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			var end = timeout == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.UtcNow + timeout;
			while (Status != desiredStatus)
			{
				if (DateTime.UtcNow >= end)
					throw new TimeoutException("Time out has expired and the operation has not been completed.");
				System.Threading.Thread.Sleep(250);
			}
		}
	}
}
