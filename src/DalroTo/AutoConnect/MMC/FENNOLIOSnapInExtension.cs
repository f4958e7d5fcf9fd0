/*
 * Namespace extension for the server console; it adds a MainNode for the machine being managed.
 * The constructor registers the shared data item that carries the machine name and logs the
 * executing assembly and its loaded modules. OnInitialize reads that name through ReadServer and
 * checks that the AutoConnect service exists there before adding the node. It also installs
 * process-wide handlers that show and log unhandled exceptions. Reinitialize clears the primary
 * node's children and runs OnInitialize again.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.ManagementConsole.Advanced;
using Microsoft.ManagementConsole;
using System.ComponentModel;
using DalroTo.AutoConnect.MMC.SnapIn;
using DalroTo.MMC.AutoConnect.Data.Tools;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.AutoConnect.MMC.SnapIn.Controls;
using System.Reflection;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.SnapIn.Tools;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;
using DalroTo.MMC.CoreUI.Localization;
using Microsoft.Win32;

namespace DalroTo.AutoConnect.MMC
{

	[SnapInSettings("{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA12D}", DisplayName = "AutoConnect", Vendor = "DalroTo GmbH", ConfigurationFile = "QUAVINIX.dll.config")]
	[SnapInAbout("QUAVINIX.dll",
		  ApplicationBaseRelative = true,
		  IconId = 0x65,
		  SmallFolderBitmapId = 0x6D,
		  LargeFolderBitmapId = 0x6D,
		  SmallFolderSelectedBitmapId = 0x6D)]
	[ExtendsNodeType("{C9296E3E-F649-4d14-A1FA-E22A34D5865C}")]
	public class FENNOLIOSnapInExtension : NamespaceExtension
	{
		/// <summary>
		/// Assigned only when the service check in OnInitialize passes.
		/// </summary>
		protected MainNode MainNode;
		
		/// <summary>
		/// Name of the shared data item through which the extended node supplies the machine name;
		/// ReadServer decodes it as UTF-16.
		/// </summary>
		private const string ClipboardKey = "MMC_SNAPIN_MACHINE_NAME";
		
		public FENNOLIOSnapInExtension()
		{
			SmallImages.Add(Resources.autoconnect);
			SmallImages.Add(Resources.dynamic_printer_matrix);
			SmallImages.Add(Resources.map_additional_printers);
			SmallImages.Add(Resources.high_availability_mapping);
			SmallImages.Add(Resources.groups);
			PrimaryNode.SharedData.Add(new SharedDataItem(ClipboardKey));
			// The greeting log is wrapped in try/catch so a failure there cannot stop the snap-in
			// from being constructed.
			try
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				Log.Info(string.Format("{0} -- {1} -- Runtime: {2}", assembly, string.Join(", ", assembly.GetLoadedModules()?.Select(m => m.ToString())?.ToArray()), assembly.ImageRuntimeVersion));
			}
			catch (Exception e)
			{
				Log.Err(e, "Could not log greeter...");
			}
		}

		private NativeWindowListener NativeWindowListener { get; set; }
		
		protected override void OnInitialize()
		{
			base.OnInitialize();
			LocalizationUtils.ResetCurrentUILanguage(Assembly.GetExecutingAssembly());
			if (PrimaryNode != null)
			{
				string serverName = ReadServer();
				// Returning here leaves the primary node without children and also skips the
				// exception-handler subscription below.
				if (!AutoConnectService.Exists(serverName))
				{
					Log.Err($"AutoConnect service is not usable on {serverName}");
					return;
				}

				PrimaryNode.Children.Add(MainNode = new MainNode(serverName));
				MainNode.ImageIndex = 0;
			}

			// Reinitialize runs this method again, so the handlers are taken off before they are
			// subscribed: each is subscribed once.
			System.Windows.Forms.Application.ThreadException -= ApplicationOnThreadException;
			System.Windows.Forms.Application.ThreadException += ApplicationOnThreadException;
			AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
			AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
		}

		public void Reinitialize()
		{
			PrimaryNode?.Children.Clear();
			OnInitialize();
		}
		
		
		/// <summary>
		/// Shows the exception message in a dialog and always logs it as fatal in the finally
		/// block, even when the dialog itself throws; that second failure is logged separately.
		/// </summary>
		private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				MessageBox.Show($@"{(e.ExceptionObject as Exception)?.Message}", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception err)
			{
				Log.Fatal($"Exception occured in global exception handler: {err}", nameof(CurrentDomainOnUnhandledException));
			}
			finally
			{
				Log.Fatal($"Unhandeled exception occured: {e.ExceptionObject}", nameof(CurrentDomainOnUnhandledException));
			}
		}

		private void ApplicationOnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			// Routes WinForms thread exceptions through the same handler, wrapped with
			// IsTerminating set to false.
			CurrentDomainOnUnhandledException(sender, new UnhandledExceptionEventArgs(e.Exception, false));
		}

		/// <summary>
		/// Decodes the shared bytes as UTF-16 and cuts at the first NUL, so SRV01 followed by
		/// padding NULs yields SRV01. Localhost in any letter case becomes null, and missing data
		/// gives an empty string. Leading backslashes are stripped one at a time while more than
		/// one character remains, so \\SRV01 becomes SRV01 and a lone \ stays.
		/// </summary>
		protected string ReadServer()
		{
			byte[] data = PrimaryNode.SharedData.GetItem(ClipboardKey)?.GetData();

			string serverName = (data != null) ? Encoding.Unicode.GetString(data) : string.Empty;
			
			int nulIndex = serverName.IndexOf('\0');
			if(nulIndex >= 0)
			{
				serverName = serverName.Substring(startIndex: 0, length: nulIndex);
			}

			if (string.Compare(serverName, "localhost", ignoreCase: true) == 0)
			{
				serverName = null;
			}

			if (!string.IsNullOrEmpty(serverName))
			{
				while (serverName.StartsWith(@"\") && serverName.Length > 1)
				{
					serverName = serverName.Substring(1);
				}
			}

			return serverName;
		}
	}
}
