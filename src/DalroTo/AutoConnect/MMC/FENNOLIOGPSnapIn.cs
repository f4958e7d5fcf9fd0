/*
 * Namespace extension for the group-policy editor node. The constructor registers three shared
 * data items for the GPO GUID, directory-service path and IGPEInformation, and adds five small
 * images whose order sets the ImageIndex values nodes use. OnInitialize adds a GPONode under the
 * primary node.
 */
using Microsoft.ManagementConsole.Advanced;
using DalroTo.AutoConnect.MMC.SnapIn;
using DalroTo.AutoConnect.MMC.SnapIn.Tools;
using DalroTo.MMC.AutoConnect.Data.Tools;
using DalroTo.MMC.CoreUI.Tools;
using Microsoft.ManagementConsole;

namespace DalroTo.AutoConnect.MMC
{
	[SnapInSettings("{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA13D}", DisplayName = "AutoConnect", Vendor = "DalroTo GmbH", ConfigurationFile = "QUAVINIX.dll.config")]
	[SnapInAbout("QUAVINIX.dll",
		  ApplicationBaseRelative = true,
		  IconId = 0,
		  SmallFolderBitmapId = 0,
		  LargeFolderBitmapId = 0,
		  SmallFolderSelectedBitmapId = 0,
		  FolderBitmapsColorMask = 0)]
	[ExtendsNodeType("{9CE13491-51D8-43D1-85BF-80E75556B685}")]
	class FENNOLIOGPSnapIn : NamespaceExtension
	{

		private GPONode gpoNode_;

		public FENNOLIOGPSnapIn()
		{
			Log.Debug("FENNOLIOGPSnapIn - Start");
			PrimaryNode.SharedData.Add(new SharedDataItem("QUAVINIX_GPO_GUID"));
			PrimaryNode.SharedData.Add(new SharedDataItem("QUAVINIX_GPO_DSPATH"));
			PrimaryNode.SharedData.Add(new SharedDataItem("QUAVINIX_GPO_IGPEINFORMATION"));

			SmallImages.Add(Resources.autoconnect);
			SmallImages.Add(Resources.dynamic_printer_matrix);
			SmallImages.Add(Resources.map_additional_printers);
			SmallImages.Add(Resources.high_availability_mapping);
			SmallImages.Add(Resources.groups);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			if (PrimaryNode != null)
			{
				// GPONode is built from the primary node. Image index 0 is the first image added
				// in the constructor, Resources.autoconnect.
				gpoNode_ = new GPONode(PrimaryNode)
				{
					ImageIndex = 0,
				};
				PrimaryNode.Children.Add(gpoNode_);
			}
		}

		protected override void OnShutdown(AsyncStatus status)
		{
			Log.Debug("FENNOLIOGPSnapIn - End",nameof(OnShutdown));
			base.OnShutdown(status);
		}
	}
}
