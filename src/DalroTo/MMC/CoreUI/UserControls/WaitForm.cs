using System.Drawing;
using System.Windows.Forms;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>
	/// A small window that says what is being done, shows the progress and lets the user ask to
	/// cancel. Its properties may be set from any thread.
	/// </summary>
	public class WaitForm : Form
	{
		private readonly Label description_ = new Label { Dock = DockStyle.Top, Height = 40, TextAlign = ContentAlignment.MiddleLeft };
		private readonly ProgressBar progressBar_ = new ProgressBar { Dock = DockStyle.Top, Height = 20 };
		private readonly Button cancel_ = new Button { Text = "Cancel", Dock = DockStyle.Bottom };

		public WaitForm()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 100);
			Padding = new Padding(8);
			Controls.Add(cancel_);
			Controls.Add(progressBar_);
			Controls.Add(description_);
			cancel_.Click += (s, e) => { CancelRequested = true; cancel_.Enabled = false; };
		}

		public bool CancelRequested { get; private set; }

		public string TaskDescription
		{
			set { this.SafeInvoke(() => description_.Text = value, false); }
		}

		/// <summary>A running bar for a task of unknown length, else steps up to MaximumProgress.</summary>
		public bool MarqueeProgress
		{
			set { this.SafeInvoke(() => progressBar_.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous, false); }
		}

		public int MaximumProgress
		{
			set { this.SafeInvoke(() => progressBar_.Maximum = value, false); }
		}

		public int Progress
		{
			get { return progressBar_.Value; }
			set { this.SafeInvoke(() => progressBar_.Value = System.Math.Min(value, progressBar_.Maximum), false); }
		}
	}
}
