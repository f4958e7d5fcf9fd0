/*
 * Attribute that carries a length and a format choice, Default or Path; the length is set by the
 * constructor, while Format is an optional named argument that stays Default when omitted.
 */
using System;
using System.Linq;

namespace DalroTo.AutoConnect.MMC.Data.Binding
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class QuickWatchHintAttribute : System.Attribute
    {
        public enum FormatType
        {
            Default,
            Path
        }

        public FormatType Format { get; set; }
        public int Length { get; set; }

        public QuickWatchHintAttribute(int length)
        {
            Length = length;
        }
    }
}
