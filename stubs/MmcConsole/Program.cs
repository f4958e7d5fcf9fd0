// Stand-in for the MMC host program (mmc.exe): the command line names the extension and the data
// of the node it extends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace MmcConsole
{
	public static class Program
	{
		private const string Usage =
			"MmcConsole <extension class> [--machine NAME] [--gpo GUID DSPATH HANDLE] [--assembly QUAVINIX.dll]\n" +
			"  --machine  the print server the extended node stands for (MMC_SNAPIN_MACHINE_NAME)\n" +
			"  --gpo      the group-policy object (QUAVINIX_GPO_GUID, QUAVINIX_GPO_DSPATH, QUAVINIX_GPO_IGPEINFORMATION)";

		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			string assembly = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QUAVINIX.dll");
			var sharedData = new Dictionary<string, byte[]>();
			for (int i = 1; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--machine":
						sharedData["MMC_SNAPIN_MACHINE_NAME"] = ConsoleHost.SharedText(args[++i]);
						break;
					case "--gpo":
						sharedData["QUAVINIX_GPO_GUID"] = ConsoleHost.SharedText(args[++i]);
						sharedData["QUAVINIX_GPO_DSPATH"] = ConsoleHost.SharedText(args[++i]);
						sharedData["QUAVINIX_GPO_IGPEINFORMATION"] = BitConverter.GetBytes(long.Parse(args[++i]));
						break;
					case "--assembly":
						assembly = Path.GetFullPath(args[++i]);
						break;
					default:
						Console.Error.WriteLine(Usage);
						return 2;
				}
			}
			Application.EnableVisualStyles();
			Application.Run(new ConsoleHost(ConsoleHost.CreateSnapIn(assembly, args[0], sharedData)));
			return 0;
		}
	}
}
