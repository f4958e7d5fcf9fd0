/*
 * Serves as the base user control for snap-in node views. It holds the parent scope node and an
 * optional dirty-warning panel. Public UserInput handlers discard, publish or export the data of a
 * MainNode parent, showing a wait cursor meanwhile, and then update the warning panel. Derived
 * views override UserInput_Refresh to reload after a discard.
 */
using Microsoft.ManagementConsole;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls
{
    public class BaseFormControl : UserControl
    {
        private System.ComponentModel.IContainer components;

        protected DirtyWarningPanel DirtyWarningControl { get; set; }
        protected ScopeNode ParentNode { get; set; }

        public BaseFormControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless both the panel and the parent are set; a parent that is not a
        /// MainNode hides the panel.
        /// </summary>
        protected void UpdateDirtyState()
        {
            if(DirtyWarningControl != null && ParentNode != null)
            {
                DirtyWarningControl.Visible = (ParentNode as MainNode)?.DataGetter.Dirty ?? false;
            }
        }

        /// <summary>
        /// The order matters: reset the data, update the dirty flag, then refresh so the view reads
        /// the new instance.
        /// </summary>
        public void UserInput_DiscardConfig(object o)
        {
            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            (ParentNode as MainNode)?.ResetDataInstance();

            UpdateDirtyState();
            UserInput_Refresh(null);

            Cursor = DefaultCursor;
        }

        public void UserInput_PersistConfig(object o)
        {
            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            (ParentNode as MainNode)?.DataGetter.Publish();

            // Publishing is expected to clear the dirty state, so the warning is checked again
            // afterwards.
            UpdateDirtyState();

            Cursor = DefaultCursor;
        }

        public void UserInput_ExportConfig(object o)
        {
            var parent = ParentNode as MainNode;
            // Filter and default extension limit the dialog's file choice.
            using var exportConfigDialog = new SaveFileDialog
            {
                DefaultExt = ".2",
                Filter     = "GardeRel Settings|*",
                Title      = string.Format("{0}", Resources.FILEDIALOG_ExportFile),
            };

            // Without the main node there is nothing to export, and no file is created.
            if(parent != null && exportConfigDialog.ShowDialog() == DialogResult.OK)
            {
                Cursor = System.Windows.Forms.Cursors.WaitCursor;

                // File.Create replaces any existing file of that name.
                using(System.IO.FileStream s = System.IO.File.Create(string.Format("{0}", exportConfigDialog.FileName)))
                {
                    // Data instance → DataModelMapper model → deep serialization → compressed form
                    // → bytes written to the file.
                    var serialized = DalroTo.MMC.AutoConnect.Data.Retriever.Compressed.FromUncompressed(DalroTo.MMC.AutoConnect.Data.AutoConnectDataModel.SerializeDeep
                            (
                            Data.Tools.DataModelMapper.ToModel(parent.DataGetter.Instance)
                            ))
                            .AsBytes();
                    s.Write(serialized, 0, serialized.Length);
                }
            }

            // Runs on cancel as well, restoring the cursor in every path that returns normally.
            Cursor = DefaultCursor;
        }

        /// <summary>
        /// Empty by default; derived views reload their display here.
        /// </summary>
        public virtual void UserInput_Refresh(object o)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
