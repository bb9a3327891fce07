// Stand-in for DevExpress (commercial, not to be had): GridControl and GridView over a
// DataGridView. The grid shows the bound DataTable's rows in the view's designer columns; row
// handles are the indexes of the rows as shown (after filter and sort).
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.StandIn;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        /// <summary>
        /// The grid is read-only, so cells are never edited in place even when
        /// OptionsBehavior.Editable and OptionsColumn.AllowEdit are true, as they would be in
        /// DevExpress; only the in-cell buttons react to those options.
        /// </summary>
        internal readonly HandlerFirstGrid Grid = new()
        {
            Dock = DockStyle.Fill, AutoGenerateColumns = false, ReadOnly = true, AllowUserToAddRows = false,
            AllowUserToDeleteRows = false, AllowUserToResizeRows = false, AllowUserToOrderColumns = true,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false,
        };
        private BaseView mainView;
        private object dataSource;
        /// <summary>The shown rows of the bound table, filtered by the view's ActiveFilterString.</summary>
        private DataView rows;
        private ButtonEdit cellEditor;

        public GridControl()
        {
            Controls.Add(Grid);
            Grid.KeyHandlers = e => { OnKeyDown(e); if (!e.Handled) View?.RaiseKeyDown(e); };
            Grid.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) View?.RaiseDoubleClick(); };
            Grid.CellClick += (s, e) => { if (e.RowIndex >= 0) View?.RaiseRowCellClick(); };
            Grid.CellPainting += PaintCellButtons;
            Grid.CellMouseClick += ClickCellButton;
        }

        private GridView View => mainView as GridView;

        public BaseView MainView
        {
            get => mainView;
            set { mainView = value; if (value != null) value.GridControl = this; }
        }

        /// <summary>A DataTable or a BindingSource over one; the getter returns the object set.</summary>
        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                DataTable table = value as DataTable ?? ((value as BindingSource)?.List as DataView)?.Table;
                rows = table != null ? new DataView(table) : null;
                if (Grid.Columns.Count == 0) View?.BuildColumns();
                ApplyFilter();
                Grid.DataSource = (object)rows ?? value;
            }
        }

        internal void ApplyFilter()
        {
            // Only == and IsNullOrEmpty are rewritten, and any other criteria function or operator
            // reaches DataView.RowFilter as written, where DevExpress would evaluate its own
            // criteria language. For example "[A] == 'X' And Not IsNullOrEmpty([B])" becomes "[A]
            // = 'X' And Not ([B] IS NULL OR [B] = '')".
            if (rows != null && View != null) rows.RowFilter = View.RowFilter;
        }

        public List<BaseView> ViewCollection { get; } = new();
        public List<RepositoryItem> RepositoryItems { get; } = new();
        public NavigatorSettings EmbeddedNavigator { get; } = new();

        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            Grid.ContextMenuStrip = ContextMenuStrip;
        }

        public void BeginInit() { }
        public void EndInit() => View?.BuildColumns();

        private static IEnumerable<(EditorButton Button, Rectangle Bounds)> ButtonBounds(RepositoryItemButtonEdit item, Rectangle cell)
        {
            int left = cell.Left, right = cell.Right;
            foreach (EditorButton b in item.Buttons.Where(b => b.Visible))
            {
                int w = Math.Max(b.Width, 16);
                if (b.IsLeft) { yield return (b, new Rectangle(left, cell.Top, w, cell.Height - 1)); left += w; }
                else { right -= w; yield return (b, new Rectangle(right, cell.Top, w, cell.Height - 1)); }
            }
        }

        private RepositoryItemButtonEdit ButtonItem(int column, int row) =>
            row >= 0 && column >= 0 && Grid.Columns[column].Tag is GridColumn { ColumnEdit: RepositoryItemButtonEdit item } ? item : null;

        private void PaintCellButtons(object sender, DataGridViewCellPaintingEventArgs e)
        {
            RepositoryItemButtonEdit item = ButtonItem(e.ColumnIndex, e.RowIndex);
            if (item == null) return;
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            foreach (var (b, r) in ButtonBounds(item, e.CellBounds))
            {
                ControlPaint.DrawButton(e.Graphics, r, ButtonState.Normal);
                string glyph = !string.IsNullOrEmpty(b.Caption) ? b.Caption : b.Kind switch { ButtonPredefines.Ellipsis => "...", ButtonPredefines.Close => "x", _ => "v" };
                TextRenderer.DrawText(e.Graphics, glyph, Font, r, ForeColor);
            }
            e.Handled = true;
        }

        /// <summary>
        /// A click on an in-cell button focuses the cell, then raises the repository item's
        /// ButtonClick with an editor control placed over the cell as sender.
        /// </summary>
        private void ClickCellButton(object sender, DataGridViewCellMouseEventArgs e)
        {
            RepositoryItemButtonEdit item = ButtonItem(e.ColumnIndex, e.RowIndex);
            if (item == null || e.Button != MouseButtons.Left || View is not { OptionsBehavior.Editable: true }
                || !((GridColumn)Grid.Columns[e.ColumnIndex].Tag).OptionsColumn.AllowEdit) return;
            Rectangle cell = Grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            Point p = new(cell.X + e.X, cell.Y + e.Y);
            foreach (var (b, r) in ButtonBounds(item, cell))
            {
                if (!r.Contains(p)) continue;
                Grid.CurrentCell = Grid[e.ColumnIndex, e.RowIndex];
                if (cellEditor == null) Grid.Controls.Add(cellEditor = new ButtonEdit { ReadOnly = true });
                cellEditor.Bounds = cell;
                cellEditor.Text = Convert.ToString(Grid.CurrentCell.FormattedValue);
                cellEditor.Visible = true;
                item.RaiseButtonClick(cellEditor, b);
                cellEditor.Visible = false;
                break;
            }
        }
    }

    /// <summary>
    /// A DataGridView whose key handlers see every key (Enter too) first; a key they mark handled
    /// does nothing more, such as moving to the next row. A click takes the keyboard focus, as the
    /// real grid's does: Mono's DataGridView leaves it where it was (after a dialog closes, on no
    /// window at all), so the keys pressed next would never reach the grid.
    /// </summary>
    internal class HandlerFirstGrid : DataGridView
    {
        internal Action<KeyEventArgs> KeyHandlers;
        protected override bool IsInputKey(Keys keyData) => (keyData & Keys.KeyCode) == Keys.Enter || base.IsInputKey(keyData);
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            KeyHandlers?.Invoke(e);
            if (!e.Handled) base.OnKeyDown(e);
        }
    }

    public class GridFormatRule
    {
        public bool ApplyToRow { get; set; }
        public string Name { get; set; }
        public FormatConditionRuleExpression Rule { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public GridControl GridControl { get; set; }
        /// <summary>Writes the column layout (visibility, order, width).</summary>
        public abstract void SaveLayoutToStream(Stream stream);
        /// <summary>Reapplies a layout from SaveLayoutToStream; anything else leaves the view as it is.</summary>
        public abstract void RestoreLayoutFromStream(Stream stream);
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class RowCellClickEventArgs : EventArgs { }
    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class GridView : BaseView
    {
        private string filter = "";

        public List<GridColumn> Columns { get; } = new();
        /// <summary>
        /// Rules added here are kept but never applied, so no row takes a rule's appearance, unlike
        /// DevExpress, which formats the rows whose expression matches.
        /// </summary>
        public List<GridFormatRule> FormatRules { get; } = new();
        public ViewBehaviorOptions OptionsBehavior { get; } = new();
        public ViewSelectionOptions OptionsSelection { get; } = new();
        public ViewLayoutOptions OptionsView { get; } = new();
        public EditFormOptions OptionsEditForm { get; } = new();
        public ViewAppearances Appearance { get; } = new();
        public int DetailHeight { get; set; }
        public string PreviewFieldName { get; set; }
        public int PreviewIndent { get; set; }

        public event KeyEventHandler KeyDown;
        public event EventHandler DoubleClick;
        public event RowCellClickEventHandler RowCellClick;
        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        internal void RaiseDoubleClick() => DoubleClick?.Invoke(this, EventArgs.Empty);
        internal void RaiseRowCellClick() => RowCellClick?.Invoke(this, new RowCellClickEventArgs());

        private DataGridView Grid => GridControl?.Grid;

        /// <summary>Recreates the grid's columns from Columns: the visible ones by VisibleIndex.</summary>
        internal void BuildColumns()
        {
            if (Grid == null) return;
            Grid.Columns.Clear();
            Grid.MultiSelect = OptionsSelection.MultiSelect;
            Grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            foreach (GridColumn c in Columns.OrderBy(c => c.Visible ? 0 : 1).ThenBy(c => (uint)c.VisibleIndex))
            {
                // A column keeps only the 5-pixel minimum that DataGridView itself requires, and
                // GridColumn.MinWidth is not applied, unlike DevExpress, where the user cannot
                // narrow a column below it.
                var column = new DataGridViewTextBoxColumn
                {
                    Name = c.Name, DataPropertyName = c.FieldName, HeaderText = c.Caption, Visible = c.Visible,
                    Width = Math.Max(c.Width, 5), Tag = c, SortMode = DataGridViewColumnSortMode.Automatic,
                };
                column.DefaultCellStyle.Format = c.DisplayFormat.FormatString;
                // Only a centred alignment is taken over, so cells set to Far (right) stay
                // left-aligned here, unlike DevExpress.
                if (c.AppearanceCell.TextOptions.HAlignment == HorzAlignment.Center)
                    column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                Grid.Columns.Add(column);
            }
        }

        /// <summary>Takes the widths and order the user gave the grid's columns back into Columns.</summary>
        private void ReadColumnsFromGrid()
        {
            if (Grid == null) return;
            int index = 0;
            foreach (DataGridViewColumn column in Grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex))
            {
                var c = (GridColumn)column.Tag;
                c.Width = column.Width;
                c.VisibleIndex = c.Visible ? index++ : -1;
            }
        }

        public override void SaveLayoutToStream(Stream stream)
        {
            ReadColumnsFromGrid();
            // Only each column's name, visibility, order and width are written, in this stub's own
            // XML. DevExpress stores more, such as sorting and filters, in its own format, so a
            // layout saved by the real grid is ignored by RestoreLayoutFromStream.
            new XElement("StandInGridLayout", Columns.Select(c => new XElement("Column",
                new XAttribute("Name", c.Name ?? ""), new XAttribute("Visible", c.Visible),
                new XAttribute("VisibleIndex", c.VisibleIndex), new XAttribute("Width", c.Width)))).Save(stream);
        }

        public override void RestoreLayoutFromStream(Stream stream)
        {
            List<(GridColumn Column, bool Visible, int Index, int Width)> layout;
            try
            {
                XElement root = XElement.Load(stream);
                if (root.Name != "StandInGridLayout") return;
                layout = root.Elements("Column")
                    .Select(e => (Columns.Find(c => c.Name == (string)e.Attribute("Name")), (bool)e.Attribute("Visible"), (int)e.Attribute("VisibleIndex"), (int)e.Attribute("Width")))
                    .Where(l => l.Item1 != null).ToList();
            }
            catch (Exception) { return; }
            foreach (var l in layout) { l.Column.Visible = l.Visible; l.Column.VisibleIndex = l.Index; l.Column.Width = l.Width; }
            if (Grid?.Columns.Count > 0) BuildColumns();
        }

        /// <summary>Handle of the focused row; int.MinValue when the grid has no rows.</summary>
        public int FocusedRowHandle => Grid == null || Grid.Rows.Count == 0 ? int.MinValue : Math.Max(Grid.CurrentCellAddress.Y, 0);

        public GridColumn FocusedColumn => Grid?.CurrentCell?.OwningColumn.Tag as GridColumn;

        /// <summary>The table row shown at that handle, or null.</summary>
        public DataRow GetDataRow(int rowHandle) =>
            rowHandle >= 0 && rowHandle < (Grid?.Rows.Count ?? 0) ? (Grid.Rows[rowHandle].DataBoundItem as DataRowView)?.Row : null;

        /// <summary>The selected handles; without multi-select, the focused row.</summary>
        public int[] GetSelectedRows()
        {
            if (!OptionsSelection.MultiSelect) return FocusedRowHandle >= 0 ? new[] { FocusedRowHandle } : new int[0];
            return Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
        }

        public int SelectedRowsCount => GetSelectedRows().Length;

        public string GetFocusedDisplayText() => Convert.ToString(Grid?.CurrentCell?.FormattedValue);

        public object GetFocusedRowCellValue(GridColumn column)
        {
            DataRow row = GetDataRow(FocusedRowHandle);
            return row != null && column != null && row.Table.Columns.Contains(column.FieldName) ? row[column.FieldName] : null;
        }

        /// <summary>A criteria string, e.g. "[A] == 'X' And Not IsNullOrEmpty([B])"; "" shows all rows.</summary>
        public string ActiveFilterString
        {
            get => filter;
            set { filter = value ?? ""; GridControl?.ApplyFilter(); }
        }

        /// <summary>ActiveFilterString as a DataView.RowFilter.</summary>
        internal string RowFilter => Regex.Replace(filter.Replace("==", "="), @"IsNullOrEmpty\((\[[^\]]+\])\)", "($1 IS NULL OR $1 = '')", RegexOptions.IgnoreCase);

        /// <summary>
        /// BeginDataUpdate does nothing here. DevExpress holds back repainting until EndDataUpdate,
        /// while this grid follows each table change at once through the bound DataView, and
        /// EndDataUpdate only repaints.
        /// </summary>
        public void BeginDataUpdate() { }
        public void EndDataUpdate() => Grid?.Invalidate();

        public bool Focus() => Grid?.Focus() ?? false;

        /// <summary>A print preview of the shown rows in the shown columns: A4 pages drawn as images,
        /// since Mono's PrintPreviewDialog asks for an installed printer.</summary>
        public void ShowRibbonPrintPreview()
        {
            // The preview is a plain dialog of page images without a ribbon, so it offers no
            // printing or export, unlike the DevExpress ribbon print preview.
            if (Grid == null) return;
            var pages = new FlowLayoutPanel { Name = "pages", Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = Color.Gray };
            using var dialog = new Form { Text = "Podgląd wydruku", Width = 900, Height = 750, StartPosition = FormStartPosition.CenterParent };
            int next = 0;
            bool more = true;
            while (more)
            {
                var page = new Bitmap(827, 1169);
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    var e = new PrintPageEventArgs(g, new Rectangle(60, 60, 707, 1049), new Rectangle(0, 0, 827, 1169), null);
                    more = PrintPage(e, ref next);
                }
                pages.Controls.Add(new PictureBox { Image = page, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(10) });
            }
            dialog.Controls.Add(pages);
            dialog.ShowDialog(GridControl.FindForm());
            foreach (PictureBox p in pages.Controls) p.Image.Dispose();
        }

        private bool PrintPage(PrintPageEventArgs e, ref int next)
        {
            var columns = Grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            {
                Rectangle m = e.MarginBounds;
                float scale = Math.Min(1f, m.Width / (float)Math.Max(1, columns.Sum(c => c.Width)));
                float height = Grid.Font.GetHeight(e.Graphics) + 4, y = m.Top;
                using var bold = new Font(Grid.Font, FontStyle.Bold);
                void Line(Func<DataGridViewColumn, object> text, Font font)
                {
                    float x = m.Left;
                    foreach (DataGridViewColumn c in columns)
                    {
                        e.Graphics.DrawString(Convert.ToString(text(c)), font, Brushes.Black, new RectangleF(x, y, c.Width * scale, height));
                        x += c.Width * scale;
                    }
                    y += height;
                }
                Line(c => c.HeaderText, bold);
                for (; next < Grid.Rows.Count && y + height <= m.Bottom; next++)
                {
                    int row = next;
                    Line(c => Grid.Rows[row].Cells[c.Index].FormattedValue, Grid.Font);
                }
                return next < Grid.Rows.Count;
            }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum FilterPopupMode { Default, CheckedList }

    public class GridColumn : Component
    {
        public string Name { get; set; } = "";
        /// <summary>The bound table's column shown here; a missing one shows blank cells.</summary>
        public string FieldName { get; set; } = "";
        public string Caption { get; set; } = "";
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; } = 20;
        public FormatInfo DisplayFormat { get; } = new();
        public RepositoryItem ColumnEdit { get; set; }
        public AppearanceObject AppearanceCell { get; } = new();
        public ColumnOptions OptionsColumn { get; } = new();
        public ColumnFilterOptions OptionsFilter { get; } = new();
    }
}

namespace DevExpress.StandIn
{
    public class ViewBehaviorOptions
    {
        public bool Editable { get; set; } = true;
        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public bool AllowIncrementalSearch { get; set; }
        public bool AutoExpandAllGroups { get; set; }
    }

    public class ViewSelectionOptions { public bool MultiSelect { get; set; } }

    public class ViewLayoutOptions
    {
        public bool ColumnAutoWidth { get; set; } = true;
        public bool ShowFooter { get; set; }
        public bool AutoCalcPreviewLineCount { get; set; }
    }

    public class EditFormOptions { public int PopupEditFormWidth { get; set; } }
    public class ViewAppearances { public AppearanceObject Preview { get; } = new(); }
    public class ColumnOptions { public bool AllowEdit { get; set; } = true; }
    public class ColumnFilterOptions { public DevExpress.XtraGrid.Columns.FilterPopupMode FilterPopupMode { get; set; } }
    public class NavigatorSettings { public Padding Margin { get; set; } }
}
