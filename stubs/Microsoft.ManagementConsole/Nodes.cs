// Stand-in for the MMC 3.0 scope nodes, shared data and property pages
// (Microsoft.ManagementConsole): only the members the snap-in calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
	[Flags]
	public enum StandardVerbs
	{
		None = 0,
		Properties = 1,
		Print = 2,
		Refresh = 4,
	}

	/// <summary>Handed to the notification overrides; this console runs them synchronously.</summary>
	public class AsyncStatus
	{
	}

	/// <summary>A node of the console's scope tree.</summary>
	public class ScopeNode
	{
		private readonly SnapInBase snapIn_;

		public ScopeNode() : this(false)
		{
		}

		public ScopeNode(bool hideExpandIcon)
		{
			HideExpandIcon = hideExpandIcon;
			snapIn_ = SnapInBase.Current;
			Children = new ScopeNodeCollection(this);
		}

		public bool HideExpandIcon { get; }
		public string DisplayName { get; set; }
		public int ImageIndex { get; set; } = -1;
		public int SelectedImageIndex { get; set; } = -1;
		public StandardVerbs EnabledStandardVerbs { get; set; }
		public ScopeNode Parent { get; internal set; }
		public ScopeNodeCollection Children { get; }
		public List<FormViewDescription> ViewDescriptions { get; } = new List<FormViewDescription>();
		public SnapInBase SnapIn => Parent?.SnapIn ?? snapIn_;

		/// <summary>Raised when the tree under this node changes, so the console redraws it.</summary>
		internal event EventHandler Changed;

		internal void RaiseChanged()
		{
			if (Parent != null) Parent.RaiseChanged();
			else Changed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Opens the node's property sheet, as the Properties verb does.</summary>
		public void ShowPropertySheet(string title) => SnapIn.Console.PropertySheetShower?.Invoke(this);

		protected virtual void OnAction(Action action, AsyncStatus status) { }
		protected virtual void OnRefresh(AsyncStatus status) { }
		protected virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection) { }

		internal void DoAction(Action action) => OnAction(action, new AsyncStatus());
		internal void DoRefresh() => OnRefresh(new AsyncStatus());
		internal void AddPropertyPages(PropertyPageCollection pages) => OnAddPropertyPages(pages);
	}

	public class ScopeNodeCollection : Collection<ScopeNode>
	{
		private readonly ScopeNode owner_;

		internal ScopeNodeCollection(ScopeNode owner) { owner_ = owner; }

		protected override void InsertItem(int index, ScopeNode item)
		{
			item.Parent = owner_;
			base.InsertItem(index, item);
			owner_.RaiseChanged();
		}

		protected override void ClearItems()
		{
			foreach (var item in this) item.Parent = null;
			base.ClearItems();
			owner_.RaiseChanged();
		}

		protected override void RemoveItem(int index)
		{
			this[index].Parent = null;
			base.RemoveItem(index);
			owner_.RaiseChanged();
		}
	}

	/// <summary>The node of the extended snap-in under which an extension adds its nodes.</summary>
	public class PrimaryScopeNode : ScopeNode
	{
		internal PrimaryScopeNode() { }

		public SharedData SharedData { get; } = new SharedData();
	}

	/// <summary>The data the extended node publishes, by clipboard format.</summary>
	public class SharedData
	{
		private readonly List<SharedDataItem> items_ = new List<SharedDataItem>();

		public void Add(SharedDataItem item) => items_.Add(item);

		public SharedDataItem GetItem(string clipboardFormatId) => items_.FirstOrDefault(i => i.ClipboardFormatId == clipboardFormatId);
	}

	public class SharedDataItem
	{
		private byte[] data_;

		public SharedDataItem(string clipboardFormatId) { ClipboardFormatId = clipboardFormatId; }

		public string ClipboardFormatId { get; }

		public byte[] GetData() => data_;

		internal void SetData(byte[] data) => data_ = data;
	}

	/// <summary>A page of the property sheet the console shows for the Properties verb.</summary>
	public class PropertyPage
	{
		public string Title { get; set; }
		public Control Control { get; set; }
		public bool Dirty { get; set; }

		protected virtual bool OnApply() => true;
		protected virtual bool OnOK() => OnApply();
		protected virtual void OnCancel() { }

		internal bool Apply() => OnApply();
		internal bool OK() => OnOK();
		internal void Cancel() => OnCancel();
	}

	public class PropertyPageCollection : Collection<PropertyPage>
	{
	}
}
