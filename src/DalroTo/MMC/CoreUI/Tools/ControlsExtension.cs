using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.MMC.CoreUI.Tools
{
	public static class ControlsExtension
	{
		/// <summary>
		/// Runs work on a pool thread, then onUiThreadDone on the control's thread; either may be
		/// null. An exception of work is logged and onUiThreadDone still runs. It is always queued:
		/// Mono raises OnLoad before the new handle knows its thread, and until then InvokeRequired
		/// says false on every thread.
		/// </summary>
		public static void DoAsync(this Control control, System.Action work, System.Action onUiThreadDone)
		{
			Task.Run(() =>
			{
				try
				{
					work?.Invoke();
				}
				catch (Exception e)
				{
					Log.Err(e, "Background work failed", nameof(DoAsync));
				}
				if (onUiThreadDone != null)
					control.SafeInvoke(new MethodInvoker(onUiThreadDone), forceInvoke: true);
			});
		}

		public static void DoAsync(this Control control, System.Action work) => DoAsync(control, work, null);

		/// <summary>All controls below the control, depth first.</summary>
		public static IEnumerable<Control> ControlsRecursive(this Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control grandChild in child.ControlsRecursive())
					yield return grandChild;
			}
		}

		/// <summary>The control's parents, nearest first.</summary>
		public static IEnumerable<Control> ReversedControlsRecursive(this Control control)
		{
			for (Control parent = control.Parent; parent != null; parent = parent.Parent)
				yield return parent;
		}

		/// <summary>The cell under a point of the screen, or null.</summary>
		public static DataGridViewCell GetCellAtScreenLocation(this DataGridView grid, Point screenLocation)
		{
			Point client = grid.PointToClient(screenLocation);
			DataGridView.HitTestInfo hit = grid.HitTest(client.X, client.Y);
			return hit.RowIndex >= 0 && hit.ColumnIndex >= 0 ? grid[hit.ColumnIndex, hit.RowIndex] : null;
		}

		/// <summary>
		/// Makes the cell current and its row selected; bExclusive clears any other selection
		/// first.
		/// </summary>
		public static void SelectCellAndRow(this DataGridView grid, DataGridViewCell cell, bool bExclusive)
		{
			if (cell == null || cell.RowIndex < 0)
				return;
			if (bExclusive)
				grid.ClearSelection();
			grid.CurrentCell = cell;
			grid.Rows[cell.RowIndex].Selected = true;
		}

		private const int EM_SETCUEBANNER = 0x1501;

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

		/// <summary>The grey text an empty text box shows. Mono's text box has none, so there it shows nothing.</summary>
		public static void SetCueBanner(this TextBox textBox, string text)
		{
			if (Type.GetType("Mono.Runtime") == null)
				SendMessage(textBox.Handle, EM_SETCUEBANNER, IntPtr.Zero, text);
		}
	}

	public static class Extensions
	{
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (T item in items)
				action(item);
		}

		/// <summary>From the last item to the first, so the action may remove the item it gets.</summary>
		public static void ForEachReversed<T>(this IList<T> items, Action<T> action)
		{
			for (int i = items.Count - 1; i >= 0; i--)
				action(items[i]);
		}

		public static void ForEachReversed<T>(this IEnumerable<T> items, Action<T> action) => new List<T>(items).ForEachReversed(action);

		/// <summary>
		/// A path as another machine reaches it: C:\data\ac.xml gives \\THISMACHINE\C$\data\ac.xml;
		/// a UNC or other path is returned as it is.
		/// </summary>
		public static string AnyPathToUncPath(this string path)
		{
			if (path == null || path.Length < 3 || path[1] != ':' || !char.IsLetter(path[0]))
				return path;
			return $@"\\{Environment.MachineName}\{char.ToUpperInvariant(path[0])}${path.Substring(2)}";
		}
	}
}
