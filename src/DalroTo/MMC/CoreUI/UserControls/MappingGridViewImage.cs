using System.Drawing;
using System.Windows.Forms;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>
	/// A grid cell's value that shows as an image with an optional text; Hint carries the value
	/// it stands for.
	/// </summary>
	public class MappingGridViewImage
	{
		public Image Image { get; set; }
		public string Text { get; set; }
		public object Hint { get; set; }

		/// <summary>Draws the image at the left of the cell, centred in its height, and the text after it.</summary>
		public void Draw(DataGridViewCellPaintingEventArgs e, Font font)
		{
			Rectangle bounds = e.CellBounds;
			int x = bounds.Left + 2;
			if (Image != null)
			{
				e.Graphics.DrawImage(Image, x, bounds.Top + (bounds.Height - Image.Height) / 2, Image.Width, Image.Height);
				x += Image.Width + 3;
			}
			if (!string.IsNullOrEmpty(Text))
			{
				TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(x, bounds.Top, bounds.Right - x, bounds.Height), e.CellStyle.ForeColor,
					TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
			}
		}

		public override string ToString() => Text ?? string.Empty;
	}
}
