/*
 * An abstract DataGridView binds a data object through a binding-source list built by a subclass,
 * paints its cells and borders itself, and saves column width, order and visibility per unit,
 * entity type and machine. ApplyDataSource drives loading: it clears Initialized, rebuilds the
 * columns from the new DataSource, applies widths and visibility from property descriptors,
 * restores the saved layout, then sets Initialized again. Initialized gates the layout-saving
 * handlers, so the column changes made while loading are not saved back. It also decides whether
 * cells paint content or the waiting text and grey background. CellPositionToDataSource turns a
 * cell index into the bound list, row object and property name, which the edit callbacks,
 * CellValidation and cell tooltips use.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.MMC.CoreUI.UserControls.Constants;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>
	/// TEntityType is unboxed from the Enum passed to ApplyDataSource, so it has to be that enum's
	/// own type or the cast throws.
	/// </summary>
	public abstract class MappingGridView<TEntityType, TBindingSourceType, TDataType>: DataGridView, IGridView
		where TBindingSourceType : class, IPropertyHintGenerator
		where TDataType : class, IClonableData
	{
		/// <summary>
		/// A true return cancels the edit, because the grid ORs it into the Cancel flag.
		/// </summary>
		public delegate bool EditBeginDelegate(TBindingSourceType root, TDataType row, string propertyName);
		public delegate void EditEndDelegate(TBindingSourceType root, TDataType row, string propertyName);
		/// <summary>
		/// The double-click handler ignores the returned value.
		/// </summary>
		public delegate bool OpenEditorDelegate();

		/// <summary>
		/// Called on a double-click below the column header band, whatever row or cell lies there.
		/// </summary>
		public OpenEditorDelegate? OpenEditorFunc = null;
		public EditBeginDelegate? EditBeginFunc = null;
		public EditEndDelegate? EditEndFunc = null;

		protected abstract ResourceManager ResourceManager { get; }
		protected abstract string UnitName { get; }
		protected abstract string? MachineDiscriminator { get; }
		/// <summary>
		/// Used by ApplyDataSource only when bWorkOnCopy is true.
		/// </summary>
		protected abstract TDataType Clone(Enum type, TDataType source);
		protected abstract TBindingSourceType NewBindingSourceList(TEntityType type, TDataType data);
		/// <summary>
		/// Gives the default-width, minimum-width and cell-template attributes per property name;
		/// null means every column falls back to the defaults.
		/// </summary>
		protected abstract IEnumerable<PropertyDescriptor>? GetDefaultNewElementPropertyDescriptor(TEntityType type);
		/// <summary>
		/// Decides each column's visibility on load, before the saved layout is restored over it.
		/// </summary>
		protected abstract bool IsColumnVisible(DataGridViewColumn col);

		public event EventHandler<CellValidationEventArgs>? CellValidation;
		public event EventHandler? RefreshEvent;
		public event EventHandler<TextBoxButtonClickEventArgs>? TextBoxButtonClick;
		public event EventHandler<InitializedChangedEventArgs>? InitializedChanged;

		private bool bInitialized_ = false;

		public bool Initialized
		{
			get => bInitialized_;
			// Every assignment, even one that doesn't change the value, resets the background and
			// raises InitializedChanged.
			set
			{
				BackgroundColor = value ? Color.White : MappingGridViewConstants.DefaultNoContentBackColor;
				bInitialized_ = value;
				InitializedChanged?.Invoke(this, new InitializedChangedEventArgs() { Initialized = value});
			}
		}
		public bool Editable { get; set; } = true;
		/// <summary>
		/// Stays at its default until ApplyDataSource sets it, and OnColumnAdded already reads it
		/// then.
		/// </summary>
		public TEntityType EntityDataType { get; set; }

		/// <summary>
		/// Backed by BorderStyle, so SetupModernStyle's FixedSingle makes this true by default.
		/// </summary>
		public bool DrawOwnModernBorder
		{
			get => BorderStyle != BorderStyle.None;
			set => BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None;
		}

		public bool DrawOnlyTopBorderLine { get; set; }

		public bool AutoFillLastColumn { get; set; } = false;

		public bool UserColumnManagement { get; set; } = true;

		/// <summary>
		/// Rows at or after this index paint grey text; for example 3 greys rows 3 onward, and any
		/// negative value turns it off.
		/// </summary>
		public int GreyOutStartingLine { get; set; } = -1; // this can be overwritten by the user to disable the greying out of lines

		private List<DataGridViewRow> errorRows_ = new();


		/// <summary>
		/// Initialized is set after InitializeComponent so the no-content background replaces the
		/// Window color set there.
		/// </summary>
		public MappingGridView()
		{
			InitializeComponent();
			Initialized = false;
		}

		public MappingGridView(OpenEditorDelegate? editorFunc = null, EditBeginDelegate? beginFunc = null, EditEndDelegate? endFunc = null)
		{
			InitializeComponent();
			Initialized = false;
			this.OpenEditorFunc = editorFunc;
			this.EditBeginFunc = beginFunc;
			this.EditEndFunc = endFunc;
		}

		/// <summary>
		/// CellBeginEdit handlers run in the order they are added: Editable, then
		/// EditorBrowsable(Never) properties, then EditBeginFunc. UserColumnManagement still holds
		/// its initializer value here, so the header menu handler is always attached.
		/// SetupModernStyle runs last and overrides the border style and grid color set earlier.
		/// </summary>
		private void InitializeComponent()
		{
			BackgroundColor = SystemColors.Window;
			GridColor = SystemColors.AppWorkspace;
			BorderStyle = BorderStyle.Fixed3D;

			CellBeginEdit += (sender, args) => args.Cancel = !Editable;
			// the grid reuses its editing control, which keeps the empty menu it got first
			EditingControlShowing += (sender, args) => args.Control.ContextMenu ??= new();
			KeyDown += (sender, args) =>
			{
				if (args.Control && args.KeyCode == Keys.Add)
				{
					AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
				}

				if (args.KeyCode == Keys.F2)
					this.BeginEdit(true);
			};
			DataError += (sender, args) =>
			{
				args.Cancel = true;
				Console.WriteLine(args.Exception.ToString());
			};
			DataBindingComplete += (sender, args) =>
			{
				this.ClearSelection();
			};

			MouseDoubleClick += (sender, args) =>
			{
				if (OpenEditorFunc != null && args.Y > (sender as DataGridView)?.ColumnHeadersHeight)
				{
					OpenEditorFunc();
				}
			};

			MouseClick += (sender, args) =>
			{
				var grid = sender as DataGridView;
				if (grid!.RowCount > 0 && grid.ColumnCount > 0)
					if (args.Button == MouseButtons.Right && args.Clicks == 1 && grid.SelectedCells.Count == 0)
					{
						var row = grid.HitTest(args.X, args.Y)?.RowIndex ?? -1;
						if (row >= 0)
						{
							grid[0, row].OwningRow.Selected = true;
						}
					}
			};

			MouseClick += ShowContextMenuOnRightClick;

			CellBeginEdit += (sender, args) =>
			{
				var cell = (sender as DataGridView)?.CurrentCell;
				var propertyName = cell?.OwningColumn.DataPropertyName;
				var item = cell?.OwningRow.DataBoundItem;
				var attribute = item?.GetType().GetProperty(propertyName!)?.GetCustomAttributes(typeof(EditorBrowsableAttribute), false).SingleOrDefault();
				if ((attribute as EditorBrowsableAttribute)?.State == EditorBrowsableState.Never)
				{
					args.Cancel = true;
				}
			};

			CellBeginEdit += (sender, args) =>
			{
				if (EditBeginFunc == null)
				{
					return;
				}

				if (CellPositionToDataSource(sender, args.RowIndex, args.ColumnIndex, out TBindingSourceType? root, out TDataType? rowData, out string? propertyName))
				{
					// the callback may cancel the edit too, but not allow one the handlers above cancelled
					args.Cancel |= EditBeginFunc(root!, rowData!, propertyName!);
				}
			};

			CellEndEdit += (sender, args) =>
			{
				if (CellPositionToDataSource(sender, args.RowIndex, args.ColumnIndex, out TBindingSourceType? root, out TDataType? rowData, out string? propertyName))
				{
					EditEndFunc?.Invoke(root!, rowData!, propertyName!);
					ValidateChangedCell(args.ColumnIndex, args.RowIndex, root!, rowData!, propertyName!);
				}
			};

			CellToolTipTextNeeded += (o, args) =>
			{
				if (CellPositionToDataSource(o, args.RowIndex, args.ColumnIndex, out var src, out var data, out var prop))
				{
					if (data is ICustomProperties icp)
					{
						object? errInfo = null;
						icp.CustomProperties.TryGetValue(string.Format("{0}{1}", "ErrorInfo::", prop), out errInfo);
						if (errInfo is DalroTo.MMC.CoreUI.Tools.Tuple<ErrorIcon, string> ei)
						{
							args.ToolTipText = ei.Second;
							return;
						}
					}

					args.ToolTipText = src!.GetHint(data, prop!, false);
				}
			};
			
			CellMouseEnter += (sender, args) =>
			{
				var grid = sender as DataGridView;
				if (grid != null && args.ColumnIndex >= 0 && args.RowIndex == -1)
				{
					var col = grid.Columns[args.ColumnIndex];
					col.ToolTipText = GetTooltipForColumn(grid, col);
				}
			};
			
			if (UserColumnManagement)
			{
				DataGridViewCellMouseEventHandler showColumnMenu = (sender, args) =>
				{
					// the flag is read at the click, so a consumer may turn the menu off later
					if (UserColumnManagement && args.RowIndex == -1 && args.Button == MouseButtons.Right && args.Clicks == 1)
					{
						var contextMenu = GenerateColumnContextMenu(sender as DataGridView);
						contextMenu.Show(this, this.PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y)));
					}
				};
				CellMouseClick += showColumnMenu;
				// Mono raises no CellMouseClick for the column headers, only ColumnHeaderMouseClick.
				if (Type.GetType("Mono.Runtime") != null)
					ColumnHeaderMouseClick += showColumnMenu;
			}

			DoubleBuffered = true;
			// Mono's DataGridView has no EditingPanel (it throws NotImplementedException); the
			// panel's border is only painted where it exists.
			if (Type.GetType("Mono.Runtime") == null)
				EditingPanel.Paint += EditingPanel_Paint;
			ColumnWidthChanged += GridView__ColumnWidthChanged;
			ColumnDisplayIndexChanged += GridView__ColumnDisplayIndexChanged;
			ColumnStateChanged += GridView__ColumnStateChanged;
			AllowUserToOrderColumns = true;
			AllowUserToAddRows = false;
			AlternatingRowsDefaultCellStyle = new DataGridViewCellStyle() { BackColor = MappingGridViewConstants.DefaultAlternateRowColor };
			EditMode = DataGridViewEditMode.EditOnEnter;
			
			SetupModernStyle();
			TabStop = false;
		}

		protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
		{
			base.OnDataError(displayErrorDialogIfNoHandler, e);
		}

		/// <summary>
		/// RefreshEvent fires after the base control has been invalidated.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();
			RefreshEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns a single space for unnamed or dummy columns. The column menu then trims that to
		/// empty and leaves such columns out. Otherwise it asks the bound list for a column hint,
		/// with no row, and yields null when the DataSource isn't a TBindingSourceType.
		/// </summary>
		static string GetTooltipForColumn(DataGridView parent, DataGridViewColumn col)
		{
			if (string.IsNullOrEmpty(col.HeaderText) || col.HeaderText == MappingGridViewConstants.DummyColumnMarker)
				return " ";

			return (parent.DataSource as TBindingSourceType)?.GetHint(null, col.DataPropertyName, true)!;
		}
		
		protected virtual bool IsColumnHideable(DataGridViewColumn column)
		{
			return true;
		}

		/// <summary>
		/// Each item toggles one column's Visible flag, which raises ColumnStateChanged and saves
		/// the layout once the grid is initialized. Only columns whose hint or header is non-blank
		/// are counted.
		/// </summary>
		private ContextMenu GenerateColumnContextMenu(DataGridView grid)
		{
			int visibleColumnCount = 0;
			var ctxMenu = new ContextMenu();
			foreach (DataGridViewColumn? col in grid.Columns)
			{
				var tooltip = GetTooltipForColumn(grid, col);
				if (string.IsNullOrEmpty(tooltip))
				{
					tooltip = col.HeaderText;
				}

				// A multi-line hint such as "Name\nUnit" becomes the single menu text "Name:
				// Unit".
				if (!string.IsNullOrEmpty(tooltip?.Trim()))
				{
					tooltip = tooltip.Replace("\n", ": ");

					var mi = new MenuItem(tooltip, (sender, args) => col.Visible = !col.Visible);
					ctxMenu.MenuItems.Add(mi);
					mi.Checked = col.Visible;
					if (!IsColumnHideable(col))
						mi.Enabled = false;
					if (col.Visible)
						visibleColumnCount++;
				}
			}

			// With one visible column left, its item is disabled so the user can't hide every
			// column.
			if (visibleColumnCount == 1)
			{
				var mi = ctxMenu.MenuItems.Cast<MenuItem>().SingleOrDefault(it => it.Checked);
				if (mi != null)
					mi.Enabled = false;
			}

			// If no listed column is visible, column 0 is shown again, even when it is a dummy
			// column.
			if (visibleColumnCount == 0 && grid.Columns.Count > 0)
				grid.Columns[0]!.Visible = true;

			return ctxMenu;
		}

		protected void ValidateChangedCell(int columnIndex, int rowIndex, TBindingSourceType list, TDataType rowData, string propertyName)
		{
			CellValidation?.Invoke(this, new CellValidationEventArgs(columnIndex, rowIndex)
			{
				List = list,
				Row = rowData,
				PropertyName = propertyName
			});
		}

		private void EditingPanel_Paint(object? sender, PaintEventArgs e)
		{
			Color borderColor = MappingGridViewConstants.DefaultGridColor;
			ControlPaint.DrawBorder(e.Graphics,
				e.ClipRectangle,
				borderColor, ButtonBorderStyle.Solid);
		}

		/// <summary>
		/// Returns true only when the bound list, the row object and the property name are all
		/// found. Header indices (-1), indices out of range, a row whose item isn't a TDataType,
		/// and a thrown IndexOutOfRangeException all give false. The out values stay null in those
		/// cases.
		/// </summary>
		public bool CellPositionToDataSource(object? sender, int row, int col, out TBindingSourceType? root, out TDataType? rowData, out string? propertyName)
		{
			propertyName = null;
			rowData = null;
			root = null;
			var grid = sender as DataGridView;
			try
			{
				if ((grid != null) && (col >= 0 && row >= 0 && col < grid.ColumnCount && row < grid.RowCount))
				{
					var clickedCell = grid[col, row]!;
					propertyName = clickedCell.OwningColumn.DataPropertyName;
					rowData = clickedCell.OwningRow.DataBoundItem as TDataType;
					root = grid.DataSource as TBindingSourceType;
				}
			}
			catch (IndexOutOfRangeException)
			{
				return false;
			}

			return root != null && rowData != null && propertyName != null;
		}

		/// <summary>
		/// Walks up the parent chain to the first Form and returns null when there is none.
		/// </summary>
		private static Control? GetFormParentOf(Control control)
		{
			var parent = control.Parent;
			while (parent != null && !(parent is Form))
			{
				parent = parent.Parent;
			}
			return parent;
		}

		/// <summary>
		/// Saving is skipped while Initialized is false, so the widths set during ApplyDataSource
		/// aren't written back.
		/// </summary>
		void GridView__ColumnWidthChanged(object? sender, DataGridViewColumnEventArgs e)
		{
			if (sender is IGridView { Initialized: true })
			{
				PersistentColumns.Persist(UnitName, this, EntityDataType.ToString()!, MachineDiscriminator, null);
			}
		}

		/// <summary>
		/// Hook for subclasses, called only for moves made after loading.
		/// </summary>
		protected virtual void OnColumnMoved(DataGridView parent, DataGridViewColumn col)
		{
		}

		void GridView__ColumnDisplayIndexChanged(object? sender, DataGridViewColumnEventArgs e)
		{
			if (sender is IGridView { Initialized: true })
			{
				OnColumnMoved(sender as DataGridView, e.Column!);
				PersistentColumns.Persist(UnitName, this, EntityDataType.ToString()!, MachineDiscriminator, null);
			}
		}

		/// <summary>
		/// Only Visible changes count. The layout is saved only once initialized, but the subclass
		/// hook runs in every case.
		/// </summary>
		void GridView__ColumnStateChanged(object? sender, DataGridViewColumnStateChangedEventArgs e)
		{
			if (e.StateChanged == DataGridViewElementStates.Visible)
			{
				if (sender is IGridView { Initialized: true })
				{
					PersistentColumns.Persist(UnitName, this, EntityDataType.ToString()!, MachineDiscriminator, null);
				}
				OnColumnVisibilityChange(sender, e);
			}
		}

		protected virtual void OnColumnVisibilityChange(object? sender, DataGridViewColumnStateChangedEventArgs args)
		{
		}

		/// <summary>
		/// Each call attaches another CellClick and KeyDown handler, so it is meant to be called
		/// once per grid. Return and F2 then start editing the current cell, and Handled stops
		/// other KeyDown handling.
		/// </summary>
		public void SetupProgrammaticEditMode()
		{
			Action editSelected = () =>
			{
				if (this.CurrentCell != null)
				{
					this.BeginEdit(true);
				}
			};

			CellClick += (sender, args) =>
			{
				editSelected?.Invoke();
			};

			KeyDown += (sender, args) =>
			{
				if (args.KeyCode == Keys.F2 || args.KeyCode == Keys.Return)
				{
					editSelected?.Invoke();
					args.Handled = true;
				}
			};
		}

		/// <summary>
		/// Headers take the selection color as their text color on a white background.
		/// CellBorderStyle None means the white-line branch in cell painting runs only if a caller
		/// changes it later.
		/// </summary>
		private void SetupModernStyle()
		{
			DrawOnlyTopBorderLine = false;
			Font = MappingGridViewConstants.DefaultFont;
			GridColor = MappingGridViewConstants.DefaultGridColor;
			BorderStyle = BorderStyle.FixedSingle;
			CellBorderStyle = DataGridViewCellBorderStyle.None;
			ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;

			// Default Cell Styling
			DefaultCellStyle.BackColor = Color.White;
			DefaultCellStyle.ForeColor = Color.Black;
			DefaultCellStyle.SelectionBackColor = MappingGridViewConstants.DefaultSelectionBackColor;
			DefaultCellStyle.SelectionForeColor = Color.White;
			EnableHeadersVisualStyles = false;

			// Header Styling
			ColumnHeadersDefaultCellStyle.BackColor = DefaultCellStyle.BackColor;
			ColumnHeadersDefaultCellStyle.ForeColor = DefaultCellStyle.SelectionBackColor;
			RowHeadersVisible = false;
			AllowUserToResizeRows = false;
			ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			ColumnHeadersHeight = 30;
			ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.TopLeft;
			ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
			ColumnHeadersDefaultCellStyle.Padding = new Padding(0, 3, 3, 0);

			if (RowTemplate != null)
			{
				RowTemplate.Height = 25;
			}

			CellPainting += MappingGridView_CellPainting;
			CellErrorTextChanged += MappingGridView_CellErrorTextChanged;
			CellValidated += MappingGridView_CellValidated;
		}

		private void MappingGridView_CellValidated(object? sender, DataGridViewCellEventArgs e)
		{
		}

		private void MappingGridView_CellErrorTextChanged(object? sender, DataGridViewCellEventArgs e)
		{
		}

		// An image value has no text form in its column's type, and Mono formats every cell it
		// paints, so the image's own text stands for it.
		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			if (e.Value is MappingGridViewImage img)
			{
				e.Value = img.Text;
				e.FormattingApplied = true;
			}
			base.OnCellFormatting(e);
		}

		/// <summary>
		/// Paints every cell itself and sets Handled so the default painting is skipped. The cell
		/// border part is always removed, and header cells lose their default background because
		/// the brush below fills it.
		/// </summary>
		private void MappingGridView_CellPainting(object? sender, DataGridViewCellPaintingEventArgs e)
		{
			var paintPart = e.PaintParts & ~DataGridViewPaintParts.Border;
			if (e.RowIndex < 0)
			{
				e.CellStyle!.ForeColor = ColumnHeadersDefaultCellStyle.ForeColor;
				paintPart &= ~DataGridViewPaintParts.Background;

				// Before data arrives, header text and glyphs are hidden too.
				if (!Initialized)
				{
					paintPart &= ~DataGridViewPaintParts.ContentBackground;
					paintPart &= ~DataGridViewPaintParts.ContentForeground;
				}
			}
			else if (GreyOutStartingLine >= 0 && e.RowIndex >= GreyOutStartingLine)
			{
				e.CellStyle!.ForeColor = Color.Gray;
			}

			Rectangle cellRect = e.CellBounds;

			if (Initialized)
			{
				using (var background = new SolidBrush(e.CellStyle!.BackColor))
					e.Graphics.FillRectangle(background, cellRect);
				// An image value suppresses the normal foreground so only img.Draw renders it, on
				// top of the painted background.
				var img = (e.RowIndex >= 0 && e.ColumnIndex >= 0 ? Rows[e.RowIndex]?.Cells[e.ColumnIndex]?.Value : null) as MappingGridViewImage;
				if (img != null)
				{
					paintPart &= ~DataGridViewPaintParts.ContentForeground;
				}
				e.Paint(cellRect, paintPart);
				if (img != null)
				{
					img.Draw(e, Font);
				}
				if ((sender as DataGridView)?.CellBorderStyle == DataGridViewCellBorderStyle.Single)
				{
					// light boders for square grids
					e.Graphics.DrawLine(Pens.White, cellRect.Left, cellRect.Top, cellRect.Right - 1, cellRect.Top);
					e.Graphics.DrawLine(Pens.White, cellRect.Left, cellRect.Bottom - 1, cellRect.Right - 1, cellRect.Bottom - 1);
					e.Graphics.DrawLine(Pens.White, cellRect.Right - 1, cellRect.Top, cellRect.Right - 1, cellRect.Bottom);
				}

				// Each header gets a right-hand divider 23 pixels tall that fades from the grid
				// color to white, shorter than the 30-pixel header band.
				if (e.RowIndex == -1)
				{
					cellRect.Height = 23;
					using (var vertGradient = new LinearGradientBrush(Point.Empty, new Point(0, cellRect.Height), MappingGridViewConstants.DefaultGridColor, Color.White)
					{
						WrapMode = WrapMode.TileFlipX
					})
					using (var divider = new Pen(vertGradient))
						e.Graphics.DrawLine(divider, new Point(cellRect.Right - 1, cellRect.Top), new Point(cellRect.Right - 1, cellRect.Bottom));
				}
			}
			else
			{
				// Uninitialized grids show every cell as a plain no-content fill.
				using (var background = new SolidBrush(MappingGridViewConstants.DefaultNoContentBackColor))
					e.Graphics.FillRectangle(background, cellRect);
			}

			e.Handled = true;
		}

		/// <summary>
		/// The border and top line are drawn before and again after base painting, so they stay on
		/// top of the cell content.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (DrawOwnModernBorder)
			{
				Color borderColor = MappingGridViewConstants.DefaultBorderColor;
				ControlPaint.DrawBorder(e.Graphics,
					ClientRectangle,
					borderColor, ButtonBorderStyle.Solid);
			}

			if (DrawOnlyTopBorderLine)
			{
				var topline = ClientRectangle;
				using (var line = new Pen(MappingGridViewConstants.DefaultGridColor))
					e.Graphics.DrawLine(line, topline.X, topline.Y, topline.Width, topline.Y);
			}

			base.OnPaint(e);

			if (!Initialized)
			{
				string txt = ResourceManager.GetString("MAPPINGGRIDVIEW_WaitingForData")!;
				var font = MappingGridViewConstants.DefaultFont;
				// For example, a 400-pixel-wide grid and a 120-pixel text give x = 140, and y
				// equals the text height.
				var textLen = e.Graphics.MeasureString(txt, font);
				// The waiting text is centred within the grid's width and placed one text height
				// from the top.
				e.Graphics.DrawString(txt, font, Brushes.Gray, (ClientRectangle.Width - textLen.Width) / 2, textLen.Height);
			}

			if (DrawOwnModernBorder)
			{
				Color borderColor = MappingGridViewConstants.DefaultBorderColor;
				ControlPaint.DrawBorder(e.Graphics,
					ClientRectangle,
					borderColor, ButtonBorderStyle.Solid);
			}

			if (DrawOnlyTopBorderLine)
			{
				var topline = ClientRectangle;
				using (var line = new Pen(MappingGridViewConstants.DefaultGridColor))
					e.Graphics.DrawLine(line, topline.X, topline.Y, topline.Width, topline.Y);
			}
		}

		/// <summary>
		/// It has to run on the UI thread. Null data leaves the grid uninitialized with its old
		/// columns still in place.
		/// </summary>
		public virtual void ApplyDataSource(Enum type, object? data, bool bWorkOnCopy = true)
		{
			if (InvokeRequired)
			{
				throw new InvalidAsynchronousStateException("ApplyDataSource needs to be called from MainThread");
			}

			Initialized = false;
			if (data == null)
			{
				return;
			}

			if (Columns?.Count > 0)
			{
				Columns.Clear();
			}

			this.EntityDataType = (TEntityType)(object)type;
			// Data that isn't a TDataType reaches Clone or NewBindingSourceList as null.
			var source = bWorkOnCopy ? Clone(type, (data as TDataType)!) : (data as TDataType)!;
			this.SuspendLayout();
			try
			{
				DataSource = NewBindingSourceList(EntityDataType, source!);
				// Defaults are applied before Restore so the saved widths and visibility win.
				SetupColumnParameters(this, GetDefaultNewElementPropertyDescriptor(EntityDataType));
				PersistentColumns.Restore(UnitName, this, EntityDataType.ToString()!, MachineDiscriminator, null);
			}
			finally
			{
				this.ResumeLayout();
				// Set in finally, so the grid counts as initialized even if binding or restoring
				// threw.
				Initialized = true;
			}
		}

		/// <summary>
		/// Width comes from DefaultColumnWidthAttribute, or 100 without one. Unnamed or dummy
		/// columns become fixed, read-only spacers with no divider, at least 10 wide. A minimum
		/// attribute of 4, for example, gives MinimumWidth 4 and Width 10. Other columns get a
		/// minimum width of 21.
		/// </summary>
		private void SetupColumnParameters(DataGridView v, IEnumerable<PropertyDescriptor>? props)
		{
			foreach (DataGridViewColumn? column in v.Columns.Cast<DataGridViewColumn>())
			{
				column!.Width = props?.FirstOrDefault(x => x.Name == column.DataPropertyName)?.Attributes.OfType<DefaultColumnWidthAttribute>().FirstOrDefault()?.Width ?? 100;
				column.Visible = IsColumnVisible(column);

				if (string.IsNullOrEmpty(column.HeaderText) || column.HeaderText == MappingGridViewConstants.DummyColumnMarker)
				{
					column.MinimumWidth = props?.FirstOrDefault(x => x.Name == column.DataPropertyName)?.Attributes.OfType<MinimumColumnWidthAttribute>().FirstOrDefault()?.Width ?? 10;
					column.Width = Math.Max(column.MinimumWidth, 10);
					column.DividerWidth = 0;
					column.Resizable = DataGridViewTriState.False;
					column.ReadOnly = true;
				}
				else
				{
					column.MinimumWidth = 21;
				}
			}
		}

		// Needs to be called by the cell class
		public void TriggerTextBoxButtonClick(object? sender)
		{
			var e = new TextBoxButtonClickEventArgs()
			{
				Sender = sender
			};
			TextBoxButtonClick?.Invoke(this, e);
			if (sender is DataGridViewTextBoxCell tc && e.ReturnValue != null)
			{
				tc.Value = e.ReturnValue;
			}
		}

		/// <summary>
		/// A MappingGridCellTemplate attribute makes an instance of its type, which has to be both
		/// a DataGridViewCell and an IDataGridViewCellTemplate or a cast throws. Plain text-box
		/// columns get DataGridViewTextBoxCellExt instead.
		/// </summary>
		protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
		{
			base.OnColumnAdded(e);
			var props = GetDefaultNewElementPropertyDescriptor(EntityDataType);
			var cellTemplateAttribute = props?.FirstOrDefault(x => x.Name == e.Column!.DataPropertyName)
				?.Attributes.OfType<MappingGridCellTemplate>().FirstOrDefault();

			var type = cellTemplateAttribute?.Type;
			if (type != null)
			{
				var template = (IDataGridViewCellTemplate)Activator.CreateInstance(type)!;
				e.Column!.CellTemplate = (DataGridViewCell)template;
				template.Parameter = cellTemplateAttribute?.Parameter;
				template.Discriminator = cellTemplateAttribute?.Discriminator;
			}
			else if (e.Column!.CellTemplate is DataGridViewTextBoxCell)
			{
				e.Column.CellTemplate = new DataGridViewTextBoxCellExt();
			}
		}

		protected override void OnDataSourceChanged(EventArgs e)
		{
			base.OnDataSourceChanged(e);

			foreach (var column in Columns.OfType<DataGridViewColumn>())
			{
				// Naming columns after their bound property lets them be found by property name
				// once bound. Mono shows a column's name as its header until a header is set, so the
				// header (the display name) is set first.
				column.HeaderText = column.HeaderText;
				column.Name = column.DataPropertyName;
			}
		}

		/// <summary>
		/// Drops tracked rows whose Index has gone negative, meaning they are no longer in the
		/// grid.
		/// </summary>
		protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
		{
			for (var i = 0; i < errorRows_.Count;)
			{
				if (errorRows_[i]!.Index < 0)
				{
					errorRows_.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}

			base.OnRowsRemoved(e);
		}

		/// <summary>
		/// Carries the bound list, the row object and the property name of the cell whose edit just
		/// ended.
		/// </summary>
		public class CellValidationEventArgs : DataGridViewCellEventArgs
		{
			public TBindingSourceType? List { get; set; }
			public TDataType? Row { get; set; }
			public string? PropertyName { get; set; }

			public CellValidationEventArgs(int columnIndex, int rowIndex) : base(columnIndex, rowIndex)
			{
			}
		}

		public class TextBoxButtonClickEventArgs : EventArgs
		{
			public object? Sender { get; set; }
			public string? ReturnValue { get; set; }
		}

		public class InitializedChangedEventArgs : EventArgs
		{
			public bool Initialized { get; set; }
		}

		/// <summary>
		/// Returns without a menu for clicks on the column headers (a hit type other than None with
		/// row -1), which the column menu handles. Right clicks on empty grid space still show the
		/// grid's ContextMenu.
		/// </summary>
		void ShowContextMenuOnRightClick( object? sender, MouseEventArgs args )
		{
			if (ContextMenu != null)
			{
				var hti = HitTest(args.X, args.Y);
				if ((hti == null || hti.Type != DataGridViewHitTestType.None) && hti?.RowIndex == -1)
				{
					return;
				}
				if (args.Clicks == 1 && args.Button == MouseButtons.Right)
				{
					ContextMenu.Show(this, this.PointToClient(new Point(MousePosition.X, MousePosition.Y)));
				}
			}
		}
	}
}
