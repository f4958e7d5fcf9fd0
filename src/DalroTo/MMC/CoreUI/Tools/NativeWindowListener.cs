using System.Windows.Forms;

namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// Listens to the messages of a native window it is assigned to.
	/// </summary>
	public class NativeWindowListener : NativeWindow
	{
	}
}
