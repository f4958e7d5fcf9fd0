/*
 * Attribute that stores one control name; TypeToJumpTarget returns the name from the first such
 * attribute it finds on a property type.
 */
using System;
using System.Linq;

namespace DalroTo.AutoConnect.MMC.Data.Binding
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class JumpToControlAttribute : System.Attribute
    {
        public string ControlName { get; }

        public JumpToControlAttribute(string controlName)
        {
            ControlName = controlName;
        }
    }
}
