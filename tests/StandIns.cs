using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls;
using DalroTo.MMC.CoreUI.Tools;
using Microsoft.ManagementConsole;
using MmcConsole;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUAVINIX.Tests
{
	/// <summary>
	/// A fresh copy of the sample stand-in state (stubs/sample) for each test, and the console
	/// program's way of starting an extension.
	/// </summary>
	public abstract class StandInTest : IDisposable
	{
		protected StandInTest()
		{
			Root = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
			Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample"), Root);
			Environment.SetEnvironmentVariable("STANDIN_ROOT", Root);
			// Layouts kept per user from earlier tests would change what a view shows.
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\DalroTo", false);
		}

		protected string Root { get; }

		protected string DatabaseFile => Path.Combine(Root, "PRINTSRV01", "AutoConnect.xml");

		private static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(from))
				Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
		}

		/// <summary>The server extension on a machine, as the console program starts it.</summary>
		protected static ConsoleHost StartServerExtension(string machine) =>
			new ConsoleHost(ConsoleHost.CreateSnapIn(typeof(MainNode).Assembly.Location, "FENNOLIOSnapInExtension",
				new Dictionary<string, byte[]> { { "MMC_SNAPIN_MACHINE_NAME", ConsoleHost.SharedText(machine) } }));

		protected static T Node<T>(ConsoleHost host) where T : ScopeNode => host.Nodes.OfType<T>().First();

		/// <summary>
		/// Shows the host and selects the node of that name; returns the view's control once its
		/// grids have their data.
		/// </summary>
		protected static Control Select(ConsoleHost host, string nodeName)
		{
			if (!host.Visible)
				host.Show();
			host.SelectNode(host.Nodes.First(n => n.DisplayName == nodeName));
			Control view = host.View.Control;
			WaitFor(() => Grids(view).Any() && Grids(view).All(g => g.Initialized && g.DataSource != null));
			return view;
		}

		protected static IEnumerable<AutoConnectMappingGridView> Grids(Control view) =>
			view.ControlsRecursive().OfType<AutoConnectMappingGridView>();

		protected static IEnumerable<DataEntity> Rows(DataGridView grid) =>
			grid.Rows.Cast<DataGridViewRow>().Select(r => r.DataBoundItem).OfType<DataEntity>();

		/// <summary>The dirty panel's Publish button, as the user clicks it.</summary>
		protected static void Publish(Control view) =>
			view.ControlsRecursive().OfType<DirtyWarningPanel>().Single().ControlsRecursive().OfType<Button>().First(b => b.Name == "btnPublish").PerformClick();

		/// <summary>Lets the window's queued work (DoAsync's UI half) run until the condition holds.</summary>
		protected static void WaitFor(Func<bool> condition, int seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException("The condition was not met in time.");
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>Types a value into a grid's cell: begins the edit, enters the text, ends the edit.</summary>
		protected static void Type(DataGridView grid, int row, string column, string value)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			grid.EditingControl.Text = value;
			grid.EndEdit();
		}

		/// <summary>Runs the window's messages and timers for a while.</summary>
		protected static void Pump(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>A click of the mouse on a control, as its MouseClick and Click events see it.</summary>
		protected static void Click(Control control)
		{
			var args = new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0);
			Raise(control, "OnMouseClick", args);
			Raise(control, "OnClick", args);
		}

		/// <summary>A click of the mouse on a grid's cell, or a double click: presses that select it, then the click.</summary>
		protected static void ClickCell(DataGridView grid, int row, int column, bool bDouble = false)
		{
			System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(column, row, false);
			foreach (int clicks in bDouble ? new[] { 1, 2 } : new[] { 1 })
			{
				var args = new MouseEventArgs(MouseButtons.Left, clicks, cell.X + 3, cell.Y + 3, 0);
				Raise(grid, "OnMouseDown", args);
				Raise(grid, "OnMouseUp", args);
				Raise(grid, clicks == 1 ? "OnMouseClick" : "OnMouseDoubleClick", args);
			}
		}

		/// <summary>
		/// A right click on a column's header, and a click on that column's entry of the menu that
		/// pops up; a hidden column is shown again from the header of a column that is shown.
		/// </summary>
		protected static void ChooseFromHeaderMenu(DataGridView grid, string column, bool bVisible)
		{
			DataGridViewColumn at = grid.Columns[column].Visible ? grid.Columns[column] : grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).First();
			ChooseFromMenu(grid, -1, at.Index, grid.Columns[column].HeaderText, item => Assert.NotEqual(bVisible, item.Checked));
		}

		/// <summary>A right click on a cell (row -1: a column's header), and a click on the entry of the menu that pops up.</summary>
		protected static void ChooseFromMenu(DataGridView grid, int row, int column, string text, Action<MenuItem> check = null) =>
			ChooseFromMenu(grid, () =>
			{
				System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(column, row, false);
				var args = new MouseEventArgs(MouseButtons.Right, 1, cell.X + 3, cell.Y + 3, 0);
				Raise(grid, "OnMouseDown", args);
				Raise(grid, "OnMouseUp", args);
				Raise(grid, "OnMouseClick", args);
			}, text, check);

		/// <summary>
		/// Opens a control's menu and clicks its entry whose text starts with the given one. The
		/// popup runs its own loop (Mono's menu tracker of the form), which runs what is queued to
		/// the control: the choice, then a message that lets the loop see the popup gone.
		/// </summary>
		protected static void ChooseFromMenu(Control control, System.Action open, string text, Action<MenuItem> check = null)
		{
			var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			string failure = "The menu did not open.";
			control.BeginInvoke(new MethodInvoker(() =>
			{
				object tracker = typeof(Control).GetProperty("ActiveTracker", flags).GetValue(control.FindForm());
				if (tracker == null)
					return;
				var menu = (Menu)tracker.GetType().GetField("TopMenu").GetValue(tracker);
				MenuItem item = menu.MenuItems.Cast<MenuItem>().First(m => m.Text.StartsWith(text));
				check?.Invoke(item);
				failure = item.Enabled ? null : "The entry is disabled.";
				if (item.Enabled)
					tracker.GetType().GetMethod("ExecFocusedItem", flags).Invoke(tracker, new object[] { menu, item });
				else
					((Control)typeof(Menu).GetField("Wnd", flags).GetValue(menu)).Hide();
				control.BeginInvoke(new MethodInvoker(() => { }));
			}));
			open();
			Assert.True(failure == null, failure);
		}

		/// <summary>Keys pressed in a control, as its KeyDown sees them.</summary>
		protected static void Press(Control control, Keys keys) => Raise(control, "OnKeyDown", new KeyEventArgs(keys));

		private static void Raise(Control control, string method, EventArgs args) =>
			typeof(Control).GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { args });

		/// <summary>
		/// Answers the modal dialogs the code opens while it is alive, as a user would: a file
		/// dialog gets FilePath and its Save/Open button; a message box is recorded and answered
		/// with the button of Answer (OK by default).
		/// </summary>
		protected sealed class Dialogs : IDisposable
		{
			private readonly Timer timer_ = new Timer { Interval = 200 };

			public Dialogs()
			{
				timer_.Tick += (s, e) => Answer();
				timer_.Start();
			}

			private readonly HashSet<Form> handled_ = new HashSet<Form>();

			public string FilePath { get; set; }
			public DialogResult Reply { get; set; } = DialogResult.OK;

			/// <summary>Called once for each other modal form that opens, e.g. an editor.</summary>
			public Action<Form> OnForm { get; set; }
			public List<string> Messages { get; } = new List<string>();

			private void Answer()
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				{
					if (form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm" && FilePath != null)
					{
						form.ControlsRecursive().OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).Last().Text = FilePath;
						form.ControlsRecursive().OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
					}
					else if (form.GetType().Name == "MessageBoxForm")
					{
						Messages.Add(form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(form) as string);
						// Mono's message box buttons carry no DialogResult; they are known by their text.
						var buttons = form.ControlsRecursive().OfType<Button>().ToDictionary(b => b.Text.Replace("&", ""));
						buttons[new[] { Reply.ToString(), "OK", "Yes" }.First(buttons.ContainsKey)].PerformClick();
					}
					else if (form.Modal && OnForm != null && handled_.Add(form))
					{
						// Run from the form's own message loop, so that dialogs it opens in turn
						// are answered by later ticks.
						form.BeginInvoke(new MethodInvoker(() =>
						{
							try
							{
								OnForm(form);
							}
							catch (Exception e)
							{
								Messages.Add(e.ToString());
								form.Close();
							}
						}));
					}
				}
			}

			public void Dispose() => timer_.Dispose();
		}

		public virtual void Dispose()
		{
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}
	}
}
