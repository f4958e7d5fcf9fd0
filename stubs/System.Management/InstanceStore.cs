// Stand-in for WMI (System.Management): the file that keeps a class's instances on a machine,
// <instance><property name="N" type="System.UInt32">5</property>...</instance>; an array's
// elements are <item> children.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.Management
{
	internal class InstanceStore
	{
		private readonly string file_;
		private readonly List<ManagementObject> instances_;

		public InstanceStore(ManagementScope scope, string className)
		{
			scope.Connect();
			ClassName = className;
			file_ = Path.Combine(scope.Folder, className + ".xml");
			instances_ = File.Exists(file_)
				? XDocument.Load(file_).Root.Elements("instance").Select(i => new ManagementObject(this, i.Elements("property").ToDictionary(p => (string)p.Attribute("name"), Parse))).ToList()
				: new List<ManagementObject>();
		}

		public string ClassName { get; }

		public ManagementObjectCollection Instances => new ManagementObjectCollection(instances_);

		/// <summary>Taken by each Put and each written property: a provider takes one Put after another.</summary>
		internal static readonly object PutLock = new object();

		/// <summary>
		/// Writes every instance this store loaded, so a Put on one object also saves changes made
		/// to the others from the same query; WMI's Put commits only the instance it is called on.
		/// </summary>
		public void Save()
		{
			lock (PutLock)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file_));
				new XDocument(new XElement("instances", instances_.Select(i => new XElement("instance",
					i.Values.Select(v => new XElement("property", new XAttribute("name", v.Key), Format(v.Value))))))).Save(file_);
			}
		}

		private static object Parse(XElement property)
		{
			var type = (string)property.Attribute("type");
			if (type == null)
				return null;
			if (type.EndsWith("[]"))
			{
				Type elementType = Type.GetType(type.Substring(0, type.Length - 2));
				var items = property.Elements("item").Select(e => Convert.ChangeType(e.Value, elementType, CultureInfo.InvariantCulture)).ToArray();
				Array array = Array.CreateInstance(elementType, items.Length);
				Array.Copy(items, array, items.Length);
				return array;
			}
			return Convert.ChangeType(property.Value, Type.GetType(type), CultureInfo.InvariantCulture);
		}

		private static object[] Format(object value)
		{
			if (value == null)
				return new object[0];
			var content = value is Array array
				? (object)array.Cast<object>().Select(e => new XElement("item", Convert.ToString(e, CultureInfo.InvariantCulture)))
				: Convert.ToString(value, CultureInfo.InvariantCulture);
			return new[] { new XAttribute("type", value.GetType().FullName), content };
		}
	}
}
