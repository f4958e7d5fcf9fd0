/*
 * Supplies the editor hooks for a group of server addresses. Most hooks return fixed defaults
 * (true or null). The picker hooks open a directory dialog limited to computers and turn
 * IP-address entries into host names through a reverse DNS lookup. The menu hook builds a status
 * submenu whose items set the status of every grid row that has a selected cell. A "dirty" custom
 * property on the source only triggers an informational message before persisting.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.ThirdParty.ActiveDirectoryObjectPicker;
using DalroTo.MMC.CoreUI.Tools;

#endregion

namespace DalroTo.AutoConnect.MMC.Data.GroupEditorHints
{
	public class ServerAddressGroupEditorHints : IGroupEditorHints
	{
		#region Public Methods and Operators

		public string GetSpecialAddControlTooltip()
		{
			return String.Format("{0}", Resources.TOOLTIP_Button_AddSpecialServer);
		}

		public Control GetComplexControl(EntityDataType type, RootEntity root, DataEntity dataSet, IHasDirtyState parent)
		{
			return null;
		}

		public bool ApplyDataToSource(EntityDataType type, Control prnt, RootEntity root, DataEntity source)
		{
			return true;
		}

		public bool PrePersistToSource(EntityDataType type, RootEntity root, DataEntity source)
		{
			// The message is informational only; the method still returns true, so persisting goes
			// on.
			if (source.CustomProperties.ContainsKey("dirty"))
			{
				MessageBox.Show(
					Resources.MESSAGE_ChangeInHAGroupWarn,
					Resources.MESSAGE_Caption_Info,
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
			}
			return true;
		}

		public bool OnAfterElementAdded(
			EntityDataType type,
			BindingSourceList target,
			RootEntity root,
			DataEntity dataSet,
			DataEntity currentGroup)
		{
			return true;
		}

		public bool HandleUserSelectionHelpRequest(
			EntityDataType type,
			BindingSourceList target,
			RootEntity root,
			DataEntity currentGroup)
		{
			// Every location flag is combined so the picker can search any domain, a workgroup or
			// a typed-in name.
			Locations allLocations = Locations.JoinedDomain | Locations.EnterpriseDomain | Locations.ExternalDomain | Locations.Workgroup | Locations.UserEntered;
			var dialog = new DirectoryObjectPickerDialog
			{
				AllowedObjectTypes = ObjectTypes.Computers,
				MultiSelect = true,
				DefaultLocations = allLocations,
				AllowedLocations = allLocations
			};

			if (dialog.ShowDialog() != DialogResult.OK)
			{
				return true;
			}

			foreach (DirectoryObject directoryObject in dialog.SelectedObjects)
			{
				// The binding list decides the new item's type; items that are not a ServerAddress
				// are left with no name assigned.
				var added = target.AddNew() as ServerAddress;
				if (added != null)
				{
					// The picked name is assigned first, so if the DNS lookup below throws, the
					// entry keeps the text the user picked.
					added.ServerName = directoryObject.Name;

					try
					{
						UriHostNameType hostType = System.Uri.CheckHostName(directoryObject.Name);
						if (hostType == UriHostNameType.IPv4 || hostType == UriHostNameType.IPv6)
						{
							added.ServerName = System.Net.Dns.GetHostEntry(directoryObject.Name)?.HostName;
						}
					}
					catch (System.Exception exc)
					{
						Log.Err(exc, $"Could not translate the IP address '{directoryObject.Name}' to a hostname.", nameof(HandleUserSelectionHelpRequest));
					}
				}
			}
			return true;
		}

		public object HandleSingleUserSelectionHelpRequest(
			EntityDataType type,
			BindingSourceList target,
			RootEntity root,
			DataEntity currentGroup)
		{
			Locations allLocations = Locations.JoinedDomain | Locations.EnterpriseDomain | Locations.ExternalDomain | Locations.Workgroup | Locations.UserEntered;
			var dialog = new DirectoryObjectPickerDialog
			{
				AllowedObjectTypes = ObjectTypes.Computers,
				MultiSelect = false,
				DefaultLocations = allLocations,
				AllowedLocations = allLocations
			};

			if (dialog.ShowDialog() != DialogResult.OK)
			{
				// A cancelled dialog yields null, unlike the multi-select variant, which returns
				// true.
				return null;
			}

			// This is null when nothing was selected; CheckHostName then reports Unknown, so no
			// lookup is attempted.
			var dirObj = dialog.SelectedObject?.Name;
			try
			{
				UriHostNameType hostType = System.Uri.CheckHostName(dirObj);
				if (hostType == UriHostNameType.IPv4 || hostType == UriHostNameType.IPv6)
				{
					dirObj = System.Net.Dns.GetHostEntry(dirObj)?.HostName;
				}
			}
			catch (System.Exception exc)
			{
				Log.Err(exc, $"Could not translate the IP address '{dirObj}' to a hostname.", nameof(HandleSingleUserSelectionHelpRequest));
			}

			// If the lookup failed, the name as picked in the dialog is returned.
			return dirObj;
		}

		public bool SetupAlternativeAddElementTopMenuButton(Button btn)
		{
			btn.Image = Resources.multiselect.ToBitmap();
			return true;
		}

		public bool SetupAlternativeAddElementMenuItem(ContextMenu parent, MenuItem mi, out bool bNeedsCell)
		{
			mi.Text = String.Format("{0}", Resources.CONTEXT_ServerStatus_Change);
			// Tells the caller this menu item works on a grid cell.
			bNeedsCell = true;
			foreach (ServerStatusLabelPair status in statusValues_)
			{
				// Each submenu item carries its status enum in Tag, and the click handler captures
				// the matching pair.
				var sub = mi.MenuItems.Add(status.Label);
				sub.Tag = status.Status;
				sub.Click += (sender, args) =>
					{
						// The handler only acts when the context menu was opened on an
						// AutoConnectMappingGridView.
						var dgv = parent.SourceControl as AutoConnectMappingGridView;
						if (null != dgv)
						{
							// Distinct collapses several selected cells in one row, so each row's
							// server is updated once.
							foreach (ServerAddress sa in 
								dgv.SelectedCells
								.OfType<DataGridViewCell>()
								.Select(c => c.OwningRow)
								.Distinct()
								.Select(r => r.DataBoundItem as DataEntity)
								.OfType<ServerAddress>())
							{
								Log.Info($"SetupAlternativeAddElementMenuItem: User is setting server status from {sa.Status} to {(int)status.Status} for server {sa}.", nameof(SetupAlternativeAddElementMenuItem));
								sa.Status = (int)status.Status;
								// Marks the entry so that other code can tell this status was
								// chosen by hand.
								sa.CustomProperties["status_set_by_user"] = true;
							}

							// The first control in this sequence that implements
							// IHasViewDirtyState is flagged, so the view counts as changed.
							var vds = dgv.ReversedControlsRecursive().FirstOrDefault(c => c is IHasViewDirtyState) as IHasViewDirtyState;
							if (null != vds)
							{
								vds.ViewDirty = true;
							}
							dgv.Refresh();
						}
					};
			}

			// Post-increment makes only the first call on this instance return true: 0 gives true,
			// and the counter then reads 1, so later calls return false.
			return addElementCallCount_++ == 0;
		}

		public bool IsDataValid(
			EntityDataType type,
			BindingSourceList target,
			RootEntity root,
			DataEntity dataSet,
			DataEntity currentGroup)
		{
			return true;
		}

		public bool IsReadyToPersist(
			EntityDataType type,
			BindingSourceList target,
			RootEntity root,
			DataEntity dataSet,
			DataEntity currentGroup)
		{
			return true;
		}

		/// <summary>
		/// Only Ok and Maintenance are offered, each labelled with its display name.
		/// </summary>
		private List<ServerStatusLabelPair> statusValues_ = new List<ServerStatusLabelPair>(new[]{
			new ServerStatusLabelPair { Label = ServerStatus.Ok.GetDisplayName(), Status = ServerStatus.Ok},
			new ServerStatusLabelPair { Label = ServerStatus.Maintenance.GetDisplayName(), Status = ServerStatus.Maintenance},
		});

		private int addElementCallCount_ = 0;

		#endregion
	}

	/// <summary>
	/// Pairs a display label with an enum value.
	/// </summary>
	internal class StateLabelPair
	{
		public string Label { get; set; }
		public Enum State { get; set; }
	}
}
