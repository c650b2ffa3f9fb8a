// Stand-in for WHC.Pager.WinControl (not served here): a list control on the DevExpress stand-in's GridControl/GridView with column choice, captions, check-box selection, context menu and Excel export.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using WHC.Framework.Commons.Excel;

namespace WHC.Pager.WinControl
{
    public delegate void SelectionChangedEventHandler(object sender, EventArgs e);

    public class WinGridView : XtraUserControl
    {
        public GridControl gridControl1 = new GridControl { Dock = DockStyle.Fill };
        public GridView gridView1;
        readonly ContextMenuStrip menu = new ContextMenuStrip();
        readonly ToolStripItem editItem, exportItem;
        string displayColumns = "", fixedColumns;
        Dictionary<string, string> alias = new Dictionary<string, string>();
        bool showCheckBox, showLineNumber;
        ContextMenuStrip appended;

        public event EventHandler OnEditSelected, OnRefresh, OnStartExport;
        public event SelectionChangedEventHandler OnCheckBoxSelectionChanged;

        public WinGridView()
        {
            gridView1 = new GridView(gridControl1);
            gridControl1.MainView = gridView1;
            gridView1.DataSourceChanged += (s, e) => ApplyColumns();
            gridView1.DoubleClick += (s, e) => { if (gridView1.FocusedRowHandle >= 0) OnEditSelected?.Invoke(this, e); };
            gridView1.SelectionChanged += (s, e) => { if (showCheckBox) OnCheckBoxSelectionChanged?.Invoke(this, e); };
            gridView1.CustomDrawRowIndicator += (s, e) => { if (showLineNumber && e.RowHandle >= 0) e.Info.DisplayText = (e.RowHandle + 1).ToString(); };
            editItem = menu.Items.Add("编辑选定项", null, (s, e) => OnEditSelected?.Invoke(this, e));
            menu.Items.Add("刷新列表", null, (s, e) => OnRefresh?.Invoke(this, e));
            exportItem = menu.Items.Add("导出Excel", null, (s, e) => Export());
            gridControl1.ContextMenuStrip = menu;
            Controls.Add(gridControl1);
        }

        public GridView GridView1 => gridView1;
        public string PrintTitle { get; set; } = "";
        public bool ShowAddMenu { get; set; }
        public bool ShowDeleteMenu { get; set; }
        public bool ShowEditMenu { get => editItem.Visible; set => editItem.Visible = value; }
        public bool ShowExportButton { get => exportItem.Visible; set => exportItem.Visible = value; }
        public bool BestFitColumnWith { get; set; } = true;
        /// <summary>Rows exported instead of the grid's own rows, when set (read after OnStartExport).</summary>
        public DataTable AllToExport { get; set; }

        public bool ShowCheckBox
        {
            get => showCheckBox;
            set
            {
                showCheckBox = value;
                gridView1.OptionsSelection.MultiSelect = value;
                gridView1.OptionsSelection.MultiSelectMode = value ? GridMultiSelectMode.CheckBoxRowSelect : GridMultiSelectMode.RowSelect;
            }
        }

        public bool ShowLineNumber
        {
            get => showLineNumber;
            set { showLineNumber = value; if (value) { gridView1.OptionsView.ShowIndicator = true; gridView1.IndicatorWidth = 40; } }
        }

        /// <summary>Comma-separated field names shown, in this order; empty shows all.</summary>
        public string DisplayColumns { get => displayColumns; set { displayColumns = value ?? ""; ApplyColumns(); } }
        public string FixedColumns { get => fixedColumns; set { fixedColumns = value; ApplyColumns(); } }
        /// <summary>Field name to caption.</summary>
        public Dictionary<string, string> ColumnNameAlias
        {
            get => alias;
            set { alias = new Dictionary<string, string>(value ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase); ApplyColumns(); }
        }

        /// <summary>Its items are moved to the end of the grid's context menu.</summary>
        public ContextMenuStrip AppendedMenu
        {
            get => appended;
            set
            {
                appended = value;
                if (value == null || value.Items.Count == 0) return;
                menu.Items.Add(new ToolStripSeparator());
                foreach (var i in value.Items.Cast<ToolStripItem>().ToList()) menu.Items.Add(i);
            }
        }

        public object DataSource
        {
            get => gridControl1.DataSource;
            set
            {
                if (value != null && gridView1.Columns.Count > 0)
                    foreach (PropertyDescriptor p in ListBindingHelper.GetListItemProperties(value))
                        if (gridView1.Columns[p.Name] == null) gridView1.Columns.Add(new GridColumn { FieldName = p.Name, Name = "col" + p.Name, Caption = p.DisplayName, Visible = true });
                gridControl1.DataSource = value;
                if (BestFitColumnWith) gridView1.BestFitColumns();
            }
        }

        public List<int> GetCheckedRows() => gridView1.GetSelectedRows().ToList();

        static List<string> Names(string list) => (list ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();

        int Shown(string field) => Names(displayColumns).FindIndex(n => string.Equals(n, field, StringComparison.OrdinalIgnoreCase));

        string Caption(string field) => alias.TryGetValue(field, out var c) && !string.IsNullOrEmpty(c) ? c : field;

        void ApplyColumns()
        {
            bool all = Names(displayColumns).Count == 0;
            var fixedSet = Names(fixedColumns);
            foreach (var c in gridView1.Columns.ToList())
            {
                c.Caption = Caption(c.FieldName);
                c.Fixed = fixedSet.Contains(c.FieldName, StringComparer.OrdinalIgnoreCase) ? FixedStyle.Left : FixedStyle.None;
                if (!all && Shown(c.FieldName) < 0) c.Visible = false;
            }
            if (!all)
                foreach (var c in gridView1.Columns.Where(c => Shown(c.FieldName) >= 0).OrderBy(c => Shown(c.FieldName)).ToList())
                    c.VisibleIndex = Shown(c.FieldName);
        }

        /// <summary>AllToExport (shown columns, captions) or the grid's visible columns as displayed, to an .xlsx the user picks.</summary>
        void Export()
        {
            OnStartExport?.Invoke(this, EventArgs.Empty);
            var t = new DataTable();
            if (AllToExport != null)
            {
                var cols = AllToExport.Columns.Cast<DataColumn>().Where(c => Names(displayColumns).Count == 0 || Shown(c.ColumnName) >= 0).OrderBy(c => Shown(c.ColumnName)).ToList();
                foreach (var c in cols) t.Columns.Add(c.ColumnName, c.DataType).Caption = Caption(c.ColumnName);
                foreach (DataRow r in AllToExport.Rows) t.Rows.Add(cols.Select(c => r[c]).ToArray());
                AllToExport = null;
            }
            else
            {
                var cols = gridView1.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
                foreach (var c in cols) t.Columns.Add(c.FieldName).Caption = c.Caption;
                for (int h = 0; h < gridView1.RowCount; h++) t.Rows.Add(cols.Select(c => (object)gridView1.GetRowCellDisplayText(h, c)).ToArray());
            }
            using (var dlg = new SaveFileDialog { Filter = "Excel(*.xlsx)|*.xlsx", FileName = (string.IsNullOrEmpty(PrintTitle) ? "导出" : PrintTitle) + ".xlsx" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                NOPItExcelHelper.DataTableToExcel(t, dlg.FileName, PrintTitle);
            }
        }
    }
}
