using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using DalroTo.MMC.AutoConnect.Data.Retriever;

namespace DalroTo.MMC.AutoConnect.Data
{
	/// <summary>
	/// The tables of one server or database file: Value reads them from the data source and writes
	/// them back.
	/// </summary>
	public class AutoConnectDataModel
	{
		private readonly string serverName_;
		private readonly bool bUseWmiDataSource_;
		private string databaseLocation_;
		private IDataSource dataSource_;

		public AutoConnectDataModel(string serverName, bool bUseWmiDataSource, bool bIsDownwardCompatible)
		{
			serverName_ = serverName;
			bUseWmiDataSource_ = bUseWmiDataSource;
			IsDownwardCompatible = bIsDownwardCompatible;
		}

		public bool IsDownwardCompatible { get; }

		/// <summary>
		/// The service over WMI, reading the database file directly when the file its settings
		/// name can be reached from here; or only a database file. Made anew after
		/// InvalidateDataSource.
		/// </summary>
		public IDataSource DataSource => dataSource_ ?? (dataSource_ = CreateDataSource());

		/// <summary>Drops the data source, so that the next use reads the server afresh.</summary>
		public void InvalidateDataSource()
		{
			// A database file chosen for a file source stays chosen.
			databaseLocation_ = (dataSource_ as XmlDataSource)?.DatabaseLocation ?? databaseLocation_;
			dataSource_ = null;
		}

		public Models.RootEntity Value
		{
			get { return Deserialize(DataSource.RetrieveDatabaseStructure()); }
			set { DataSource.WriteDatabaseStructure(SerializeDeep(value)); }
		}

		public static string SerializeDeep(Models.RootEntity root)
		{
			var stream = new MemoryStream();
			using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
			{
				new XmlSerializer(typeof(Models.RootEntity)).Serialize(writer, root);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static Models.RootEntity Deserialize(string structure)
		{
			if (structure == null)
				return null;

			// DTDs are ignored and no resolver is set, so the document cannot load external entities.
			using (var reader = XmlReader.Create(new StringReader(structure), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
			{
				return (Models.RootEntity)new XmlSerializer(typeof(Models.RootEntity)).Deserialize(reader);
			}
		}

		private IDataSource CreateDataSource()
		{
			if (!bUseWmiDataSource_)
				return new XmlDataSource { DatabaseLocation = databaseLocation_, IsDownwardCompatible = IsDownwardCompatible };

			var wmiDataSource = new WmiDataSource(serverName_) { IsDownwardCompatible = IsDownwardCompatible };
			string location = wmiDataSource.GetValue("DatabaseConnectionString", ClassType.Default) as string;
			if (string.IsNullOrEmpty(location) || new XmlDataSource { DatabaseLocation = location }.LocationType.HasFlag(LocationType.NotAccessible))
				return wmiDataSource;
			return new MixedDataSource(serverName_, location) { IsDownwardCompatible = IsDownwardCompatible };
		}
	}
}
