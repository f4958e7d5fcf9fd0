/*
 * Gives typed access to the snap-in's own embedded table of images and strings. A ResourceManager
 * is created on first use and reused, each property fetches its key under Culture when read, and
 * icons are converted through ResourceImages.ToIcon.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC
{
	/// <summary>
	/// Strings and images of the snap-in (Resources.resx); the display names of columns and settings are looked up by key.
	/// </summary>
	internal class Resources
	{
		/// <summary>
		/// Null until ResourceManager is first read, then reused for every lookup in this class.
		/// </summary>
		private static ResourceManager resourceMan;

		/// <summary>
		/// A separate class named Resources in the outer namespace. Its manager reads the snap-in's
		/// own table rather than the data layer's, so a key held in one table is not found through
		/// the other.
		/// </summary>
		internal static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("DalroTo.AutoConnect.MMC.Resources", typeof(Resources).Assembly));

		/// <summary>
		/// Independent of the data layer's Culture, so each class's Culture has to be set on its
		/// own; when left null, the current UI culture is used.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// Looked up and converted again on each read.
		/// </summary>
		internal static Icon autoconnect => ResourceImages.ToIcon(ResourceManager.GetObject("autoconnect", Culture));
		internal static Icon dynamic_printer_matrix => ResourceImages.ToIcon(ResourceManager.GetObject("dynamic_printer_matrix", Culture));
		internal static Icon map_additional_printers => ResourceImages.ToIcon(ResourceManager.GetObject("map_additional_printers", Culture));
		internal static Icon high_availability_mapping => ResourceImages.ToIcon(ResourceManager.GetObject("high_availability_mapping", Culture));
		internal static Icon groups => ResourceImages.ToIcon(ResourceManager.GetObject("groups", Culture));
		internal static string COMMENT_GPONode_DatabaseConnectionString => ResourceManager.GetString("COMMENT_GPONode_DatabaseConnectionString", Culture);
		internal static string GPModuleDescription => ResourceManager.GetString("GPModuleDescription", Culture);
		internal static string GPModuleName => ResourceManager.GetString("GPModuleName", Culture);
		internal static string MMCModuleDescription => ResourceManager.GetString("MMCModuleDescription", Culture);
		internal static string MMCModuleName => ResourceManager.GetString("MMCModuleName", Culture);
		internal static string NODECAPTION_AutoConnect => ResourceManager.GetString("NODECAPTION_AutoConnect", Culture);
		internal static string PANEL_Help_Value => ResourceManager.GetString("PANEL_Help_Value", Culture);
		internal static string TEXTBOX_SupportedOn_Value => ResourceManager.GetString("TEXTBOX_SupportedOn_Value", Culture);
		/// <summary>
		/// Returns null when the key is missing, like the other string properties.
		/// </summary>
		internal static string MESSAGE_Caption_Error => ResourceManager.GetString("MESSAGE_Caption_Error", Culture);
		internal static string MESSAGE_CouldNotReadFromFile => ResourceManager.GetString("MESSAGE_CouldNotReadFromFile", Culture);
		internal static string MESSAGE_CouldNotReadFromWMI => ResourceManager.GetString("MESSAGE_CouldNotReadFromWMI", Culture);
		internal static string MESSAGE_MissingFundamentalLibrary => ResourceManager.GetString("MESSAGE_MissingFundamentalLibrary", Culture);
	}
}
