/*
 * Gives typed access to the data layer's embedded string and image table. One ResourceManager is
 * created on first use and reused, and each property looks up its own key at the moment it is
 * read, using Culture. Image entries go through ResourceImages.ToIcon, while string entries are
 * returned as GetString gives them. The nested ResourceAccess class reads through the same manager
 * and the same Culture, so both sets of properties use one table and one language.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC.Data
{
	/// <summary>
	/// Strings and images of the data layer and the editors (Resources.resx); the WMI value names are looked up by key.
	/// </summary>
	internal class Resources
	{
		/// <summary>
		/// Null until ResourceManager is first read; after that it holds the one manager shared by
		/// the properties here and in ResourceAccess.
		/// </summary>
		private static ResourceManager resourceMan;

		/// <summary>
		/// The base name must match the embedded table's full name, namespace included, or no
		/// lookup finds anything. BitmaskPropertySplitter calls GetString on this manager without
		/// passing Culture, so its column hints follow the thread's UI culture rather than this
		/// Culture.
		/// </summary>
		internal static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("DalroTo.AutoConnect.MMC.Data.Resources", typeof(Resources).Assembly));

		/// <summary>
		/// Null by default, and ResourceManager then uses the current UI culture. Setting it
		/// changes every later read, including reads through ResourceAccess, because no value is
		/// cached.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// Each read repeats the GetObject lookup and the icon conversion; nothing is kept between
		/// reads.
		/// </summary>
		internal static Icon color_print => ResourceImages.ToIcon(ResourceManager.GetObject("color_print", Culture));
		internal static Icon bw_print => ResourceImages.ToIcon(ResourceManager.GetObject("bw_print", Culture));
		internal static Icon duplex_print => ResourceImages.ToIcon(ResourceManager.GetObject("duplex_print", Culture));
		internal static Icon duplex_disabled_print => ResourceImages.ToIcon(ResourceManager.GetObject("duplex_disabled_print", Culture));
		/// <summary>
		/// EventPrinterStateFilter turns this icon into a bitmap for a non-zero operation code, and
		/// eventlogInfo into one for code 0.
		/// </summary>
		internal static Icon eventlogError => ResourceImages.ToIcon(ResourceManager.GetObject("eventlogError", Culture));
		internal static Icon eventlogWarn => ResourceImages.ToIcon(ResourceManager.GetObject("eventlogWarn", Culture));
		internal static Icon eventlogInfo => ResourceImages.ToIcon(ResourceManager.GetObject("eventlogInfo", Culture));
		internal static Icon multiselect => ResourceImages.ToIcon(ResourceManager.GetObject("multiselect", Culture));
		/// <summary>
		/// String properties return the text for Culture, falling back through parent cultures to
		/// the neutral table as ResourceManager does, or null when no table holds the key.
		/// </summary>
		internal static string COLCAP_HAPrnSrvGrpName => ResourceManager.GetString("COLCAP_HAPrnSrvGrpName", Culture);
		internal static string COLCAP_PrnServerName => ResourceManager.GetString("COLCAP_PrnServerName", Culture);
		internal static string EVENTDATA_NotApplicable => ResourceManager.GetString("EVENTDATA_NotApplicable", Culture);
		internal static string LABEL_CAPTION_SelectPrnFrom => ResourceManager.GetString("LABEL_CAPTION_SelectPrnFrom", Culture);
		internal static string VALIDATION_PRINTER_DoesNotExist => ResourceManager.GetString("VALIDATION_PRINTER_DoesNotExist", Culture);
		internal static string CONTEXT_PrinterColor_Change => ResourceManager.GetString("CONTEXT_PrinterColor_Change", Culture);
		internal static string CONTEXT_PrinterDuplex_Change => ResourceManager.GetString("CONTEXT_PrinterDuplex_Change", Culture);
		internal static string CONTEXT_ServerStatus_Change => ResourceManager.GetString("CONTEXT_ServerStatus_Change", Culture);
		internal static string CONTEXT_TargetGroup_AddPrinter => ResourceManager.GetString("CONTEXT_TargetGroup_AddPrinter", Culture);
		/// <summary>
		/// Each string property passes its own name as the key, so renaming a key in the table
		/// means changing the matching literal here too.
		/// </summary>
		internal static string ERROR_VALIDATION_GroupItemNameCollision => ResourceManager.GetString("ERROR_VALIDATION_GroupItemNameCollision", Culture);
		internal static string ERROR_VALIDATION_GroupItemNameConstraints => ResourceManager.GetString("ERROR_VALIDATION_GroupItemNameConstraints", Culture);
		internal static string ERROR_VALIDATION_GroupMinItemCount => ResourceManager.GetString("ERROR_VALIDATION_GroupMinItemCount", Culture);
		internal static string ERROR_VALIDATION_GroupName => ResourceManager.GetString("ERROR_VALIDATION_GroupName", Culture);
		internal static string ERROR_VALIDATION_GroupNameCollision => ResourceManager.GetString("ERROR_VALIDATION_GroupNameCollision", Culture);
		internal static string ERROR_VALIDATION_GroupNameInvalid => ResourceManager.GetString("ERROR_VALIDATION_GroupNameInvalid", Culture);
		internal static string ERROR_VALIDATION_GroupNameItemNameCollision => ResourceManager.GetString("ERROR_VALIDATION_GroupNameItemNameCollision", Culture);
		internal static string ERROR_VALIDATION_ServerNameInvalid => ResourceManager.GetString("ERROR_VALIDATION_ServerNameInvalid", Culture);
		internal static string ERROR_VALIDATION_TargetGroupServerName => ResourceManager.GetString("ERROR_VALIDATION_TargetGroupServerName", Culture);
		internal static string LOGLEVEL_Error => ResourceManager.GetString("LOGLEVEL_Error", Culture);
		internal static string LOGLEVEL_Information => ResourceManager.GetString("LOGLEVEL_Information", Culture);
		internal static string LOGLEVEL_Warning => ResourceManager.GetString("LOGLEVEL_Warning", Culture);
		internal static string MESSAGE_Caption_Info => ResourceManager.GetString("MESSAGE_Caption_Info", Culture);
		internal static string MESSAGE_ChangeInHAGroupWarn => ResourceManager.GetString("MESSAGE_ChangeInHAGroupWarn", Culture);
		internal static string MESSAGE_InvalidData => ResourceManager.GetString("MESSAGE_InvalidData", Culture);
		internal static string MESSAGE_NoDefaultInGroup => ResourceManager.GetString("MESSAGE_NoDefaultInGroup", Culture);
		internal static string TOOLTIP_Button_AddSpecialServer => ResourceManager.GetString("TOOLTIP_Button_AddSpecialServer", Culture);
		internal static string TOOLTIP_Button_AddSpecialTarget => ResourceManager.GetString("TOOLTIP_Button_AddSpecialTarget", Culture);

		/// <summary>
		/// The editors' strings and images, from the same table.
		/// </summary>
		internal class ResourceAccess
		{
			/// <summary>
			/// Forwards to the outer manager, so the editors' texts come from the same table and
			/// the same lazily created instance.
			/// </summary>
			private static ResourceManager ResourceManager => Resources.ResourceManager;

			/// <summary>
			/// Read live from Resources.Culture, so a culture set on the outer class applies here
			/// as well; this nested class has no setter of its own.
			/// </summary>
			private static CultureInfo Culture => Resources.Culture;

			/// <summary>
			/// Same lookup-and-convert on each read as the outer icons.
			/// </summary>
			internal static Icon dpm_add_row_after => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_add_row_after", Culture));
			internal static Icon dpm_add_row_before => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_add_row_before", Culture));
			internal static Icon dpm_remove_row => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_remove_row", Culture));
			internal static Icon dpm_move_row_up => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_move_row_up", Culture));
			internal static Icon dpm_move_row_down => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_move_row_down", Culture));
			internal static Icon dpm_import => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_import", Culture));
			internal static Icon dpm_special_row => ResourceImages.ToIcon(ResourceManager.GetObject("dpm_special_row", Culture));
			internal static string CUEBANNER_Mapping_Textbox_Filter => ResourceManager.GetString("CUEBANNER_Mapping_Textbox_Filter", Culture);
			/// <summary>
			/// Same key as the outer MESSAGE_InvalidData, read with the same manager and culture,
			/// so both properties return the same text.
			/// </summary>
			internal static string MESSAGE_InvalidData => ResourceManager.GetString("MESSAGE_InvalidData", Culture);
			internal static string CONTEXT_Edit_AddOnTop => ResourceManager.GetString("CONTEXT_Edit_AddOnTop", Culture);
			internal static string CONTEXT_Edit_AddToBottom => ResourceManager.GetString("CONTEXT_Edit_AddToBottom", Culture);
			internal static string CONTEXT_Edit_Delete => ResourceManager.GetString("CONTEXT_Edit_Delete", Culture);
			internal static string CONTEXT_Edit_InsertAbove => ResourceManager.GetString("CONTEXT_Edit_InsertAbove", Culture);
			internal static string CONTEXT_Edit_InsertBelow => ResourceManager.GetString("CONTEXT_Edit_InsertBelow", Culture);
			internal static string EDITOR_FormFooter_DB_Location => ResourceManager.GetString("EDITOR_FormFooter_DB_Location", Culture);
			internal static string EDITOR_FormFooter_LocalServer => ResourceManager.GetString("EDITOR_FormFooter_LocalServer", Culture);
			internal static string FILEDIALOG_ExportFile => ResourceManager.GetString("FILEDIALOG_ExportFile", Culture);
			internal static string FILEDIALOG_ImportFile => ResourceManager.GetString("FILEDIALOG_ImportFile", Culture);
			internal static string LABEL_CAPTION_NetPrintersMatchingIgnored => ResourceManager.GetString("LABEL_CAPTION_NetPrintersMatchingIgnored", Culture);
			internal static string LABEL_CAPTION_PrintersMatchingIgnored => ResourceManager.GetString("LABEL_CAPTION_PrintersMatchingIgnored", Culture);
			internal static string NODECAPTION_Filterable_Filtered => ResourceManager.GetString("NODECAPTION_Filterable_Filtered", Culture);
			internal static string NODECAPTION_Filterable_NoFilter => ResourceManager.GetString("NODECAPTION_Filterable_NoFilter", Culture);
			internal static string TOOLTIP_Button_AddSpecialTemplateRow => ResourceManager.GetString("TOOLTIP_Button_AddSpecialTemplateRow", Culture);
			internal static string TOOLTIP_Button_ImportDPM => ResourceManager.GetString("TOOLTIP_Button_ImportDPM", Culture);
			internal static string TOOLTIP_Button_MoveRowDown => ResourceManager.GetString("TOOLTIP_Button_MoveRowDown", Culture);
			internal static string TOOLTIP_Button_MoveRowUp => ResourceManager.GetString("TOOLTIP_Button_MoveRowUp", Culture);
			/// <summary>
			/// Like the other string properties, this one gives null rather than an exception when
			/// only the key is missing from the table.
			/// </summary>
			internal static string TOOLTIP_Button_RemoveRow => ResourceManager.GetString("TOOLTIP_Button_RemoveRow", Culture);
		}
	}
}
