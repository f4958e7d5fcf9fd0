// Stand-in for WMI (System.Management): only the members the snap-in calls. A machine's instances
// of a class are kept in $STANDIN_ROOT/<machine>/wmi/<namespace>/<class>.xml, so what Put writes
// is read back later; %STANDIN_ROOT% in a stored text is expanded when it is read. The methods
// the providers offer are in Providers.cs.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIns;

namespace System.Management
{
	public class ManagementException : Exception
	{
		public ManagementException(string message) : base(message) { }
	}

	/// <summary>A namespace on a machine, from a path such as \\SRV01\root\DalroTo.</summary>
	public class ManagementScope
	{
		public ManagementScope(string path)
		{
			string[] parts = path.TrimStart('\\').Split(new[] { '\\' }, 2);
			Machine = parts[0];
			Namespace = parts.Length > 1 ? parts[1] : @"root\cimv2";
		}

		internal string Machine { get; }
		internal string Namespace { get; }
		internal string Folder => Path.Combine(StandInRoot.MachineFolder(Machine), "wmi", Namespace.Replace('\\', Path.DirectorySeparatorChar));

		/// <summary>Fails as for a machine that does not answer when the machine has no state.</summary>
		public void Connect()
		{
			if (!Directory.Exists(StandInRoot.MachineFolder(Machine)))
				throw new ManagementException($"The RPC server {Machine} is unavailable.");
		}
	}

	public class ManagementPath
	{
		public ManagementPath(string path) { ClassName = path; }
		public string ClassName { get; }
	}

	public class ObjectGetOptions { }

	public class InvokeMethodOptions
	{
		public TimeSpan Timeout { get; set; }
	}

	public class ObjectQuery
	{
		public ObjectQuery(string queryString) { QueryString = queryString; }
		public string QueryString { get; }
	}

	public class PropertyData
	{
		internal PropertyData(string name, object value) { Name = name; Value = value; }
		public string Name { get; }
		public object Value { get; }
	}

	public class PropertyDataCollection : IEnumerable
	{
		private readonly IDictionary<string, object> values_;
		internal PropertyDataCollection(IDictionary<string, object> values) { values_ = values; }
		public IEnumerator GetEnumerator() => values_.Select(v => new PropertyData(v.Key, v.Value)).GetEnumerator();
	}

	public class ManagementBaseObject : IDisposable
	{
		internal ManagementBaseObject(IDictionary<string, object> values) { Values = values; }

		internal IDictionary<string, object> Values { get; }

		public object this[string propertyName]
		{
			get
			{
				object value;
				if (!Values.TryGetValue(propertyName, out value))
					throw new ManagementException($"Not found: {propertyName}");
				return value is string text ? text.Replace("%STANDIN_ROOT%", Environment.GetEnvironmentVariable("STANDIN_ROOT")) : value;
			}
			// WMI converts a value to the type of the property it is written to.
			set
			{
				object old;
				lock (InstanceStore.PutLock)
					Values[propertyName] = value != null && Values.TryGetValue(propertyName, out old) && old != null && !(old is Array)
						? Convert.ChangeType(value, old.GetType(), CultureInfo.InvariantCulture) : value;
			}
		}

		public PropertyDataCollection Properties => new PropertyDataCollection(Values);

		public void Dispose() { }
	}

	/// <summary>An instance of a class; Put writes it back to its file.</summary>
	public class ManagementObject : ManagementBaseObject
	{
		private readonly InstanceStore store_;

		internal ManagementObject(InstanceStore store, IDictionary<string, object> values) : base(values) { store_ = store; }

		public ManagementPath Put()
		{
			store_.Save();
			return new ManagementPath(store_.ClassName);
		}
	}

	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private readonly IEnumerable<ManagementObject> items_;
		internal ManagementObjectCollection(IEnumerable<ManagementObject> items) { items_ = items; }
		public int Count => items_.Count();
		public IEnumerator GetEnumerator() => items_.GetEnumerator();
		public void Dispose() { }
	}

	public class ManagementClass : IDisposable
	{
		private readonly ManagementScope scope_;
		private readonly string className_;

		public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
		{
			scope_ = scope;
			className_ = path.ClassName;
		}

		public ManagementObjectCollection GetInstances() => new InstanceStore(scope_, className_).Instances;

		public ManagementBaseObject GetMethodParameters(string methodName) => new ManagementBaseObject(new Dictionary<string, object>());

		public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options) =>
			new ManagementBaseObject(Providers.Invoke(scope_, className_, methodName, inParameters.Values));

		public void Dispose() { }
	}

	/// <summary>Runs "select * from CLASS"; other queries are not served.</summary>
	public class ManagementObjectSearcher : IDisposable
	{
		private readonly ManagementScope scope_;
		private readonly string className_;

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
		{
			string[] words = query.QueryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length != 4 || !words[0].Equals("select", StringComparison.OrdinalIgnoreCase) || !words[2].Equals("from", StringComparison.OrdinalIgnoreCase))
				throw new ManagementException($"Invalid query: {query.QueryString}");
			scope_ = scope;
			className_ = words[3];
		}

		public ManagementObjectCollection Get() => new InstanceStore(scope_, className_).Instances;

		public void Dispose() { }
	}

	public static class ManagementDateTimeConverter
	{
		/// <summary>From DMTF, yyyyMMddHHmmss.ffffff followed by the UTC offset in minutes (+060).</summary>
		public static DateTime ToDateTime(string dmtfDate)
		{
			DateTime local = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
			int offset = int.Parse(dmtfDate.Substring(21), CultureInfo.InvariantCulture);
			return DateTime.SpecifyKind(local.AddMinutes(-offset), DateTimeKind.Utc).ToLocalTime();
		}

		public static string ToDmtfDateTime(DateTime date)
		{
			DateTime local = date.ToLocalTime();
			int offset = (int)TimeZoneInfo.Local.GetUtcOffset(local).TotalMinutes;
			return local.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + (offset < 0 ? "-" : "+") + Math.Abs(offset).ToString("000");
		}
	}
}
