/*
 * Holds two shared string constants, a clipboard format identifier and an IPC port name, in a
 * static class that cannot be instantiated.
 */
using System.Management;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.ServiceModel;
using System.Timers;
using System.Transactions;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.ComponentModel.Design;
using Microsoft.ManagementConsole;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using DalroTo.MMC.CoreUI.ThirdParty.ActiveDirectoryObjectPicker;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.AutoConnect.MMC.Types;

namespace DalroTo.DotPrint
{
   public static class TPNodeMMC
   {
      /// <summary>
      /// Clipboard formats are matched by their registered name, so every party must use this
      /// identical string.
      /// </summary>
      public const string ClipboardFormatId = "CCF_ITPRegisterExt";
      /// <summary>
      /// An IPC client must name this exact port to reach the matching server channel.
      /// </summary>
      public const string IpcPortName = "TPNODEMMC";
   }
}
