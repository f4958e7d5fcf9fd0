// Shared by the stand-ins (linked into each): the folder where a machine's state lives,
// $STANDIN_ROOT/<machine name>.
using System;
using System.IO;
using System.Linq;

namespace StandIns
{
	internal static class StandInRoot
	{
		/// <summary>
		/// The machine's folder; null, "", ".", "localhost" and 127.0.0.1 name this machine. A
		/// folder name matches whatever its case.
		/// </summary>
		public static string MachineFolder(string machine)
		{
			string root = Environment.GetEnvironmentVariable("STANDIN_ROOT");
			if (string.IsNullOrEmpty(root))
				throw new InvalidOperationException("STANDIN_ROOT names no folder for the stand-ins' state.");
			if (string.IsNullOrEmpty(machine) || machine == "." || machine == "127.0.0.1" || machine.Equals("localhost", StringComparison.OrdinalIgnoreCase))
				machine = Environment.MachineName;
			machine = machine.TrimStart('\\');
			string folder = Directory.Exists(root)
				? Directory.GetDirectories(root).FirstOrDefault(d => string.Equals(Path.GetFileName(d), machine, StringComparison.OrdinalIgnoreCase))
				: null;
			return folder ?? Path.Combine(root, machine);
		}
	}
}
