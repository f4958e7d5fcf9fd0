using System.Drawing;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.UserControls.Constants;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>A panel that can draw a thin flat border in place of the 3D one.</summary>
	public class ModernBorderPanel : Panel
	{
		private bool bDrawModernBorder_;

		public bool DrawModernBorder
		{
			get { return bDrawModernBorder_; }
			set
			{
				bDrawModernBorder_ = value;
				if (value)
					Padding = new Padding(1);
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (DrawModernBorder)
			{
				using (var pen = new Pen(MappingGridViewConstants.DefaultBorderColor))
					e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
			}
		}
	}
}
