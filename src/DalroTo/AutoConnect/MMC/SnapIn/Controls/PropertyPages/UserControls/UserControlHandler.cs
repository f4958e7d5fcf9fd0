using System;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls
{
	/// <summary>
	/// One control of a property page as the settings see it: its name, its value (a check box's
	/// or radio button's state, a number, or the text) and whether it is shown.
	/// </summary>
	public class UserControlHandler
	{
		private readonly Control control_;

		/// <param name="parent">The handler of the control this one belongs to, if any.</param>
		/// <param name="childDataSource">A data source this control offers its own children, if any.</param>
		public UserControlHandler(UserControlHandler parent, IPropertyPageDataSource childDataSource, string name, object value, Control control)
		{
			Name = name;
			Value = value;
			control_ = control;
		}

		public string Name { get; }

		public object Value { get; }

		/// <summary>
		/// Whether the control is shown on its page. Every control of a tab that is not shown
		/// reports itself hidden, so only a control hidden below a parent that is shown counts.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				for (Control control = control_; control != null && !(control is DataBindablePageControl); control = control.Parent)
					if (!control.Visible && (control.Parent?.Visible ?? true))
						return false;
				return control_ != null;
			}
		}

		/// <summary>The value a control shows.</summary>
		public static object ValueOf(Control control)
		{
			switch (control)
			{
				case CheckBox checkBox: return checkBox.Checked;
				case RadioButton radioButton: return radioButton.Checked;
				case NumericUpDown numeric: return (uint)numeric.Value;
				default: return control.Text;
			}
		}

		/// <summary>Shows a value in the control, queued to its thread; null leaves it as it is.</summary>
		public void Apply(object value)
		{
			if (value == null || control_ == null)
				return;
			control_.SafeInvoke(() =>
			{
				switch (control_)
				{
					case CheckBox checkBox: checkBox.Checked = Convert.ToBoolean(value); break;
					case RadioButton radioButton: radioButton.Checked = Convert.ToBoolean(value); break;
					case NumericUpDown numeric: numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, Convert.ToDecimal(value))); break;
					default: control_.Text = Convert.ToString(value); break;
				}
			}, forceInvoke: true);
		}
	}
}
