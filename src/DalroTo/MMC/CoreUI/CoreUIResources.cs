/*
 * Exposes two toggle icons read from the assembly's embedded resources.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.MMC.CoreUI
{
	/// <summary>
	/// Images of the shared controls (CoreUIResources.resx).
	/// </summary>
	internal class CoreUIResources
	{
		private static ResourceManager resourceMan;

		/// <summary>
		/// Created on first use and kept for later calls.
		/// </summary>
		internal static ResourceManager ResourceManager => resourceMan ?? (resourceMan = new ResourceManager("DalroTo.MMC.CoreUI.CoreUIResources", typeof(CoreUIResources).Assembly));

		/// <summary>
		/// When null, lookups use the current thread's UI culture.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// Each read decodes a new Icon from the stored bytes.
		/// </summary>
		internal static Icon ham_toggle_right => ResourceImages.ToIcon(ResourceManager.GetObject("ham_toggle_right", Culture));
		internal static Icon ham_toggle_down => ResourceImages.ToIcon(ResourceManager.GetObject("ham_toggle_down", Culture));
	}
}
