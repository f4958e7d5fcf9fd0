using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.Types;

namespace DalroTo.AutoConnect.MMC.SnapIn.Forms.Misc
{
    /// <summary>
    /// Lists the printers of a print server (one of a server group, or typed in) to check the
    /// ones wanted. Any number may be checked; a caller that wants one takes the first.
    /// </summary>
    public class PrinterSelector : Form
    {
        private readonly ComboBox server_ = new ComboBox { Dock = DockStyle.Fill, Name = "Server" };
        private readonly AutoConnectMappingGridView grid_ = new AutoConnectMappingGridView(null) { Dock = DockStyle.Fill, Name = "Printers", Sortable = false };
        private readonly string[] preSelect_;
        private PrinterList printers_ = new PrinterList { Printers = new List<Printer>() };

        public PrinterSelector(ServerAddressGroup serverGroup, string groupName, string serverName, bool multiSelect, string[] preSelect)
        {
            preSelect_ = preSelect ?? new string[0];
            Text = string.IsNullOrEmpty(groupName) ? Data.Resources.LABEL_CAPTION_SelectPrnFrom : $"{groupName} - {Data.Resources.LABEL_CAPTION_SelectPrnFrom}";
            ClientSize = new Size(640, 400);
            StartPosition = FormStartPosition.CenterParent;

            server_.Items.AddRange(serverGroup?.Addresses?.Select(a => (object)a.ServerName).ToArray() ?? new object[0]);
            // a server group is given for a group of its name: its servers are the ones to ask
            server_.Text = serverGroup?.Addresses?.FirstOrDefault()?.ServerName ?? serverName ?? string.Empty;
            var load = new Button { Text = Resources.CONTEXT_Edit_Refresh, AutoSize = true, Dock = DockStyle.Right, Name = "Load" };
            load.Click += (s, e) => LoadPrinters();
            var top = new Panel { Dock = DockStyle.Top, Height = 28 };
            top.Controls.Add(server_);
            top.Controls.Add(load);
            top.Controls.Add(new Label { Text = Data.Resources.COLCAP_PrnServerName, AutoSize = true, Dock = DockStyle.Left });

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            bottom.Controls.AddRange(new Control[] { cancel, ok });
            AcceptButton = ok;
            CancelButton = cancel;

            grid_.CellContentClick += (s, e) => grid_.CommitEdit(DataGridViewDataErrorContexts.Commit);
            Controls.Add(grid_);
            Controls.Add(top);
            Controls.Add(bottom);
            Load += (s, e) => LoadPrinters();
        }

        /// <summary>The printers ticked that the caller did not have already.</summary>
        public IEnumerable<Printer> SelectedPrinters => printers_.Printers.Where(p => p.Selected && !IsPreSelected(p)).ToList();

        private bool IsPreSelected(Printer printer) =>
            preSelect_.Contains(printer.ShareName, StringComparer.OrdinalIgnoreCase) || preSelect_.Contains(printer.Name, StringComparer.OrdinalIgnoreCase);

        /// <summary>Shows the selector; null when it is cancelled.</summary>
        public static PrinterSelector ShowModal(ServerAddressGroup serverGroup, string groupName, string serverName, bool multiSelect, string[] preSelect = null)
        {
            var selector = new PrinterSelector(serverGroup, groupName, serverName, multiSelect, preSelect);
            return selector.ShowDialog() == DialogResult.OK ? selector : null;
        }

        private void LoadPrinters()
        {
            if (string.IsNullOrWhiteSpace(server_.Text))
                return;
            Cursor = Cursors.WaitCursor;
            printers_ = new PrinterList { Printers = PrinterDataSource.GetPrinters(server_.Text.Trim()).ToList() };
            foreach (Printer printer in printers_.Printers)
                printer.Selected = IsPreSelected(printer);
            // Mono's grid fails dropping the columns of a list that has a current cell, so none is current
            grid_.CurrentCell = null;
            grid_.ApplyDataSource(EntityDataType.Printers, printers_, false);
            Cursor = DefaultCursor;
        }
    }
}
