using System;
using System.Windows.Forms;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>A text box with a small button at its right end.</summary>
	public class ButtonTextBox : TextBox
	{
		private Button button_;

		public event EventHandler ButtonClick;

		public ButtonTextBox()
		{
			Button = new Button { Cursor = Cursors.Default, TabStop = false };
		}

		public Button Button
		{
			get { return button_; }
			set
			{
				if (button_ != null)
				{
					button_.Click -= OnButtonClick;
					Controls.Remove(button_);
				}
				button_ = value;
				button_.Click += OnButtonClick;
				Controls.Add(button_);
				UpdateMargins();
			}
		}

		private void OnButtonClick(object sender, EventArgs e) => ButtonClick?.Invoke(this, e);

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			UpdateMargins();
		}

		/// <summary>Puts the button, square, at the right end of the text area.</summary>
		protected void UpdateMargins()
		{
			int size = ClientSize.Height;
			button_.Size = new System.Drawing.Size(size, size);
			button_.Location = new System.Drawing.Point(ClientSize.Width - size, 0);
		}
	}
}
