/*
 * Classes the XML serializer reads from and writes to the database file. RootEntity holds one list
 * for each table. Each row class takes its ID and comment from ModelEntity, and the three group
 * classes nest their member rows as lists. XmlElement attributes give the stored element names
 * where they differ from the property names, and XmlIgnore keeps a target's validation result out
 * of the file. PrinterTemplate and Printer are not held by RootEntity.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalroTo.MMC.AutoConnect.Data.Models
{
	/// <summary>
	/// The tables as the database file stores them. DataModelMapper maps each model to the entity
	/// of the same name, so the members follow the entities.
	/// </summary>
	public class RootEntity
	{
		/// <summary>
		/// The lists start empty, so a table missing from the file gives an empty list rather than
		/// null.
		/// </summary>
		public List<MatchingMapAdditionalPrinters> MapList { get; set; } = new List<MatchingMapAdditionalPrinters>();
		public List<MatchingDynamicPrinterMatrix> DpmList { get; set; } = new List<MatchingDynamicPrinterMatrix>();
		public List<ServerAddressGroup> ServerAddressList { get; set; } = new List<ServerAddressGroup>();
		public List<AddressRangeGroup> AddressRangeList { get; set; } = new List<AddressRangeGroup>();
		public List<TargetGroup> TargetList { get; set; } = new List<TargetGroup>();
		public List<FilterMapAdditionalPrinters> FilterMapList { get; set; } = new List<FilterMapAdditionalPrinters>();
		public List<FilterDynamicPrinterMatrix> FilterDpmList { get; set; } = new List<FilterDynamicPrinterMatrix>();
	}

	/// <summary>Members of every stored row.</summary>
	public abstract class ModelEntity
	{
		/// <summary>
		/// Stored as the element ID, not Id; renaming the property without this attribute changes
		/// the file format.
		/// </summary>
		[XmlElement("ID")]
		public string Id { get; set; }
		public string Comment { get; set; }
	}

	public class AddressRange : ModelEntity
	{
		public int Order { get; set; }
		public int ProtoIPv4 { get; set; }
		public string Value { get; set; }
	}

	public class AddressRangeGroup : ModelEntity
	{
		public string Name { get; set; }
		/// <summary>
		/// Unlike RootEntity's lists this one has no initial value, so a group read without
		/// addresses leaves it null.
		/// </summary>
		public List<AddressRange> Addresses { get; set; }
	}

	/// <summary>The filter rows keep which columns are shown, one int a column.</summary>
	public class FilterDynamicPrinterMatrix : ModelEntity
	{
		/// <summary>
		/// Each member pairs with the column of the same name in MatchingDynamicPrinterMatrix,
		/// where that name holds the cell's value instead of an int.
		/// </summary>
		public int AddressRangeGroupReference { get; set; }
		public int BitmaskSettings { get; set; }
		public int ClassName { get; set; }
		public int ClientName { get; set; }
		public int DriverName { get; set; }
		public int PrinterName { get; set; }
		public int UserOrGroupName { get; set; }
	}

	public class FilterMapAdditionalPrinters : ModelEntity
	{
		/// <summary>
		/// Its members pair in the same way with the columns of MatchingMapAdditionalPrinters.
		/// </summary>
		public int AddressRangeGroupReference { get; set; }
		public int ClientName { get; set; }
		public int UserOrGroupName { get; set; }
		/// <summary>
		/// Stored as MACAddress, like the MacAddress of MatchingMapAdditionalPrinters.
		/// </summary>
		[XmlElement("MACAddress")]
		public int MacAddress { get; set; }
	}

	public class MatchingDynamicPrinterMatrix : ModelEntity
	{
		public int Order { get; set; }
		public string AddressRangeGroupReference { get; set; }
		public string ClientName { get; set; }
		public string UserOrGroupName { get; set; }
		public int BitmaskSettings { get; set; }
		public string ClassName { get; set; }
		public string DriverName { get; set; }
		public string PrinterName { get; set; }
		public string TargetString { get; set; }
	}

	public class MatchingMapAdditionalPrinters : ModelEntity
	{
		public int Order { get; set; }
		public string AddressRangeGroupReference { get; set; }
		public string ClientName { get; set; }
		public string UserOrGroupName { get; set; }
		public int SpecifiesDefaultPrinter { get; set; }
		public string TargetGroupReference { get; set; }
		[XmlElement("MACAddress")]
		public string MacAddress { get; set; }
	}

	public class ServerAddress : ModelEntity
	{
		public int Order { get; set; }
		public string FqdnServerName { get; set; }
		public string Ip6Address { get; set; }
		public string IpAddress { get; set; }
		public string OperatingSystem { get; set; }
		public string OsArchitecture { get; set; }
		public string ServerName { get; set; }
		public int Status { get; set; }
		public string StatusComment { get; set; }
		public int FailedStatusReason { get; set; }
		public string Uptime { get; set; }
	}

	public class ServerAddressGroup : ModelEntity
	{
		public string Name { get; set; }
		public int Mode { get; set; }
		/// <summary>
		/// No initial value, as with AddressRangeGroup, so it may be null after reading.
		/// </summary>
		public List<ServerAddress> Addresses { get; set; }
	}

	public class Target : ModelEntity
	{
		/// <summary>
		/// Stored as IsColor and IsDuplex and kept as ints, while Printer holds the same features
		/// as bools, so code moving values between them has to convert.
		/// </summary>
		[XmlElement("IsColor")]
		public int Color { get; set; }
		[XmlElement("IsDuplex")]
		public int Duplex { get; set; }
		public int IsDefaultPrinter { get; set; }
		public string PrinterComment { get; set; }
		public string PrinterModel { get; set; }
		public string PrinterLocation { get; set; }
		public string SessionPrinterName { get; set; }
		public string TargetGroupId { get; set; }
		public string TargetString { get; set; }
		/// <summary>
		/// Neither written nor read, so it is empty after each load and has to be set again.
		/// </summary>
		[XmlIgnore]
		public string ValidationError { get; set; }
	}

	public class TargetGroup : ModelEntity
	{
		public string Name { get; set; }
		/// <summary>
		/// No initial value either, so a group without targets may hold null here.
		/// </summary>
		public List<Target> Targets { get; set; }
	}

	/// <summary>A printer of a print server that serves as a template for created printers.</summary>
	public class PrinterTemplate
	{
		public string Name { get; set; }
		/// <summary>Comma-separated port names.</summary>
		public string Ports { get; set; }
		public string Comment { get; set; }
		public string Driver { get; set; }
		public bool ThinPort { get; set; }
	}

	/// <summary>A printer published in the directory.</summary>
	public class Printer
	{
		public string Name { get; set; }
		public string ShareName { get; set; }
		public string ServerName { get; set; }
		public string Driver { get; set; }
		public bool Color { get; set; }
		public bool Duplex { get; set; }
	}
}
