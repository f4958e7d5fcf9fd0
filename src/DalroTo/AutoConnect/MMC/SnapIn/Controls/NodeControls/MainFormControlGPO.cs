/*
 * Shows a read-only grid of group policy containers inside an MMC form view. Initialize binds to
 * the view and its scope node, subscribes to the node's refresh event, and builds one captioned
 * panel holding the grid above a fixed-height empty row. It then loads data by passing two
 * delegates to DoAsync: the first fetches from the node, the second applies the result to the
 * grid. Node refreshes and RefreshComponents repeat that load.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls.Constants;
using Microsoft.ManagementConsole;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls
{
    public class MainFormControlGPO : MainFormControl, IFormViewControl
    {
        MainFormFormView parentView_;
        FormView parentComponent_;
        AutoConnectMappingGridView gpoGridView_;
        IContainer components;

        /// <summary>
        /// Hides the base property with a MainNode view of it, which is null when the base node is
        /// not a MainNode.
        /// </summary>
        MainNode ParentNode { get => base.ParentNode as MainNode; set => base.ParentNode = value; }

        public MainFormControlGPO()
        {
            Font = MappingGridViewConstants.DefaultFont;
            Dock = DockStyle.Fill;
        }

        public override void Initialize(FormView view)
        {
            Log.Trace("Start", "Initialize");
            parentComponent_ = view;
            parentView_ = view as MainFormFormView;
            // When the scope node is not a GPONode, ParentNode becomes null and nothing below is
            // built or loaded.
            ParentNode = view.ScopeNode as GPONode;

            if (null != ParentNode)
            {
                Log.Info("ParentNode != null", "Initialize");
                // The same lambda is stored in refreshHandler_ and subscribed, so each node
                // refresh reloads the grid.
                ParentNode.RefreshEvent += refreshHandler_ = (sender, args) => { OnRefresh(args); };

                this.bDescription.Text = Resources.NODECAPTION_GpoMainNode;
                this.tableLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
                // Clearing existing controls and row styles makes the rows added next start at
                // index zero.
                this.tableLayoutPanel.Controls.Clear();
                this.tableLayoutPanel.RowStyles.Clear();
                // Order matters: AddView and AddSafetyRow both place at Controls.Count, so the
                // grid panel lands in row 0 and the spacer in row 1.
                AddView(InitializeGroupPolicyOverviewPanel(), Resources.NONCOLLAPSECAP_GroupPolicies);
                AddSafetyRow();

                // The grid must already exist here, because the apply step writes to gpoGridView_.
                RetrieveDataAndApply();

                this.Dock = DockStyle.Fill;
            }
            Log.Trace("End", "Initialize");
        }

        void RetrieveDataAndApply()
        {
            Log.Trace("Start", "RetrieveDataAndApply");
            // Shared by both delegates; it stays null if the node is not a GPONode, and null is
            // then applied.
            Data.Types.GroupPolicyContainerList data = null;
            this.DoAsync(
                () =>
                {
                    data = (ParentNode as GPONode)?.GetData();
                },
                () =>
                {
                    this.gpoGridView_.ApplyDataSource(Types.EntityDataType.GroupPolicy, data, false);
                }
            );
            Log.Trace("End", "RetrieveDataAndApply");
        }

        Control InitializeGroupPolicyOverviewPanel()
        {
            Log.Trace("Start", "InitializeGroupPolicyOverviewPanel");
            gpoGridView_ = new AutoConnectMappingGridView(ParentNode.SnapInGlobals)
            {
                Dock = DockStyle.Fill,
                Name = "GroupPolicies",
            };
            gpoGridView_.ReadOnly = true;
            gpoGridView_.GreyOutStartingLine = 0;

            // Any selection is cleared as soon as it changes.
            gpoGridView_.SelectionChanged += (sender, e) =>
            {
                this.gpoGridView_.ClearSelection();
            };

            gpoGridView_.AutoFillLastColumn = true;
            Log.Trace("End", "InitializeGroupPolicyOverviewPanel");
            return gpoGridView_;
        }

        /// <summary>
        /// Appends a 50-pixel absolute row holding an empty Panel below earlier rows.
        /// </summary>
        void AddSafetyRow()
        {
            Log.Trace("MainFormControlGPO::AddSafetyRow", "AddSafetyRow");
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 50));
            this.tableLayoutPanel.Controls.Add(new Panel(), 0,
                this.tableLayoutPanel.Controls.Count);
        }

        /// <summary>
        /// Wraps child in a non-collapsible CollapsibleDataView that takes the child's name and a
        /// one-line caption, sized 700 by height (250 by default), in an AutoSize row.
        /// </summary>
        CollapsibleDataView AddView(Control child, String caption, int height = 250)
        {
            Log.Trace("Start", "AddView");
            Log.Trace(String.Format("Caption={0} Child={1}", caption, child.Name), "AddView");
            CollapsibleDataView view = new CollapsibleDataView
            {
                UseFullWidth = true,
                Name = child.Name,
                Collapsible = false,
                Size = new Size(700, height),
                Dock = DockStyle.Fill,
                Padding = new Padding(0, 10, 0, 0)
            };

            view.SetMainControl(child, true);
            view.AddCaptionControl(
                CollapsibleDataView.CreateDefaultCaptionControl(Font, new String[] { caption }), true);

            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tableLayoutPanel.Controls.Add(view, 0,
                this.tableLayoutPanel.Controls.Count);

            Log.Trace("End", "AddView");
            return view;
        }

        void OnRefresh(EventArgs args)
        {
            Log.Trace("MainFormControlGPO::OnRefresh", "OnRefresh");
            RefreshComponents(MainFormComponentType.All);
        }

        /// <summary>
        /// The type argument is ignored; every call reloads the whole grid.
        /// </summary>
        public override void RefreshComponents(MainFormComponentType type)
        {
            Log.Trace("MainFormControlGPO::RefreshComponents", "RefreshComponents");
            RetrieveDataAndApply();
        }

        /// <summary>
        /// Disposes the components container only when disposing is true and it is not null, then
        /// defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the control name, a 7 by 15 autoscale base and a 770 by 753 size while layout is
        /// suspended.
        /// </summary>
        void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.Name = "MainFormControlGPO";
            this.Size = new Size(770, 753);
            this.ResumeLayout(false);
        }
    }
}
