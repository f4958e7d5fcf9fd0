using System;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>
    /// A printer target, \\server.domain\printer, shown with the server's short name:
    /// \\server\printer.
    /// </summary>
    public class TargetStringServerNameFilter : DisplayableValueFilterBase
    {
        /// <summary>The server of \\server\printer; a text of another form is returned as it is.</summary>
        public static string ServerName(string targetString)
        {
            if (targetString == null || !targetString.StartsWith(@"\\"))
                return targetString;
            int end = targetString.IndexOf('\\', 2);
            return end < 0 ? targetString.Substring(2) : targetString.Substring(2, end - 2);
        }

        public override object GetDisplayableValue(DataEntity root, object source, Type outType)
        {
            string target = source as string;
            string server = ServerName(target);
            if (target == null || server == target || server.IndexOf('.') < 0)
                return source;
            return @"\\" + server.Substring(0, server.IndexOf('.')) + target.Substring(2 + server.Length);
        }
    }
}
