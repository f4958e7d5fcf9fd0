// Stand-in for the MMC host program (mmc.exe): loads a snap-in extension from QUAVINIX.dll,
// hands it the shared data of the node it extends, and shows one window with the scope tree, the
// selected node's form view, its actions, Refresh and the Properties verb.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;

namespace MmcConsole
{
	public class ConsoleHost : Form
	{
		private readonly TreeView tree_ = new TreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
		private readonly Panel viewPanel_ = new Panel { Dock = DockStyle.Fill };
		private readonly FlowLayoutPanel actionsPanel_ = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 200, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
		private readonly ToolStripButton properties_ = new ToolStripButton("Properties");

		public NamespaceExtension SnapIn { get; }
		public ScopeNode SelectedNode { get; private set; }
		public FormView View { get; private set; }

		/// <summary>
		/// Creates the extension named <paramref name="typeName"/> from the assembly, fills the
		/// shared data items it declares, and initializes it.
		/// </summary>
		public static NamespaceExtension CreateSnapIn(string assemblyPath, string typeName, IDictionary<string, byte[]> sharedData)
		{
			Type type = Assembly.LoadFrom(assemblyPath).GetTypes()
				.First(t => typeof(NamespaceExtension).IsAssignableFrom(t) && (t.Name == typeName || t.FullName == typeName));
			var snapIn = (NamespaceExtension)Activator.CreateInstance(type, nonPublic: true);
			foreach (var item in sharedData)
				snapIn.PrimaryNode.SharedData.GetItem(item.Key)?.SetData(item.Value);
			return snapIn;
		}

		/// <summary>Text as the extended node publishes it: UTF-16 with a terminating NUL.</summary>
		public static byte[] SharedText(string text) => Encoding.Unicode.GetBytes(text + "\0");

		public ConsoleHost(NamespaceExtension snapIn)
		{
			SnapIn = snapIn;
			Text = "Console Root - " + snapIn.GetType().Name;
			ClientSize = new Size(1200, 760);
			snapIn.Window = this;
			snapIn.Console.Owner = this;
			snapIn.Console.PropertySheetShower = node => ShowProperties(node);
			tree_.ImageList = snapIn.ImageList;

			var toolStrip = new ToolStrip { Dock = DockStyle.Top };
			toolStrip.Items.Add(new ToolStripButton("Refresh", null, (s, e) => RefreshNode()));
			properties_.Click += (s, e) => ShowProperties();
			toolStrip.Items.Add(properties_);
			Controls.Add(viewPanel_);
			Controls.Add(actionsPanel_);
			Controls.Add(tree_);
			Controls.Add(toolStrip);

			tree_.AfterSelect += (s, e) => SelectNode((ScopeNode)e.Node.Tag);
			snapIn.PrimaryNode.Changed += (s, e) => { if (IsHandleCreated && InvokeRequired) BeginInvoke(new MethodInvoker(FillTree)); else FillTree(); };
			snapIn.Initialize();
			FillTree();
		}

		/// <summary>The nodes below the extended node, depth first.</summary>
		public IEnumerable<ScopeNode> Nodes => Flatten(SnapIn.PrimaryNode.Children);

		private static IEnumerable<ScopeNode> Flatten(IEnumerable<ScopeNode> nodes) => nodes.SelectMany(n => new[] { n }.Concat(Flatten(n.Children)));

		private void FillTree()
		{
			tree_.Nodes.Clear();
			AddTreeNodes(tree_.Nodes, SnapIn.PrimaryNode.Children);
			tree_.ExpandAll();
			if (SelectedNode != null && !Nodes.Contains(SelectedNode))
				SelectNode(null);
		}

		private static void AddTreeNodes(TreeNodeCollection target, IEnumerable<ScopeNode> nodes)
		{
			foreach (var node in nodes)
			{
				var treeNode = new TreeNode(node.DisplayName) { Tag = node, ImageIndex = node.ImageIndex, SelectedImageIndex = node.SelectedImageIndex };
				target.Add(treeNode);
				AddTreeNodes(treeNode.Nodes, node.Children);
			}
		}

