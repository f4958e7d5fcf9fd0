/*
 * Typed access to the snap-in's strings, images and icons, each property looking up its own name
 * as key in the embedded Resources table for Culture. The manager is made on first use and kept;
 * images and icons are turned into Image and Icon objects by ResourceImages. Keys with no property
 * here, such as the buttons of the event preview, are read by calling ResourceManager.GetString
 * with the key.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC.SnapIn
{
	/// <summary>
	/// Strings and images of the console views (Resources.resx); the cue banners are looked up by key.
	/// </summary>
	internal class Resources
	{
		/// <summary>
		/// Null until ResourceManager is first read; from then on the one manager serves every
		/// lookup.
		/// </summary>
		private static ResourceManager resourceMan;

		/// <summary>
		/// The base name must match the namespace-qualified name of the embedded table; when it
		/// does not, the first lookup throws MissingManifestResourceException.
		/// </summary>
		internal static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("DalroTo.AutoConnect.MMC.SnapIn.Resources", typeof(Resources).Assembly));

		/// <summary>
		/// When null, every lookup below uses the current UI culture. Calls that pass no culture,
		/// such as GetString with only a key, use the current UI culture and ignore this value.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// Each access repeats the lookup and the conversion, so a caller that shows the same image
		/// many times can keep the result. The key is the property's name: renaming one means
		/// renaming the other.
		/// </summary>
		internal static Image add => ResourceImages.ToImage(ResourceManager.GetObject("add", Culture));
		internal static Image highAvail => ResourceImages.ToImage(ResourceManager.GetObject("highAvail", Culture));
		internal static Image dpmIcon => ResourceImages.ToImage(ResourceManager.GetObject("dpmIcon", Culture));
		internal static Image mapIcon => ResourceImages.ToImage(ResourceManager.GetObject("mapIcon", Culture));
		internal static Image groupsIcon => ResourceImages.ToImage(ResourceManager.GetObject("groupsIcon", Culture));
		/// <summary>
		/// These go through ToIcon rather than ToImage and come back as Icon objects.
		/// </summary>
		internal static Icon browse_printers => ResourceImages.ToIcon(ResourceManager.GetObject("browse_printers", Culture));
		internal static Icon clear_textbox => ResourceImages.ToIcon(ResourceManager.GetObject("clear_textbox", Culture));
		internal static Icon dpm_search => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_search", Culture));
		internal static Icon dpm_add_row_after => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_add_row_after", Culture));
		internal static Icon dpm_remove_row => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_remove_row", Culture));
		internal static Icon dpm_move_row_up => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_move_row_up", Culture));
		internal static Icon dpm_move_row_down => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_move_row_down", Culture));
		internal static Icon filter => ResourceImages.ToIcon(ResourceManager.GetObject("filter", Culture));
		/// <summary>
		/// A string property returns null when its key is in no culture's table, since GetString
		/// returns null rather than throwing for an unknown key.
		/// </summary>
		internal static string CAPTION_HighAvailMode => ResourceManager.GetString("CAPTION_HighAvailMode", Culture);
		internal static string CHECKBOX_ShowinPrnSelfSrv => ResourceManager.GetString("CHECKBOX_ShowinPrnSelfSrv", Culture);
		internal static string CUEBANNER_Mapping_Textbox_Filter => ResourceManager.GetString("CUEBANNER_Mapping_Textbox_Filter", Culture);
		internal static string ERROR_STATUS_NotReadyToPersist => ResourceManager.GetString("ERROR_STATUS_NotReadyToPersist", Culture);
		internal static string EVENTDATA_NotApplicable => ResourceManager.GetString("EVENTDATA_NotApplicable", Culture);
		internal static string LINKTEXT_DPM => ResourceManager.GetString("LINKTEXT_DPM", Culture);
		internal static string LINKTEXT_MAP => ResourceManager.GetString("LINKTEXT_MAP", Culture);
		internal static string LOGLEVEL_Information => ResourceManager.GetString("LOGLEVEL_Information", Culture);
		internal static string NONCOLLAPSECAP_GroupPolicies => ResourceManager.GetString("NONCOLLAPSECAP_GroupPolicies", Culture);
		internal static string NONCOLLAPSECAP_Events => ResourceManager.GetString("NONCOLLAPSECAP_Events", Culture);
		internal static string NONCOLLAPSECAP_Templates => ResourceManager.GetString("NONCOLLAPSECAP_Templates", Culture);
		internal static string NONCOLLAPSECAP_SettingsPreview => ResourceManager.GetString("NONCOLLAPSECAP_SettingsPreview", Culture);
		internal static string MESSAGE_ServiceRestarted => ResourceManager.GetString("MESSAGE_ServiceRestarted", Culture);
		internal static string MESSAGE_ServiceRestartFailed => ResourceManager.GetString("MESSAGE_ServiceRestartFailed", Culture);
		/// <summary>
		/// The CONTEXT_ keys are grouped by their second part: Events, Edit, Group and Settings.
		/// Adding one means adding the key to the resx and a property of the same name here.
		/// </summary>
		internal static string CONTEXT_Events_RefreshEvents => ResourceManager.GetString("CONTEXT_Events_RefreshEvents", Culture);
		internal static string CONTEXT_Edit_Add => ResourceManager.GetString("CONTEXT_Edit_Add", Culture);
		internal static string CONTEXT_Edit_Delete => ResourceManager.GetString("CONTEXT_Edit_Delete", Culture);
		internal static string CONTEXT_Edit_Edit => ResourceManager.GetString("CONTEXT_Edit_Edit", Culture);
		internal static string CONTEXT_Edit_Refresh => ResourceManager.GetString("CONTEXT_Edit_Refresh", Culture);
		internal static string CONTEXT_Group_Add => ResourceManager.GetString("CONTEXT_Group_Add", Culture);
		internal static string CONTEXT_Group_Copy => ResourceManager.GetString("CONTEXT_Group_Copy", Culture);
		internal static string CONTEXT_Group_Edit => ResourceManager.GetString("CONTEXT_Group_Edit", Culture);
		internal static string CONTEXT_Group_HA_Remap => ResourceManager.GetString("CONTEXT_Group_HA_Remap", Culture);
		internal static string CONTEXT_Group_Remove => ResourceManager.GetString("CONTEXT_Group_Remove", Culture);
		internal static string CONTEXT_Group_Sync => ResourceManager.GetString("CONTEXT_Group_Sync", Culture);
		internal static string CONTEXT_Settings_Edit => ResourceManager.GetString("CONTEXT_Settings_Edit", Culture);
		internal static string CONTEXT_Settings_OpenTablesFrom => ResourceManager.GetString("CONTEXT_Settings_OpenTablesFrom", Culture);
		internal static string CONTEXT_Settings_ReloadTables => ResourceManager.GetString("CONTEXT_Settings_ReloadTables", Culture);
		internal static string CONTEXT_Settings_RestartSvc => ResourceManager.GetString("CONTEXT_Settings_RestartSvc", Culture);
		internal static string CONTEXT_Settings_SaveTablesAs => ResourceManager.GetString("CONTEXT_Settings_SaveTablesAs", Culture);
		internal static string CONTEXT_Settings_SendConfig => ResourceManager.GetString("CONTEXT_Settings_SendConfig", Culture);
		internal static string EDITOR_FormCaption_AddressGroups => ResourceManager.GetString("EDITOR_FormCaption_AddressGroups", Culture);
		internal static string EDITOR_FormCaption_PrinterGroups => ResourceManager.GetString("EDITOR_FormCaption_PrinterGroups", Culture);
		internal static string EDITOR_FormCaption_ServerGroups => ResourceManager.GetString("EDITOR_FormCaption_ServerGroups", Culture);
		internal static string EDITOR_FormFooter_DB_Location => ResourceManager.GetString("EDITOR_FormFooter_DB_Location", Culture);
		internal static string EDITOR_FormFooter_LocalServer => ResourceManager.GetString("EDITOR_FormFooter_LocalServer", Culture);
		internal static string EDITOR_PrinterGroups => ResourceManager.GetString("EDITOR_PrinterGroups", Culture);
		internal static string FILEDIALOG_ExportFile => ResourceManager.GetString("FILEDIALOG_ExportFile", Culture);
		internal static string FILEDIALOG_OpenDataBaseFile => ResourceManager.GetString("FILEDIALOG_OpenDataBaseFile", Culture);
		/// <summary>
		/// The MESSAGE_Caption_ keys are the dialog titles; the other MESSAGE_ keys are dialog
		/// texts.
		/// </summary>
		internal static string MESSAGE_Caption_Error => ResourceManager.GetString("MESSAGE_Caption_Error", Culture);
		internal static string MESSAGE_Caption_Info => ResourceManager.GetString("MESSAGE_Caption_Info", Culture);
		internal static string MESSAGE_Caption_Question => ResourceManager.GetString("MESSAGE_Caption_Question", Culture);
		internal static string MESSAGE_FailedGettingServerList => ResourceManager.GetString("MESSAGE_FailedGettingServerList", Culture);
		internal static string MESSAGE_FailedRemappingPrinters => ResourceManager.GetString("MESSAGE_FailedRemappingPrinters", Culture);
		internal static string MESSAGE_Groups_NoSelection => ResourceManager.GetString("MESSAGE_Groups_NoSelection", Culture);
		internal static string MESSAGE_HA_RemapPrinter_Failed => ResourceManager.GetString("MESSAGE_HA_RemapPrinter_Failed", Culture);
		internal static string MESSAGE_InvalidData => ResourceManager.GetString("MESSAGE_InvalidData", Culture);
		internal static string MESSAGE_MustRestartService => ResourceManager.GetString("MESSAGE_MustRestartService", Culture);
		internal static string MESSAGE_RemappingHAServerGroupStatusInfo => ResourceManager.GetString("MESSAGE_RemappingHAServerGroupStatusInfo", Culture);
		internal static string MESSAGE_RemappingPrintersStatusInfo => ResourceManager.GetString("MESSAGE_RemappingPrintersStatusInfo", Culture);
		internal static string MESSAGE_RemoveAnyGroup => ResourceManager.GetString("MESSAGE_RemoveAnyGroup", Culture);
		internal static string MESSAGE_RemoveReferencedHAGroup => ResourceManager.GetString("MESSAGE_RemoveReferencedHAGroup", Culture);
		internal static string MESSAGE_ResyncingGroups => ResourceManager.GetString("MESSAGE_ResyncingGroups", Culture);
		internal static string MESSAGE_SelfServiceCheckWarning => ResourceManager.GetString("MESSAGE_SelfServiceCheckWarning", Culture);
		internal static string MESSAGE_SelfServiceUncheckWarning => ResourceManager.GetString("MESSAGE_SelfServiceUncheckWarning", Culture);
		internal static string MESSAGE_SentConfigFailed => ResourceManager.GetString("MESSAGE_SentConfigFailed", Culture);
		internal static string MESSAGE_ShouldEntityBeDeleted => ResourceManager.GetString("MESSAGE_ShouldEntityBeDeleted", Culture);
		internal static string MESSAGE_SyncingGroupsCanceled => ResourceManager.GetString("MESSAGE_SyncingGroupsCanceled", Culture);
		internal static string MESSAGE_SyncingGroupsCompleted => ResourceManager.GetString("MESSAGE_SyncingGroupsCompleted", Culture);
		internal static string MESSAGE_WaitingForPrintServerStatus => ResourceManager.GetString("MESSAGE_WaitingForPrintServerStatus", Culture);
		internal static string NODECAPTION_Filterable_Filtered => ResourceManager.GetString("NODECAPTION_Filterable_Filtered", Culture);
		internal static string NODECAPTION_Filterable_NoFilter => ResourceManager.GetString("NODECAPTION_Filterable_NoFilter", Culture);
		internal static string NODECAPTION_GpoMainNode => ResourceManager.GetString("NODECAPTION_GpoMainNode", Culture);
		internal static string NODECAPTION_Groups => ResourceManager.GetString("NODECAPTION_Groups", Culture);
		internal static string NODECAPTION_HighAvail => ResourceManager.GetString("NODECAPTION_HighAvail", Culture);
		internal static string NODECAPTION_PrintServerGroups => ResourceManager.GetString("NODECAPTION_PrintServerGroups", Culture);
		internal static string NODECAPTION_PrintServerGroups_FailedDetails => ResourceManager.GetString("NODECAPTION_PrintServerGroups_FailedDetails", Culture);
		internal static string NODECAPTION_PrintServerGroups_SuspiciousDetails => ResourceManager.GetString("NODECAPTION_PrintServerGroups_SuspiciousDetails", Culture);
		internal static string SEARCHHELP_ExampleText => ResourceManager.GetString("SEARCHHELP_ExampleText", Culture);
		internal static string SEARCHHELP_Keys => ResourceManager.GetString("SEARCHHELP_Keys", Culture);
		internal static string SEARCHHELP_MiddleText => ResourceManager.GetString("SEARCHHELP_MiddleText", Culture);
		internal static string SEARCHHELP_StartText => ResourceManager.GetString("SEARCHHELP_StartText", Culture);
		internal static string TOOLTIP_Button_AddToBottom => ResourceManager.GetString("TOOLTIP_Button_AddToBottom", Culture);
		internal static string TOOLTIP_Button_Browse => ResourceManager.GetString("TOOLTIP_Button_Browse", Culture);
		internal static string TOOLTIP_Button_Filter => ResourceManager.GetString("TOOLTIP_Button_Filter", Culture);
		internal static string TOOLTIP_Button_MoveRowDown => ResourceManager.GetString("TOOLTIP_Button_MoveRowDown", Culture);
		internal static string TOOLTIP_Button_MoveRowUp => ResourceManager.GetString("TOOLTIP_Button_MoveRowUp", Culture);
		internal static string TOOLTIP_Button_RemoveRow => ResourceManager.GetString("TOOLTIP_Button_RemoveRow", Culture);
		internal static string TOOLTIP_Button_Reset => ResourceManager.GetString("TOOLTIP_Button_Reset", Culture);
	}
}
