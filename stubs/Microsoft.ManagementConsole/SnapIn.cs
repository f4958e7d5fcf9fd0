// Stand-in for the MMC 3.0 snap-in classes (Microsoft.ManagementConsole): only the members the
// snap-in calls. The console program in stubs/MmcConsole plays MMC's part and drives them.
using System;
using System.Collections;
using System.Configuration.Install;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.ManagementConsole.Advanced;

[assembly: InternalsVisibleTo("MmcConsole")]

namespace Microsoft.ManagementConsole
{
	/// <summary>Base of a snap-in: the console's dialogs and its thread.</summary>
	public abstract class SnapInBase
	{
		[ThreadStatic] internal static SnapInBase Current;

		protected SnapInBase()
		{
			Current = this;
			Console = new SnapInConsole();
		}

		/// <summary>The control of the console window; calls are marshalled onto its thread.</summary>
		internal Control Window { get; set; }

		public SnapInConsole Console { get; }

		public bool InvokeRequired => Window != null && Window.InvokeRequired;

		/// <summary>Runs on the console's thread; before the window exists, on the caller's.</summary>
		public object Invoke(Delegate method) => Window != null && Window.IsHandleCreated ? Window.Invoke(method) : method.DynamicInvoke();

		protected virtual void OnInitialize() { }

		protected virtual void OnShutdown(AsyncStatus status) { }

		internal void Initialize() => OnInitialize();

		internal void Shutdown() => OnShutdown(new AsyncStatus());
	}

	/// <summary>The console's modal dialogs.</summary>
	public class SnapInConsole
	{
		internal IWin32Window Owner { get; set; }

		/// <summary>Shows a node's property sheet; the console program sets it.</summary>
		internal System.Action<ScopeNode> PropertySheetShower { get; set; }

		public DialogResult ShowDialog(Form form) => form.ShowDialog(Owner);

		public DialogResult ShowDialog(MessageBoxParameters parameters) =>
			MessageBox.Show(Owner, parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon);
	}

	/// <summary>A snap-in that adds nodes under a node of another snap-in.</summary>
	public abstract class NamespaceExtension : SnapInBase
	{
		private readonly ImageList smallImages_ = new ImageList { ColorDepth = ColorDepth.Depth32Bit };

		protected NamespaceExtension()
		{
			PrimaryNode = new PrimaryScopeNode();
		}

		public PrimaryScopeNode PrimaryNode { get; }

		public ImageList.ImageCollection SmallImages => smallImages_.Images;

		internal ImageList ImageList => smallImages_;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SnapInSettingsAttribute : Attribute
	{
		public SnapInSettingsAttribute(string guid) { Guid = guid; }
		public string Guid { get; }
		public string DisplayName { get; set; }
		public string Vendor { get; set; }
		public string ConfigurationFile { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SnapInAboutAttribute : Attribute
	{
		public SnapInAboutAttribute(string resourceDll) { ResourceDll = resourceDll; }
		public string ResourceDll { get; }
		public bool ApplicationBaseRelative { get; set; }
		public int IconId { get; set; }
		public int SmallFolderBitmapId { get; set; }
		public int LargeFolderBitmapId { get; set; }
		public int SmallFolderSelectedBitmapId { get; set; }
		public int FolderBitmapsColorMask { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class ExtendsNodeTypeAttribute : Attribute
	{
		public ExtendsNodeTypeAttribute(string nodeType) { NodeType = nodeType; }
		public string NodeType { get; }
	}

	/// <summary>
	/// Installer of a snap-in assembly. Mono's Installer base runs no hooks, so this one calls
	/// them itself.
	/// </summary>
	public class SnapInInstaller : Installer
	{
		public override void Install(IDictionary stateSaver)
		{
			OnBeforeInstall(stateSaver);
			base.Install(stateSaver);
			OnAfterInstall(stateSaver);
		}

		public override void Uninstall(IDictionary savedState)
		{
			OnBeforeUninstall(savedState);
			base.Uninstall(savedState);
			OnAfterUninstall(savedState);
		}

		public override void Rollback(IDictionary savedState)
		{
			OnBeforeRollback(savedState);
			base.Rollback(savedState);
			OnAfterRollback(savedState);
		}
	}
}

namespace Microsoft.ManagementConsole.Advanced
{
	public class MessageBoxParameters
	{
		public string Text { get; set; }
		public string Caption { get; set; }
		public MessageBoxButtons Buttons { get; set; } = MessageBoxButtons.OK;
		public MessageBoxIcon Icon { get; set; } = MessageBoxIcon.None;
	}
}
