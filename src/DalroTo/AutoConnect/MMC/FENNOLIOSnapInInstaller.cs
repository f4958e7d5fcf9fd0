/*
 * Installer for the snap-in assembly. After the base installation, it looks up the registry key of
 * each extended MMC snap-in, first the server one and then the group-policy one. Where that key
 * has no Version value, it writes NameString, Description, Version and SuppressActionsPane under
 * this assembly's matching snap-in key, using localized strings from Resources. Install, Rollback
 * and Uninstall only call the base class.
 */
using Microsoft.ManagementConsole;
using Microsoft.Win32;
using DalroTo.MMC.CoreUI.Localization;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace DalroTo.AutoConnect.MMC
{
	[RunInstaller(true)]
	public class FENNOLIOSnapInInstaller : SnapInInstaller
	{
		protected override void OnAfterInstall(IDictionary savedState)
		{
			base.OnAfterInstall(savedState);
			LocalizationUtils.ResetCurrentUILanguage();

			// The extended server snap-in is detected by its Version value. The key written below
			// uses the GUID from FENNOLIOSnapInExtension's settings.
			if (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{C9296E3E-F649-4d14-A1FA-E22A34D5865C}", "Version", null) == null)
			{
				// Registry.GetValue returns null both when the key is absent and, because the
				// default passed is null, when the key has no Version value; either case leads to
				// these writes.
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA12D}",
					"NameString", Resources.MMCModuleName, RegistryValueKind.String);
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA12D}",
					"Description", Resources.MMCModuleDescription, RegistryValueKind.String);
				// Version stores the executing assembly's version formatted as text.
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA12D}",
					"Version", Assembly.GetExecutingAssembly().GetName().Version.ToString(), RegistryValueKind.String);
				// The value kind is DWord, so Registry.SetValue converts the string "1" to the
				// number 1.
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA12D}",
					"SuppressActionsPane", "1", RegistryValueKind.DWord);
			}

			// Same check for the extended group-policy snap-in. The key written uses the GUID from
			// FENNOLIOGPSnapIn's settings.
			if (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{8fc0b73a-a0e1-11d1-a7d3-0000f87571e3}", "Version", null) == null)
			{
				// The same four values as above, under this assembly's group-policy snap-in key
				// and with the group-policy name and description.
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA13D}",
					"NameString", Resources.GPModuleName, RegistryValueKind.String);
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA13D}",
					"Description", Resources.GPModuleDescription, RegistryValueKind.String);
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA13D}",
					"Version", Assembly.GetExecutingAssembly().GetName().Version.ToString(), RegistryValueKind.String);
				Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA13D}",
					"SuppressActionsPane", "1", RegistryValueKind.DWord);
			}


		}
		/// <summary>
		/// These overrides add nothing to the base SnapInInstaller behavior.
		/// </summary>
		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
		}

		public override void Rollback(IDictionary savedState)
		{
			base.Rollback(savedState);
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
		}
	}
}
