// Stand-in for the service control manager (System.ServiceProcess.ServiceController): a
// machine's services and their status are the lines "<name> <status>" of
// $STANDIN_ROOT/<machine>/services; Stop and Start change the status there.
using System;
using System.IO;
using System.Linq;
using StandIns;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		StartPending = 2,
		StopPending = 3,
		Running = 4,
		ContinuePending = 5,
		PausePending = 6,
		Paused = 7
	}

	public class TimeoutException : SystemException
	{
		public TimeoutException(string message) : base(message) { }
	}

	public class ServiceController : IDisposable
	{
		private readonly string file_;

		private ServiceController(string serviceName, string machineName, string file, ServiceControllerStatus status)
		{
			ServiceName = serviceName;
			MachineName = machineName;
			file_ = file;
			Status = status;
		}

		public string ServiceName { get; }
		public string MachineName { get; }
		public ServiceControllerStatus Status { get; private set; }
		/// <summary>
		/// True whenever the stored status is Running; the real CanStop asks whether the service
		/// accepts stop commands.
		/// </summary>
		public bool CanStop => Status == ServiceControllerStatus.Running;

		public static ServiceController[] GetServices() => GetServices(".");

		public static ServiceController[] GetServices(string machineName)
		{
			string file = Path.Combine(StandInRoot.MachineFolder(machineName), "services");
			if (!File.Exists(file))
				throw new InvalidOperationException($"Cannot open Service Control Manager on computer '{machineName}'.");
			return Read(file).Select(e => new ServiceController(e.Item1, machineName, file, e.Item2)).ToArray();
		}

		private static Tuple<string, ServiceControllerStatus>[] Read(string file) =>
			File.ReadAllLines(file).Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length == 2)
				.Select(p => Tuple.Create(p[0], (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), p[1]))).ToArray();

		public void Refresh() => Status = Read(file_).First(e => e.Item1 == ServiceName).Item2;

		public void Stop() => SetStatus(ServiceControllerStatus.Stopped);

		public void Start() => SetStatus(ServiceControllerStatus.Running);

		/// <summary>
		/// The status jumps straight to Stopped or Running with no pending state, and is written
		/// even where the real controller would refuse the command.
		/// </summary>
		private void SetStatus(ServiceControllerStatus status)
		{
			File.WriteAllLines(file_, Read(file_).Select(e => $"{e.Item1} {(e.Item1 == ServiceName ? status : e.Item2)}"));
		}

		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			DateTime end = DateTime.Now + timeout;
			for (Refresh(); Status != desiredStatus; Refresh())
			{
				if (DateTime.Now > end)
					throw new TimeoutException($"Time out has expired and the operation has not been completed.");
				Threading.Thread.Sleep(100);
			}
		}

		public void Close() { }

		public void Dispose() { }
	}
}
