/*
 * Reflection helpers that read attributes from the member named by a value's ToString, as enum
 * values name their own fields, or from a named member of a type. LocalizedDisplayNameAttribute
 * supplies a display name looked up in Resources by key, and GetDisplayName reads it through
 * GetName.
 */
using DalroTo.AutoConnect.MMC.Data;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using DalroTo.AutoConnect.MMC.Data.Tools;
using System.Collections;

namespace DalroTo.AutoConnect.MMC.Types
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
	class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly string _resourceName;
		public override string DisplayName
		{
			get
			{
				// A missing resource key shows as NOT LOCALIZED: followed by the key, rather than
				// null.
				return Resources.ResourceManager.GetString(_resourceName) ?? $@"NOT LOCALIZED:{_resourceName}";
			}
		}

		public LocalizedDisplayNameAttribute(string name)
		{
			_resourceName = name;
		}



	}

	public static class Helpers
	{

		public static string GetDisplayName(this object o)
		{
			return GetName<LocalizedDisplayNameAttribute>(o, nameof(DisplayNameAttribute.DisplayName));
		}

		/// <summary>
		/// Returns the named property of the first attribute of type T. It returns an empty string
		/// when the member is not found, when more than one member matches, or when the member has
		/// no such attribute, and null when the property value is not a string.
		/// </summary>
		public static string GetName<T>(this object o, string propertyName = "Name")
		{
			MemberInfo[] memInfo = o.GetType().GetMember(o.ToString());
			if (memInfo.Length == 1)
			{
				foreach (var attr in memInfo[0].GetCustomAttributes(typeof(T), false).Where(e => e != null))
				{
					return attr.GetType().GetProperty(propertyName).GetValue(attr, null) as string;
				}
			}

			return string.Empty;
		}


		public static IEnumerable<T> AllOfType<T>(this object instance)
		{
			MemberInfo[] memInfo = instance.GetType().GetMember(instance.ToString());
			if(memInfo.Length == 1)
			{
				foreach (var attr in memInfo[0].GetCustomAttributes(typeof(T), false).Where(e => e != null))
				{
					yield return (T)attr;
				}
			}
		}
		public static IEnumerable<T> AllOfType<T>(Type type, string propertyName)
		{
			// SingleOrDefault throws if the name matches more than one member; with no match this
			// returns null rather than an empty sequence.
			MemberInfo p = type.GetMember(propertyName).SingleOrDefault();
			if(p == null)
			{
				return null;
			}

			return p.GetCustomAttributes(true).OfType<T>();
		}

		public static bool IsBrowsable(PropertyInfo p)
		{
			// A property counts as browsable unless it carries a BrowsableAttribute set to false;
			// no attribute at all means browsable.
			return !p.GetCustomAttributes(typeof(BrowsableAttribute), false).Cast<BrowsableAttribute>().Any(e => !e.Browsable);
		}

	}


}
