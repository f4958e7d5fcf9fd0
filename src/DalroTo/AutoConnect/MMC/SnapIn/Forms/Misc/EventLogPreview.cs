/*
 * Shows one AutoConnect log event in a dialog: a one-row grid of its fields, its message text and
 * a grid of the printers it names. Previous and Next close the dialog and record in
 * ActionAfterClose which neighbour to open, for the caller to read once the dialog returns.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.Types;

namespace DalroTo.AutoConnect.MMC.SnapIn.Forms.Misc
{
    /// <summary>
    /// An event of the AutoConnect log: its fields, its message and the printers it names.
    /// Previous and Next close it and say so in ActionAfterClose, for the overview to open the
    /// neighbouring event.
    /// </summary>
    public class EventLogPreview : Form
    {
        public EventLogPreview(SnapInGlobals globals, EventLog entry, bool bHasPrevious, bool bHasNext)
        {
            Text = $"{Resources.NONCOLLAPSECAP_Events}: {entry.EventId}";
            ClientSize = new Size(720, 420);
            StartPosition = FormStartPosition.CenterParent;

            var fields = new AutoConnectMappingGridView(globals) { Dock = DockStyle.Top, Height = 80, Name = "Event", ReadOnly = true, AutoFillLastColumn = true };
            var message = new TextBox { Dock = DockStyle.Top, Height = 60, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = entry.TextData, Name = "Message" };
            var printers = new AutoConnectMappingGridView(globals) { Dock = DockStyle.Fill, Name = "Printers", ReadOnly = true, AutoFillLastColumn = true };
            // Previous and Next are disabled when the caller says the event has no such neighbour.
            var previous = new Button { Text = Resources.ResourceManager.GetString("BUTTON_PreviousLog"), Enabled = bHasPrevious, Name = "Previous" };
            var next = new Button { Text = Resources.ResourceManager.GetString("BUTTON_NextLog"), Enabled = bHasNext, Name = "Next" };
            var close = new Button { Text = Resources.ResourceManager.GetString("BUTTON_Close"), DialogResult = DialogResult.Cancel, Name = "Close" };
            previous.Click += (s, e) => CloseWith(ActionAfterClose.PreviousLog);
            next.Click += (s, e) => CloseWith(ActionAfterClose.NextLog);
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            bottom.Controls.AddRange(new Control[] { close, next, previous });
            CancelButton = close;

            // Docked controls are laid out from the last added to the first, so bottom and fields
            // take their edges first, message sits below fields, and printers, added first, fills
            // what is left.
            Controls.Add(printers);
            Controls.Add(message);
            Controls.Add(fields);
            Controls.Add(bottom);
            // The grids get their data on Load; the fields grid binds to an EventLogList of one so
            // it reads like the full events list, while the printers grid binds to the entry
            // itself.
            Load += (s, e) =>
            {
                fields.ApplyDataSource(EntityDataType.Events, new EventLogList { EventLogs = new List<EventLog> { entry } }, false);
                printers.ApplyDataSource(EntityDataType.EventPrinters, entry, false);
            };
        }

        public ActionAfterClose ActionAfterClose { get; private set; }

        /// <summary>
        /// Close and Escape go through CancelButton and leave ActionAfterClose at its default
        /// value; only Previous and Next set it before closing.
        /// </summary>
        private void CloseWith(ActionAfterClose action)
        {
            ActionAfterClose = action;
            Close();
        }
    }
}
