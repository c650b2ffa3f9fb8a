/*
 * Splits one bill's lines into several new bills. On load, each stored line of the bill is copied
 * twice: one copy goes to ShowDt, which the upper grid shows, and one goes to OldDt, the
 * remainder. BtnSplit_Click turns the entered SplitNum values into one preview group in splitDt,
 * shrinks or removes the matching lines in both ShowDt and OldDt, and rebinds both grids; the
 * preview grid shows every group followed by the remainder. BtnOk_Click then inserts one bill for
 * each group and one for the remainder, and sets the original bill's Status to 100. The
 * display-text handlers turn decimals and flag codes into readable text, and GenerateId supplies
 * every new key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarvoDex.BillingAssistant.Entity;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using DevExpress.XtraEditors;
using WHC.Framework.BaseUI;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.BLL;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using Newtonsoft.Json;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmEditGarvoDex_SplitBill : BaseDock
    {
        /// <summary>
        /// ID of the bill being split. It is used to load its lines and header, to link each new
        /// bill through ExtendField4, and in the final Status update.
        /// </summary>
        protected string headID;
        /// <summary>
        /// Set once on load and shared by every loaded line, so all of them fall in the one "原单据"
        /// group in the preview.
        /// </summary>
        protected Guid OldID;
        /// <summary>
        /// Counter behind the "单据N" group names. It goes up on each BtnSplit click, goes back down
        /// when a split is rejected, and is never reset while the form is open.
        /// </summary>
        private int GroupID = 0;//组ID
        /// <summary>
        /// List bound to the preview grid. After each successful split it is rebuilt as splitDt
        /// followed by OldDt, so it holds the same objects as those two lists.
        /// </summary>
        protected List<SplitBillRelationInfo> splitShowDt = new List<SplitBillRelationInfo>();
        /// <summary>
        /// Gathers split rows across all BtnSplit clicks. Rows from one click share that click's
        /// Guid in GroupID, and BtnOk_Click groups by that Guid to make one bill per click.
        /// </summary>
        protected List<SplitBillRelationInfo> splitDt = new List<SplitBillRelationInfo>();
        /// <summary>
        /// Remainder copies of the original lines. They are reduced or removed as quantities are
        /// split off, shown under "原单据" in the preview, and saved as the last new bill.
        /// </summary>
        protected List<SplitBillRelationInfo> OldDt = new List<SplitBillRelationInfo>();
        /// <summary>
        /// Lines bound to the upper grid. The user types SplitNum here, and BtnSplit_Click
        /// snapshots these rows before it changes them.
        /// </summary>
        protected List<SplitBillRelationInfo> ShowDt = new List<SplitBillRelationInfo>();
        /// <param name="h">主键ID</param>
        public FrmEditGarvoDex_SplitBill(string h)
        {
            // The grids are created here, so the view settings below must come after this call.
            InitializeComponent();
            // Auto width is off so that the wide column set scrolls horizontally instead of
            // shrinking.
            winGridView1.gridView1.OptionsView.ColumnAutoWidth = false;
            winGridView1.gridView1.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll | DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveHorzScroll;//左右滚动
            winGridView1.gridView1.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            // The preview grid gets the same no-auto-width, live-scroll setup as the upper grid.
            winGridView2.gridView1.OptionsView.ColumnAutoWidth = false;
            winGridView2.gridView1.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll | DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveHorzScroll;//左右滚动
            winGridView2.gridView1.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            // Only the ID is stored here. The data is loaded in the Load handler, after the grid
            // controls exist.
            this.headID = h;
        }


        /// <summary>
        /// Rejects a split quantity larger than the line's quantity by resetting the cell to 0.
        /// Values that cannot be converted are ignored.
        /// </summary>
        private void gridView1_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // A change can arrive while the grid is empty or on a non-data row; the RowCount and
            // RowHandle checks let only real data rows through to the quantity check.
            if (winGridView1.gridView1.RowCount > 0)
            {
                //行
                if (e.RowHandle >= 0)
                {
                    //列
                    if (winGridView1.gridView1.FocusedColumn.FieldName == "SplitNum")
                    {
                        //验证数值
                        try
                        {
                            int index = e.RowHandle;
                            // Both values are read as text and converted. A null cell makes
                            // ToString throw, and the empty catch below swallows that, so the edit
                            // is simply left as entered.
                            decimal productnum = Convert.ToDecimal(winGridView1.gridView1.GetRowCellValue(index, winGridView1.gridView1.Columns["ProductNum"]).ToString());
                            decimal mysplitnum = Convert.ToDecimal(winGridView1.gridView1.GetRowCellValue(index, winGridView1.gridView1.Columns["SplitNum"]).ToString());
                            // The check is strictly greater. With ProductNum 10, a SplitNum of 12
                            // is reset to 0 and the error is shown, but exactly 10 is accepted and
                            // later removes the whole line.
                            if (mysplitnum>productnum)
                            {
                                // The reset is written to the focused column, which at this point
                                // is SplitNum. Writing 0 raises this handler again, and 0 passes
                                // the check for any non-negative ProductNum.
                                winGridView1.gridView1.SetFocusedRowCellValue(winGridView1.gridView1.FocusedColumn.FieldName, 0.00M);
                                MessageDxUtil.ShowError("拆分数据不得大于商品数量。");
                            }
                        }
                        catch { }
                    }
                }
            }
        }


        private void FrmEditGarvoDex_SplitBill_Load(object sender, EventArgs e)
        {
            // These handlers are attached before BindOld and BindSplit run below, so they also
            // fire for the first binding and set the column widths for it.
            this.winGridView1.gridView1.DataSourceChanged += new EventHandler(gridView1_DataSourceChanged);
            this.winGridView2.gridView1.DataSourceChanged += new EventHandler(gridView2_DataSourceChanged);
            this.winGridView2.BestFitColumnWith = false;
            // Only the preview grid's display handler is attached here; the upper grid's handler
            // is attached in winGridView1_Load.
            this.winGridView2.gridView1.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(gridView2_CustomColumnDisplayText);
            // With an empty ID nothing is loaded, and both grids stay unbound.
            if (!string.IsNullOrEmpty(this.headID))
            {


                // Single quotes in the bill ID are doubled before the ID is placed in the filter
                // text.
                string where = string.Format(" BillID='{0}'", this.headID.Replace("'", "''"));
                // Lines are read in SortV order. AutoCopy carries SortV into both copies, so the
                // grids and the saved bills start in the stored order.
                string sortStr = "order by SortV asc";
                List<GarvoDex_BillRelationInfo> bills = BLLFactory<GarvoDex_BillRelation>.Instance.Find(where, sortStr);

                // One Guid marks every line of the original bill as the same group, "原单据".
                OldID = Guid.NewGuid();
                foreach (var item in bills)
                {
                    // Two separate copies are made, so edits to the displayed rows and to the kept
                    // remainder rows do not share objects.
                    SplitBillRelationInfo OldE = AutoCopy<GarvoDex_BillRelationInfo, SplitBillRelationInfo>(item);
                    SplitBillRelationInfo NewE = AutoCopy<GarvoDex_BillRelationInfo, SplitBillRelationInfo>(item);
                    OldE.GroupName = "原单据";
                    OldE.GroupID = OldID;
                    NewE.GroupName = "原单据";
                    NewE.GroupID = OldID;
                    // ShowDt gets the copy that the user edits, and OldDt gets the copy that will
                    // be saved as the remainder. Changing the quantity of one does not change the
                    // other.
                    ShowDt.Add(OldE);
                    OldDt.Add(NewE);
                }


                // BindOld binds ShowDt and builds its footer. setWinGridView1ColumnsStatus runs
                // after both binds because it needs the upper grid's columns and its first row.
                BindOld();
                // splitShowDt is still empty here, so the preview grid starts with no rows but
                // already has its columns, grouping and group summaries set up.
                BindSplit();

                //单据明细
                setWinGridView1ColumnsStatus();




            }

        }
        /// <summary>
        /// 设置列宽
        /// </summary>
        /// <param name="gridView1"></param>
        /// <param name="columnName"></param>
        /// <param name="width"></param>
        private void SetGridColumWidth(DevExpress.XtraGrid.Views.Grid.GridView gridView1, string columnName, int width)
        {
            // ColumnByFieldName returns null for a field name with no column, so names missing
            // from a grid are skipped without error.
            GridColumn grColumn = gridView1.Columns.ColumnByFieldName(columnName);
            if (grColumn != null)
            {
                grColumn.Width = width;
            }
            else
            {
                // Falls back to the upper-case field name when the exact name has no column.
                grColumn = gridView1.Columns.ColumnByFieldName(columnName.ToUpper());
                if (grColumn != null) grColumn.Width = width;
            }
        }


        private void gridView1_DataSourceChanged(object sender, EventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView view = this.winGridView1.gridView1;
            // Widths are set only when the grid has both columns and rows, so binding an empty
            // list leaves the widths unchanged.
            if (view.Columns.Count > 0)
            {
                if (view.RowCount > 0)
                {
                    SetGridColumWidth(view, "AmountInDuty", 100);
                    SetGridColumWidth(view, "AmountNoDuty", 100);
                    SetGridColumWidth(view, "PriceInDuty", 60);
                    SetGridColumWidth(view, "PriceNoDuty", 80);
                    SetGridColumWidth(view, "ProductName", 150);
                    SetGridColumWidth(view, "ExtendField1", 150);
                    SetGridColumWidth(view, "ProductSku", 60);
                    SetGridColumWidth(view, "ExtendField4", 60);
                    SetGridColumWidth(view, "ProductUnit", 60);
                    SetGridColumWidth(view, "ProductNum", 100);
                    SetGridColumWidth(view, "DutyPercent", 40);
                    SetGridColumWidth(view, "DutyNum", 60);
                    SetGridColumWidth(view, "ExtendField3", 100);
                    SetGridColumWidth(view, "ExtendField5", 60);
                    SetGridColumWidth(view, "ProductName", 150);
                    SetGridColumWidth(view, "ProductCode", 100);
                    SetGridColumWidth(view, "ProductDutyCode", 120);
                    SetGridColumWidth(view, "SplitNum", 100);
                }
            }

        }
        private void gridView2_DataSourceChanged(object sender, EventArgs e)
        {
            // The preview grid is empty until the first successful split, so these widths first
            // take effect when splitShowDt is bound with rows.
            DevExpress.XtraGrid.Views.Grid.GridView view = this.winGridView2.gridView1;
            if (view.Columns.Count > 0)
            {
                if (view.RowCount > 0)
                {
                    SetGridColumWidth(view, "AmountInDuty", 100);
                    SetGridColumWidth(view, "AmountNoDuty", 100);
                    SetGridColumWidth(view, "PriceInDuty", 60);
                    SetGridColumWidth(view, "PriceNoDuty", 80);
                    SetGridColumWidth(view, "ProductName", 150);
                    SetGridColumWidth(view, "ExtendField1", 150);
                    SetGridColumWidth(view, "ProductSku", 60);
                    SetGridColumWidth(view, "ExtendField4", 60);
                    SetGridColumWidth(view, "ProductUnit", 60);
                    SetGridColumWidth(view, "ProductNum", 100);
                    SetGridColumWidth(view, "DutyPercent", 40);
                    SetGridColumWidth(view, "DutyNum", 60);
                    SetGridColumWidth(view, "ExtendField3", 100);
                    SetGridColumWidth(view, "ExtendField5", 60);
                    SetGridColumWidth(view, "ProductName", 150);
                    SetGridColumWidth(view, "ProductCode", 100);
                    SetGridColumWidth(view, "ProductDutyCode", 120);
                    SetGridColumWidth(view, "SplitNum", 100);
                }
            }

        }
        /// <summary>   
        /// 将父类对象的可读写属性复制到新的子类对象   
        /// </summary>   
        /// <typeparam name="TParent">父类类型</typeparam>   
        /// <typeparam name="TChild">子类类型</typeparam>   
        /// <param name="parent">父类对象</param>   
        /// <returns>TChild类型对象</returns>   
        public static TChild AutoCopy<TParent, TChild>(TParent parent) where TChild : TParent, new()
        {
            // Only the properties declared on or inherited by TParent are copied, so properties
            // that exist only on TChild keep their default values in the new object.
            TChild child = new TChild();
            var ParentType = typeof(TParent);
            // GetProperties returns the public instance properties. Each value is assigned as is,
            // so a reference-typed property ends up pointing at the same object in both parent and
            // child.
            var Properties = ParentType.GetProperties();
            foreach (var P in Properties)
            {
                // Properties that are read-only or write-only are skipped, since they cannot be
                // both read from the parent and written to the child.
                if (P.CanRead && P.CanWrite)
                {
                    P.SetValue(child, P.GetValue(parent, null), null);
                }
            }
            return child;
        }

        private void setWinGridView1ColumnsStatus()
        {
            // The view is made editable, and among the columns named here only SplitNum allows
            // edits. Columns not named keep whatever AllowEdit setting they already have.
            winGridView1.gridView1.OptionsBehavior.ReadOnly = false;
            winGridView1.gridView1.OptionsBehavior.Editable = true;
            this.winGridView1.GridView1.Columns["ProductCode"].OptionsColumn.AllowEdit = false;
            this.winGridView1.GridView1.Columns["ProductName"].OptionsColumn.AllowEdit = false;
            this.winGridView1.GridView1.Columns["ExtendField1"].OptionsColumn.AllowEdit = false;
            this.winGridView1.GridView1.Columns["ProductSku"].OptionsColumn.AllowEdit = false;
            this.winGridView1.GridView1.Columns["ProductNum"].OptionsColumn.AllowEdit = false;
            this.winGridView1.GridView1.Columns["SplitNum"].OptionsColumn.AllowEdit = true;
            //GridCondition            
            int RowCt = winGridView1.gridView1.RowCount;
            // Reads row 0, so at least one line must be bound before this runs.
            string mainnum = ((System.Object)winGridView1.gridView1.GetRowCellValue(0, "ProductNum")).ToString().Trim();
            DevExpress.XtraGrid.StyleFormatCondition condition2 = new DevExpress.XtraGrid.StyleFormatCondition(DevExpress.XtraGrid.FormatConditionEnum.GreaterOrEqual, winGridView1.gridView1.Columns["ProductNum"], null, mainnum != "0");
            // Colors used for cells that meet the style condition. The condition is added to the
            // view's FormatConditions, and this method is called once, on load.
            condition2.Appearance.BackColor = System.Drawing.Color.LightSkyBlue;
            condition2.Appearance.BackColor2 = System.Drawing.Color.LightCyan;
            this.winGridView1.gridView1.FormatConditions.Add(condition2);

        }
        private void setWinGridView2ColumnsStatus()
        {
            // Same setup for the preview grid, where GroupName is the only column named here that
            // allows edits.
            winGridView2.gridView1.OptionsBehavior.ReadOnly = false;
            winGridView2.gridView1.OptionsBehavior.Editable = true;
            this.winGridView2.GridView1.Columns["ProductCode"].OptionsColumn.AllowEdit = false;
            this.winGridView2.GridView1.Columns["ProductName"].OptionsColumn.AllowEdit = false;
            this.winGridView2.GridView1.Columns["ExtendField1"].OptionsColumn.AllowEdit = false;
            this.winGridView2.GridView1.Columns["ProductSku"].OptionsColumn.AllowEdit = false;
            this.winGridView2.GridView1.Columns["ProductNum"].OptionsColumn.AllowEdit = false;
            this.winGridView2.GridView1.Columns["GroupName"].OptionsColumn.AllowEdit = true;
        }

         /// <summary>  
         /// 对象序列化成List  
         /// </summary>  
        public static List<T> Clone<T>(object List)
        {
            // Round-tripping through JSON builds new element objects, so the returned list shares
            // no elements with the source. Only what Json.NET serializes and reads back is carried
            // over.
            string json = JsonConvert.SerializeObject(List);
            return JsonConvert.DeserializeObject<List<T>>(json);
        }

        private void winGridView1_Load(object sender, EventArgs e)
        {
            // The upper grid's edit check and display text are attached when its control loads,
            // separately from the form's Load handler.
            this.winGridView1.gridView1.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(gridView1_CellValueChanged);
            this.winGridView1.gridView1.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(gridView1_CustomColumnDisplayText);
        }

        private void gridView1_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {

            int RowCt = winGridView1.GridView1.RowCount;
            // This builds the same style condition as setWinGridView1ColumnsStatus, but from the
            // ProductNum of the row with handle 1. Each call adds one more condition to
            // FormatConditions.
            string mainnum = ((System.Object)winGridView1.GridView1.GetRowCellValue(1, "ProductNum")).ToString().Trim();
            DevExpress.XtraGrid.StyleFormatCondition condition2 = new DevExpress.XtraGrid.StyleFormatCondition(DevExpress.XtraGrid.FormatConditionEnum.GreaterOrEqual, winGridView1.GridView1.Columns["ProductNum"], null, mainnum != "0");
            condition2.Appearance.BackColor = System.Drawing.Color.LightSkyBlue;
            condition2.Appearance.BackColor2 = System.Drawing.Color.LightCyan;
            this.winGridView1.gridView1.FormatConditions.Add(condition2);

        }

        private void gridView1_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            // Only DisplayText changes, never the cell value, so summaries and BtnSplit still work
            // on the stored decimals. A null value leaves the grid's own default text.
            string fieldname = e.Column.FieldName;
            if (fieldname == "ProductNum")
            {
                if (e.Value != null)
                {
                    // "g0" drops trailing zeros from decimal values.
                    e.DisplayText = Convert.ToDecimal(e.Value.ToString()).ToString("g0");
                }
            }
            else if (fieldname == "PriceNoDuty")
            {
                if (e.Value != null)
                {
                    // ToDecimal here is a string extension from the referenced framework, while
                    // ProductNum above uses Convert.ToDecimal. Both feed the same "g0" formatting.
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "AmountNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "PriceInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "DutyNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "AmountInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "ExtendField5")
            {
                if (e.Value != null)//0=非赠品；1=赠品；2=票折；3=服务费
                {
                    // Only "1" shows as a gift. Every other value shows as non-gift.
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "赠品";
                    else e.DisplayText = "非赠品";
                }
            }
            else if (fieldname == "ExtendField7")
            {
                // Tax-free flag: the text "1" shows 免税, and any other value shows blank.
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "免税";
                    else e.DisplayText ="";
                }
            }
            else if (fieldname == "ExtendField9")
            {
                // Refined-oil flag: the text "1" shows 成品油, and any other value shows blank.
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "成品油";
                    else e.DisplayText = "";
                }
            }
        }
        private void gridView2_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            // Mirror of the upper grid's handler. A change to one mapping has to be repeated here
            // for the two grids to show the same text.
            string fieldname = e.Column.FieldName;
            if (fieldname == "ProductNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = Convert.ToDecimal(e.Value.ToString()).ToString("g0");
                }
            }
            else if (fieldname == "PriceNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "AmountNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "PriceInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "DutyNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "AmountInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = (e.Value.ToString()).ToDecimal().ToString("g0");
                }
            }
            else if (fieldname == "ExtendField5")
            {
                if (e.Value != null)//0=非赠品；1=赠品；2=票折；3=服务费
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "赠品";
                    else e.DisplayText = "非赠品";
                }
            }
            else if (fieldname == "ExtendField7")
            {
                if (e.Value != null)
                {
                     if (e.Value.ToString().Equals("1")) e.DisplayText = "免税";
                    else e.DisplayText ="";
                }
            }
            else if (fieldname == "ExtendField9")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "成品油";
                    else e.DisplayText = "";
                }
            }
        }
        /// <summary>
        /// 修改原始单商品信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="quant"></param>
        private void removeOldProductNum(string id, decimal quant)
        {
            // quant is the quantity that remains, not the quantity taken. For a line of 10 with 6
            // split off, the caller passes 4. Lines are matched on the line ID.
            List<SplitBillRelationInfo> spliteh = ShowDt.Where(o => o.ID == id).ToList();
            foreach (SplitBillRelationInfo modifyInfo in spliteh)
            {
                // The remaining line keeps its per-unit taxed amount, scaled to the quantity left.
                // For example, AmountInDuty 100 over ProductNum 10 with quant 4 gives 40.
                // ProductNum cannot be zero here, because the caller only passes a quant greater
                // than zero that is taken from a larger quantity.
                decimal ProductNum = modifyInfo.AmountInDuty / modifyInfo.ProductNum * quant;
                decimal AmountInDuty = modifyInfo.AmountInDuty - ProductNum;

                // Only the quantity and the amount fields change. PriceNoDuty and PriceInDuty keep
                // their values on the reduced line.
                modifyInfo.ProductNum = quant;
                // AmountInDuty has to be set before the tax lines below, because they read the new
                // value from the object.
                modifyInfo.AmountInDuty = ProductNum; //减去新拆分单据的金额

                // DutyPercent is a whole-number percent, so 13 becomes a rate of 0.13.
                decimal DutyPercentvalue = Convert.ToDecimal(modifyInfo.DutyPercent) / 100;
                decimal TempRateValue = 1M + DutyPercentvalue;
                // The tax is worked back from the taxed amount at the rate, to the cent, and the
                // untaxed amount is the rest. For example, 67.8 at DutyPercent 13 gives tax 7.8
                // and 60 without tax.
                modifyInfo.DutyNum = Math.Round(modifyInfo.AmountInDuty * DutyPercentvalue / TempRateValue, 2, MidpointRounding.AwayFromZero);
                // Taking the untaxed amount as the difference keeps AmountNoDuty + DutyNum exactly
                // equal to AmountInDuty after rounding.
                modifyInfo.AmountNoDuty = modifyInfo.AmountInDuty - modifyInfo.DutyNum;
            }
            List<SplitBillRelationInfo> modifydh = OldDt.Where(o => o.ID == id).ToList();
            foreach (SplitBillRelationInfo modifyInfo in modifydh)
            {
                // OldDt holds separate objects from ShowDt, so the same reduction must be applied
                // here as well. Otherwise the saved remainder bill would not match the grid.
                decimal ProductNum = modifyInfo.AmountInDuty / modifyInfo.ProductNum * quant;
                decimal AmountInDuty = modifyInfo.AmountInDuty - ProductNum;

                // Same formulas as above, applied to the remainder copies so that the preview and
                // the saved remainder bill carry the reduced figures.
                modifyInfo.ProductNum = quant;
                modifyInfo.AmountInDuty = ProductNum; //减去新拆分单据的金额

                decimal DutyPercentvalue = Convert.ToDecimal(modifyInfo.DutyPercent) / 100;
                decimal TempRateValue = 1M + DutyPercentvalue;
                modifyInfo.DutyNum = Math.Round(modifyInfo.AmountInDuty * DutyPercentvalue / TempRateValue, 2, MidpointRounding.AwayFromZero);
                modifyInfo.AmountNoDuty = modifyInfo.AmountInDuty - modifyInfo.DutyNum;
            }



        }
        /// <summary>
        /// 修改原始单
        /// </summary>
        /// <param name="id"></param>
        private void deleteOldProductNum(string id)
        {
            // The matches are collected with ToList before removal, because removing items from a
            // List while enumerating it throws InvalidOperationException.
            List<SplitBillRelationInfo> spliteh = ShowDt.Where(o => o.ID == id).ToList();
            foreach (SplitBillRelationInfo modifyInfo in spliteh)
            {

                ShowDt.Remove(modifyInfo);
            }

            // Removing the line from OldDt as well keeps it out of both the preview's remainder
            // group and the remainder bill saved in BtnOk_Click.
            List<SplitBillRelationInfo> modifydh = OldDt.Where(o => o.ID == id).ToList();
            foreach (SplitBillRelationInfo modifyInfo in modifydh)
            {

                OldDt.Remove(modifyInfo);
            }
        }

        /// <summary>
        /// Builds one preview group from every row with a non-zero SplitNum. Every group gets a new
        /// Guid and the next "单据N" name.
        /// </summary>
        private void BtnSplit_Click(object sender, EventArgs e)
        {
            Dictionary<string, int> dict = new Dictionary<string, int>();
            // One Guid per click, so every row split in this click lands in the same preview group
            // and later in the same new bill.
            Guid groupid = Guid.NewGuid();
            GroupID++;
            bool flag = false;
            List<SplitBillRelationInfo> TempDt = new List<SplitBillRelationInfo>();//临时表
            // ShowDt is empty once every line has been fully split off, and then there is nothing
            // left to split.
            if (ShowDt.Count == 0)
            {
                MessageDxUtil.ShowError("请输入数量继续预拆分!");
                return;
            }
            // Snapshot each displayed line before the original rows are reduced or removed. The
            // split rows are taken from these copies, then overwritten with the split quantity and
            // amounts.
            foreach (var item in ShowDt)
            {
                // Field-by-field snapshot. A property not listed here is left at its default on
                // the split row and on the bill line saved from it.
                SplitBillRelationInfo h = new SplitBillRelationInfo();
                h.GroupID = item.GroupID;
                h.GroupName = item.GroupName;
                h.SplitNum = item.SplitNum;
                h.ID = item.ID;
                h.BillID = item.BillID;
                h.PtypeId = item.PtypeId;
                h.ProductCode = item.ProductCode;
                h.ProductName = item.ProductName;
                h.ProductSku = item.ProductSku;
                h.ProductUnit = item.ProductUnit;
                h.ProductNum = item.ProductNum;
                h.PriceNoDuty = item.PriceNoDuty;
                h.AmountNoDuty = item.AmountNoDuty;
                h.PriceInDuty = item.PriceInDuty;
                h.DutyPercent = item.DutyPercent;
                h.DutyNum = item.DutyNum;
                h.AmountInDuty = item.AmountInDuty;
                h.ProductDutyCode = item.ProductDutyCode;
                h.ExtendField1 = item.ExtendField1;
                h.ExtendField2 = item.ExtendField2;
                h.ExtendField3 = item.ExtendField3;
                h.ExtendField4 = item.ExtendField4;  //  型号
                h.ExtendField5 = item.ExtendField5;  //  是否赠品
                h.ExtendField6 = item.ExtendField6;
                h.ExtendField7 = item.ExtendField7;
                h.ExtendField8 = item.ExtendField8;
                h.ExtendField9 = item.ExtendField9;
                h.ExtendField10 = item.ExtendField10;
                h.CreateTime = item.CreateTime;
                h.SortV = item.SortV;
                h.Data1 = item.Data1;
                h.Data2 = item.Data2;
                h.Data3 = item.Data3;
                h.CurrentLoginUserId = item.CurrentLoginUserId;
                TempDt.Add(h);
            }
            List<GarvoDex_BillRelationInfo> list = new List<GarvoDex_BillRelationInfo>();
            for (int i = 0; i < this.winGridView1.GridView1.RowCount; i++)
            {
                // The split quantity is read as display text. A blank or zero cell means the row
                // takes no part in this group.
                string splitnum = winGridView1.GridView1.GetRowCellDisplayText(i, "SplitNum");
                // The display text is converted, so the value is read as the grid shows it rather
                // than from the bound object.
                decimal splitNumber = Convert.ToDecimal(splitnum);
                if (!(string.IsNullOrEmpty(splitnum) || splitNumber == 0))
                {
                    // The line ID taken from the grid row is the key used to read the stored line
                    // and to match rows in ShowDt, OldDt and TempDt.
                    string id = winGridView1.GridView1.GetRowCellDisplayText(i, "ID");
                    // Quantity and prices come from the stored line, not the grid row. The amounts
                    // are therefore recomputed as quantity × unit price. Tax is the difference
                    // between the taxed and untaxed amounts.
                    GarvoDex_BillRelationInfo y = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(id);
                    y.SplitProductNum = Convert.ToDecimal(splitnum);
                    // Example: SplitProductNum 3, PriceNoDuty 10 and PriceInDuty 11.3 give
                    // AmountNoDuty 30, AmountInDuty 33.9 and DutyNum 3.9.
                    y.AmountNoDuty = y.SplitProductNum * y.PriceNoDuty;
                    y.AmountInDuty = y.SplitProductNum * y.PriceInDuty;
                    y.DutyNum = y.AmountInDuty - y.AmountNoDuty;
                    list.Add(y);
                }
            }
            // Rows are checked and applied one at a time, so a rejection returns at once, after
            // any rows before it in the list have already been applied.
            foreach (GarvoDex_BillRelationInfo info3 in list)
            {
                if (info3.SplitProductNum > info3.ProductNum)
                {
                    // Undo the increment made above, so a rejected attempt does not use up a group
                    // number.
                    GroupID--;
                    MessageDxUtil.ShowError("拆分数据不得大于商品数量。");
                    return;
                }
                else
                {
                    flag = true;
                    // A partial split shrinks the original line. A split of the whole quantity
                    // removes the line from both ShowDt and OldDt.
                    if (info3.ProductNum - info3.SplitProductNum > 0)//剩余商品数量
                    {
                        // The argument is the quantity left on the line. Splitting 6 from 10
                        // passes 4.
                        removeOldProductNum(info3.ID, info3.ProductNum - info3.SplitProductNum);
                    }
                    else if (info3.ProductNum - info3.SplitProductNum == 0)
                    {
                        deleteOldProductNum(info3.ID);
                    }

                    // The snapshot still exists even when deleteOldProductNum has just removed the
                    // line, so a whole-line split still yields a split row.
                    SplitBillRelationInfo splitinfo = TempDt.FirstOrDefault(o => o.ID == info3.ID);
                    if (splitinfo != null)
                    {
                        //修改商品数量参数
                        splitinfo.ProductNum = info3.SplitProductNum;
                        splitinfo.AmountInDuty = info3.AmountInDuty;
                        splitinfo.AmountNoDuty = info3.AmountNoDuty;
                        splitinfo.DutyNum = info3.DutyNum;
                        splitinfo.GroupName = "单据" + GroupID.ToString();
                        splitinfo.GroupID = groupid;
                        splitDt.Add(splitinfo);
                    }
                }
            }
            // The grids are rebuilt only when at least one row was split. The preview shows every
            // group made so far, followed by the remaining original lines.
            if (flag)
            {
                // The OldDt rows still carry GroupName "原单据", so in the preview they form their
                // own group after the split groups.
                splitShowDt.Clear();
                splitShowDt.AddRange(splitDt);
                splitShowDt.AddRange(OldDt);
                // BindOld runs after the rows are moved and resets SplitNum, so the upper grid
                // shows the reduced lines with empty split cells.
                BindSplit();
                BindOld();
            }
        }

        /// <summary>
        /// Preview grid: rows are grouped by GroupName, with a count and a taxed-amount total in
        /// each group footer.
        /// </summary>
        private void BindSplit()
        {
            winGridView2.BestFitColumnWith = false;
            // GroupName is listed first because the view is grouped on it below.
            this.winGridView2.DisplayColumns = "GroupName,ProductCode,ProductName,ExtendField1,ProductSku,ProductNum,ProductUnit,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode";
            winGridView2.ColumnNameAlias = this.GetColumnNameAlias();
            winGridView2.DataSource = null;
            // Cleared and reassigned as in BindOld, so the grid picks up the rebuilt contents of
            // the same splitShowDt list.
            winGridView2.DataSource = this.splitShowDt;
            DevExpress.XtraGrid.GridGroupSummaryItem item = new GridGroupSummaryItem();
            item.FieldName = "GroupName";
            // Count of rows in each group, taken on the GroupName field.
            item.SummaryType = DevExpress.Data.SummaryItemType.Count;
            winGridView2.gridView1.GroupSummary.Add(item);
            DevExpress.XtraGrid.GridGroupSummaryItem groupSummaryAmountNoDuty = new GridGroupSummaryItem();
            groupSummaryAmountNoDuty.FieldName = "AmountInDuty";
            groupSummaryAmountNoDuty.SummaryType = DevExpress.Data.SummaryItemType.Sum;
            // C2 uses the current culture's currency format. A group holding 33.9 and 11.3 shows a
            // total of 45.2 with two decimals.
            groupSummaryAmountNoDuty.DisplayFormat = "单据总金额：{0:C2}";
            // The group total is placed in the footer under the ProductDutyCode column.
            groupSummaryAmountNoDuty.ShowInGroupColumnFooter = winGridView2.gridView1.Columns["ProductDutyCode"];
            winGridView2.gridView1.GroupSummary.Add(groupSummaryAmountNoDuty);
            // "{1}" shows only the group value, without the column caption.
            winGridView2.gridView1.GroupFormat = "{1}";//GroupName列的格式
            //按组名分组
            if (winGridView2.gridView1.Columns["GroupName"] != null)
            {
                // GroupIndex 0 makes GroupName the only grouping level. The null check covers a
                // grid with no GroupName column.
                winGridView2.gridView1.Columns["GroupName"].GroupIndex = 0;
            }
            // Groups are expanded so that every row is visible after each rebind.
            winGridView2.gridView1.ExpandAllGroups();
        }
        /// <summary>
        /// SplitNum is cleared on every rebind, so quantities already applied are not offered again
        /// for the next group.
        /// </summary>
        private void BindOld()
        {
            foreach (SplitBillRelationInfo item in ShowDt)
            {
                item.SplitNum = 0;
            }
            // SplitNum is the last column, and setWinGridView1ColumnsStatus leaves it as the one
            // editable column among those it sets.
            winGridView1.DisplayColumns =
                "ProductCode,ProductName,ExtendField1,ProductSku,ProductNum,ProductUnit,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,SplitNum";
            winGridView1.ColumnNameAlias = this.GetColumnNameAlias();
            // Clearing the source first makes the grid rebind even when the same list instance is
            // assigned again.
            winGridView1.DataSource = null;
            winGridView1.DataSource = this.ShowDt;
            // The footer is built after binding because the tax total below is read from the rows
            // now in the grid.
            CreateOldSummary();
        }
        /// <summary>
        /// 创建单据合计值
        /// </summary>
        private void CreateOldSummary()
        {
            DevExpress.XtraGrid.Views.Grid.GridView view = this.winGridView1.gridView1;
            if (view != null && view.Columns.Count > 0)
            {
                // Clears earlier group summaries before the footer is set up again.
                view.GroupSummary.Clear();
                // Column summaries are cleared first, so the repeated calls after each split do
                // not stack footer items.
                foreach (GridColumn c in view.Columns) c.Summary.Clear();
                decimal n = 0.00M;
                //逐行税额四舍五入保留两位小数后求和
                for (int i = 0; i < view.RowCount; i++)
                {
                    // Each row's tax is rounded to 2 places, away from zero, before summing. For
                    // example, two rows of 0.125 give 0.13 + 0.13 = 0.26 rather than 0.25.
                    n += Math.Round(Convert.ToDecimal(view.GetRowCellValue(i, "DutyNum")), 2, MidpointRounding.AwayFromZero);
                }
                view.OptionsView.ColumnAutoWidth = false;
                view.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
                view.OptionsView.ShowFooter = true;
                view.OptionsView.ShowGroupedColumns = true;
                view.OptionsView.ShowGroupPanel = false;
                //ProductCode
                DevExpress.XtraGrid.Columns.GridColumn colProductCod2 = view.Columns["ProductCode"];
                // The display text has no {0} placeholder, so this footer shows only the label
                // "合计：" and not the count.
                colProductCod2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {                  
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "ProductCode", "合计：")});
                //ProductNum
                DevExpress.XtraGrid.Columns.GridColumn colProductNum = view.Columns["ProductNum"];
                // N4 shows the summed quantity with four decimals.
                colProductNum.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
               new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ProductNum", "{0:N4}")});
                colProductNum.GetBestWidth();
                //AmountNoDuty
                DevExpress.XtraGrid.Columns.GridColumn colAmountNoDuty = view.Columns["AmountNoDuty"];
                colAmountNoDuty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
               new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountNoDuty", "{0:C2}")});
                colAmountNoDuty.GetBestWidth();//根据合计自动调整列宽
                //AmountInDuty
                DevExpress.XtraGrid.Columns.GridColumn colAmountInDuty = view.Columns["AmountInDuty"];
                colAmountInDuty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
               new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountInDuty", "{0:C2}")});
                colAmountInDuty.GetBestWidth();//根据合计自动调整列宽
                //DutyNum
                DevExpress.XtraGrid.Columns.GridColumn colDutyNum = view.Columns["DutyNum"];
                colDutyNum.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                 new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "DutyNum", string.Format("{0:N2}",n))});
                colDutyNum.GetBestWidth();//根据合计自动调整列宽
            }
        }
        /// <summary>
        /// 创建拆分单合计值
        /// </summary>
        private void CreateSplitSummary()
        {
            // Same footer layout as CreateOldSummary, built over the rows of the preview grid.
            DevExpress.XtraGrid.Views.Grid.GridView view = this.winGridView2.gridView1;
            if (view != null && view.Columns.Count > 0)
            {
                view.GroupSummary.Clear();
                foreach (GridColumn c in view.Columns) c.Summary.Clear();
                decimal n = 0.00M;
                //逐行税额四舍五入保留两位小数后求和
                for (int i = 0; i < view.RowCount; i++)
                {
                    n += Math.Round(Convert.ToDecimal(view.GetRowCellValue(i, "DutyNum")), 2, MidpointRounding.AwayFromZero);
                }
                view.OptionsView.ColumnAutoWidth = false;
                view.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
                view.OptionsView.ShowFooter = true;
                view.OptionsView.ShowGroupedColumns = true;
                view.OptionsView.ShowGroupPanel = false;
                //ProductCode
                DevExpress.XtraGrid.Columns.GridColumn colProductCod2 = view.Columns["ProductCode"];
                colProductCod2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {                  
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "ProductCode", "合计：")});
                //ProductNum
                DevExpress.XtraGrid.Columns.GridColumn colProductNum = view.Columns["ProductNum"];
                colProductNum.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
               new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ProductNum", "{0:N4}")});
                colProductNum.GetBestWidth();
                //AmountNoDuty
                DevExpress.XtraGrid.Columns.GridColumn colAmountNoDuty = view.Columns["AmountNoDuty"];
                colAmountNoDuty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
               new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountNoDuty", "{0:C2}")});
                colAmountNoDuty.GetBestWidth();//根据合计自动调整列宽
                //AmountInDuty
                DevExpress.XtraGrid.Columns.GridColumn colAmountInDuty = view.Columns["AmountInDuty"];
                colAmountInDuty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
               new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountInDuty", "{0:C2}")});
                colAmountInDuty.GetBestWidth();//根据合计自动调整列宽
                //DutyNum
                DevExpress.XtraGrid.Columns.GridColumn colDutyNum = view.Columns["DutyNum"];
                colDutyNum.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                 new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "DutyNum", string.Format("{0:N2}",n))});
                colDutyNum.GetBestWidth();//根据合计自动调整列宽
            }
        }

        /// <summary>
        /// Commits the preview. Each preview group becomes a new bill. The remaining lines in OldDt
        /// become one more bill. The original is marked with Status 100 only after all of these
        /// inserts. Nothing is saved unless BtnSplit has added at least one row to splitDt.
        /// </summary>
        private void BtnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // The original header is read first. Its fields are copied into every new bill,
                // and its SaleNo becomes the suffix of every new SaleNo.
                GarvoDex_BillInfo o = BLLFactory<GarvoDex_Bill>.Instance.FindByID(this.headID);
                if (splitDt.Count == 0)
                {
                    MessageDxUtil.ShowError("请先进行数量拆分后再进行单据拆分!");
                    return;
                }
                List<GarvoDex_BillRelationInfo> list = new List<GarvoDex_BillRelationInfo>();
                int Numbr = 0;
                string numbr = "";
                #region 制造拆分单据
                //制造拆分单据
                List<IGrouping<Guid, SplitBillRelationInfo>> groupByCustomers = splitDt.GroupBy(g => g.GroupID).ToList();
                foreach (var item in groupByCustomers)
                {
                    List<SplitBillRelationInfo> tempList = item.ToList();
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        // The split rows derive from GarvoDex_BillRelationInfo, so they are added
                        // and later inserted as they are.
                        list.Add(tempList[i]);
                    }
                    Numbr++;
                    // Bill numbers are padded to two digits. With two groups, the bills get SaleNo
                    // C01-x and C02-x, and the remainder bill continues the count as C03-x.
                    if (Numbr < 10) numbr = "0" + Numbr.ToString();
                    else numbr = Numbr.ToString();
                    //插入一条待拆分主表数据
                    GarvoDex_BillInfo m = new GarvoDex_BillInfo();
                    // Each new bill gets a fresh key, and its lines are pointed at that key below.
                    m.ID = this.GenerateId();  //原主表信息加载进来之后这个主键要重新标期
                    m.SaleNo = "C" + numbr.ToString() + "-" + o.SaleNo;
                    // Status is copied from the header as it was read above, before the original
                    // is set to 100.
                    m.Status = o.Status;
                    m.Type = o.Type;
                    m.BtypeId = o.BtypeId;
                    m.CustomerName = o.CustomerName;
                    m.CustomerDutyNo = o.CustomerDutyNo;
                    m.CustomerInfo = o.CustomerInfo;
                    m.CustomerTelephone = o.CustomerTelephone;
                    m.CustomerBankName = o.CustomerBankName;
                    m.CustomerBank = o.CustomerBank;
                    m.Payee = o.Payee;
                    m.Reviewer = o.Reviewer;
                    m.ExtendField1 = o.ExtendField1;
                    m.CreateTime = DateTime.Now;
                    m.ExtendField9 = o.ExtendField9;
                    m.ExtendField10 = o.ExtendField10;
                    //处理主表单内商品数量和商品总金额                    
                    decimal TotalNum = 0.00M;
                    decimal AmountInDuty = 0.00M;
                    // The list holds only the current group's rows, because it is cleared after
                    // each bill. TotalNum and AmountInDuty are therefore per bill.
                    foreach (GarvoDex_BillRelationInfo info in list)
                    {
                        TotalNum += info.ProductNum;
                        AmountInDuty += info.AmountInDuty;
                        // Each saved line gets a new ID and points at the new bill's ID. The
                        // original line IDs are left to the original bill.
                        info.ID = this.GenerateId();
                        info.BillID = m.ID;
                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(info);
                    }
                    // Totals are stored as text using decimal.ToString, which follows the current
                    // culture's number format.
                    m.ExtendField2 = TotalNum.ToString();
                    m.ExtendField3 = AmountInDuty.ToString();
                    // "C," followed by the original ID links every new bill back to the bill it
                    // came from.
                    m.ExtendField4 = "C," + this.headID;
                    m.ExtendField5 = o.ExtendField5; //导入开票方式
                    m.ExtendField14 = Portal.gc.UserName;
                    // The header is inserted after its lines, with the totals gathered while those
                    // lines were inserted.
                    BLLFactory<GarvoDex_Bill>.Instance.Insert(m);
                    list.Clear();
                }
                #endregion

                #region 制造原单据副本
                //制造原单据
                Numbr++;
                if (Numbr < 10) numbr = "0" + Numbr.ToString();
                else numbr = Numbr.ToString();
                GarvoDex_BillInfo old = new GarvoDex_BillInfo();
                old.ID = this.GenerateId();
                old.SaleNo = "C" + numbr.ToString() + "-" + o.SaleNo;
                old.Status = o.Status;
                old.Type = o.Type;
                old.BtypeId = o.BtypeId;
                old.CustomerName = o.CustomerName;
                old.CustomerDutyNo = o.CustomerDutyNo;
                old.CustomerInfo = o.CustomerInfo;
                old.CustomerTelephone = o.CustomerTelephone;
                old.CustomerBankName = o.CustomerBankName;
                old.CustomerBank = o.CustomerBank;
                old.Payee = o.Payee;
                old.Reviewer = o.Reviewer;
                old.ExtendField1 = o.ExtendField1;
                old.CreateTime = DateTime.Now;
                old.ExtendField9 = o.ExtendField9;
                old.ExtendField10 = o.ExtendField10;
                //处理主表单内商品数量和商品总金额                
                decimal totalnum = 0.00M;
                decimal amountinduty = 0.00M;
                // Lines left unsplit, including those reduced in quantity, are saved under one
                // more bill numbered after the last group.
                foreach (GarvoDex_BillRelationInfo info in OldDt)
                {
                    totalnum += info.ProductNum;
                    amountinduty += info.AmountInDuty;
                    // As with the group lines, the remainder rows get new keys and point at the
                    // remainder bill.
                    info.ID = this.GenerateId();
                    info.BillID = old.ID;
                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(info);
                }
                old.ExtendField2 = totalnum.ToString();
                old.ExtendField3 = amountinduty.ToString();
                old.ExtendField4 = "C," + this.headID;
                old.ExtendField5 = o.ExtendField5; //导入开票方式
                old.ExtendField14 = Portal.gc.UserName;
                BLLFactory<GarvoDex_Bill>.Instance.Insert(old);
                #endregion
                //将原单据状态修改为废弃状态
                string sql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (this.headID ?? "").Replace("'", "''"));
                // This update runs only after every insert above has returned. If any insert
                // throws, control goes to the catch and the original keeps its status.
                BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                // Reports success to the caller only on this path; failures stay in the catch
                // below.
                DialogResult = DialogResult.OK;

            }
            catch (Exception ex)
            {
                // The exception text is appended to a fixed failure message.
                MessageDxUtil.ShowError("拆分单据失败。" + ex.Message);
            }

        }

        /// <summary>
        /// The 16 GUID bytes, each plus one, are multiplied into a long that wraps silently in the
        /// default unchecked context. The current ticks are subtracted, and the result is formatted
        /// as hex.
        /// </summary>
        private string GenerateId()
        {
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
                i *= ((int)b + 1);
            // "{0:x}" prints a long as hexadecimal, and a negative result prints as its 16-digit
            // two's-complement form.
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        //列名格式
        public Dictionary<string, string> GetColumnNameAlias()
        {
            // Captions shared by both grids. Dictionary.Add throws on a repeated key, so each
            // field name can appear only once.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("GroupName", "组名");
            dict.Add("GroupID", "组ID");
            dict.Add("ProductCode", "商品编码");
            dict.Add("ProductName", "商品开票名称");
            dict.Add("ExtendField1", "商品全名");
            dict.Add("ProductSku", "规  格");
            dict.Add("ProductNum", "商品数量");
            dict.Add("SplitNum", "拆分数量");
            dict.Add("ProductUnit", "计量单位");
            dict.Add("PriceNoDuty", "不含税单价");
            dict.Add("AmountNoDuty", "不含税金额");
            dict.Add("PriceInDuty", "含税单价");
            dict.Add("AmountInDuty", "含税金额");
            dict.Add("DutyPercent", "税率");
            dict.Add("DutyNum", "税额");
            dict.Add("ProductDutyCode", "税收编码");
            dict.Add("ExtendField2", "扩展字段");
            dict.Add("ExtendField3", "税收编码名称");
            dict.Add("ExtendField4", "型  号");
            dict.Add("ExtendField5", "是否赠品");
            dict.Add("ExtendField6", "分类ID");
            dict.Add("ExtendField7", "是否免税");
            dict.Add("ExtendField8", "拷屏编号");
            dict.Add("ExtendField9", "成品油");
            dict.Add("ExtendField10", "扩展字段");
            return dict;

        }



        /// <summary>
        /// Holds paired text and decimal values for a split quantity, a line ID, a quantity and a
        /// taxed amount.
        /// </summary>
        public class splitC
        {
            public string splitNumStr { get; set; }
            public decimal split { get; set; }
            public string idstr { get; set; }
            public string numstr { get; set; }
            public decimal AmountInDuty { get; set; }
            public decimal num { get; set; }
        }

        private delegate T Factory<T>();
    }
}
