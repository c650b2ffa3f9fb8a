// Stand-in for DevExpress XtraGrid and DevExpress.Data (not served here): a grid view over its data source's rows, shown in a virtual-mode DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
    public enum CustomSummaryProcess { Start, Calculate, Finalize }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
    public enum ColumnSortOrder { None, Ascending, Descending }

    public class CustomSummaryEventArgs : EventArgs
    {
        public int RowHandle { get; internal set; }
        public object FieldValue { get; internal set; }
        public object Item { get; internal set; }
        public CustomSummaryProcess SummaryProcess { get; internal set; }
        public object TotalValue { get; set; }
        public bool TotalValueReady { get; set; }
    }
    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow) { Action = action; ControllerRow = controllerRow; }
        public CollectionChangeAction Action { get; }
        public int ControllerRow { get; }
    }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace DevExpress.Data.Linq
{
    public class EntityInstantFeedbackSource : Component { }
}

namespace DevExpress.XtraGrid
{
    public enum FormatConditionEnum { None, Equal, NotEqual, Between, NotBetween, Less, Greater, GreaterOrEqual, LessOrEqual, Expression }

    // Colours a column's cells (or whole rows) whose value meets the condition against Value1/Value2.
    public class StyleFormatCondition
    {
        public StyleFormatCondition() { }
        public StyleFormatCondition(FormatConditionEnum condition, GridColumn column, object tag, object val1) : this(condition, column, tag, val1, null) { }
        public StyleFormatCondition(FormatConditionEnum condition, GridColumn column, object tag, object val1, object val2)
        { Condition = condition; Column = column; Tag = tag; Value1 = val1; Value2 = val2; }
        public FormatConditionEnum Condition { get; set; }
        public GridColumn Column { get; set; }
        public object Tag { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        public bool ApplyToRow { get; set; }
        public bool Enabled { get; set; } = true;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        internal bool Matches(object v)
        {
            int c1 = GridView.Compare(v, Value1);
            switch (Condition)
            {
                case FormatConditionEnum.Equal: return c1 == 0;
                case FormatConditionEnum.NotEqual: return c1 != 0;
                case FormatConditionEnum.Less: return c1 < 0;
                case FormatConditionEnum.Greater: return c1 > 0;
                case FormatConditionEnum.GreaterOrEqual: return c1 >= 0;
                case FormatConditionEnum.LessOrEqual: return c1 <= 0;
                case FormatConditionEnum.Between: return c1 >= 0 && GridView.Compare(v, Value2) <= 0;
                case FormatConditionEnum.NotBetween: return c1 < 0 || GridView.Compare(v, Value2) > 0;
                default: return false;
            }
        }
    }
    public class StyleFormatConditionCollection : DXCollection<StyleFormatCondition> { }

