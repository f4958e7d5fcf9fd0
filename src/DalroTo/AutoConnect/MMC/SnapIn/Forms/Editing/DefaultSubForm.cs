using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;

namespace DalroTo.AutoConnect.MMC.SnapIn.Forms.Editing
{
    /// <summary>
    /// Base of the editors: the snap-in's globals, whether there are unsaved edits, and the key
    /// handling of a plain form.
    /// </summary>
    public class DefaultSubForm : Form, IHasDirtyState
    {
        public DefaultSubForm()
        {
        }

        public DefaultSubForm(SnapInGlobals globals)
        {
            SnapInGlobals = globals;
        }

        public SnapInGlobals SnapInGlobals { get; }

        public virtual bool Dirty { get; set; }

        /// <summary>The control that has the focus, looked for below root (the form when null).</summary>
        protected Control GetFocusedControl(Control root)
        {
            Control control = root ?? this;
            while (control is ContainerControl container && container.ActiveControl != null)
                control = container.ActiveControl;
            return control;
        }

        /// <summary>Hands a key to the form's own handling, past the editor's override.</summary>
        protected bool PassProcessCmdKey(ref Message msg, Keys keyData) => base.ProcessCmdKey(ref msg, keyData);
    }
}
