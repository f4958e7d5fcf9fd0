// Stand-in for the directory (System.DirectoryServices): only the members the snap-in calls. The
// directory is $STANDIN_ROOT/directory.xml, <directory forest="..."> holding one <object> a
// directory object, its attributes as XML attributes (objectSid as S-1-... text, multi-valued
// memberOf as names split by ';'). LDAP:// and GC:// paths search every object; a WinNT://
// computer's children are its users and groups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Xml.Linq;

namespace System.DirectoryServices
{
	public enum SearchScope { Base, OneLevel, Subtree }

	public class DirectoryEntry : IDisposable
	{
		private readonly XElement object_;

		public DirectoryEntry() { }
		public DirectoryEntry(string path) { Path = path; }
		public DirectoryEntry(object adsObject) { object_ = (XElement)adsObject; }

		public string Path { get; set; }
		public DirectoryEntries Children => new DirectoryEntries();
		public PropertyCollection Properties => new PropertyCollection(object_);

		/// <summary>The native methods the code calls: Groups, the groups the object is a member of.</summary>
		public object Invoke(string methodName, params object[] args)
		{
			if (methodName != "Groups")
				throw new NotSupportedException(methodName);
			var names = ((string)object_.Attribute("memberOf") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			return Directory.Objects().Where(o => names.Contains((string)o.Attribute("name"), StringComparer.OrdinalIgnoreCase)).ToList();
		}

		public void Dispose() { }
	}

	public class DirectoryEntries
	{
		/// <summary>The child of that name and class; it throws when there is none, as the directory does.</summary>
		public DirectoryEntry Find(string name, string schemaClassName) =>
			new DirectoryEntry(Directory.Objects().FirstOrDefault(o => Is(o, "objectclass", schemaClassName) && Is(o, "name", name))
				?? throw new DirectoryNotFoundException($"{name} is not in the directory."));

		internal static bool Is(XElement o, string attribute, string value) =>
			string.Equals((string)o.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(attribute, StringComparison.OrdinalIgnoreCase)), value, StringComparison.OrdinalIgnoreCase);
	}

	public class PropertyCollection
	{
		private readonly XElement object_;
		internal PropertyCollection(XElement o) { object_ = o; }
		public PropertyValueCollection this[string name] => new PropertyValueCollection(Directory.Values(object_, name));
	}

	public class PropertyValueCollection : ReadOnlyCollectionBase
	{
		internal PropertyValueCollection(IEnumerable<object> values) { foreach (object v in values) InnerList.Add(v); }
		public object this[int index] => InnerList[index];
	}

	public class ResultPropertyValueCollection : ReadOnlyCollectionBase
	{
		internal ResultPropertyValueCollection(IEnumerable<object> values) { foreach (object v in values) InnerList.Add(v); }
		public object this[int index] => InnerList[index];
	}

	public class ResultPropertyCollection
	{
		private readonly XElement object_;
		internal ResultPropertyCollection(XElement o) { object_ = o; }
		public ResultPropertyValueCollection this[string name] => new ResultPropertyValueCollection(Directory.Values(object_, name));
	}

	public class SearchResult
	{
		internal SearchResult(XElement o) { Properties = new ResultPropertyCollection(o); }
		public ResultPropertyCollection Properties { get; }
	}

	public class DirectorySearcher : IDisposable
	{
		public DirectorySearcher(DirectoryEntry searchRoot) { SearchRoot = searchRoot; }
		public DirectorySearcher(DirectoryEntry searchRoot, string filter) : this(searchRoot) { Filter = filter; }

		public DirectoryEntry SearchRoot { get; }
		public string Filter { get; set; }
		public SearchScope SearchScope { get; set; } = SearchScope.Subtree;
		public int PageSize { get; set; }
		public int SizeLimit { get; set; }
		public List<string> PropertiesToLoad { get; } = new List<string>();

		public SearchResult FindOne() => FindAll().Cast<SearchResult>().FirstOrDefault();

		/// <summary>The objects that match the filter: (attr=value) terms, joined by (&amp;...); values escaped as \XX.</summary>
		public SearchResultCollection FindAll()
		{
			var terms = System.Text.RegularExpressions.Regex.Matches(Filter ?? "", @"\(([^()&|!=]+)=([^()]*)\)").Cast<System.Text.RegularExpressions.Match>()
				.Select(m => new { Attribute = m.Groups[1].Value, Value = System.Text.RegularExpressions.Regex.Replace(m.Groups[2].Value, @"\\([0-9a-fA-F]{2})", h => ((char)Convert.ToInt32(h.Groups[1].Value, 16)).ToString()) }).ToList();
			return new SearchResultCollection(Directory.Objects()
				.Where(o => terms.All(t => DirectoryEntries.Is(o, t.Attribute == "objectCategory" ? "objectclass" : t.Attribute, t.Value)))
				.Select(o => new SearchResult(o)));
		}

		public void Dispose() { }
	}

	/// <summary>The results of a search; the directory's own collection holds resources until disposed.</summary>
	public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
	{
		internal SearchResultCollection(IEnumerable<SearchResult> results) { InnerList.AddRange(results.ToList()); }
		public void Dispose() { }
	}

	internal static class Directory
	{
		internal static XElement Root =>
			XElement.Load(System.IO.Path.Combine(Environment.GetEnvironmentVariable("STANDIN_ROOT") ?? ".", "directory.xml"));

		internal static IEnumerable<XElement> Objects() => Root.Elements("object");

		/// <summary>An attribute's values: objectSid as its binary form, TRUE/FALSE as booleans, memberOf split.</summary>
		internal static IEnumerable<object> Values(XElement o, string name)
		{
			string text = (string)o?.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase));
			if (text == null)
				yield break;
			if (name.Equals("objectSid", StringComparison.OrdinalIgnoreCase))
			{
				var sid = new SecurityIdentifier(text);
				var binary = new byte[sid.BinaryLength];
				sid.GetBinaryForm(binary, 0);
				yield return binary;
			}
			else if (text == "TRUE" || text == "FALSE")
				yield return text == "TRUE";
			else
				foreach (string value in text.Split(';'))
					yield return value;
		}
	}
}

namespace System.DirectoryServices.ActiveDirectory
{
	public class Forest
	{
		public string Name { get; internal set; }
		public override string ToString() => Name;
	}

	public class Domain
	{
		public Forest Forest { get; private set; }
		public static Domain GetCurrentDomain() => new Domain { Forest = new Forest { Name = (string)System.DirectoryServices.Directory.Root.Attribute("forest") } };
	}
}
