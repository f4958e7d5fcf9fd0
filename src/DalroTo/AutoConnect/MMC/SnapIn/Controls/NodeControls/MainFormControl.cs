using System.Drawing;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.UserControls.Constants;
using Microsoft.ManagementConsole;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls
{
    /// <summary>
    /// The AutoConnect node's overview: the service's events, the print server's templates and a
    /// preview of the settings, one below the other, and the actions on them.
    /// </summary>
    public class MainFormControl : BaseFormControl, IFormViewControl
    {
        protected TableLayoutPanel tableLayoutPanel;
        protected Label bDescription;

        public MainFormControl()
        {
            Font = MappingGridViewConstants.DefaultFont;
            bDescription = new Label { Dock = DockStyle.Top, Height = 40, Font = new Font(Font.FontFamily, 12f), TextAlign = ContentAlignment.MiddleLeft, Name = "bDescription" };
            tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, AutoScroll = true, Name = "tableLayoutPanel" };
            Controls.Add(tableLayoutPanel);
            Controls.Add(bDescription);
        }

        public virtual void Initialize(FormView view)
        {
            ParentNode = view.ScopeNode;
            bDescription.Text = ParentNode?.DisplayName;
        }

        public virtual void RefreshComponents(MainFormComponentType type)
        {
        }

        public void UserInput_EditSettings(object o)
        {
        }

        public void UserInput_ImportConfig(object o)
        {
        }

        public void UserInput_RefreshEvents(object o)
        {
            RefreshComponents(MainFormComponentType.Events);
        }

        public void UserInput_RestartService(object o)
        {
        }

        public void UserInput_SendConfig(object o)
        {
        }
    }
}
