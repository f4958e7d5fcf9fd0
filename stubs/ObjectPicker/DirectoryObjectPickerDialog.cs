// Stand-in for the Windows directory object picker (a COM dialog; creating a COM object aborts
// Mono): a plain dialog where computer names are typed, one a line. Only the members the snap-in
// calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DalroTo.MMC.CoreUI.ThirdParty.ActiveDirectoryObjectPicker
{
	/// <summary>The native picker's filter flags, marshalled as they are.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DSOP_FILTER_FLAGS
	{
		public uint flUplevelBoth;
		public uint flUplevelMixed;
		public uint flUplevelNative;
		public uint flDownlevel;
	}

	/// <summary>The native picker's initialization block, marshalled as it is.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DSOP_INIT_INFO
	{
		public uint cbSize;
		public IntPtr pwzTargetComputer;
		public uint cDsScopeInfos;
		public IntPtr aDsScopeInfos;
		public uint flOptions;
		public uint cAttributesToFetch;
		public IntPtr apwzAttributeNames;
	}

	/// <summary>A picked object.</summary>
	public class DirectoryObject
	{
		public DirectoryObject(string name) { Name = name; }
		public string Name { get; }
	}

	public class DirectoryObjectPickerDialog : IDisposable
	{
		public Enum AllowedObjectTypes { get; set; }
		public Enum DefaultLocations { get; set; }
		public Enum AllowedLocations { get; set; }
		public bool MultiSelect { get; set; }

		public DirectoryObject[] SelectedObjects { get; private set; } = new DirectoryObject[0];
		public DirectoryObject SelectedObject => SelectedObjects.FirstOrDefault();

		public DialogResult ShowDialog() => ShowDialog(null);

		public DialogResult ShowDialog(IWin32Window owner)
		{
			using (var form = new Form { Text = "Select Computers", ClientSize = new Size(360, 200), StartPosition = FormStartPosition.CenterParent, Name = "DirectoryObjectPicker" })
			{
				var names = new TextBox { Multiline = MultiSelect, Dock = DockStyle.Fill, Name = "Names" };
				var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
				buttons.Controls.AddRange(new Control[] { cancel, ok });
				form.Controls.Add(names);
				form.Controls.Add(new Label { Text = "Enter the object names:", Dock = DockStyle.Top });
				form.Controls.Add(buttons);
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				DialogResult result = form.ShowDialog(owner);
				SelectedObjects = result == DialogResult.OK
					? names.Lines.Select(l => l.Trim()).Where(l => l.Length > 0).Take(MultiSelect ? int.MaxValue : 1).Select(l => new DirectoryObject(l)).ToArray()
					: new DirectoryObject[0];
				return result;
			}
		}

		public void Dispose() { }
	}
}