    public class GridSummaryItem
    {
        object value;
        internal GridView View;
        public GridSummaryItem() { }
        public GridSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat) : this(summaryType, fieldName, displayFormat, null) { }
        public GridSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat, object tag)
        { SummaryType = summaryType; FieldName = fieldName; DisplayFormat = displayFormat; Tag = tag; }
        public string FieldName { get; set; } = "";
        public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;
        public string DisplayFormat { get; set; } = "";
        public object Tag { get; set; }
        public object SummaryValue { get { View?.EnsureSummaries(); return value; } internal set => this.value = value; }
        internal string Text(object v)
        {
            if (v == null) return "";
            string f = string.IsNullOrEmpty(DisplayFormat) ? (this is GridGroupSummaryItem ? SummaryType + "={0}" : "{0}") : DisplayFormat;
            return string.Format(f.Contains("{") ? f : "{0:" + f + "}", v);
        }
    }
    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem() { }
        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat) : base(summaryType, fieldName, displayFormat) { }
        public GridColumnSummaryItem(SummaryItemType summaryType, string fieldName, string displayFormat, object tag) : base(summaryType, fieldName, displayFormat, tag) { }
    }
    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridGroupSummaryItem() { }
        public GridGroupSummaryItem(SummaryItemType summaryType, string fieldName, GridColumn showInGroupColumnFooter, string displayFormat) : base(summaryType, fieldName, displayFormat)
        { ShowInGroupColumnFooter = showInGroupColumnFooter; }
        public GridColumn ShowInGroupColumnFooter { get; set; }
    }
    public class GridColumnSummaryItemCollection : DXCollection<GridSummaryItem> { }
    public class GridGroupSummaryItemCollection : DXCollection<GridSummaryItem> { }
    public class ViewCollection : DXCollection<BaseView> { }

    // The grid control: a DataGridView showing the main view's rows, with a footer strip for the column summaries.
    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        internal readonly DataGridView Grid;
        internal readonly Panel Footer;
        object dataSource; BaseView main;
        public GridControl()
        {
            Grid = new DataGridView
            {
                Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoGenerateColumns = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, RowHeadersWidth = 24, BackgroundColor = SystemColors.Window,
                ShowCellToolTips = false
            };
            Footer = new Panel { Dock = DockStyle.Bottom, Height = 22, Visible = false };
            Controls.Add(Grid);
            Controls.Add(Footer);
        }
        public object DataSource
        {
            get => dataSource;
            set { dataSource = value; if (main == null) MainView = new GridView(); else (main as GridView)?.SetDataSource(value); DataSourceChanged?.Invoke(this, EventArgs.Empty); }
        }
        public BaseView MainView
        {
            get => main;
            set
            {
                main = value;
                if (value == null) return;
                if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                value.GridControl = this;
                if (value is GridView v && (dataSource != null || v.DataSource != null)) v.SetDataSource(dataSource);
            }
        }
        public ViewCollection ViewCollection { get; } = new ViewCollection();
        public event EventHandler DataSourceChanged;
        public void RefreshDataSource() => (main as GridView)?.RefreshData();
        public void BeginInit() { }
        public void EndInit() { }
        protected override void OnContextMenuStripChanged(EventArgs e) { base.OnContextMenuStripChanged(e); Grid.ContextMenuStrip = ContextMenuStrip; }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle { None, Left, Right }

    public class OptionsColumn
    {
        bool allowEdit = true, readOnly;
        internal GridColumn Column;
        public bool AllowEdit { get => allowEdit; set { allowEdit = value; Column?.Changed(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; Column?.Changed(); } }
    }

    public class GridColumn : Component
    {
        string caption = ""; int width = 75, groupIndex = -1; FixedStyle fixedStyle; ColumnSortOrder sortOrder;
        internal int visibleIndex = -1, SortSeq;
        internal GridView view;
        internal readonly Dictionary<object, object> Unbound = new Dictionary<object, object>();
        public GridColumn()
        {
            OptionsColumn = new OptionsColumn { Column = this };
            Summary.Changed = (i, added) => { if (added && i != null) i.View = view; view?.SummaryChanged(); };
        }
        internal void Changed() => view?.LayoutChanged();
        public GridView View => view;
        public string Name { get; set; } = "";
        public string FieldName { get; set; } = "";
        public string Caption { get => caption; set { caption = value; Changed(); } }
        public string GetCaption() => string.IsNullOrEmpty(caption) ? FieldName : caption;
        public bool Visible { get => visibleIndex >= 0; set { if (value != Visible) VisibleIndex = value ? int.MaxValue : -1; } }
        public int VisibleIndex { get => visibleIndex; set { visibleIndex = value; view?.Renumber(this); Changed(); } }
        public int Width { get => width; set { width = Math.Max(value, 10); view?.WidthChanged(this, false); } }
        internal void SetWidthFromGrid(int w) => width = w;
        public FixedStyle Fixed { get => fixedStyle; set { fixedStyle = value; Changed(); } }
        public int GroupIndex { get => groupIndex; set { groupIndex = value; view?.Reload(); } }
        public ColumnSortOrder SortOrder { get => sortOrder; set { sortOrder = value; SortSeq = ++seq; view?.Reload(); } }
        internal ColumnSortOrder SortOrderSilent { set => sortOrder = value; }
        static int seq;
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumn OptionsColumn { get; }
        public UnboundColumnType UnboundType { get; set; }
        public GridColumnSummaryItemCollection Summary { get; } = new GridColumnSummaryItemCollection();
        public GridColumnSummaryItem SummaryItem
        {
            get { var i = Summary.OfType<GridColumnSummaryItem>().FirstOrDefault(); if (i == null) Summary.Add(i = new GridColumnSummaryItem { FieldName = FieldName }); return i; }
        }
        public int AbsoluteIndex => view == null ? -1 : view.Columns.IndexOf(this);
        public Type ColumnType
        {
            get
            {
                switch (UnboundType)
                {
                    case UnboundColumnType.Bound: return view?.Prop(FieldName)?.PropertyType ?? typeof(object);
                    case UnboundColumnType.Integer: return typeof(int);
                    case UnboundColumnType.Decimal: return typeof(decimal);
                    case UnboundColumnType.DateTime: return typeof(DateTime);
                    case UnboundColumnType.String: return typeof(string);
                    case UnboundColumnType.Boolean: return typeof(bool);
                    default: return typeof(object);
                }
            }
        }
        // Width that fits the caption and the display texts of the rows.
        public int GetBestWidth()
        {
            var font = view?.GridControl?.Grid.Font ?? Control.DefaultFont;
            int w = TextRenderer.MeasureText(GetCaption(), font).Width + 20;
            if (view != null) for (int h = 0; h < Math.Min(view.RowCount, 1000); h++)
                    w = Math.Max(w, TextRenderer.MeasureText(view.GetRowCellDisplayText(h, this), font).Width + 10);
            return w;
        }
        public void BestFit() => Width = GetBestWidth();
    }

    public class GridColumnCollection : DXCollection<GridColumn>
    {
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
        internal Func<string, GridColumn> Extra;
        public GridColumn ColumnByFieldName(string fieldName) => this.FirstOrDefault(c => c.FieldName == fieldName) ?? Extra?.Invoke(fieldName);
        public GridColumn ColumnByName(string name) => this.FirstOrDefault(c => c.Name == name) ?? Extra?.Invoke(name);
        public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName }; Add(c); return c; }
        public GridColumn AddVisible(string fieldName, string caption = "") { var c = new GridColumn { FieldName = fieldName, Caption = caption, Visible = true }; Add(c); return c; }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ScrollVisibility { Auto, Always, Never }

    public class BaseView : Component, ISupportInitialize
    {
        GridControl control;
        public string Name { get; set; } = "";
        public GridControl GridControl { get => control; set { if (control == value) return; control = value; Attach(value); } }
        internal virtual void Attach(GridControl c) { }
        public void BeginInit() { }
        public void EndInit() { }
    }
    public class ColumnView : BaseView { }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        internal CustomColumnDisplayTextEventArgs(GridColumn column, object value, string text, int listSourceRowIndex)
        { Column = column; Value = value; DisplayText = text; ListSourceRowIndex = listSourceRowIndex; }
        public GridColumn Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; }
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class ColumnEventArgs : EventArgs
    {
        public ColumnEventArgs(GridColumn column) { Column = column; }
        public GridColumn Column { get; }
    }
    public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; internal set; }
        public GridColumn Column { get; internal set; }
        public object CellValue { get; internal set; }
        public string DisplayText { get; set; }
        public bool Handled { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; internal set; }
        public bool InRow { get; internal set; }
        public bool InRowCell { get; internal set; }
        public bool InColumn { get; internal set; }
        public Point HitPoint { get; internal set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }
    [Flags] public enum ScrollStyleFlags { None = 0, LiveVertScroll = 1, LiveHorzScroll = 2 }

    public class ViewOptions
    {
        internal GridView View;
        protected void Set<T>(ref T field, T value) { field = value; View?.LayoutChanged(); }
    }
    public class GridOptionsView : ViewOptions
    {
        bool footer, groupPanel = true, autoWidth = true, grouped, indicator = true; GroupFooterShowMode mode = GroupFooterShowMode.VisibleIfExpanded;
        public bool ShowFooter { get => footer; set => Set(ref footer, value); }
        public bool ShowGroupPanel { get => groupPanel; set => Set(ref groupPanel, value); }
        public bool ColumnAutoWidth { get => autoWidth; set => Set(ref autoWidth, value); }
        public bool ShowGroupedColumns { get => grouped; set => Set(ref grouped, value); }
        public bool ShowIndicator { get => indicator; set => Set(ref indicator, value); }
        public GroupFooterShowMode GroupFooterShowMode { get => mode; set => Set(ref mode, value); }
    }
    public class GridOptionsBehavior : ViewOptions
    {
        bool editable = true, readOnly; EditorShowMode showMode;
        public bool Editable { get => editable; set => Set(ref editable, value); }
        public bool ReadOnly { get => readOnly; set => Set(ref readOnly, value); }
        public EditorShowMode EditorShowMode { get => showMode; set => Set(ref showMode, value); }
        public bool AutoPopulateColumns { get; set; } = true;
    }
    public class GridOptionsSelection : ViewOptions
    {
        bool multi; GridMultiSelectMode mode;
        public bool MultiSelect { get => multi; set => Set(ref multi, value); }
        public GridMultiSelectMode MultiSelectMode { get => mode; set => Set(ref mode, value); }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
    }
    public class GridOptionsCustomization
    {
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
    }

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance) { RowHandle = rowHandle; Column = column; Appearance = appearance; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class IndicatorInfo
    {
        public string DisplayText { get; set; }
        public int ImageIndex { get; set; } = -1;
        public bool IsRowIndicator => true;
    }
    public class RowIndicatorCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; internal set; }
        public IndicatorInfo Info { get; } = new IndicatorInfo();
        public bool Handled { get; set; }
    }
    public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);

    // The view: holds the rows of its data source (sorted/grouped by its columns), the focused and selected rows,
    // the columns with their formats and summaries, and draws itself through its GridControl's DataGridView.
    public class GridView : ColumnView
    {
        object dataSource; IList list; PropertyDescriptorCollection props; IBindingList bindingList;
        List<int> order = new List<int>();              // row handle -> list index
        List<int> disp = new List<int>();               // grid row -> row handle, or group marker (< 0)
        int[] dispOf = new int[0];                      // row handle -> grid row
        List<int[]> groups = new List<int[]>();         // handles of each group
        Dictionary<object, int> handleOf = new Dictionary<object, int>();
        readonly HashSet<object> selected = new HashSet<object>();
        object focusKey; int focused = GridControl.InvalidRowHandle;
        int sync, inGridEvent, updating; bool summariesDirty = true, layoutPending, wasCheck;
        // CheckBoxRowSelect's check column: found by name in Columns, not one of them; its value is the row's selection.
        readonly GridColumn check = new GridColumn { FieldName = "CheckMarkSelection", Name = "CheckMarkSelection", Width = 30, UnboundType = UnboundColumnType.Boolean };
        DataGridView grid; Control footer;

        public GridView() { Init(); }
        public GridView(GridControl control) { Init(); GridControl = control; }
        void Init()
        {
            OptionsView.View = OptionsBehavior.View = OptionsSelection.View = this;
            Columns.Changed = (c, added) =>
            {
                if (c != null) { c.view = added ? this : null; foreach (var s in c.Summary) s.View = c.view; if (added) Renumber(c); }
                summariesDirty = true; LayoutChanged();
            };
            GroupSummary.Changed = (i, added) => { if (i != null) i.View = this; LayoutChanged(); };
            FormatConditions.Changed = (i, added) => grid?.Invalidate();
            check.view = this; check.visibleIndex = 0;
            Columns.Extra = n => CheckMode && n == check.Name ? check : null;
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public StyleFormatConditionCollection FormatConditions { get; } = new StyleFormatConditionCollection();
        public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();
        public string GroupFormat { get; set; } = "{0}: {1} {2}";
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public ScrollVisibility HorzScrollVisibility { get; set; }
        public ScrollStyleFlags ScrollStyle { get; set; }
        public int IndicatorWidth { get; set; } = -1;
        public object DataSource => dataSource;
        /// <summary>A list that tells of no changes is read again when its length has changed, as DevExpress reads an unsorted list's rows live.</summary>
        public int RowCount { get { if (list != null && bindingList == null && list.Count != order.Count && !OnUiThread(Reload)) Reload(); return order.Count; } }

        public event EventHandler DataSourceChanged, Layout, Click, DoubleClick;
        public event MouseEventHandler MouseDown, MouseUp;
        public event KeyEventHandler KeyDown;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event RowCellStyleEventHandler RowCellStyle;
        public event ColumnEventHandler ColumnWidthChanged;
        public event CustomSummaryEventHandler CustomSummaryCalculate;
        public event CellValueChangedEventHandler CellValueChanged;
        public event DevExpress.Data.SelectionChangedEventHandler SelectionChanged;
        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;

        // ---- data ----
        static object Key(object item) => item is DataRowView v ? v.Row : item;
        object Item(int h) => h >= 0 && h < order.Count && order[h] < list.Count ? list[order[h]] : null;
        internal PropertyDescriptor Prop(string name) => props == null || name == null ? null : props.Find(name, false) ?? props.Find(name, true);

        /// <summary>Called from another thread (a task of the program), the work is done on the grid's UI thread and true is returned.</summary>
        bool OnUiThread(Action work)
        {
            if (grid == null || !grid.IsHandleCreated || !grid.InvokeRequired) return false;
            grid.Invoke(work);
            return true;
        }

        internal void SetDataSource(object ds)
        {
            if (OnUiThread(() => SetDataSource(ds))) return;
            if (bindingList != null) bindingList.ListChanged -= OnListChanged;
            dataSource = ds;
            list = ds == null ? null : ListBindingHelper.GetList(ds) as IList;
            props = list == null ? null : ListBindingHelper.GetListItemProperties(list);
            bindingList = list as IBindingList;
            if (bindingList != null) bindingList.ListChanged += OnListChanged;
            selected.Clear(); focusKey = null;
            foreach (var c in Columns) c.Unbound.Clear();
            if (Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns && props != null) PopulateColumns();
            Reload(0, true);
            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged) { summariesDirty = true; grid?.Invalidate(); footer?.Invalidate(); return; }
            if (e.ListChangedType == ListChangedType.Reset || e.ListChangedType >= ListChangedType.PropertyDescriptorAdded) props = ListBindingHelper.GetListItemProperties(list);
            Reload();
        }

        public void PopulateColumns()
        {
            updating++;
            Columns.Clear();
            if (props != null)
                foreach (PropertyDescriptor p in props)
                    if (p.PropertyType == typeof(string) || p.PropertyType == typeof(byte[]) || !typeof(IList).IsAssignableFrom(p.PropertyType))
                        Columns.Add(new GridColumn { FieldName = p.Name, Name = "col" + p.Name, Caption = p.DisplayName, Visible = true });
            updating--;
            LayoutChanged();
        }

        public void BeginUpdate() => updating++;
        public void EndUpdate() { if (--updating <= 0) { updating = 0; Reload(); } }
        public void RefreshData() => Reload();
        internal void Reload() => Reload(focused, false);

        // Re-reads the rows, sorts and groups them, keeps focus and selection on the same rows where they remain.
        void Reload(int hint, bool newSource)
        {
            int prevFocused = focused; object prevKey = newSource ? null : focusKey;
            var idx = Enumerable.Range(0, list?.Count ?? 0);
            IOrderedEnumerable<int> o = null;
            var cmp = Comparer<object>.Create(Compare);
            var keys = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex)
                .Concat(Columns.Where(c => c.GroupIndex < 0 && c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortSeq)).ToList();
            foreach (var c in keys)
            {
                var col = c; Func<int, object> f = i => ValueOf(list[i], col);
                bool desc = c.SortOrder == ColumnSortOrder.Descending;
                o = o == null ? (desc ? idx.OrderByDescending(f, cmp) : idx.OrderBy(f, cmp)) : (desc ? o.ThenByDescending(f, cmp) : o.ThenBy(f, cmp));
            }
            order = (o ?? idx).ToList();
            handleOf = new Dictionary<object, int>();
            for (int h = 0; h < order.Count; h++) handleOf[Key(list[order[h]])] = h;
            selected.RemoveWhere(k => !handleOf.ContainsKey(k));
            // groups by the first grouped column
            groups.Clear(); disp.Clear(); dispOf = new int[order.Count];
            var gcol = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).FirstOrDefault();
            bool footers = OptionsView.GroupFooterShowMode != GroupFooterShowMode.Hidden && GroupSummary.OfType<GridGroupSummaryItem>().Any(i => i.ShowInGroupColumnFooter != null);
            for (int h = 0; h < order.Count; h++)
            {
                if (gcol != null && (h == 0 || Compare(GetRowCellValue(h, gcol), GetRowCellValue(h - 1, gcol)) != 0))
                {
                    if (h > 0 && footers) disp.Add(-2 - 2 * (groups.Count - 1));
                    groups.Add(new int[0]); disp.Add(-1 - 2 * (groups.Count - 1));
                }
                dispOf[h] = disp.Count; disp.Add(h);
            }
            if (gcol != null && groups.Count > 0 && footers) disp.Add(-2 - 2 * (groups.Count - 1));
            for (int g = 0, h = 0; g < groups.Count; g++)
            {
                var l = new List<int>();
                while (h < order.Count && (l.Count == 0 || Compare(GetRowCellValue(h, gcol), GetRowCellValue(l[0], gcol)) == 0)) l.Add(h++);
                groups[g] = l.ToArray();
            }
            summariesDirty = true;
            focused = prevKey != null && handleOf.TryGetValue(prevKey, out int fh) ? fh : order.Count == 0 ? GridControl.InvalidRowHandle : Math.Min(Math.Max(hint, 0), order.Count - 1);
            focusKey = focused >= 0 ? Key(Item(focused)) : null;
            if (newSource && focusKey != null && !CheckMode) selected.Add(focusKey);
            LayoutChanged();
            if (focused != prevFocused || !Equals(focusKey, prevKey))
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prevFocused, focused));
        }

        object ValueOf(object item, GridColumn c)
        {
            if (item == null) return null;
            if (c == check) return selected.Contains(Key(item));
            if (c.UnboundType != UnboundColumnType.Bound) return c.Unbound.TryGetValue(Key(item), out var v) ? v : null;
            return Prop(c.FieldName)?.GetValue(item);
        }

        internal static int Compare(object a, object b)
        {
            bool na = a == null || a is DBNull, nb = b == null || b is DBNull;
            if (na || nb) return na == nb ? 0 : na ? -1 : 1;
            if (a.GetType() == b.GetType() && a is IComparable ca) return ca.CompareTo(b);
            decimal? x = Num(a), y = Num(b);
            if (x.HasValue && y.HasValue) return x.Value.CompareTo(y.Value);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }
        static decimal? Num(object v)
        {
            if (v == null || v is DBNull || v is bool || v is DateTime) return null;
            try { return Convert.ToDecimal(v); } catch (FormatException) { return null; } catch (InvalidCastException) { return null; } catch (OverflowException) { return null; }
        }

        public object GetRow(int rowHandle) => Item(rowHandle);
        public DataRow GetDataRow(int rowHandle) => (Item(rowHandle) as DataRowView)?.Row;
        public object GetFocusedRow() => Item(focused);
        public DataRow GetFocusedDataRow() => GetDataRow(focused);
        public int GetDataSourceRowIndex(int rowHandle) => rowHandle >= 0 && rowHandle < order.Count ? order[rowHandle] : -1;
        public int GetFocusedDataSourceRowIndex() => GetDataSourceRowIndex(focused);
        public int GetRowHandle(int dataSourceIndex) => order.IndexOf(dataSourceIndex) is int h && h >= 0 ? h : GridControl.InvalidRowHandle;

        public object GetRowCellValue(int rowHandle, GridColumn column) => column == null ? null : ValueOf(Item(rowHandle), column);
        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var c = Columns[fieldName];
            return c != null ? GetRowCellValue(rowHandle, c) : Item(rowHandle) is object it ? Prop(fieldName)?.GetValue(it) : null;
        }
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(focused, fieldName);
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(focused, column);

        // The text the grid shows: the column's display format, then the CustomColumnDisplayText handlers.
        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            if (column == null || Item(rowHandle) == null) return "";
            var v = GetRowCellValue(rowHandle, column);
            string text = v is DateTime d && string.IsNullOrEmpty(column.DisplayFormat.FormatString) ? d.ToString("d") : column.DisplayFormat.GetDisplayText(v);
            var e = new CustomColumnDisplayTextEventArgs(column, v, text, GetDataSourceRowIndex(rowHandle));
            CustomColumnDisplayText?.Invoke(this, e);
            return e.DisplayText ?? "";
        }
        public string GetRowCellDisplayText(int rowHandle, string fieldName)
        {
            var c = Columns[fieldName];
            return c != null ? GetRowCellDisplayText(rowHandle, c) : Convert.ToString(GetRowCellValue(rowHandle, fieldName));
        }
        public string GetFocusedRowCellDisplayText(string fieldName) => GetRowCellDisplayText(focused, fieldName);
        public string GetFocusedRowCellDisplayText(GridColumn column) => GetRowCellDisplayText(focused, column);

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            var item = Item(rowHandle);
            if (item == null || column == null) return;
            if (column.UnboundType != UnboundColumnType.Bound) column.Unbound[Key(item)] = value;
            else { var p = Prop(column.FieldName); if (p == null || p.IsReadOnly) return; p.SetValue(item, value ?? (item is DataRowView ? DBNull.Value : null)); }
            summariesDirty = true;
            grid?.Invalidate();
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }
        public void SetRowCellValue(int rowHandle, string fieldName, object value) => SetRowCellValue(rowHandle, Columns[fieldName], value);
        public void SetFocusedRowCellValue(string fieldName, object value) => SetRowCellValue(focused, fieldName, value);
        public void SetFocusedRowCellValue(GridColumn column, object value) => SetRowCellValue(focused, column, value);

        // ---- focus and selection ----
        public int FocusedRowHandle
        {
            get => focused;
            set
            {
                if (value < 0 || value >= order.Count) return;
                int prev = focused; focused = value; focusKey = Key(Item(value));
                if (!CheckMode && (!OptionsSelection.MultiSelect || prev != value)) { selected.Clear(); selected.Add(focusKey); }
                PushState();
                if (prev != value) FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, value));
            }
        }
        public GridColumn FocusedColumn
        {
            get => grid?.CurrentCell?.OwningColumn?.Tag as GridColumn ?? Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).FirstOrDefault();
            set { var dc = grid?.Columns.Cast<DataGridViewColumn>().FirstOrDefault(x => x.Tag == value); if (dc != null && grid.CurrentCell != null) grid.CurrentCell = grid[dc.Index, grid.CurrentCell.RowIndex]; }
        }
        public object EditingValue
        {
            get => grid?.EditingControl?.Text;
            set { if (grid?.EditingControl != null) grid.EditingControl.Text = Convert.ToString(value); }
        }
        public void MoveFirst() => FocusedRowHandle = 0;
        public void MoveLast() => FocusedRowHandle = order.Count - 1;
        public void MoveBy(int delta) { if (order.Count > 0) FocusedRowHandle = Math.Max(0, Math.Min(order.Count - 1, Math.Max(focused, 0) + delta)); }
        public void MoveNextPage() => MoveBy(Math.Max(grid?.DisplayedRowCount(false) ?? 0, 1));
        public void MovePrevPage() => MoveBy(-Math.Max(grid?.DisplayedRowCount(false) ?? 0, 1));
        public bool Focus() => grid != null && grid.Focus();

        public int[] GetSelectedRows()
        {
            if (!OptionsSelection.MultiSelect) return focused >= 0 ? new[] { focused } : new int[0];
            return selected.Select(k => handleOf[k]).OrderBy(h => h).ToArray();
        }
        public int SelectedRowsCount => GetSelectedRows().Length;
        public bool IsRowSelected(int rowHandle) => OptionsSelection.MultiSelect ? Item(rowHandle) is object it && selected.Contains(Key(it)) : rowHandle == focused && rowHandle >= 0;
        public void SelectRow(int rowHandle) => ChangeSelection(rowHandle, true);
        public void UnselectRow(int rowHandle) => ChangeSelection(rowHandle, false);
        public void SelectAll() { if (!OptionsSelection.MultiSelect) return; for (int h = 0; h < order.Count; h++) selected.Add(Key(Item(h))); SelectionDone(-1); }
        public void ClearSelection() { selected.Clear(); SelectionDone(-1); }
        // CheckBoxRowSelect: a check box column in front selects rows; clicking elsewhere only moves the focus.
        bool CheckMode => OptionsSelection.MultiSelect && OptionsSelection.MultiSelectMode == GridMultiSelectMode.CheckBoxRowSelect;
        void ToggleCheck(int rowHandle) => ChangeSelection(rowHandle, !IsRowSelected(rowHandle));
        void ChangeSelection(int rowHandle, bool on)
        {
            var it = Item(rowHandle);
            if (it == null || !OptionsSelection.MultiSelect) return;
            if (on ? selected.Add(Key(it)) : selected.Remove(Key(it))) SelectionDone(rowHandle);
        }
        void SelectionDone(int rowHandle)
        {
            PushState();
            SelectionChanged?.Invoke(this, new DevExpress.Data.SelectionChangedEventArgs(rowHandle < 0 ? CollectionChangeAction.Refresh : CollectionChangeAction.Add, rowHandle));
        }

        // ---- summaries ----
        internal void SummaryChanged() { summariesDirty = true; footer?.Invalidate(); }
        public void UpdateTotalSummary() => SummaryChanged();
        internal void EnsureSummaries()
        {
            if (!summariesDirty) return;
            summariesDirty = false;
            var all = Enumerable.Range(0, order.Count).ToArray();
            foreach (var c in Columns) foreach (var s in c.Summary) s.SummaryValue = Calc(s, all);
        }
        object Calc(GridSummaryItem s, int[] handles)
        {
            switch (s.SummaryType)
            {
                case SummaryItemType.None: return null;
                case SummaryItemType.Count: return handles.Length;
                case SummaryItemType.Custom:
                    var e = new CustomSummaryEventArgs { Item = s, SummaryProcess = CustomSummaryProcess.Start };
                    CustomSummaryCalculate?.Invoke(this, e);
                    e.SummaryProcess = CustomSummaryProcess.Calculate;
                    foreach (var h in handles) { e.RowHandle = h; e.FieldValue = GetRowCellValue(h, s.FieldName); CustomSummaryCalculate?.Invoke(this, e); }
                    e.SummaryProcess = CustomSummaryProcess.Finalize; e.RowHandle = GridControl.InvalidRowHandle; e.FieldValue = null;
                    CustomSummaryCalculate?.Invoke(this, e);
                    return e.TotalValue;
            }
            var vals = handles.Select(h => GetRowCellValue(h, s.FieldName)).Where(v => v != null && !(v is DBNull)).ToList();
            if (s.SummaryType == SummaryItemType.Min || s.SummaryType == SummaryItemType.Max)
                return vals.Count == 0 ? null : vals.Aggregate((a, b) => (Compare(a, b) < 0) == (s.SummaryType == SummaryItemType.Min) ? a : b);
            var nums = vals.Select(Num).Where(n => n.HasValue).Select(n => n.Value).ToList();
            if (s.SummaryType == SummaryItemType.Average) return nums.Count == 0 ? (object)null : nums.Average();
            return nums.Sum();
        }
        string GroupText(int g, bool footer, GridColumn column)
        {
            var hs = groups[g];
            var items = GroupSummary.Where(i => footer ? (i as GridGroupSummaryItem)?.ShowInGroupColumnFooter == column : (i as GridGroupSummaryItem)?.ShowInGroupColumnFooter == null || OptionsView.GroupFooterShowMode == GroupFooterShowMode.Hidden);
            string sums = string.Join(", ", items.Select(i => i.Text(Calc(i, hs))));
            if (footer) return sums;
            var gcol = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).First();
            return string.Format(GroupFormat.Replace("[#image]", ""), gcol.GetCaption(), GetRowCellDisplayText(hs[0], gcol), sums.Length > 0 ? "(" + sums + ")" : "").Trim();
        }

        // ---- layout ----
        internal void Renumber(GridColumn changed)
        {
            int n = 0;
            foreach (var c in Columns.Where(c => c.visibleIndex >= 0).OrderBy(c => c.visibleIndex).ThenBy(c => c == changed ? 0 : 1).ThenBy(c => Columns.IndexOf(c)).ToList())
                c.visibleIndex = n++;
        }
        public void BestFitColumns() { foreach (var c in Columns.Where(c => c.Visible).ToList()) c.SetWidthFromGrid(c.GetBestWidth()); LayoutChanged(); }
        public void ExpandAllGroups() { }
        internal void WidthChanged(GridColumn c, bool fromGrid)
        {
            if (!fromGrid) LayoutChanged();
            ColumnWidthChanged?.Invoke(this, new ColumnEventArgs(c));
        }

        public void SaveLayoutToXml(string xmlFile)
        {
            new XElement("XtraSerializer",
                new XElement("View", new XAttribute("ShowFooter", OptionsView.ShowFooter), new XAttribute("ColumnAutoWidth", OptionsView.ColumnAutoWidth),
                    new XAttribute("ShowGroupPanel", OptionsView.ShowGroupPanel), new XAttribute("GroupFooterShowMode", OptionsView.GroupFooterShowMode),
                    Columns.Select(c => new XElement("Column", new XAttribute("FieldName", c.FieldName), new XAttribute("Caption", c.Caption),
                        new XAttribute("VisibleIndex", c.VisibleIndex), new XAttribute("Width", c.Width), new XAttribute("Fixed", c.Fixed),
                        new XAttribute("GroupIndex", c.GroupIndex), new XAttribute("SortOrder", c.SortOrder),
                        c.Summary.Select(s => new XElement("Summary", new XAttribute("Type", s.SummaryType), new XAttribute("FieldName", s.FieldName),
                            new XAttribute("DisplayFormat", s.DisplayFormat ?? ""), s.Tag == null ? null : new XAttribute("Tag", s.Tag))))))).Save(xmlFile);
        }
        public void RestoreLayoutFromXml(string xmlFile)
        {
            var v = XElement.Load(xmlFile).Element("View");
            BeginUpdate();
            T E<T>(XElement x, string n) => (T)Enum.Parse(typeof(T), (string)x.Attribute(n));
            OptionsView.ShowFooter = (bool)v.Attribute("ShowFooter");
            OptionsView.ColumnAutoWidth = (bool)v.Attribute("ColumnAutoWidth");
            OptionsView.ShowGroupPanel = (bool)v.Attribute("ShowGroupPanel");
            OptionsView.GroupFooterShowMode = E<GroupFooterShowMode>(v, "GroupFooterShowMode");
            foreach (var x in v.Elements("Column"))
            {
                var c = Columns[(string)x.Attribute("FieldName")];
                if (c == null) continue;
                c.Caption = (string)x.Attribute("Caption");
                c.VisibleIndex = (int)x.Attribute("VisibleIndex");
                c.SetWidthFromGrid((int)x.Attribute("Width"));
                c.Fixed = E<FixedStyle>(x, "Fixed");
                c.GroupIndex = (int)x.Attribute("GroupIndex");
                c.SortOrder = E<ColumnSortOrder>(x, "SortOrder");
                c.Summary.Clear();
                foreach (var s in x.Elements("Summary"))
                    c.Summary.Add(new GridColumnSummaryItem(E<SummaryItemType>(s, "Type"), (string)s.Attribute("FieldName"), (string)s.Attribute("DisplayFormat"), (string)s.Attribute("Tag")));
            }
            EndUpdate();
        }

        public GridHitInfo CalcHitInfo(Point pt) => CalcHitInfo(pt.X, pt.Y);
        public GridHitInfo CalcHitInfo(int x, int y)
        {
            var hi = new GridHitInfo { HitPoint = new Point(x, y) };
            if (grid == null) return hi;
            var t = grid.HitTest(x, y);
            if (t.RowIndex >= 0 && t.RowIndex < disp.Count)
            {
                int d = disp[t.RowIndex];
                hi.RowHandle = d >= 0 ? d : -1 - (-1 - d) / 2;
                hi.InRow = t.Type == DataGridViewHitTestType.Cell || t.Type == DataGridViewHitTestType.RowHeader;
                hi.InRowCell = t.Type == DataGridViewHitTestType.Cell;
            }
            if (t.ColumnIndex >= 0) hi.Column = grid.Columns[t.ColumnIndex].Tag as GridColumn;
            hi.InColumn = t.Type == DataGridViewHitTestType.ColumnHeader;
            return hi;
        }

        // ---- drawing through the DataGridView ----
        internal override void Attach(GridControl c)
        {
            grid = c?.Grid;
            if (grid == null) return;
            footer = c.Footer;
            footer.Paint += (s, e) => PaintFooter(e.Graphics);
            grid.Scroll += (s, e) => footer.Invalidate();
            grid.CellValueNeeded += OnCellValueNeeded;
            grid.CellValuePushed += OnCellValuePushed;
            grid.CellFormatting += OnCellFormatting;
            grid.CellPainting += (s, e) => { if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.RowIndex < disp.Count && disp[e.RowIndex] < 0 && (-1 - disp[e.RowIndex]) % 2 == 0) { e.PaintBackground(e.CellBounds, false); e.Handled = true; } };
            grid.RowPostPaint += OnRowPostPaint;
            grid.CurrentCellDirtyStateChanged += (s, e) => { if (grid.IsCurrentCellDirty && grid.CurrentCell is DataGridViewCheckBoxCell) grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            grid.CurrentCellChanged += (s, e) =>
            {
                if (sync > 0 || grid.CurrentCell == null || grid.CurrentCell.RowIndex >= disp.Count || disp[grid.CurrentCell.RowIndex] < 0) return;
                int h = disp[grid.CurrentCell.RowIndex], prev = focused;
                if (h == prev) return;
                focused = h; focusKey = Key(Item(h));
                inGridEvent++;
                try { FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, h)); } finally { inGridEvent--; }
            };
            grid.SelectionChanged += (s, e) =>
            {
                if (sync > 0) return;
                if (CheckMode) { if (grid.IsHandleCreated && !grid.Disposing) grid.BeginInvoke((Action)PushState); return; }
                selected.Clear();
                foreach (DataGridViewRow r in grid.SelectedRows) if (r.Index < disp.Count && disp[r.Index] >= 0) selected.Add(Key(Item(disp[r.Index])));
                inGridEvent++;
                try { SelectionChanged?.Invoke(this, new DevExpress.Data.SelectionChangedEventArgs(CollectionChangeAction.Refresh, -1)); } finally { inGridEvent--; }
            };
            grid.ColumnWidthChanged += (s, e) =>
            {
                if (sync > 0 || !(e.Column.Tag is GridColumn gc)) return;
                gc.SetWidthFromGrid(e.Column.Width);
                footer.Invalidate();
                WidthChanged(gc, true);
                Layout?.Invoke(this, EventArgs.Empty);
            };
            grid.CellMouseClick += (s, e) =>
            {
                if (CheckMode && e.ColumnIndex >= 0 && grid.Columns[e.ColumnIndex].Tag == check && e.RowIndex >= 0 && e.RowIndex < disp.Count && disp[e.RowIndex] >= 0) ToggleCheck(disp[e.RowIndex]);
            };
            grid.ColumnHeaderMouseClick += (s, e) =>
            {
                if (CheckMode && e.ColumnIndex >= 0 && grid.Columns[e.ColumnIndex].Tag == check) { if (GetSelectedRows().Length == order.Count) ClearSelection(); else SelectAll(); return; }
                if (e.Button != MouseButtons.Left || !OptionsCustomization.AllowSort || !(grid.Columns[e.ColumnIndex].Tag is GridColumn gc)) return;
                var next = gc.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
                if ((Control.ModifierKeys & Keys.Shift) == 0) foreach (var o in Columns) if (o != gc) o.SortOrderSilent = ColumnSortOrder.None;
                gc.SortOrder = next;
                Layout?.Invoke(this, EventArgs.Empty);
            };
            grid.Click += (s, e) => Click?.Invoke(this, e);
            grid.DoubleClick += (s, e) => DoubleClick?.Invoke(this, e);
            grid.MouseDown += (s, e) => MouseDown?.Invoke(this, e);
            grid.MouseUp += (s, e) => MouseUp?.Invoke(this, e);
            grid.KeyDown += (s, e) => { if (CheckMode && e.KeyCode == Keys.Space && focused >= 0) { ToggleCheck(focused); e.Handled = true; } KeyDown?.Invoke(this, e); };
            grid.HandleCreated += (s, e) => PushState();
            LayoutChanged();
        }

        // Rebuilds the DataGridView's columns and rows from the view.
        internal void LayoutChanged()
        {
            // entering or leaving CheckBoxRowSelect: only ticked rows count there, the focused row elsewhere
            if (wasCheck != CheckMode) { wasCheck = CheckMode; selected.Clear(); if (!CheckMode && focusKey != null) selected.Add(focusKey); }
            if (grid == null || updating > 0 || OnUiThread(LayoutChanged)) return;
            if (inGridEvent > 0 && grid.IsHandleCreated)
            {
                if (!layoutPending) { layoutPending = true; grid.BeginInvoke((Action)(() => { layoutPending = false; LayoutChanged(); })); }
                return;
            }
            sync++;
            try
            {
                grid.RowCount = 0;
                grid.Columns.Clear();
                var cols = (CheckMode ? Columns.Prepend(check) : Columns).Where(c => c.Visible && (OptionsView.ShowGroupedColumns || c.GroupIndex < 0))
                    .OrderBy(c => c.Fixed == FixedStyle.Left ? 0 : c.Fixed == FixedStyle.None ? 1 : 2).ThenBy(c => c.VisibleIndex);
                foreach (var c in cols)
                {
                    DataGridViewColumn dc = c.ColumnType == typeof(bool) ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                    dc.Name = c.FieldName; dc.HeaderText = c == check ? c.Caption : c.GetCaption(); dc.Tag = c; dc.SortMode = DataGridViewColumnSortMode.Programmatic;
                    dc.ReadOnly = c == check || !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                    dc.HeaderCell.SortGlyphDirection = c.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : c.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
                    if (OptionsView.ColumnAutoWidth && c != check) { dc.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill; dc.FillWeight = c.Width; } else dc.Width = c.Width;
                    grid.Columns.Add(dc);
                    dc.Frozen = c.Fixed == FixedStyle.Left;
                }
                grid.MultiSelect = OptionsSelection.MultiSelect;
                grid.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
                grid.EditMode = OptionsBehavior.EditorShowMode == EditorShowMode.Click || OptionsBehavior.EditorShowMode == EditorShowMode.MouseDown ? DataGridViewEditMode.EditOnEnter : DataGridViewEditMode.EditOnKeystrokeOrF2;
                grid.RowHeadersVisible = OptionsView.ShowIndicator;
                if (IndicatorWidth > 0) grid.RowHeadersWidth = IndicatorWidth;
                grid.AllowUserToResizeColumns = OptionsCustomization.AllowColumnResizing;
                if (grid.ColumnCount > 0) grid.RowCount = disp.Count;
                footer.Visible = OptionsView.ShowFooter;
                footer.Invalidate();
            }
            finally { sync--; }
            PushState();
            grid.Invalidate();
        }

        void PushState()
        {
            if (grid == null || grid.ColumnCount == 0 || grid.RowCount == 0) return;
            if (inGridEvent > 0) { if (grid.IsHandleCreated) grid.BeginInvoke((Action)PushState); return; }
            sync++;
            try
            {
                if (focused >= 0) grid.CurrentCell = grid[grid.CurrentCell?.ColumnIndex ?? 0, dispOf[focused]];
                grid.ClearSelection();
                foreach (var h in GetSelectedRows()) grid.Rows[dispOf[h]].Selected = true;
            }
            finally { sync--; }
        }

        void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex >= disp.Count) return;
            int d = disp[e.RowIndex];
            if (!(grid.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
            if (d >= 0) e.Value = c.ColumnType == typeof(bool) ? (object)(GetRowCellValue(d, c) is bool b && b) : GetRowCellDisplayText(d, c);
            else if ((-1 - d) % 2 == 1 && c != check) e.Value = GroupText((-1 - d) / 2, true, c);
        }

        void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex >= disp.Count || disp[e.RowIndex] < 0 || !(grid.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
            object v = e.Value;
            var t = Nullable.GetUnderlyingType(c.ColumnType) ?? c.ColumnType;
            if (v is string s && t != typeof(string) && t != typeof(object))
            {
                if (s.Length == 0) v = null;
                else try { v = TypeDescriptor.GetConverter(t).ConvertFromString(s); } catch (Exception) { return; }
            }
            SetRowCellValue(disp[e.RowIndex], c, v);
        }

        void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex >= disp.Count || !(grid.Columns[e.ColumnIndex].Tag is GridColumn c)) return;
            int d = disp[e.RowIndex];
            if (d < 0) { e.CellStyle.BackColor = SystemColors.ControlLight; e.CellStyle.Font = new Font(grid.Font, FontStyle.Bold); return; }
            var a = new AppearanceObject();
            foreach (var f in FormatConditions)
                if (f.Enabled && (f.ApplyToRow || f.Column == c) && f.Matches(GetRowCellValue(d, f.Column))) a.Assign(f.Appearance);
            RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(d, c, a));
            if (!a.BackColor.IsEmpty) e.CellStyle.BackColor = a.BackColor;
            if (!a.ForeColor.IsEmpty) e.CellStyle.ForeColor = a.ForeColor;
            if (a.Font != null) e.CellStyle.Font = a.Font;
        }

        void OnRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (e.RowIndex >= disp.Count) return;
            int d = disp[e.RowIndex];
            if (d < 0 && (-1 - d) % 2 == 0)
            {
                var r = new Rectangle(e.RowBounds.X + (grid.RowHeadersVisible ? grid.RowHeadersWidth : 0) + 4, e.RowBounds.Y, e.RowBounds.Width, e.RowBounds.Height);
                TextRenderer.DrawText(e.Graphics, GroupText((-1 - d) / 2, false, null), new Font(grid.Font, FontStyle.Bold), r, grid.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            }
            else if (d >= 0 && grid.RowHeadersVisible && CustomDrawRowIndicator != null)
            {
                var a = new RowIndicatorCustomDrawEventArgs { RowHandle = d };
                CustomDrawRowIndicator(this, a);
                var r = new Rectangle(e.RowBounds.X, e.RowBounds.Y, grid.RowHeadersWidth, e.RowBounds.Height);
                if (!string.IsNullOrEmpty(a.Info.DisplayText)) TextRenderer.DrawText(e.Graphics, a.Info.DisplayText, grid.Font, r, grid.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }
        }

        void PaintFooter(Graphics g)
        {
            EnsureSummaries();
            g.DrawLine(SystemPens.ControlDark, 0, 0, footer.Width, 0);
            foreach (DataGridViewColumn dc in grid.Columns)
            {
                var r = grid.GetColumnDisplayRectangle(dc.Index, false);
                if (r.Width <= 0 || !(dc.Tag is GridColumn c) || c.Summary.Count == 0) continue;
                string text = string.Join("  ", c.Summary.Select(s => s.Text(s.SummaryValue)));
                TextRenderer.DrawText(g, text, grid.Font, new Rectangle(r.X + 2, 2, r.Width - 4, footer.Height - 4), footer.ForeColor,
                    TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }
        }
    }
}
