using System;
using System.IO;
using System.Text;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
	/// <summary>
	/// The tables in a database file (XML) at DatabaseLocation. It holds no service settings.
	/// </summary>
	public class XmlDataSource : IDataSource
	{
		public string DatabaseLocation { get; set; }

		public bool IsDownwardCompatible { get; set; }

		/// <summary>
		/// From the path: not configured without one; network for a UNC path, else local; not
		/// accessible when the file cannot be read, not writeable when it cannot be written.
		/// </summary>
		public LocationType LocationType
		{
			get
			{
				if (string.IsNullOrEmpty(DatabaseLocation))
					return LocationType.NotConfigured;

				LocationType type = DatabaseLocation.StartsWith(@"\\") || DatabaseLocation.StartsWith("//") ? LocationType.Network : LocationType.Local;
				if (!File.Exists(DatabaseLocation))
					return type | LocationType.NotAccessible;
				try
				{
					using (new FileStream(DatabaseLocation, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
					{
					}
				}
				catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
				{
					return type | LocationType.NotWriteable;
				}
				return (File.GetAttributes(DatabaseLocation) & FileAttributes.ReadOnly) != 0 ? type | LocationType.NotWriteable : type;
			}
		}

		/// <summary>Only the tables can be written here; the service settings are not in the file.</summary>
		public bool IsWritable(AccessType accessType) =>
			accessType == AccessType.Tables && !LocationType.HasFlag(LocationType.NotConfigured, LocationType.NotAccessible, LocationType.NotWriteable);

		public string RetrieveDatabaseStructure() => File.ReadAllText(DatabaseLocation);

		public void WriteDatabaseStructure(string structure) => File.WriteAllText(DatabaseLocation, structure, new UTF8Encoding(false));

		public object GetValue(string name, ClassType classType) => null;

		public bool SetValue(string name, object value, bool bAutoCommit, ClassType classType) => false;

		public bool Commit(ClassType classType) => false;
	}
}
