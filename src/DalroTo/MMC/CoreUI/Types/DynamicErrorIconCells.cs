using System;
using System.ComponentModel;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.MMC.CoreUI.Types
{
	/// <summary>A text cell that shows the error icon of the value's validation.</summary>
	public class DynamicErrorIconTextBoxCell : DataGridViewTextBoxCell, IDataGridViewCellTemplate
	{
		public object Parameter { get; set; }
		public object Discriminator { get; set; }

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			// Mono's text cell replaces the editing control that EditType asked for by a plain
			// text box; there the control made from EditType is kept and given the text.
			if (Type.GetType("Mono.Runtime") != null)
			{
				DataGridView.EditingControl.Text = initialFormattedValue as string;
				return;
			}
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
		}
	}

	/// <summary>A check box cell over a number or flag; Parameter is the type the value is stored as.</summary>
	public class DynamicErrorIconCheckBoxCell : DataGridViewCheckBoxCell, IDataGridViewCellTemplate
	{
		public object Parameter { get; set; }
		public object Discriminator { get; set; }

		public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			object value = base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
			return Parameter is Type && value is IConvertible ? Convert.ChangeType(value, (Type)Parameter) : value;
		}

		public override object Clone()
		{
			var cell = (DynamicErrorIconCheckBoxCell)base.Clone();
			cell.Parameter = Parameter;
			cell.Discriminator = Discriminator;
			return cell;
		}
	}
}
