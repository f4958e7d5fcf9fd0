using System;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls
{
    /// <summary>
    /// The groups a table's cell can refer to, beside the table in its editor: a click on a
    /// group chooses it, and a button adds a new one.
    /// </summary>
    public class AutoConnectGroupPreview : UserControl
    {
        private readonly Panel buttons_ = new Panel { Dock = DockStyle.Bottom, Height = 30 };
        private bool bSelecting_;

        public event EventHandler AddNewGroup;
        public event EventHandler<GroupChangeEventArgs> GroupSelectionChanged;

        public AutoConnectGroupPreview()
        {
            GridView = new AutoConnectMappingGridView(null)
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                Name = "GroupPreviewGrid"
            };
            var add = new Button { Text = Resources.CONTEXT_Group_Add, AutoSize = true, Dock = DockStyle.Left, Name = "AddGroup" };
            add.Click += (s, e) => AddNewGroup?.Invoke(this, EventArgs.Empty);
            buttons_.Controls.Add(add);
            Controls.Add(GridView);
            Controls.Add(buttons_);
            // The row of the click: Mono raises the click before it moves the selection there.
            GridView.CellClick += (s, e) =>
            {
                if (!bSelecting_ && e.RowIndex >= 0)
                    GroupSelectionChanged?.Invoke(this, new GroupChangeEventArgs(GridView.Rows[e.RowIndex].DataBoundItem as DataEntity));
            };
        }

        public AutoConnectMappingGridView GridView { get; }

        public EntityDataType EntityDataType { get; private set; }

        /// <summary>The entity whose groups are listed.</summary>
        public DataEntity DataSource { get; private set; }

        public bool ButtonsVisible
        {
            set { buttons_.Visible = value; }
        }

        public DataEntity Selected => GridView.SelectedRows.Cast<DataGridViewRow>().FirstOrDefault()?.DataBoundItem as DataEntity;

        public void ApplyDataSource(EntityDataType type, DataEntity data, bool bWorkOnCopy)
        {
            EntityDataType = type;
            DataSource = data;
            GridView.ApplyDataSource(type, data, bWorkOnCopy);
        }

        /// <summary>Selects the first group that matches, without choosing it.</summary>
        public void Select(Func<DataEntity, bool> match)
        {
            bSelecting_ = true;
            try
            {
                GridView.ClearSelection();
                DataGridViewRow row = GridView.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.DataBoundItem is DataEntity e && match(e));
                if (row != null)
                    GridView.SelectCellAndRow(row.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible), true);
            }
            finally
            {
                bSelecting_ = false;
            }
        }

        public void Select(DataEntity group) => Select(e => ReferenceEquals(e, group));
    }
}
