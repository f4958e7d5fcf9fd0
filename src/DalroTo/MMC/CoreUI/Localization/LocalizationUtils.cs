using System.Globalization;
using System.Reflection;
using System.Threading;

namespace DalroTo.MMC.CoreUI.Localization
{
	/// <summary>
	/// The console may run its threads in another UI language than the user's; the snap-in sets
	/// the user's language back before it reads localized resources.
	/// </summary>
	public static class LocalizationUtils
	{
		public static void ResetCurrentUILanguage()
		{
			Thread.CurrentThread.CurrentUICulture = CultureInfo.InstalledUICulture;
		}

		/// <summary>
		/// As above; a language the assembly ships no resources for falls back to its neutral
		/// resources.
		/// </summary>
		public static void ResetCurrentUILanguage(Assembly assembly)
		{
			CultureInfo culture = CultureInfo.InstalledUICulture;
			try
			{
				assembly.GetSatelliteAssembly(culture);
			}
			catch (System.IO.IOException)
			{
				culture = CultureInfo.InvariantCulture;
			}
			Thread.CurrentThread.CurrentUICulture = culture;
		}
	}
}
