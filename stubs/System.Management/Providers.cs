// Stand-in for the WMI providers' methods: StdRegProv acts on this machine's registry (Mono's,
// under MONO_REGISTRY_PATH) whatever machine is named; the service's RestartSessionTPACs, which
// would command the sessions of another machine, only records the call in
// $STANDIN_ROOT/<machine>/calls.log and answers 0.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using StandIns;

namespace System.Management
{
	internal static class Providers
	{
		public static IDictionary<string, object> Invoke(ManagementScope scope, string className, string method, IDictionary<string, object> args)
		{
			scope.Connect();
			switch (className + "." + method)
			{
				case "StdRegProv.GetDWORDValue":
					using (RegistryKey key = Hive(args).OpenSubKey((string)args["sSubKeyName"]))
					{
						object value = key?.GetValue((string)args["sValueName"]);
						return Result(value is int ? 0u : 1u, "uValue", value is int ? (object)(uint)(int)value : null);
					}
				case "StdRegProv.SetDWORDValue":
					using (RegistryKey key = Hive(args).OpenSubKey((string)args["sSubKeyName"], true))
					{
						if (key == null)
							return Result(2u);
						key.SetValue((string)args["sValueName"], unchecked((int)Convert.ToUInt32(args["uValue"])), RegistryValueKind.DWord);
						return Result(0u);
					}
				case "StdRegProv.CreateKey":
					Hive(args).CreateSubKey((string)args["sSubKeyName"])?.Dispose();
					return Result(0u);
				case "StdRegProv.EnumValues":
					using (RegistryKey key = Hive(args).OpenSubKey((string)args["sSubKeyName"]))
					{
						return key == null ? Result(2u, "sNames", null) : Result(0u, "sNames", key.GetValueNames());
					}
				case "TPAutoConnSvc.RestartSessionTPACs":
					File.AppendAllText(Path.Combine(StandInRoot.MachineFolder(scope.Machine), "calls.log"),
						$"{method} {string.Join(" ", args.Select(a => $"{a.Key}={a.Value}"))}{Environment.NewLine}");
					return Result(0);
				default:
					throw new ManagementException($"Method not found: {className}.{method}");
			}
		}

		private static RegistryKey Hive(IDictionary<string, object> args)
		{
			// Only the current-user and local-machine hive codes are served; any other hDefKey
			// throws here, whereas StdRegProv also accepts the classes-root, users and
			// current-config hives.
			switch (Convert.ToUInt32(args["hDefKey"]))
			{
				case 0x80000001u: return Registry.CurrentUser;
				case 0x80000002u: return Registry.LocalMachine;
				default: throw new ManagementException("Invalid hive");
			}
		}

		private static IDictionary<string, object> Result(object returnValue, string name = null, object value = null)
		{
			var result = new Dictionary<string, object> { { "ReturnValue", returnValue } };
			if (name != null)
				result[name] = value;
			return result;
		}
	}
}
