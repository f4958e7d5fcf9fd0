/*
 * Attribute that stores one name string for the member it marks; it can be applied at most once
 * per target.
 */
using System;
using System.Linq;

namespace DalroTo.AutoConnect.MMC.Data.Binding
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class WmiPropertyNameAttribute : System.Attribute
    {
        public string Name { get; }

        public WmiPropertyNameAttribute(string name)
        {
            Name = name;
        }
    }
}
