/*
 * MMC scope node for one entity type. It takes its display name from the type's localized
 * attribute and offers a form view that hosts PreviewGridFormControl. It passes refreshes on to
 * RefreshEvent subscribers at most once every 1.5 seconds.
 */
using Microsoft.ManagementConsole;
using DalroTo.AutoConnect.MMC.SnapIn;
using DalroTo.AutoConnect.MMC.SnapIn.Controls;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.AutoConnect.Data;
using DalroTo.MMC.CoreUI.Tools;
using System.Windows.Forms;
using System;

namespace DalroTo.AutoConnect.MMC
{
	public class SubNode : BaseNode
	{
		protected PreviewGridFormControl mainControl_;
		/// <summary>
		/// Starts at DateTime.MinValue, so the first refresh always passes the time check.
		/// </summary>
		private DateTime lastRefresh_;

		public IDataEntityRetriever DataGetter { get; private set; }
		public EntityDataType DataType { get; private set; }

		public event EventHandler RefreshEvent;

		public SubNode(EntityDataType type, IDataEntityRetriever getter)
			: base(true)
		{
			DataType = type;
			DisplayName = Helpers.GetDisplayName(type);
			DataGetter = getter;

			if (ViewDescriptions != null)
			{
				FormViewDescription fvd = new FormViewDescription(typeof(PreviewGridFormControl));
				fvd.ViewType = typeof(SubFormFormView);
				fvd.DisplayName = DisplayName;
				ViewDescriptions.Add(fvd);
			}
		}

		/// <summary>
		/// Calls OnRefresh with a null status, so code can trigger a refresh as well as the
		/// console.
		/// </summary>
		public void TriggerRefreshEvent()
		{
			OnRefresh(null);
		}

		protected override void OnRefresh(AsyncStatus status)
		{
			base.OnRefresh(status);
			if (RefreshEvent != null)
			{
				// Refreshes within 1500 ms of the last raised event are dropped, not queued. For
				// example, refreshes at 0 ms and 800 ms raise one event, and one at 1600 ms raises
				// the next; lastRefresh_ advances only when the event is raised.
				if ((DateTime.Now - lastRefresh_).TotalMilliseconds > 1500)
				{
					RefreshEvent(this, EventArgs.Empty);
					lastRefresh_ = DateTime.Now;
				}
			}
		}
	}
}
