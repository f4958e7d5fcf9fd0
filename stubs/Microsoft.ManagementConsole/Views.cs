// Stand-in for the MMC 3.0 form views and actions (Microsoft.ManagementConsole): only the
// members the snap-in calls.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
	/// <summary>Describes the view of a node: the FormView type and the control it hosts.</summary>
	public class FormViewDescription
	{
		public FormViewDescription() { }

		public FormViewDescription(Type controlType) { ControlType = controlType; }

		public Type ControlType { get; set; }
		public Type ViewType { get; set; }
		public string DisplayName { get; set; }
	}

	/// <summary>Implemented by the control of a FormView; called once the view exists.</summary>
	public interface IFormViewControl
	{
		void Initialize(FormView view);
	}

	/// <summary>A result view that hosts a Windows Forms control.</summary>
	public class FormView
	{
		public Control Control { get; internal set; }
		public ScopeNode ScopeNode { get; internal set; }
		public ActionsPaneItemCollection ActionsPaneItems { get; } = new ActionsPaneItemCollection();

		protected virtual void OnInitialize(AsyncStatus status) { }
		protected virtual void OnShow() { }
		protected virtual void OnHide() { }
		protected virtual void OnAction(Action action, AsyncStatus status) { }
		protected virtual void OnRefresh(AsyncStatus status) { }

		internal void Initialize() => OnInitialize(new AsyncStatus());
		internal void Show() => OnShow();
		internal void Hide() => OnHide();
		internal void DoAction(Action action) => OnAction(action, new AsyncStatus());
		internal void DoRefresh() => OnRefresh(new AsyncStatus());
	}

	public abstract class ActionsPaneItem
	{
	}

	public class ActionSeparator : ActionsPaneItem
	{
	}

	public class Action : ActionsPaneItem
	{
		public Action() { }

		public Action(string displayName, string description, int imageIndex, object tag)
		{
			DisplayName = displayName;
			Description = description;
			ImageIndex = imageIndex;
			Tag = tag;
		}

		public string DisplayName { get; set; }
		public string Description { get; set; }
		public int ImageIndex { get; set; }
		public object Tag { get; set; }
	}

	public class ActionsPaneItemCollection : Collection<ActionsPaneItem>
	{
		/// <summary>Raised when the items change, so the console redraws the actions pane.</summary>
		internal event EventHandler Changed;

		protected override void InsertItem(int index, ActionsPaneItem item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
		protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
	}
}
