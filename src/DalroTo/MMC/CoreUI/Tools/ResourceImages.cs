using System.Drawing;
using System.IO;

namespace DalroTo.MMC.CoreUI.Tools
{
	/// <summary>
	/// The .resx files keep their images as file bytes; this turns them into images.
	/// </summary>
	internal static class ResourceImages
	{
		public static Icon ToIcon(object bytes) => new Icon(new MemoryStream((byte[])bytes));

		public static Image ToImage(object bytes) => Image.FromStream(new MemoryStream((byte[])bytes));
	}
}
