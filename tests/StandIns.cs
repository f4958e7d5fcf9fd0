using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC;
using Microsoft.ManagementConsole;
using MmcConsole;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUAVINIX.Tests
{
	/// <summary>
	/// A fresh copy of the sample stand-in state (stubs/sample) for each test, and the console
	/// program's way of starting an extension.
	/// </summary>
	public abstract class StandInTest : IDisposable
	{
		protected StandInTest()
		{
			Root = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
			Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample"), Root);
			Environment.SetEnvironmentVariable("STANDIN_ROOT", Root);
		}

		protected string Root { get; }

		protected string DatabaseFile => Path.Combine(Root, "PRINTSRV01", "AutoConnect.xml");

		private static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(from))
				Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
		}

		/// <summary>The server extension on a machine, as the console program starts it.</summary>
		protected static ConsoleHost StartServerExtension(string machine) =>
			new ConsoleHost(ConsoleHost.CreateSnapIn(typeof(MainNode).Assembly.Location, "FENNOLIOSnapInExtension",
				new Dictionary<string, byte[]> { { "MMC_SNAPIN_MACHINE_NAME", ConsoleHost.SharedText(machine) } }));

		protected static T Node<T>(ConsoleHost host) where T : ScopeNode => host.Nodes.OfType<T>().First();

		/// <summary>Lets the window's queued work (DoAsync's UI half) run until the condition holds.</summary>
		protected static void WaitFor(Func<bool> condition, int seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException("The condition was not met in time.");
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		public virtual void Dispose()
		{
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}
	}
}