		/// <summary>Selects a node: hides the old view and shows the node's first form view.</summary>
		public void SelectNode(ScopeNode node)
		{
			if (View != null)
			{
				View.Hide();
				viewPanel_.Controls.Clear();
				View.Control?.Dispose();
				View = null;
			}
			SelectedNode = node;
			var description = node?.ViewDescriptions.FirstOrDefault();
			if (description != null)
			{
				View = (FormView)Activator.CreateInstance(description.ViewType ?? typeof(FormView));
				View.ScopeNode = node;
				View.Control = (Control)Activator.CreateInstance(description.ControlType);
				View.Control.Dock = DockStyle.Fill;
				viewPanel_.Controls.Add(View.Control);
				(View.Control as IFormViewControl)?.Initialize(View);
				View.ActionsPaneItems.Changed += (s, e) => FillActions();
				View.Initialize();
				View.Show();
			}
			FillActions();
		}

		public IEnumerable<Action> Actions => View?.ActionsPaneItems.OfType<Action>() ?? Enumerable.Empty<Action>();

		private void FillActions()
		{
			actionsPanel_.Controls.Clear();
			properties_.Enabled = SelectedNode != null && SelectedNode.EnabledStandardVerbs.HasFlag(StandardVerbs.Properties);
			actionsPanel_.Visible = View?.ActionsPaneItems.Count > 0;
			if (View == null)
				return;
			foreach (var item in View.ActionsPaneItems)
			{
				if (item is Action action)
				{
					var button = new Button { Text = action.DisplayName, Width = 180, FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft };
					button.Click += (s, e) => RunAction(action);
					actionsPanel_.Controls.Add(button);
				}
				else
				{
					actionsPanel_.Controls.Add(new Label { Width = 180, Height = 2, BorderStyle = BorderStyle.Fixed3D });
				}
			}
		}

		/// <summary>Runs an action of the actions pane, as a click on it does.</summary>
		public void RunAction(Action action) => View.DoAction(action);

		public void RunAction(string tag) => RunAction(Actions.First(a => Equals(a.Tag, tag)));

		/// <summary>The console's Refresh: the node first, then its view.</summary>
		public void RefreshNode()
		{
			SelectedNode?.DoRefresh();
			View?.DoRefresh();
		}

		/// <summary>The Properties verb: a property sheet with the pages the node adds.</summary>
		public PropertySheet ShowProperties(ScopeNode node = null)
		{
			node = node ?? SelectedNode;
			var pages = new PropertyPageCollection();
			node.AddPropertyPages(pages);
			var sheet = new PropertySheet(pages) { Text = node.DisplayName + " Properties" };
			sheet.Show(this);
			return sheet;
		}
	}

	/// <summary>The property sheet: one tab a page, with OK, Cancel and Apply.</summary>
	public class PropertySheet : Form
	{
		private readonly PropertyPageCollection pages_;

		public PropertySheet(PropertyPageCollection pages)
		{
			pages_ = pages;
			ClientSize = new Size(520, 520);
			var tabs = new TabControl { Dock = DockStyle.Fill };
			foreach (var page in pages)
			{
				var tab = new TabPage(page.Title);
				if (page.Control != null)
				{
					page.Control.Dock = DockStyle.Fill;
					tab.Controls.Add(page.Control);
				}
				tabs.TabPages.Add(tab);
			}
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
			var apply = new Button { Text = "Apply" };
			var cancel = new Button { Text = "Cancel" };
			var ok = new Button { Text = "OK" };
			apply.Click += (s, e) => Apply();
			cancel.Click += (s, e) => Cancel();
			ok.Click += (s, e) => OK();
			buttons.Controls.AddRange(new Control[] { apply, cancel, ok });
			Controls.Add(tabs);
			Controls.Add(buttons);
		}

		/// <summary>MMC creates every page when the sheet opens; Mono's tab control only the shown one, so each is shown once.</summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			var tabs = Controls.OfType<TabControl>().Single();
			foreach (TabPage tab in tabs.TabPages)
				tabs.SelectedTab = tab;
			tabs.SelectedIndex = 0;
		}

		public bool Apply() => pages_.All(p => p.Apply());

		public bool OK()
		{
			bool bClose = pages_.All(p => p.OK());
			if (bClose) Close();
			return bClose;
		}

		public void Cancel()
		{
			foreach (var page in pages_) page.Cancel();
			Close();
		}
	}
}
