/*
 * Builds the AutoConnect node's result view as a title label over a scrolling one-column table.
 * Initialize stacks three fixed-caption panels into that table in order: the event grid, the
 * template grid and a two-column settings list. RefreshComponents reloads any of the three. For
 * each, it gives DoAsync a load step that fills a local and an apply step that hands that local to
 * the control. The reload runs for all three on first show, on the node's refresh event and on
 * UserInput_Refresh. The other UserInput_ handlers open the property sheet, import tables, restart
 * the service and send settings to other computers. Initialize must run before any refresh, since
 * it creates the controls and subscribes to the node; Dispose removes that subscription.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Binding;
using DalroTo.AutoConnect.MMC.Data.Remote;
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Misc;
using DalroTo.AutoConnect.MMC.SnapIn.Tools;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.CoreUI.ThirdParty.ActiveDirectoryObjectPicker;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;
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
        private AutoConnectMappingGridView eventsGridView_;
        private AutoConnectMappingGridView templatesGridView_;
        private ListView settingsPreview_;
        /// <summary>The handler listening to the node's refreshes, taken off when the view is disposed.</summary>
        protected EventHandler refreshHandler_;

        private MainNode Node => ParentNode as MainNode;

        public MainFormControl()
        {
            Font = MappingGridViewConstants.DefaultFont;
            bDescription = new Label { Dock = DockStyle.Top, Height = 40, Font = new Font(Font.FontFamily, 12f), TextAlign = ContentAlignment.MiddleLeft, Name = "bDescription" };
            tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, AutoScroll = true, Name = "tableLayoutPanel" };
            // Added before the label: WinForms docks the last-added control first, so the label
            // takes the top 40 pixels and the table fills what is left below it.
            Controls.Add(tableLayoutPanel);
            Controls.Add(bDescription);
        }

        public virtual void Initialize(FormView view)
        {
            Log.Trace("Start", nameof(Initialize));
            ParentNode = view.ScopeNode;
            bDescription.Text = ParentNode?.DisplayName;
            // Node is null when the scope node is not a MainNode; then no panel is built and no
            // refresh handler is attached, leaving only the title.
            if (Node != null)
            {
                // The lambda is stored in refreshHandler_ as it is attached, because Dispose has
                // to remove the very same delegate instance.
                Node.RefreshEvent += refreshHandler_ = (sender, args) => RefreshComponents(MainFormComponentType.All);
                eventsGridView_ = AddGrid("Events", Resources.NONCOLLAPSECAP_Events);
                // With no current cell the row is -1, so ShowEvent's loop never runs.
                eventsGridView_.OpenEditorFunc = () => ShowEvent(eventsGridView_.CurrentCell?.RowIndex ?? -1);
                templatesGridView_ = AddGrid("Templates", Resources.NONCOLLAPSECAP_Templates);
                settingsPreview_ = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill, Name = "SettingsPreview" };
                settingsPreview_.Columns.Add(MMC.Resources.ResourceManager.GetString("COLCAP_Setting"), 250);
                settingsPreview_.Columns.Add(MMC.Resources.ResourceManager.GetString("COLCAP_Value"), 400);
                AddView(settingsPreview_, Resources.NONCOLLAPSECAP_SettingsPreview);
                // First load, done after all three controls exist, since RefreshComponents writes
                // into each of them.
                RefreshComponents(MainFormComponentType.All);
            }
            Log.Trace("End", nameof(Initialize));
        }

        private AutoConnectMappingGridView AddGrid(string name, string caption)
        {
            // Read-only and built with the node's globals; its name is reused as the panel's name
            // in AddView.
            var grid = new AutoConnectMappingGridView(Node.SnapInGlobals) { Dock = DockStyle.Fill, Name = name, ReadOnly = true, AutoFillLastColumn = true };
            AddView(grid, caption);
            return grid;
        }

        private void AddView(Control child, string caption)
        {
            var view = new CollapsibleDataView { UseFullWidth = true, Name = child.Name, Collapsible = false, Size = new Size(700, 250), Dock = DockStyle.Top, Padding = new Padding(0, 10, 0, 0) };
            view.SetMainControl(child, true);
            view.AddCaptionControl(CollapsibleDataView.CreateDefaultCaptionControl(Font, new string[] { caption }), true);
            // Each panel gets an auto-sized row and goes into the row at index Controls.Count, so
            // panels stack in call order: events at 0, templates at 1, settings at 2.
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanel.Controls.Add(view, 0, tableLayoutPanel.Controls.Count);
        }

        public virtual void RefreshComponents(MainFormComponentType type)
        {
            Log.Trace("Start", nameof(RefreshComponents));
            // Read once here so every load step below uses the same server and data source.
            string server = Node.SnapInGlobals.ServerName;
            IDataSource dataSource = Node.SnapInGlobals.DataSource;
            if (type == MainFormComponentType.All || type == MainFormComponentType.Events)
            {
                EventLogList events = null;
                // A null result from GetEventLogs becomes an empty list, so the grid always
                // receives a list.
                this.DoAsync(() => { events = EventLogDataSource.GetEventLogs(server) ?? new EventLogList { EventLogs = new System.Collections.Generic.List<EventLog>() }; },
                             () => { eventsGridView_.ApplyDataSource(EntityDataType.Events, events, false); });
            }
            if (type == MainFormComponentType.All || type == MainFormComponentType.Templates)
            {
                PrinterTemplateList templates = null;
                // Same pattern: templates come from the server's selection helper data, or an
                // empty list when there is none.
                this.DoAsync(() => { templates = new PrinterTemplateList { Templates = new TemplateDataSource(server, dataSource).GetSelectionHelperData()?.Cast<PrinterTemplate>().ToList() ?? new System.Collections.Generic.List<PrinterTemplate>() }; },
                             () => { templatesGridView_.ApplyDataSource(EntityDataType.Templates, templates, false); });
            }
            if (type == MainFormComponentType.All || type == MainFormComponentType.SettingsPreview)
            {
                ListViewItem[] rows = null;
                var settings = new AutoConnectSettingsDataSource(Node.SnapInGlobals);
                // each setting with a readable form, by its display name and its translated value
                this.DoAsync(() =>
                    {
                        // Only properties carrying a WmiStringMappingAttribute get a row. Each
                        // current value goes through Aggregate first. FilterValue then applies its
                        // OverrideValueIf rules, which may read other values from the data source
                        // by name. Finally the string mappings translate it, and a null result
                        // shows as an empty cell.
                        rows = Enum.GetValues(typeof(AutoConnectWmiPropertyType)).Cast<AutoConnectWmiPropertyType>()
                            .Where(prop => prop.AllOfType<WmiStringMappingAttribute>().Any())
                            .Select(prop => new ListViewItem(new[] { prop.GetDisplayName(),
                                WmiValueTranslator.TranslateToHumanReadable(prop.AllOfType<WmiStringMappingAttribute>(), WmiValueTranslator.FilterValue(prop.AllOfType<OverrideValueIfAttribute>(),
                                    name => dataSource.GetValue(name, ClassType.Default), Aggregate(prop, settings.GetValue(prop)))) ?? string.Empty }))
                            .ToArray();
                    },
                    () =>
                    {
                        // Clearing first makes a refresh replace the rows instead of adding a
                        // second copy.
                        settingsPreview_.Items.Clear();
                        settingsPreview_.Items.AddRange(rows);
                    });
            }
            Log.Trace("End", nameof(RefreshComponents));
        }

        /// <summary>The values of a setting of several properties as its mappings match them: joined by its AggregateFormat.</summary>
        private static object Aggregate(AutoConnectWmiPropertyType prop, object value) =>
            value is object[] values ? WmiValueTranslator.MergeMultipleValues(values, prop.AllOfType<WmiMultiplePropertyNamesAttribute>().First().AggregateFormat) : value;

        public override void UserInput_Refresh(object o)
        {
            RefreshComponents(MainFormComponentType.All);
        }

        public void UserInput_EditSettings(object o)
        {
            // Opens the node's property sheet, titled with its display name.
            ParentNode.ShowPropertySheet(ParentNode.DisplayName);
        }

        /// <summary>The reverse of Save tables as: the file's tables replace the ones in memory, which stay dirty until published.</summary>
        public void UserInput_ImportConfig(object o)
        {
            var openConfigDialog = new OpenFileDialog { DefaultExt = ".2", Filter = "GardeRel Settings|*", Title = Resources.CONTEXT_Settings_OpenTablesFrom };
            // A cancelled dialog returns before anything is read or replaced.
            if (openConfigDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The file's bytes are zlib-inflated, turned into a string and deserialized into the
            // data model, which is then mapped to a RootEntity for the node.
            var model = DalroTo.MMC.AutoConnect.Data.AutoConnectDataModel.Deserialize(
                Compressed.FromCompressed(File.ReadAllBytes(openConfigDialog.FileName), Compressed.DecompressType.Zlib).ToString());
            Node.OverrideCurrentDataInDataGetter(Data.Tools.DataModelMapper.ToEntity<RootEntity>(model));
            UpdateDirtyState();
            // All three views are then reloaded from the replaced data.
            UserInput_Refresh(null);
        }

        /// <summary>Shows an event with its printers, then its neighbour for as long as the preview asks for one.</summary>
        private bool ShowEvent(int row)
        {
            while (row >= 0 && row < eventsGridView_.Rows.Count)
            {
                // The last two arguments tell the preview whether a previous and a next row exist;
                // the using disposes each dialog before the next one opens.
                using (var preview = new EventLogPreview(Node.SnapInGlobals, (EventLog)eventsGridView_.Rows[row].DataBoundItem, row > 0, row < eventsGridView_.Rows.Count - 1))
                {
                    preview.ShowDialog(this);
                    // For example, on row 3 NextLog gives 4 and PreviousLog gives 2; any other way
                    // of closing gives -1 and ends the loop.
                    row = preview.ActionAfterClose == ActionAfterClose.NextLog ? row + 1 : preview.ActionAfterClose == ActionAfterClose.PreviousLog ? row - 1 : -1;
                }
            }
            return true;
        }

        public void UserInput_RefreshEvents(object o)
        {
            // Reloads the event grid alone; templates and settings stay as they are.
            RefreshComponents(MainFormComponentType.Events);
        }

        public void UserInput_RestartService(object o)
        {
            string server = Node.SnapInGlobals.ServerName;
            bool bRestarted = new AutoConnectService(server).Restart();
            // The restart's result picks the message, caption and icon together; the server name
            // is formatted into either message.
            MessageBox.Show(string.Format(bRestarted ? Resources.MESSAGE_ServiceRestarted : Resources.MESSAGE_ServiceRestartFailed, server),
                bRestarted ? Resources.MESSAGE_Caption_Info : Resources.MESSAGE_Caption_Error, MessageBoxButtons.OK, bRestarted ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }

        /// <summary>Copies the copyable settings to each computer picked.</summary>
        public void UserInput_SendConfig(object o)
        {
            var dialog = new DirectoryObjectPickerDialog { AllowedObjectTypes = ObjectTypes.Computers, MultiSelect = true, DefaultLocations = Locations.UserEntered, AllowedLocations = Locations.UserEntered };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            foreach (DirectoryObject target in dialog.SelectedObjects)
            {
                // Each computer is tried on its own: a failure shows one error naming it, and the
                // loop goes on with the next.
                if (!new RemoteComputer(target.Name, Node.SnapInGlobals.DataSource).ApplyLocalAutoConnectConfiguration())
                {
                    MessageBox.Show(string.Format(Resources.MESSAGE_SentConfigFailed, target.Name), Resources.MESSAGE_Caption_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // the node outlives its view: the view stops listening to its refreshes
            if (disposing && Node != null)
                Node.RefreshEvent -= refreshHandler_;
            base.Dispose(disposing);
        }
    }
}
