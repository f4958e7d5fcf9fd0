using System.Runtime.CompilerServices;
using DalroTo.MMC.AutoConnect.Data;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using Microsoft.ManagementConsole;

namespace DalroTo.AutoConnect.MMC
{
	/// <summary>
	/// The state one snap-in's nodes share: the data model of its server and what may be done
	/// with it.
	/// </summary>
	public class SnapInGlobals
	{
		private static readonly ConditionalWeakTable<ScopeNode, SnapInGlobals> instances_ = new ConditionalWeakTable<ScopeNode, SnapInGlobals>();
		private static readonly SnapInGlobals unattached_ = new SnapInGlobals();

		/// <summary>
		/// The globals of the MainNode the node stands under; a node under none gets a common
		/// instance.
		/// </summary>
		public static SnapInGlobals InstanceFor(ScopeNode node)
		{
			while (node != null && !(node is MainNode))
				node = node.Parent;
			return node == null ? unattached_ : instances_.GetValue(node, n => new SnapInGlobals());
		}

		public AutoConnectDataModel DataModel { get; set; }

		public IDataSource DataSource => DataModel?.DataSource;

		public void InvalidateDataSource() => DataModel?.InvalidateDataSource();

		public bool IsConfigurationWriteable { get; set; }

		public bool IsDatabaseWriteable { get; set; }

		public bool IsDownwardCompatible => DataModel?.IsDownwardCompatible ?? true;

		public bool IsPremiumLicPresent { get; set; }

		public bool IsSnapInInDirtyState { get; set; }

		public string ServerName { get; set; }

		public SnapInBase SnapIn { get; set; }
	}
}
