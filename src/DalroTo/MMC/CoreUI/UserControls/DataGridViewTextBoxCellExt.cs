using System.Windows.Forms;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>The text cell of the grids' columns that name no cell template of their own.</summary>
	public class DataGridViewTextBoxCellExt : DataGridViewTextBoxCell
	{
	}
}
