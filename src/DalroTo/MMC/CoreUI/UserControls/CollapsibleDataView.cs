using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Timer = System.Windows.Forms.Timer;

using System.Linq;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.MMC.CoreUI.UserControls
{
    /// <summary>
    ///     Data viewer consisted of datagridview which offer smooth "Up-Down" collapsing.
    ///     also Custom control can be passed to also implement this behaviour.
    /// 
    ///     you can add buttons with images and text to the right part using <see cref="AddButton(string, Image)"/> method .
    /// 
    /// </summary>
    public class CollapsibleDataView : UserControl
    {

        #region public property
        /// <summary>
        /// Gets a value indicating whether this instance is collapsible
        /// this can make this control unable to collapse
        /// </summary>
        public bool Collapsible
        {
            // The setter always changes the button's Enabled and Visible together; Enabled alone is
            // read, since Visible is false while the view or its form is not shown.
            get { return buttonCollapse.Enabled; }
            set { buttonCollapse.Enabled = buttonCollapse.Visible = value; }
        }



        /// <summary>
        /// main control, which displays data (grid or other "data display" controls)
        /// </summary>
        public Control MainControl { get; private set; }

        /// <summary>
        /// Buttons which are displayed on the right side
        /// </summary>
        public List<Button> Buttons { get; private set; }

        /// <summary>
        /// gets default height.
        /// 
        /// to use it, override SplitterDistance value.
        ///     <example>
        ///             <code>
        ///                 CollapsibleDataView cdv = new CollapsibleDataView();
        ///                 cdv.splitContainer1.SplitterDistance = 25; //default: 25
        ///                 int defaultHeight = cdv.DefaultHeight; //height of panel1 + spliterwidth
        ///             </code>
        ///     </example>
        /// </summary>
        /// <value>
        /// The default height.
        /// </value>
        public int DefaultHeight
        {
            // With the designer values this is 25 + 10 = 35, the same value the constructor stores
            // as the collapsed height.
            get { return splitContainer1.SplitterDistance + splitContainer1.SplitterWidth; }
        }

        /// <summary>
        /// Takes full control width, and displays nothing on the right
        /// </summary>
        public bool UseFullWidth
        {
            get { return _useFullWidth; }
            set
            {
                // Full width gives column 0 all the space and the two side columns zero width;
                // otherwise 85% / 20 px / 15%. Only the grid row changes; the caption row keeps
                // its designer column styles.
                tableLayoutGridPanel.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, value ? 100 : 85);
                tableLayoutGridPanel.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, value ? 0 : 20);
                tableLayoutGridPanel.ColumnStyles[2] = new ColumnStyle(SizeType.Percent, value ? 0 : 15);
                _useFullWidth = value;
            }
        }
        #endregion

        #region collapsing - uncollapsing logic
        /// <summary>
        /// Gets or sets a value indicating whether this view is collapsed or not
        /// </summary>
        /// <value>
        /// 	<c>true</c> if collapsed; otherwise, <c>false</c>.
        /// </value>
        public bool Collapsed
        {
            get { return _collapsedState; }
            set
            {
                // When collapsing is disabled the request is dropped silently and Collapsed keeps
                // reporting its previous value.
                if (!Collapsible)
                    return; // cannot be collapsed

                if (_collapsedState == value)
                    return;

                // A request that arrives while either animation timer runs is ignored, so the
                // state never flips partway through an animation.
                lock (_sync)
                {
                    if (!timerSmoothCollapse.Enabled && !timerSmoothExpand.Enabled)
                    {
                        // The direction follows Panel2Collapsed, not value. Once both timers are
                        // idle, it matches _collapsedState, and the check above has already
                        // ensured value differs from that state.
                        if (splitContainer1.Panel2Collapsed)
                        {
                            // Panel2 is shown before the grow animation starts, so the content is
                            // visible while the height increases.
                            splitContainer1.Panel2Collapsed = _collapsedState = false;
                            // Before OnCreateControl finishes, for example while the saved state
                            // is being restored, the height jumps instead of animating.
                            if (_initialized)
                            {
                                timerSmoothExpand.Start();
                                // Forms timer ticks arrive through the message loop, so this runs
                                // before the first tick. When expanding, it only records the grid
                                // in _collapseGridView.
                                HandleScrollBarsBeforeCollapsingAndExpanding(false);
                            }
                            else
                            {
                                Height = _expandedHeight;
                            }
                            buttonCollapse.Image = ExpandedImage;
                        }
                        else
                        {
                            // Panel2 stays visible while the height shrinks; the collapse timer
                            // hides it on its final tick.
                            _collapsedState = true;

                            if (_initialized)
                            {
                                timerSmoothCollapse.Start();
                                HandleScrollBarsBeforeCollapsingAndExpanding(true);
                            }
                            else
                            {
                                // Before initialization the view jumps straight to caption height
                                // plus splitter, 35 px with the designer values, and hides Panel2
                                // at once.
                                Height = _collapsedHeight;
                                splitContainer1.Panel2Collapsed = true;
                            }
                            buttonCollapse.Image = CollapsedImage;
                        }
                    }
                }
            }
        }
        #endregion
        #region private fields
        /// <summary>
        /// Sync object
        /// </summary>
        private object _sync = new object();

        /// <summary>
        /// next location of button on the right side
        /// </summary>
        private Point _nextBtnLoc;

        /// <summary>
        /// collapsed view height
        /// </summary>
        private int _collapsedHeight;
        /// <summary>
        /// expanded view height
        /// </summary>
        private int _expandedHeight;
        /// <summary>
        /// if true, control is collapsed.
        /// </summary>
        private bool _collapsedState;

        /// <summary>
        /// if control is initialized or not
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// very important thing - after you hide or view scroll bars of main control, it's first column and row index is being changed and Enlarged ot narrowed after views are being expanded or collapsed 
        /// so this is workaround to save first column and row index
        /// </summary>
        private DataGridView _collapseGridView;
        /// <summary>
        /// Gets or sets the index of the collapse first displayed row.
        /// </summary>
        /// <value>
        /// The index of the collapse first displayed row.
        /// </value>
        private int _collapseFirstDisplayedRowIndex;
        /// <summary>
        /// Gets or sets the index of the collapse first displayed column.
        /// </summary>
        /// <value>
        /// The index of the collapse first displayed column.
        /// </value>
        private int _collapseFirstDisplayedColumnIndex;
        /// <summary>
        /// if not negative, has scrollbar value which was collapsed or expanded
        /// </summary>
        private int _collapseScrollBars;
        private bool _useFullWidth;

        private IContainer components;
        private SplitContainer splitContainer1;
        private TableLayoutPanel tableLayoutGridPanel;
        private Panel panelLeft;
        private Timer timerSmoothCollapse;
        private Timer timerSmoothExpand;
        private TableLayoutPanel tableLayoutCaptionPanel;
        private Panel panelCaptionRight;
        private Panel panelCaptionLeftContainer;
        private Panel panelCaptionLeft;
        private Button buttonCollapse;
        private Panel panelRight;

        #endregion

        #region public fields
        public Image CollapsedImage { get; set; } = CoreUIResources.ham_toggle_right.ToBitmap();
        public Image ExpandedImage { get; set; } = CoreUIResources.ham_toggle_down.ToBitmap();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CollapsibleDataView"/> class.
        /// </summary>
        public CollapsibleDataView(string controlName, string registrySubFolderName)
        {
            this.RegistrySubFolderName = registrySubFolderName;


            // Stays false until OnCreateControl, so restored state is applied without animation
            // and collapse-button clicks are ignored until then.
            _initialized = false;
            InitializeComponent();
            buttonCollapse.Image = ExpandedImage;
            buttonCollapse.MouseEnter +=Btn_MouseEnter;
            buttonCollapse.MouseLeave += Btn_MouseLeave;
            buttonCollapse.MouseClick += OnCollapseGrid;
            Buttons = new List<Button>();
            _nextBtnLoc = new Point(0, 0);
            // -1 means no ScrollBars setting is waiting to be restored after expanding.
            _collapseScrollBars = -1;

            // The collapsed height is the caption row plus the splitter: 25 + 10 = 35.
            _collapsedHeight = splitContainer1.SplitterDistance + splitContainer1.SplitterWidth;
            // UseFullWidth is still false here, so these are the 85% / 20 px / 15% styles.
            tableLayoutGridPanel.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, UseFullWidth ? 100 : 85);
            tableLayoutGridPanel.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, UseFullWidth ? 0 : 20);
            tableLayoutGridPanel.ColumnStyles[2] = new ColumnStyle(SizeType.Percent, UseFullWidth ? 0 : 15);

        }

        public CollapsibleDataView() : this(null, null) { }

        private string SnapInName
        {
            // This uses the runtime type's assembly, so a subclass defined in another assembly
            // persists its state under that assembly's name.
            get { return this.GetType().Assembly.GetName().Name; }
        }

        public string RegistrySubFolderName { get; set; }

        #region overriden member
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // The expanded height is captured once, before the saved state is restored. Expanding
            // always animates back to this height, and nothing else in this class updates it.
            _expandedHeight = this.Height;
            // Runs while _initialized is still false, so a saved collapsed state is applied
            // instantly.
            PersistentControl.RestoreCollapsedState(SnapInName, RegistrySubFolderName, this);
            _initialized = true;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Pinned to 25 after every resize, including each animation step, so the caption row
            // keeps the height that _collapsedHeight was computed from.
            splitContainer1.SplitterDistance = 25;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns both animation timers.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region add buttons
        public virtual Button AddButton(string buttonText, Image buttonImage)
        {
            return AddButton(buttonText, Font, buttonImage);
        }
        public virtual Button AddButton(string buttonText, Font font, Image buttonImage)
        {
            return AddButton(null, buttonText, font, buttonImage);
        }

        public virtual Button AddButton(string buttonText, Font font) => AddButton(null, buttonText, font, null);

        public virtual Button AddButton(string uniqueControlName, string buttonText, Font font) => AddButton(uniqueControlName, buttonText, font, null);

        public virtual Button AddButton(string uniqueControlName, string buttonText, Font font, Image buttonImage)
        {
            // Name falls back to the text when no unique name is given, so two buttons with the
            // same text get the same Name. The image is a 20x20 copy, and TabIndex counts from 1.
            var btn = new Button
            {
                Location = _nextBtnLoc,
                Name = string.Format("button_{0}", uniqueControlName ?? buttonText),
                TabIndex = Buttons.Count + 1,
                Text = string.Format("{0}", buttonText),
                AutoSize = true,
                FlatStyle = FlatStyle.Flat,
                Padding = new Padding(0),
                Margin = new Padding(0),
                Image = buttonImage != null ?
                        new Bitmap(buttonImage, 20, 20) : null,
                ImageAlign = ContentAlignment.MiddleLeft,
                TextAlign = ContentAlignment.BottomLeft,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                Font = font

            };
            btn.MouseEnter += Btn_MouseEnter;
            btn.MouseLeave += Btn_MouseLeave;
            btn.FlatAppearance.BorderSize = 0;
            // With transparent hover and press colors the flat button never highlights; the
            // underline from the shared handlers is the only hover cue.
            btn.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btn.FlatAppearance.MouseOverBackColor = Color.Transparent;
            AddButton(btn);
            return btn;
        }

        public void AddButton(Button button)
        {
            Buttons.Add(button);
            panelRight.Controls.Add(button);
            // The next button goes 30 px below this one's Location, whatever its height: for
            // example (0,0), then (0,30), then (0,60). A button added with its own Location shifts
            // every later position.
            _nextBtnLoc = new Point(button.Location.X, button.Location.Y + 10 + 20);
        }
        #endregion
        #region SetMainControl and AddCaptionControl
        /// <summary>
        /// Sets main control, and removes previous main control .
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="bDockFill">if set to <c>true</c> [b dock fill].</param>
        public virtual void SetMainControl(Control control, bool bDockFill = false)
        {
            // remove from parent
            panelLeft.Controls.Remove(MainControl);
            // The previous control is only removed from panelLeft here; it is not disposed.
            MainControl = control;
            // Without dock fill the control keeps its own Dock and Size.
            if (bDockFill)
                MainControl.Dock = DockStyle.Fill;

            // and add to parent
            panelLeft.Controls.Add(MainControl);
        }

        /// <summary>
        /// Adds caption control, and doesn't remove previously added control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="bDockFill">if set to <c>true</c> [b dock fill].</param>
        public virtual void AddCaptionControl(Control control, bool bDockFill = false)
        {
            // Caption controls accumulate; this class never removes them.
            panelCaptionLeft.Controls.Add(control);
            if (bDockFill)
                control.Dock = DockStyle.Fill;
            panelCaptionLeft.Refresh();


        }

        /// <summary>
        /// Creates table layout captions - if number of column is more than 3, table layout panel has captions which can be scrolled horizontally
        /// </summary>
        /// <param name="font"></param>
        /// <param name="captions">captions</param>
        /// <returns></returns>
        public static Control CreateDefaultCaptionControl(Font font, params string[] captions)
        {
            // Creates one column per caption, all in row 0. Each label is at least 200x20, so four
            // captions need at least 800 px of width. Labels use the given font's family at 10 pt
            // bold, ignoring its size. With no captions the panel is empty.
            var captionPanel = new TableLayoutPanel
            {
                GrowStyle = TableLayoutPanelGrowStyle.AddColumns,
                Dock = DockStyle.Fill
            };
            captionPanel.RowStyles.Clear();
            captionPanel.Controls.Clear();

            foreach (var caption in captions)
            {
                var captionLabel = new Label
                {
                    Text = caption,
                    TextAlign = ContentAlignment.MiddleLeft,
                    Dock = DockStyle.Fill,
                    MinimumSize = new Size(200, 20),
                    Font = new Font(font.FontFamily, 10, FontStyle.Bold),
                    ForeColor = Color.DimGray
                };
                captionPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                captionPanel.Controls.Add(captionLabel, captionPanel.Controls.Count, 0);
            }

            return captionPanel;
        }
        #endregion

        #region collapsing makro helpers

        /// <summary>
        /// Handles the scroll bars before collapsing and expanding
        /// </summary>
        /// <param name="collapsing">if set to <c>false</c> [collapsing].</param>
        private void HandleScrollBarsBeforeCollapsingAndExpanding(bool collapsing)
        {
            // try get main control
            DataGridView mainControl = MainControl as DataGridView;

            // or search for datagrid anywhere - slow.
            if (mainControl == null)
            {
                // Direct children of MainControl are searched first, then each child's subtree in
                // order.
                mainControl = MainControl?.Controls.GetControlOfType<DataGridView>();
            }

            if (mainControl != null)
            {
                // if collapsing, hide scroll bars
                if (collapsing)
                {
                    // set value to -1
                    _collapseScrollBars = -1;
                    //  First remove scroll bars.
                    VScrollBar vScroll = null;
                    // If the grid has more than one vertical scroll bar child, the last one wins.
                    foreach (Control c in mainControl.Controls)
                        if (c is VScrollBar)
                            vScroll = c as VScrollBar;

                    // Without a vertical scroll bar child, no indices are saved, and the values
                    // from an earlier collapse remain.
                    if (vScroll != null)
                    {
                        _collapseFirstDisplayedColumnIndex =
                            mainControl.FirstDisplayedScrollingColumnIndex;
                        _collapseFirstDisplayedRowIndex = mainControl.FirstDisplayedScrollingRowIndex;
                        // Only while the bar is hidden is the setting saved and the vertical part
                        // dropped: Both becomes Horizontal, Vertical becomes None. Otherwise
                        // _collapseScrollBars stays -1.
                        if (!vScroll.Visible)
                        {
                            _collapseScrollBars = (int)mainControl.ScrollBars;
                            if (mainControl.ScrollBars == ScrollBars.Both)
                                mainControl.ScrollBars = ScrollBars.Horizontal;
                            if (mainControl.ScrollBars == ScrollBars.Vertical)
                                mainControl.ScrollBars = ScrollBars.None;
                        }
                    }
                }
                // The grid is remembered in both directions, so expanding can restore its
                // position.
                _collapseGridView = mainControl;
            }
        }

        /// <summary>
        /// Handles the scroll bars after collapsing and expanding
        /// </summary>
        /// <param name="collapsing">if set to <c>false</c> it is expanding ; otherwise it is collapsing</param>
        private void HandleScrollBarsAfterCollapsingAndExpanding(bool collapsing)
        {
            // if expanding, return scroll bars
            if (!collapsing)
            {
                // Only expanding restores anything; the call at the end of a collapse does
                // nothing.
                if (_collapseGridView != null)
                {
                    VScrollBar vScroll = null;
                    HScrollBar hScroll = null;
                    foreach (Control c in _collapseGridView.Controls)
                    {
                        if (c is VScrollBar)
                            vScroll = c as VScrollBar;
                        if (c is HScrollBar)
                            hScroll = c as HScrollBar;
                    }

                    if (vScroll != null && hScroll != null)
                    {
                        // Indices saved before collapsing can fall out of range if rows or columns
                        // were removed meanwhile; a saved -1 is skipped as well.
                        if (_collapseFirstDisplayedColumnIndex < _collapseGridView.ColumnCount && _collapseFirstDisplayedColumnIndex >= 0)
                            _collapseGridView.FirstDisplayedScrollingColumnIndex = GetSafeFirstColumn(_collapseFirstDisplayedColumnIndex);

                        if (_collapseFirstDisplayedRowIndex < _collapseGridView.RowCount && _collapseFirstDisplayedRowIndex >= 0)
                            _collapseGridView.FirstDisplayedScrollingRowIndex = _collapseFirstDisplayedRowIndex;
                    }

                    // -1 leaves ScrollBars untouched; otherwise the value saved before collapsing
                    // is put back.
                    _collapseGridView.ScrollBars = _collapseScrollBars >= 0
                                               ? (ScrollBars)_collapseScrollBars
                                               : _collapseGridView.ScrollBars;

                }
            }
        }

        #endregion

        #region collapsing Logic.

        /// <summary>
        /// called when collapse button is clicked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnCollapseGrid(object sender, EventArgs e)
        {
            // Clicks that arrive before OnCreateControl are ignored and not persisted.
            if (!_initialized)
                return;

            Collapsed = !Collapsed;
            // Runs even when the setter dropped the request because an animation was running.
            PersistentControl.PersistCollapsedState(SnapInName, RegistrySubFolderName, this);
        }


        /// <summary>
        /// Handles the Tick event of the timerSmoothCollapse control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void timerSmoothCollapse_Tick(object sender, EventArgs e)
        {
            // Panel2 is hidden and the scroll bars handled only once the height reaches the
            // collapsed height.
            if (Height <= _collapsedHeight)
            {
                timerSmoothCollapse.Stop();
                splitContainer1.Panel2Collapsed = true;
                // handle scroll bars
                HandleScrollBarsAfterCollapsingAndExpanding(true);
                return;
            }

            // Shrinks 60 px every 25 ms, clamped to the collapsed height: 325, 265, 205, 145, 85,
            // 35. The tick after that stops the timer.
            Height = Height - 60 < _collapsedHeight ? _collapsedHeight : Height - 60;
        }

        /// <summary>
        /// Handles the Tick event of the timerSmoothExpand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void timerSmoothUncollapse_Tick(object sender, EventArgs e)
        {
            // Expansion ends at the height captured in OnCreateControl.
            if (Height >= _expandedHeight)
            {
                timerSmoothExpand.Stop();
                HandleScrollBarsAfterCollapsingAndExpanding(false);
                return;
            }


            // Past half height, for example above 162 of 325, the saved first row and column are
            // reapplied on each tick so the grid does not drift while it grows.
            if (Height > _expandedHeight / 2 && _collapseGridView != null)
            {
                if (_collapseFirstDisplayedColumnIndex < _collapseGridView.ColumnCount && _collapseFirstDisplayedColumnIndex >= 0)
                    _collapseGridView.FirstDisplayedScrollingColumnIndex = GetSafeFirstColumn(_collapseFirstDisplayedColumnIndex);

                if (_collapseFirstDisplayedRowIndex < _collapseGridView.RowCount && _collapseFirstDisplayedRowIndex >= 0)
                    _collapseGridView.FirstDisplayedScrollingRowIndex = _collapseFirstDisplayedRowIndex;
            }

            // Grows 60 px per tick, clamped: 35, 95, 155, 215, 275, 325.
            Height = Height + 60 > _expandedHeight ? _expandedHeight : Height + 60;
            splitContainer1.SplitterDistance = 25;

        }
        #endregion

        /// <summary>
        /// Falls back to the first visible column, because the grid cannot scroll to a hidden one.
        /// Returns -1 when no column is visible. Out-of-range indices come back unchanged.
        /// </summary>
        private int GetSafeFirstColumn(int index)
        {
            if (_collapseGridView != null && _collapseGridView.ColumnCount > index && index >= 0)
            {
                if (_collapseGridView.Columns[index]?.Visible != true)
                {
                    var firstColumn = _collapseGridView?
                        .Columns.OfType<DataGridViewColumn>()
                        .FirstOrDefault(x => x.Visible)
                        ?.Index;
                    if (!(firstColumn is int)) return -1;
                    return (int)firstColumn;
                }
            }

            return index;
        }

        #region mouseClick effects
       
        /// <summary>
        /// handler for mouse leave events on buttons
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Btn_MouseLeave(object sender, EventArgs e)
        {
            var senderBtn = (Button)sender;
            // The cursor is set on this whole control, not on the button.
            Cursor = Cursors.Arrow;

            senderBtn.Font = new Font(senderBtn.Font, FontStyle.Regular);
        }
        private void Btn_MouseEnter(object sender, EventArgs e)
        {
            var senderBtn = (Button)sender;
            Cursor = Cursors.Hand;

            // Keeps the button's font family and size and changes only the style. The collapse
            // button shares these handlers.
            senderBtn.Font = new Font(senderBtn.Font, FontStyle.Underline);
        }
        #endregion

        #region designer layout
        private void InitializeComponent()
        {
            this.components = new Container();
            this.splitContainer1 = new SplitContainer();
            this.tableLayoutCaptionPanel = new TableLayoutPanel();
            this.panelCaptionRight = new Panel();
            this.panelCaptionLeftContainer = new Panel();
            this.panelCaptionLeft = new Panel();
            this.buttonCollapse = new Button();
            this.tableLayoutGridPanel = new TableLayoutPanel();
            this.panelLeft = new Panel();
            this.panelRight = new Panel();
            this.timerSmoothCollapse = new Timer(this.components);
            this.timerSmoothExpand = new Timer(this.components);
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutCaptionPanel.SuspendLayout();
            this.panelCaptionLeftContainer.SuspendLayout();
            this.tableLayoutGridPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Margin = new Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutCaptionPanel);
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutGridPanel);
            this.splitContainer1.Size = new Size(843, 325);
            this.splitContainer1.SplitterDistance = 25;
            this.splitContainer1.SplitterWidth = 10;
            this.splitContainer1.TabIndex = 0;
            // 
            // tableLayoutCaptionPanel
            // 
            this.tableLayoutCaptionPanel.ColumnCount = 3;
            this.tableLayoutCaptionPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 85F));
            this.tableLayoutCaptionPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutCaptionPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 15F));
            this.tableLayoutCaptionPanel.Controls.Add(this.panelCaptionRight, 2, 0);
            this.tableLayoutCaptionPanel.Controls.Add(this.panelCaptionLeftContainer, 0, 0);
            this.tableLayoutCaptionPanel.Dock = DockStyle.Fill;
            this.tableLayoutCaptionPanel.Location = new Point(0, 0);
            this.tableLayoutCaptionPanel.Margin = new Padding(0);
            this.tableLayoutCaptionPanel.Name = "tableLayoutCaptionPanel";
            this.tableLayoutCaptionPanel.RowCount = 1;
            this.tableLayoutCaptionPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutCaptionPanel.Size = new Size(843, 25);
            this.tableLayoutCaptionPanel.TabIndex = 0;
            // 
            // panelCaptionRight
            // 
            this.panelCaptionRight.Dock = DockStyle.Fill;
            this.panelCaptionRight.Location = new Point(719, 0);
            this.panelCaptionRight.Margin = new Padding(0);
            this.panelCaptionRight.Name = "panelCaptionRight";
            this.panelCaptionRight.Size = new Size(124, 25);
            this.panelCaptionRight.TabIndex = 1;
            // 
            // panelCaptionLeftContainer
            // 
            this.panelCaptionLeftContainer.Controls.Add(this.panelCaptionLeft);
            this.panelCaptionLeftContainer.Controls.Add(this.buttonCollapse);
            this.panelCaptionLeftContainer.Dock = DockStyle.Fill;
            this.panelCaptionLeftContainer.Location = new Point(0, 0);
            this.panelCaptionLeftContainer.Margin = new Padding(0);
            this.panelCaptionLeftContainer.Name = "panelCaptionLeftContainer";
            this.panelCaptionLeftContainer.Size = new Size(699, 25);
            this.panelCaptionLeftContainer.TabIndex = 2;
            // 
            // panelCaptionLeft
            // 
            this.panelCaptionLeft.BackColor = Color.FromArgb(248, 248, 248);
            this.panelCaptionLeft.Dock = DockStyle.Fill;
            this.panelCaptionLeft.Location = new Point(23, 0);
            this.panelCaptionLeft.Margin = new Padding(0);
            this.panelCaptionLeft.Name = "panelCaptionLeft";
            this.panelCaptionLeft.Size = new Size(676, 25);
            this.panelCaptionLeft.TabIndex = 6;
            // 
            // buttonCollapse
            // 
            this.buttonCollapse.AutoSize = true;
            this.buttonCollapse.Dock = DockStyle.Left;
            this.buttonCollapse.FlatAppearance.BorderSize = 0;
            this.buttonCollapse.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.buttonCollapse.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.buttonCollapse.FlatStyle = FlatStyle.Flat;
            this.buttonCollapse.Location = new Point(0, 0);
            this.buttonCollapse.Margin = new Padding(0);
            this.buttonCollapse.Name = "buttonCollapse";
            this.buttonCollapse.Size = new Size(23, 25);
            this.buttonCollapse.TabIndex = 5;
            this.buttonCollapse.UseVisualStyleBackColor = true;
            // 
            // tableLayoutGridPanel
            // 
            this.tableLayoutGridPanel.BackColor = Color.FromArgb(248, 248, 248);
            this.tableLayoutGridPanel.ColumnCount = 3;
            this.tableLayoutGridPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 85F));
            this.tableLayoutGridPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutGridPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 15F));
            this.tableLayoutGridPanel.Controls.Add(this.panelLeft, 0, 0);
            this.tableLayoutGridPanel.Controls.Add(this.panelRight, 2, 0);
            this.tableLayoutGridPanel.Dock = DockStyle.Fill;
            this.tableLayoutGridPanel.Location = new Point(0, 0);
            this.tableLayoutGridPanel.Margin = new Padding(0);
            this.tableLayoutGridPanel.Name = "tableLayoutGridPanel";
            this.tableLayoutGridPanel.RowCount = 1;
            this.tableLayoutGridPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutGridPanel.Size = new Size(843, 290);
            this.tableLayoutGridPanel.TabIndex = 0;
            // 
            // panelLeft
            // 
            this.panelLeft.Dock = DockStyle.Fill;
            this.panelLeft.Location = new Point(0, 0);
            this.panelLeft.Margin = new Padding(0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new Size(699, 290);
            this.panelLeft.TabIndex = 0;
            // 
            // panelRight
            // 
            this.panelRight.Dock = DockStyle.Fill;
            this.panelRight.Location = new Point(719, 0);
            this.panelRight.Margin = new Padding(0);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new Size(124, 290);
            this.panelRight.TabIndex = 1;
            // 
            // timerSmoothCollapse
            // 
            this.timerSmoothCollapse.Interval = 25;
            this.timerSmoothCollapse.Tick += timerSmoothCollapse_Tick;
            // 
            // timerSmoothExpand
            // 
            this.timerSmoothExpand.Interval = 25;
            this.timerSmoothExpand.Tick += timerSmoothUncollapse_Tick;
            // 
            // CollapsibleDataView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.splitContainer1);
            this.Margin = new Padding(0);
            this.Name = "CollapsibleDataView";
            this.Size = new Size(843, 325);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutCaptionPanel.ResumeLayout(false);
            this.panelCaptionLeftContainer.ResumeLayout(false);
            this.panelCaptionLeftContainer.PerformLayout();
            this.tableLayoutGridPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
