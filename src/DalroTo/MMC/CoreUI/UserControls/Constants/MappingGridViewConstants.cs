using System.Drawing;

namespace DalroTo.MMC.CoreUI.UserControls.Constants
{
	/// <summary>The look the grids and their panels share.</summary>
	public static class MappingGridViewConstants
	{
		public static Font DefaultFont { get; } = new Font(FontFamily.GenericSansSerif, 8.25f);

		public static Color DefaultGridColor { get; } = Color.FromArgb(0xD5, 0xDF, 0xE5);

		public static Color DefaultNoContentBackColor { get; } = Color.FromArgb(0xF0, 0xF0, 0xF0);

		public static Color DefaultBorderColor { get; } = Color.FromArgb(0xAB, 0xAD, 0xB3);

		public static Color DefaultAlternateRowColor { get; } = Color.FromArgb(0xF7, 0xF9, 0xFB);

		public static Color DefaultSelectionBackColor { get; } = Color.FromArgb(0xCC, 0xE8, 0xFF);

		/// <summary>Header text of a spacer column: a zero-width space, so nothing shows.</summary>
		public const string DummyColumnMarker = "\u200B";
	}
}
