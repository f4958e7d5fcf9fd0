/*
 * Saves and restores, in the current user's registry hive, a grid's column layout and whether a
 * collapsible panel is collapsed. Each class builds its key path by joining fixed and caller-given
 * segments and dropping null or empty ones. The persist and restore calls must get the same
 * arguments to reach the same key. Restoring does nothing when the key or a value is missing.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>
	/// Keeps the order, width and visibility of a grid's columns per user, under
	/// HKCU\Software\DalroTo\&lt;unit&gt;\Columns\&lt;entity&gt;[\&lt;machine&gt;], one value a column:
	/// "displayIndex;width;visible".
	/// </summary>
	public static class PersistentColumns
	{
		/// <summary>
		/// A null subFolder becomes "Columns" and an empty one is dropped, so ("Unit", "Orders",
		/// null, null) gives Software\DalroTo\Unit\Columns\Orders.
		/// </summary>
		private static string KeyName(string unitName, string entityKey, string machineDiscriminator, string subFolder) =>
			string.Join(@"\", new[] { @"Software\DalroTo", unitName, subFolder ?? "Columns", entityKey, machineDiscriminator }.Where(s => !string.IsNullOrEmpty(s)));

		public static void Persist(string unitName, DataGridView grid, string entityKey, string machineDiscriminator, string subFolder)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName(unitName, entityKey, machineDiscriminator, subFolder)))
			{
				// Values are keyed by column name, so each save overwrites that column's earlier
				// entry.
				foreach (DataGridViewColumn column in grid.Columns)
					key.SetValue(column.Name, $"{column.DisplayIndex};{column.Width};{(column.Visible ? 1 : 0)}");
			}
		}

		public static void Restore(string unitName, DataGridView grid, string entityKey, string machineDiscriminator, string subFolder)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName(unitName, entityKey, machineDiscriminator, subFolder)))
			{
				if (key == null)
					return;
				// Lowest index first, so that each column lands where it was.
				var saved = grid.Columns.Cast<DataGridViewColumn>()
					.Select(c => new { Column = c, Parts = (key.GetValue(c.Name) as string)?.Split(';') })
					.Where(s => s.Parts?.Length >= 2)
					.OrderBy(s => int.Parse(s.Parts[0]));
				foreach (var s in saved)
				{
					// Clamping keeps the index in range when the grid now has fewer columns: a
					// saved 7 in a five-column grid becomes 4.
					s.Column.DisplayIndex = System.Math.Min(int.Parse(s.Parts[0]), grid.Columns.Count - 1);
					s.Column.Width = int.Parse(s.Parts[1]);
					// A two-part value has no visibility flag and leaves the column's visibility
					// as it is.
					if (s.Parts.Length > 2)
						s.Column.Visible = s.Parts[2] == "1";
				}
			}
		}
	}

	/// <summary>
	/// Keeps whether a collapsible panel is collapsed, per user, under
	/// HKCU\Software\DalroTo\&lt;snap-in&gt;[\&lt;sub folder&gt;]\Panels, one value a panel name.
	/// </summary>
	public static class PersistentControl
	{
		private static string KeyName(string snapInName, string registrySubFolder) =>
			string.Join(@"\", new[] { @"Software\DalroTo", snapInName, registrySubFolder, "Panels" }.Where(s => !string.IsNullOrEmpty(s)));

		public static void PersistCollapsedState(string snapInName, string registrySubFolder, CollapsibleDataView view)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName(snapInName, registrySubFolder)))
				key.SetValue(view.Name, view.Collapsed ? 1 : 0, RegistryValueKind.DWord);
		}

		public static void RestoreCollapsedState(string snapInName, string registrySubFolder, CollapsibleDataView view)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName(snapInName, registrySubFolder)))
			{
				object value = key?.GetValue(view.Name);
				// Only an int (DWORD) value is applied; a value of another kind, or none, leaves
				// Collapsed unchanged.
				if (value is int)
					view.Collapsed = (int)value != 0;
			}
		}
	}
}
