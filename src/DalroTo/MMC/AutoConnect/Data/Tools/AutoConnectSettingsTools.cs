using DalroTo.MMC.AutoConnect.Data.Retriever;

namespace DalroTo.MMC.AutoConnect.Data.Tools
{
	/// <summary>Where the database file of a data source lies.</summary>
	public static class AutoConnectSettingsTools
	{
		/// <summary>The database file: a file source's own, or the one the service's settings name.</summary>
		public static string GetAutoConnectConfigurationFilePath(IDataSource source)
		{
			return source is XmlDataSource ? ((XmlDataSource)source).DatabaseLocation : source?.GetValue("DatabaseConnectionString", ClassType.Default) as string;
		}

		/// <summary>The host of a database file on a network share, e.g. "fs01" for \\fs01\share\ac.xml; null for a local file.</summary>
		public static string GetHostNameOfConfigurationFile(IDataSource source)
		{
			string path = GetAutoConnectConfigurationFilePath(source)?.Replace('/', '\\');
			if (path == null || !path.StartsWith(@"\\"))
				return null;
			int end = path.IndexOf('\\', 2);
			return end < 0 ? path.Substring(2) : path.Substring(2, end - 2);
		}

		public static bool IsConfigurationFileOnLocalMachine(IDataSource source) => GetHostNameOfConfigurationFile(source) == null;
	}
}
