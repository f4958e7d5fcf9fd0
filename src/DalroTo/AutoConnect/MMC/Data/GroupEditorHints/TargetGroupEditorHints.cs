/*
 * Provides the editor behaviour for a printer target group. It builds a panel that chooses between
 * a typed print-server name and a named server-address group, writes the chosen server into every
 * target's path, runs a printer picker, refreshes added targets from printer data, and adds
 * context-menu items for color and duplex. GetComplexControl and ApplyDataToSource share nothing
 * except the GUID-style control names, which ApplyDataToSource searches for again in the parent's
 * control tree. SetupAlternativeAddElementMenuItem keeps a call counter, so the order of its calls
 * decides which menu item each call configures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data.Tools;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Misc;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC.Data.GroupEditorHints
{
    public class TargetGroupEditorHints : IGroupEditorHints
    {
        public Control GetComplexControl(EntityDataType type, RootEntity root, DataEntity dataSet, IHasDirtyState parent)
        {
            // Lays out a 2x3 grid: the caption label sits on row 0, and rows 1 and 2 each hold a
            // radio button in column 0 with its input in column 1. The text box and combo box Name
            // values are the keys ApplyDataToSource looks up, so renaming them here breaks the
            // read-back.
            var result = new TableLayoutPanel()
            {
                Name = "{D736A390-B120-4E01-91FF-A79A34A06FF4}",
                ColumnCount = 2,
                RowCount = 3,
                Dock = DockStyle.Fill,
                Margin = new Padding(6, 3, 3, 0),
            };

            result.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            result.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            result.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            var label = new Label()
            {
                Name = "{5C8C7AAA-8A0F-4195-8D3E-9058CFC9933C}",
                Text = string.Format("{0}", Resources.LABEL_CAPTION_SelectPrnFrom),
                Margin = new Padding(3, 3, 3, 3),
                AutoSize = true,
            };

            var rbPrnSrv = new RadioButton()
            {
                Name = "{B684AB0C-3631-44BF-B083-D2B5670724B4}",
                Text = string.Format("{0}", Resources.COLCAP_PrnServerName),
                Margin = new Padding(12, 4, 3, 3),
                AutoSize = true,
            };

           
            var txtPrnSrv = new TextBox()
            {
                Name = "{AF50C405-C6EC-40DD-BB32-3CAA8F445DBF}",
                Width = 200,
            };

            var rbHaGrp = new RadioButton()
            {
                Name = "{085BC4B8-9E0E-4DE2-8278-F8B5B379455F}",
                Text = string.Format("{0}", Resources.COLCAP_HAPrnSrvGrpName),
                Margin = new Padding(12, 4, 3, 3),
                AutoSize = true,
            };

            var cbHaGrp = new ComboBox()
            {
                Name = "{46BC6DAE-F234-4675-959E-AF509BC06CC2}",
                Width = 200,
                DropDownStyle = ComboBoxStyle.DropDownList,
            };

            // ensure only one of 'PrinterServer' or 'HAPrinterServerGroup' controls can become enabled
            rbPrnSrv.CheckedChanged += (sender, args) => { txtPrnSrv.Enabled = rbPrnSrv.Checked; };
            rbHaGrp.CheckedChanged += (sender, args) => { cbHaGrp.Enabled = rbHaGrp.Checked; };

            // Combo items are plain group-name strings, and SetValuesFrom selects an item by that
            // same string.
            if (root?.ServerAddressList != null)
            {
                foreach (var list in root.ServerAddressList)
                    cbHaGrp.Items.Add(list.Name);
            }

            // Initial values are set before the dirty handlers below are attached, so loading an
            // existing group does not mark the parent dirty.
            SetValuesFrom(root?.ServerAddressList, dataSet as TargetGroup, rbPrnSrv, rbHaGrp, cbHaGrp, txtPrnSrv);

            if (parent != null)
            {
                rbHaGrp.CheckedChanged += (sender, args) => { parent.Dirty = true; };
                rbPrnSrv.CheckedChanged += (sender, args) => { parent.Dirty = true; };
                txtPrnSrv.TextChanged += (sender, args) => { parent.Dirty = true; };
                cbHaGrp.SelectedIndexChanged += (sender, args) => { parent.Dirty = true; };
            }

            result.Controls.Add(label, column: 0, row: 0);
            result.Controls.Add(rbPrnSrv, column: 0, row: 1);
            result.Controls.Add(rbHaGrp, column: 0, row: 2);
            result.Controls.Add(txtPrnSrv, column: 1, row: 1);
            result.Controls.Add(cbHaGrp, column: 1, row: 2);
            return result;
        }

        public string GetSpecialAddControlTooltip()
        {
            return string.Format("{0}", Resources.TOOLTIP_Button_AddSpecialTarget);
        }


        /// <summary>
        /// Expects source to be a TargetGroup. Returns false without changing anything when the two
        /// server inputs cannot both be found under prnt.
        /// </summary>
        public bool ApplyDataToSource(EntityDataType type, Control prnt, RootEntity root, DataEntity source)
        {
            // ToDictionary needs each of the two names to occur only once in the control tree.
            var tlp = prnt.ControlsRecursive().Where(
                e => e.Name == "{AF50C405-C6EC-40DD-BB32-3CAA8F445DBF}"
                     || e.Name == "{46BC6DAE-F234-4675-959E-AF509BC06CC2}"
            ).ToDictionary(e => e.Name, e => e);
           
            // If the server controls are not found, something went wrong 
            if (tlp.Count != 2)
                return false;

            var txtPrnSrv = tlp["{AF50C405-C6EC-40DD-BB32-3CAA8F445DBF}"];
            var cbHaPrnSrvGrp = tlp["{46BC6DAE-F234-4675-959E-AF509BC06CC2}"];

            // Only the checked radio's input is enabled, so the enabled input holds the user's
            // choice of server.
            var serverName = txtPrnSrv.Enabled ? txtPrnSrv.Text : cbHaPrnSrvGrp.Text;
            
            // apply the printer server name to all the contained targets
            var tg = source as TargetGroup;
            foreach (var target in tg.Targets)
            {
                var printerName = target.TargetString;
                // For "\\srv1\LaserA" with server "srv2", group 2 is "LaserA" and the result is
                // "\\srv2\LaserA". The first group is greedy, so "\\a\b\c" keeps only "c". A bare
                // name such as "LaserA" does not match and is kept whole.
                var match = new System.Text.RegularExpressions.Regex(@"\\\\(.*)\\(.*)").Match(target.TargetString ?? string.Empty);
                if (match.Success && match.Groups.Count > 1)
                    printerName = match.Groups[2].Value;

                target.TargetString = string.Format(@"\\{0}\{1}", serverName, printerName);
                target.CustomProperties["printername"] = printerName;
                target.Dirty = true;
            }
            tg.CustomProperties["server"] = serverName;

            return true;
        }


        public bool PrePersistToSource(EntityDataType type, RootEntity root, DataEntity source)
        {
            return true;
        }

        /// <summary>
        /// Opens the printer picker scoped to the server-address group whose name matches the
        /// group's server, or to none. The group's current printers are preselected. Each picked
        /// printer has its extra capabilities loaded and is copied into a new row created by
        /// AddNew.
        /// </summary>
        public bool HandleUserSelectionHelpRequest(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity currentGroup)
        {
            var currTg = currentGroup as TargetGroup;
            var currTgTargets = currTg?.Items;

            var serverName = GroupTools.GetServerName(null, currTg, false);

            var sel = PrinterSelector.ShowModal(
                GetServerAddressGroupForServerName(root?.ServerAddressList, serverName),
                (currentGroup as TargetGroup)?.Name, serverName,
                multiSelect: false,
                preSelect: currTgTargets != null
                    ? currTgTargets.Select(GroupTools.GetPrinterName).ToArray()
                    : null);

            // A cancelled or empty selection gives no iterations, and the method still returns
            // true.
            foreach (var printer in sel?.SelectedPrinters ?? new Printer[0])
            {
                Data.Retriever.PrinterDataSource.GetExtraCapabilities(printer);
                CopyPrinterValues(printer, target.AddNew() as Target);
            }
            return true;
        }

        /// <summary>
        /// Returns the share name of the first picked printer, falls back to its name when the
        /// share name is empty, and returns null when nothing was picked.
        /// </summary>
        public object HandleSingleUserSelectionHelpRequest(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity currentGroup)
        {
            var currTg = currentGroup as TargetGroup;
            var currTgTargets = currTg?.Items;

            var serverName = GroupTools.GetServerName(null, currTg, false);

            var sel = PrinterSelector.ShowModal(
                GetServerAddressGroupForServerName(root?.ServerAddressList, serverName),
                (currentGroup as TargetGroup)?.Name, serverName,
                multiSelect: true,
                preSelect: currTgTargets != null
                    ? currTgTargets.Select(GroupTools.GetPrinterName).ToArray()
                    : null);

            var ourSelection = sel?.SelectedPrinters?.FirstOrDefault();

            return !string.IsNullOrEmpty(ourSelection?.ShareName)
                ? ourSelection.ShareName
                : ourSelection?.Name;
        }

        /// <summary>
        /// TargetString prefers the share name over the printer name. Color and Duplex become 1 or
        /// 0 from the printer's booleans.
        /// </summary>
        private static void CopyPrinterValues(Printer source, Target target)
        {
            if (target == null || source == null)
                return;

            target.PrinterComment = source.Comment;
            target.PrinterLocation = source.Location;
            target.TargetString = string.IsNullOrEmpty(source.ShareName) ? source.Name : source.ShareName;
            target.SessionPrinterName = source.Name;
            target.PrinterModel = source.Driver;
            target.Color = source.Color ? 1 : 0;
            target.Duplex = source.Duplex ? 1 : 0;
        }

        /// <summary>
        /// Looks up the printer on the given server and copies its details. TargetString is
        /// restored afterwards, so the user's entry survives the copy. When the lookup returns
        /// null, the error names the server and the descriptive fields are blanked.
        /// </summary>
        private void RefreshInfoFromOs(string serverName, Target e)
        {
            var oldTgtString = e.TargetString;

            var loadedFromOs = Data.Retriever.PrinterDataSource.GetPrinter(serverName, GroupTools.GetPrinterName(e));
            if (loadedFromOs != null)
                CopyPrinterValues(loadedFromOs, e);
            else
            {
                e.ValidationError = string.Format(Resources.VALIDATION_PRINTER_DoesNotExist, serverName);
                e.PrinterComment = e.PrinterLocation = e.PrinterModel = string.Empty;
            }

            e.TargetString = oldTgtString;
        }

        /// <summary>
        /// Clears the three descriptive fields before the refresh. Returns true only for a Target
        /// whose refresh left no validation error.
        /// </summary>
        public bool OnAfterElementAdded(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity dataSet, DataEntity currentGroup)
        {
            var tg = currentGroup as TargetGroup;
            
            if (dataSet is Target e)
                e.PrinterComment = e.PrinterLocation = e.PrinterModel = null;

            RefreshInfoFromOs(GroupTools.GetServerName(root, tg, true), dataSet as Target);

            return dataSet is Target && string.IsNullOrEmpty((dataSet as Target).ValidationError);
        }

        public bool SetupAlternativeAddElementTopMenuButton(Button btn)
        {
            btn.Image = Resources.multiselect.ToBitmap();
            return true;
        }


        /// <summary>
        /// Menu choices in display order. Each State is the enum value that a click writes into
        /// Target.Color.
        /// </summary>
        private List<StateLabelPair> colorValues_ = new List<StateLabelPair>()
        {
            new StateLabelPair() {Label = PrinterColorState.NotSet.GetDisplayName(), State = PrinterColorState.NotSet },
            new StateLabelPair() {Label = PrinterColorState.Available.GetDisplayName(), State = PrinterColorState.Available },
            new StateLabelPair() {Label = PrinterColorState.Unavailable.GetDisplayName(), State = PrinterColorState.Unavailable },
        };

        private List<StateLabelPair> duplexValues_ = new List<StateLabelPair>()
        {
            new StateLabelPair() {Label = PrinterDuplexState.NotSet.GetDisplayName(), State = PrinterDuplexState.NotSet },
            new StateLabelPair() {Label = PrinterDuplexState.Available.GetDisplayName(), State = PrinterDuplexState.Available },
            new StateLabelPair() {Label = PrinterDuplexState.Unavailable.GetDisplayName(), State = PrinterDuplexState.Unavailable },
        };

        /// <summary>
        /// Counts calls to SetupAlternativeAddElementMenuItem: call one configures Add Printer,
        /// call two the color submenu, call three the duplex submenu, and the fourth and later
        /// calls return false without touching mi.
        /// </summary>
        int addElementCallCount_ = 0;
        public bool SetupAlternativeAddElementMenuItem(System.Windows.Forms.ContextMenu parent, System.Windows.Forms.MenuItem mi, out bool bNeedsCell)
        {
            // 0: add printer
            // 1: change color
            // 2: change duplex
            // 3>: not used

            // Add Printer -> Open Editor
            if (addElementCallCount_ == 0)
            {
                mi.Text = string.Format("{0}", Resources.CONTEXT_TargetGroup_AddPrinter);
                // The click finds the grid that opened the context menu and opens its editor.
                // Nothing happens if the source is another control.
                mi.Click += (sender, args) =>
                    {
                        var grid = parent.SourceControl as MMC.SnapIn.Controls.SpecializedControls.AutoConnectMappingGridView;
                        grid?.OpenEditorFunc();
                    };

                bNeedsCell = false; // menu item is standalone, no need for cell
                addElementCallCount_++;
                return true;
            }

            if (addElementCallCount_ == 1)
            {
                mi.Text = string.Format("{0}", Resources.CONTEXT_PrinterColor_Change);
                bNeedsCell = true;

                foreach (var element in colorValues_)
                {
                    var newChild = mi.MenuItems.Add(element.Label);
                    // The foreach variable is fresh for each iteration, so each child's handler
                    // writes its own state.
                    newChild.Click += (sender, args) =>
                    {
                        var grid = parent.SourceControl as MMC.SnapIn.Controls.SpecializedControls.AutoConnectMappingGridView;
                        if (grid != null)
                        {
                            // Several selected cells in one row collapse to that row through
                            // Distinct, so each Target is updated once. Rows bound to anything
                            // other than a Target drop out.
                            var targets = grid.SelectedCells
                                .OfType<DataGridViewCell>()
                                .Select(c => c.OwningRow)
                                .Distinct()
                                .Select(r => r.DataBoundItem as DataEntity)
                                .OfType<Target>();

                            foreach (Target tgt in targets)
                            {
                                // The cast stores the enum's numeric value, and the
                                // color_set_by_user flag records that the value was chosen by
                                // hand.
                                tgt.Color = (int)(PrinterColorState)element.State;
                                tgt.CustomProperties["color_set_by_user"] = true;
                            }

                            // The first control from ReversedControlsRecursive that implements
                            // IHasDirtyState is marked dirty so the change is seen as unsaved.
                            // Refresh then repaints the new values.
                            var hasDirtyState = grid.ReversedControlsRecursive().FirstOrDefault(c => c is IHasDirtyState) as IHasDirtyState;
                            if (hasDirtyState != null)
                                hasDirtyState.Dirty = true;

                            grid.Refresh();
                        }
                    };
                }
                
                addElementCallCount_++;
                return true;
            }

            // Mirrors the color branch, writing Duplex and the duplex_set_by_user flag instead.
            if (addElementCallCount_ == 2)
            {
                mi.Text = string.Format("{0}", Resources.CONTEXT_PrinterDuplex_Change);
                bNeedsCell = true;

                foreach (var element in duplexValues_)
                {
                    var newChild = mi.MenuItems.Add(element.Label);
                    newChild.Click += (sender, args) =>
                    {
                        var grid = parent.SourceControl as MMC.SnapIn.Controls.SpecializedControls.AutoConnectMappingGridView;
                        if (grid != null)
                        {
                            var targets = grid.SelectedCells
                                .OfType<DataGridViewCell>()
                                .Select(c => c.OwningRow)
                                .Distinct()
                                .Select(r => r.DataBoundItem as DataEntity)
                                .OfType<Target>();

                            foreach (Target tgt in targets)
                            {
                                tgt.Duplex = (int)(PrinterDuplexState)element.State;
                                tgt.CustomProperties["duplex_set_by_user"] = true;
                            }


                            var hasDirtyState = grid.ReversedControlsRecursive().FirstOrDefault(c => c is IHasDirtyState) as IHasDirtyState;
                            if (hasDirtyState != null)
                                hasDirtyState.Dirty = true;

                            grid.Refresh();
                        }
                    };
                }
                
                addElementCallCount_++;
                return true;
            }

            // No fourth item: the caller gets false and bNeedsCell is false.
            bNeedsCell = false;
            return false;
        }

        public bool IsDataValid(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity dataSet, DataEntity currentGroup)
        {
            return true;
        }

        /// <summary>
        /// Blocks persisting while any item in the group has a custom "isnew" entry equal to true.
        /// A missing key, or a value that is not a bool, counts as not new.
        /// </summary>
        public bool IsReadyToPersist(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity dataSet, DataEntity currentGroup)
        {
            var safeGrp = currentGroup as TargetGroup;
            foreach (var item in safeGrp.Items)
            {
                {
                    if (item.CustomProperties.ContainsKey("isnew"))
                    {
                        var val = item.CustomProperties["isnew"];

                        if (val is bool && (bool)val)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Compares names case-insensitively through ToLower on both sides and returns the first
        /// match. Returns null when the list is null, is empty or has no match.
        /// </summary>
        private static ServerAddressGroup GetServerAddressGroupForServerName(IEnumerable<ServerAddressGroup> haGrps, string serverName)
        {
            if (haGrps != null && haGrps.Any())
            {
                foreach (var grp in haGrps)
                {
                    if (grp.Name.ToLower() == serverName.ToLower())
                        return grp;
                }
            }
            return null;
        }

        /// <summary>
        /// A null group returns early, leaving both radios unchecked and both inputs at their
        /// default enabled state. If the group's server names a known address group, that name is
        /// selected in the combo and the group radio is checked. Otherwise the server radio is
        /// checked and the text box gets the server name.
        /// </summary>
        private static void SetValuesFrom(IEnumerable<ServerAddressGroup> haGrps, TargetGroup grp, RadioButton rbSrv, RadioButton rbHa, ComboBox cbx, TextBox txt)
        {
            if (grp == null)
                return;

            var serverName = GroupTools.GetServerName(null, grp, false);
            var grpObj = GetServerAddressGroupForServerName(haGrps, serverName);

            if (grpObj != null)
            {
                cbx.SelectedItem = grpObj.Name;
                rbHa.Checked = true;
            }

            if (!rbHa.Checked)
            {
                rbSrv.Checked = true;
                txt.Text = serverName;
            }

            // The unchecked radio never raised CheckedChanged, so without these two lines its
            // input would stay enabled.
            txt.Enabled = rbSrv.Checked;
            cbx.Enabled = rbHa.Checked;
        }
    }


}
