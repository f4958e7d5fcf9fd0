/*
 * Forwards each button click on the panel to its matching handler property. Nothing happens when
 * that property is null.
 */
using System;
using System.Windows.Forms;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls
{
    public partial class DirtyWarningPanel : UserControl
    {
        public DirtyWarningPanel()
        {
            InitializeComponent();
        }

        private void btnPublish_Click(object sender, EventArgs e)
        {
            // Null until a caller assigns it.
            PublishButtonHandler?.Invoke();
        }

        private void btnSaveAs_Click(object sender, EventArgs e)
        {
            SaveAsButtonHandler?.Invoke();
        }

        private void btnDiscard_Click(object sender, EventArgs e)
        {
            DiscardButtonHandler?.Invoke();
        }
    }
}
