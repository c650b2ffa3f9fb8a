/*
 * Shows the bills whose Status is 1 in the upper grid and the lines of the focused bill in the
 * lower grid, and acts on the checked or selected bills from the toolbar. The actions are refresh,
 * search, merge, split, setting Status back to 0, and export to XML files. Every query goes
 * through BLLFactory, filtered by where-clause strings built here. Column widths of both grids are
 * saved to XML files under the config folder whenever a width changes, and are read back when the
 * grid's data source changes. The three folder fields are filled by doExportBill just before
 * exportToXml reads them, so an export has to start from doExportBill.
 */
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill02 : BaseDock
    {
        /// <summary>
        /// Folder for ordinary invoices and for any bill type not matched in exportToXml. It is
        /// copied from ImportFolder on each export run.
        /// </summary>
        private string folder;
        /// <summary>
        /// Folder for the two special invoice types ("增值税发票" and "专用发票"). It is filled from
        /// ImportFolder2 in doExportBill.
        /// </summary>
        private string folder2;
        /// <summary>
        /// Folder for electronic invoices ("电子发票"). It is filled from ImportFolder3 in
        /// doExportBill.
        /// </summary>
        private string folder3;
        /// <summary>
        /// Builds the designer controls, then hooks the grid events this form depends on. Focus
        /// changes in the upper grid drive the lower grid. Width changes and data-source changes
        /// drive the saved-layout files.
        /// </summary>
        public FrmBill02()
        {
            InitializeComponent();
            // With a 1000 ms interval and a Tick handler that turns the timer off, the timer fires
            // once and does nothing else.
            timer1.Enabled = true;
            timer1.Interval = 1000;
            // Replaces the designer's SplitterPosition of 204 with 1000, giving the first panel
            // (the upper grid) most of the vertical space.
            splitContainerControl1.SplitterPosition = 1000;
            // Turns on the check column. GetCheckedRows reads it in the merge, split, reverse and
            // export actions, and setWinGridView1ColumnsStatus pins it to the left.
            winGridView1.ShowCheckBox = true;
            winGridView1.BestFitColumnWith = false;
            // Each new data source re-applies the saved column widths from
            // FrmBill02_GarvoDex_Bill.xml.
            winGridView1.gridView1.DataSourceChanged += new EventHandler(gridView1_DataSourceChanged);
            // Moving the focus to another bill reloads that bill's lines into the lower grid.
            winGridView1.gridView1.FocusedRowChanged += new FocusedRowChangedEventHandler(gridView1_FocusedRowChanged);
            winGridView1.gridView1.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(gridView1_CustomColumnDisplayText);
            winGridView1.OnEditSelected += new EventHandler(winGridViewPager1_OnEditSelected);
            // Every width change, even by one pixel, rewrites the whole width file for the upper
            // grid.
            winGridView1.gridView1.ColumnWidthChanged += new ColumnEventHandler(gridView1_ColumnWidthChanged);

            // The lower grid gets the same hooks as the upper grid, but its widths go to a
            // separate file, FrmBill02_GarvoDex_BillRelation.xml.
            winGridView2.BestFitColumnWith = false;
            winGridView2.gridView1.DataSourceChanged += new EventHandler(gridView2_DataSourceChanged);
            winGridView2.gridView1.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(gridView2_CustomColumnDisplayText);
            winGridView2.gridView1.RowCellStyle += new RowCellStyleEventHandler(gridView2_RowCellStyle);
            winGridView2.OnEditSelected += new EventHandler(winGridViewPager2_OnEditSelected);
            winGridView2.gridView1.ColumnWidthChanged += new ColumnEventHandler(gridView2_ColumnWidthChanged);
        }

        /// <summary>
        /// Saves the lower grid's layout as soon as the user drags a column edge.
        /// </summary>
        private void gridView2_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
            SaveDataGridView2Style();
        }

        /// <summary>
        /// Writes the widths of the lower grid's visible columns to a two-column XML table
        /// (ColName, ColWidth). Only field names listed in the switch are kept, so a visible column
        /// outside that list is never saved. gridView2_DataSourceChanged reads the file back,
        /// looking columns up by these field names.
        /// </summary>
        private void SaveDataGridView2Style()
        {
            try
            {
                // The config folder under the startup path must already exist. DataTable.WriteXml
                // creates the file but not the folder.
                string filepath = System.Windows.Forms.Application.StartupPath + "\\" + "\\config\\";
                string fileurl = filepath + "FrmBill02_GarvoDex_BillRelation.xml";
                DataTable dt = new DataTable();
                // gridView2_DataSourceChanged sets the same table name before ReadXml, so the
                // saved rows load back into a matching table.
                dt.TableName = "FrmBill02_GarvoDex_BillRelation";  //表名
                dt.Columns.Add("ColName");
                dt.Columns.Add("ColWidth");
                // Seventeen slots, one for each field name in the switch. n moves past a slot only
                // when it is filled, so filled entries sit at the front and any unused slots stay
                // null.
                string[] strArray = new string[17];
                int n = 0;
                foreach (GridColumn gc in winGridView2.gridView1.Columns)
                {
                    if (gc.Visible)
                    {
                        var gg = "";
                        // Works as an allow-list. The label put in gg is never stored; it only
                        // marks the field as one to save. ExtendField5, which BindDetail displays,
                        // has no case here, so its width is not saved.
                        switch (gc.FieldName)
                        {
                            case "ProductCode":
                                gg = "商品编码";
                                break;
                            case "ProductName":
                                gg = "商品开票名称";
                                break;
                            case "ExtendField1":
                                gg = "商品全名";
                                break;
                            case "ProductSku":
                                gg = "规  格";
                                break;
                            case "ExtendField4":
                                gg = "型  号";
                                break;
                            case "ProductUnit":
                                gg = "计量单位";
                                break;
                            case "ProductNum":
                                gg = "商品数量";
                                break;
                            case "PriceNoDuty":
                                gg = "不含税单价";
                                break;
                            case "AmountNoDuty":
                                gg = "不含税金额";
                                break;
                            case "PriceInDuty":
                                gg = "含税单价";
                                break;
                            case "DutyPercent":
                                gg = "税率";
                                break;
                            case "DutyNum":
                                gg = "税额";
                                break;
                            case "AmountInDuty":
                                gg = "含税金额";
                                break;
                            case "ProductDutyCode":
                                gg = "税收编码";
                                break;
                            case "ExtendField3":
                                gg = "税收编码名称";
                                break;
                            case "ExtendField7":
                                gg = "是否免税";
                                break;
                            case "ExtendField8":
                                gg = "是否成品油";
                                break;
                            // Any other field leaves gg empty and is skipped below.
                            default:break;
                        }
                        if (!string.IsNullOrEmpty(gg))
                        {
                            // Stores one entry as field name and width joined by a bar, for
                            // example "ProductCode|120".
                            strArray[n] = gc.FieldName + "|" + gc.Width.ToString();
                            n++;
                        }
                    }
                }
                int length = strArray.Length;
                // Walks all 17 slots, including the null ones at the end.
                for (int i = 0; i < length; i++)
                {
                    string[] columnSetting = new string[2];
                    try
                    {
                        DataRow dr = dt.NewRow();  //为表创建一个行对像
                        // A null slot makes the string Split throw. The empty catch then skips it,
                        // so only filled slots become rows. For example, 12 saved columns give 12
                        // rows, and 5 slots are passed over.
                        columnSetting = ((string)strArray.GetValue(i)).Split(new char[] { '|' });
                        dr["ColName"] = columnSetting[0];
                        dr["ColWidth"] = columnSetting[1];
                        dt.Rows.Add(dr);
                        // Marks the new row as unchanged. WriteXml writes the rows either way.
                        dt.AcceptChanges();
                    }
                    catch
                    {
                    }
                }
                // Overwrites any earlier file, so the file always holds the latest full layout and
                // never a merge with older entries.
                dt.WriteXml(fileurl);  //存放路径
            }
            catch (Exception ex)
            {
                // The exception goes back to the caller. When the caller is the width-changed
                // handler, nothing there catches it.
                throw ex;
            }
        }

        /// <summary>
        /// Nothing is bound at load. The grids fill when BindMDData is called or when a toolbar
        /// action runs.
        /// </summary>
        private void FrmBill02_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The bill list is bound before the lines, because BindDetail reads the ID of whichever
        /// row of the upper grid has focus after BindData.
        /// </summary>
        public void BindMDData()
        {
            BindData();
            BindDetail();
        }

        /// <summary>
        /// Does the same as SaveDataGridView2Style for the upper grid. It uses 18 slots to match
        /// the 18 field names in its switch and writes FrmBill02_GarvoDex_Bill.xml, which
        /// gridView1_DataSourceChanged reads.
        /// </summary>
        private void SaveDataGridViewStyle()
        {
            try
            {
                string filepath = System.Windows.Forms.Application.StartupPath + "\\" + "\\config\\";
                string fileurl = filepath + "FrmBill02_GarvoDex_Bill.xml";
                DataTable dt = new DataTable();
                dt.TableName = "FrmBill02_GarvoDex_Bill";  //表名
                dt.Columns.Add("ColName");
                dt.Columns.Add("ColWidth");
                // Eighteen slots match the eighteen cases below. Unused trailing slots stay null
                // and are skipped by the empty catch further down.
                string[] strArray = new string[18];
                int n = 0;
                foreach (GridColumn gc in winGridView1.gridView1.Columns)
                {
                    if (gc.Visible)
                    {
                        var gg = "";
                        // This switch has no default case, but an unlisted field still leaves gg
                        // empty, so its width is not saved.
                        switch (gc.FieldName)
                        {
                            case "ID":
                                gg = "ID";
                                break;
                            case "Status":
                                gg = "发票状态";
                                break;
                            case "SaleNo":
                                gg = "单据编号";
                                break;
                            case "Type":
                                gg = "发票类型";
                                break;
                            case "CustomerName":
                                gg = "单位开票名称";
                                break;
                            case "CustomerDutyNo":
                                gg = "税  号";
                                break;
                            case "CustomerBank":
                                gg = "银行账号";
                                break;
                            case "CustomerInfo":
                                gg = "地址电话";
                                break;
                            case "Payee":
                                gg = "收款人";
                                break;
                            case "Reviewer":
                                gg = "复核人";
                                break;
                            case "ExtendField2":
                                gg = "商品数量";
                                break;
                            case "ExtendField3":
                                gg = "发票金额";
                                break;
                            case "ExtendField5":
                                gg = "发票备注";
                                break;
                            case "ExtendField9":
                                gg = "分支机构";
                                break;
                            case "ExtendField6":
                                gg = "开票号码";
                                break;
                            case "ExtendField7":
                                gg = "开票代码";
                                break;
                            case "ExtendField8":
                                gg = "开票时间";
                                break;
                            case "ExtendField11":
                                gg = "导出时间";
                                break;
                        }
                        if (!string.IsNullOrEmpty(gg))
                        {
                            // A saved entry looks like "SaleNo|150". The bar separates the name
                            // from the width when the entry is split again below.
                            strArray[n] = gc.FieldName + "|" + gc.Width.ToString();
                            n++;
                        }
                    }
                }
                int length = strArray.Length;
                for (int i = 0; i < length; i++)
                {
                    string[] columnSetting = new string[2];
                    try
                    {
                        DataRow dr = dt.NewRow();  //为表创建一个行对像
                        // A null slot throws here and is silently skipped, the same as in the
                        // lower-grid version.
                        columnSetting = ((string)strArray.GetValue(i)).Split(new char[] { '|' });
                        dr["ColName"] = columnSetting[0];
                        dr["ColWidth"] = columnSetting[1];
                        dt.Rows.Add(dr);
                        dt.AcceptChanges();
                    }
                    catch
                    {
                    }
                }
                // Replaces the whole width file for the upper grid.
                dt.WriteXml(fileurl);  //存放路径
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the upper grid's layout after each column resize.
        /// </summary>
        private void gridView1_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
            SaveDataGridViewStyle();
        }

        /// <summary>
        /// Locks most displayed bill columns against in-grid editing and pins the check column to
        /// the left. ExtendField2 and ExtendField3 are displayed but are not locked here. The
        /// column lookups need the columns created by binding, so this runs after DataSource is
        /// set, both in BindData and in the search action.
        /// </summary>
        private void setWinGridView1ColumnsStatus()
        {
            this.winGridView1.gridView1.Columns["Status"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["SaleNo"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["Type"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerName"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerDutyNo"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerInfo"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerBank"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["Payee"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["Reviewer"].OptionsColumn.AllowEdit = false;
            // Keeps the check column enabled in the constructor visible when the grid scrolls
            // sideways.
            this.winGridView1.gridView1.Columns["CheckMarkSelection"].Fixed = FixedStyle.Left;
            this.winGridView1.gridView1.Columns["ExtendField5"].OptionsColumn.AllowEdit = false;//发票备注
            this.winGridView1.gridView1.Columns["ExtendField11"].OptionsColumn.AllowEdit = false;//导出时间
        }

        /// <summary>
        /// Reloads the bill list. DisplayColumns and the alias map are set before DataSource so the
        /// grid builds with the chosen columns and headers. When the list is empty, the lower grid
        /// is cleared as well. Otherwise the lower grid is left as it is; BindMDData or the
        /// focus-change handler refreshes it. Any exception is shown in a message box and not
        /// passed on.
        /// </summary>
        private void BindData()
        {
            try
            {
                var displayColumn = "Status,SaleNo,Type,CustomerName,CustomerDutyNo,CustomerInfo,CustomerBank,ExtendField2,ExtendField3,ExtendField5,Payee,Reviewer,ExtendField11";
                this.winGridView1.DisplayColumns = displayColumn;
                this.winGridView1.ColumnNameAlias = BLLFactory<GarvoDex_Bill>.Instance.GetColumnNameAlias();
                // A where-clause fragment passed to Find. Only bills with Status 1 are listed, so
                // bills moved to 0, 2 or 100 by the toolbar actions drop out on the next rebind.
                string where = " Status=1 ";
                List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.Find(where);
                this.winGridView1.DataSource = list;
                this.winGridView1.PrintTitle = Portal.gc.gAppUnit + " -- " + "已审核发票列表";
                // Clears the lower grid so that lines of a bill that is no longer listed do not
                // stay on screen.
                if (list.Count == 0) this.winGridView2.DataSource = null;
                setWinGridView1ColumnsStatus();

                // Rebuilds the footer totals for the rows just bound.
                CreateHeadSummary();
            }
            catch (Exception ex)
            {
                MessageDxUtil.ShowError("系统错误：" + ex.Message + "\r\n请检查系统配置是否正确。");
            }
        }

        /// <summary>
        /// Opens the bill edit form for the focused row. The form is given the IDs of all rows in
        /// the view, in view order. The list is rebound both from OnDataSaved and after an OK
        /// result, so a save followed by OK rebinds twice.
        /// </summary>
        private void winGridViewPager1_OnEditSelected(object sender, EventArgs e)
        {
            // Display text of the ID cell. It is empty when no row has focus, and then no form is
            // opened.
            string m_Key = this.winGridView1.gridView1.GetFocusedRowCellDisplayText("ID");
            List<string> idList = new List<string>();
            // RowCount is the number of rows in the view, so rows hidden by a grid filter are not
            // in idList.
            for (int i = 0; i < this.winGridView1.gridView1.RowCount; i++)
            {
                string id = this.winGridView1.GridView1.GetRowCellDisplayText(i, "ID");
                idList.Add(id);
            }
            if (!string.IsNullOrEmpty(m_Key))
            {
                FrmEditGarvoDex_Bill frm = new FrmEditGarvoDex_Bill();
                frm.ID = m_Key;
                frm.IDList = idList;
                frm.OnDataSaved += dlg_OnDataSaved;
                if (DialogResult.OK == frm.ShowDialog())
                {
                    BindData();
                }
            }
        }

        /// <summary>
        /// Called by the edit form each time it saves, so the list shows changes even before the
        /// dialog closes.
        /// </summary>
        private void dlg_OnDataSaved(object sender, EventArgs e)
        {
            BindData();
        }

        /// <summary>
        /// Opens the line edit form for the focused line, with the IDs of all lines currently
        /// shown. Only the lower grid is rebound afterwards. The upper grid keeps its rows and
        /// totals until it is refreshed.
        /// </summary>
        private void winGridViewPager2_OnEditSelected(object sender, EventArgs e)
        {
            string m_Key = this.winGridView2.gridView1.GetFocusedRowCellDisplayText("ID");
            List<string> idList = new List<string>();
            for (int i = 0; i < this.winGridView2.gridView1.RowCount; i++)
            {
                string id = this.winGridView2.GridView1.GetRowCellDisplayText(i, "ID");
                idList.Add(id);
            }
            if (!string.IsNullOrEmpty(m_Key))
            {
                FrmEditGarvoDex_BillRelation frm = new FrmEditGarvoDex_BillRelation();
                frm.ID = m_Key;
                frm.IDList = idList;
                // Passes the fixed value 1 to the edit form's fromBillType property.
                frm.fromBillType = 1;
                frm.OnDataSaved += dlg_OnDataSaved2;
                if (DialogResult.OK == frm.ShowDialog())
                {
                    BindDetail();
                }
            }
        }
        /// <summary>
        /// Reloads the lines of the bill still focused in the upper grid after each save in the
        /// line edit form.
        /// </summary>
        private void dlg_OnDataSaved2(object sender, EventArgs e)
        {
            BindDetail();
        }

        /// <summary>
        /// Runs on every focus move, so each move triggers one customer-info read and one query for
        /// lines.
        /// </summary>
        private void gridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
           BindDetail();
        }

        /// <summary>
        /// Loads the lines of the focused bill into the lower grid, sorted by SortV. When no bill
        /// has focus, the lower grid keeps whatever it showed before. The column set depends on the
        /// company setting read from GetCustomerInfo.
        /// </summary>
        private void BindDetail()
        {
            string m_Key = this.winGridView1.gridView1.GetFocusedRowCellDisplayText("ID");

            if (!string.IsNullOrEmpty(m_Key))
            {
                this.winGridView2.PrintTitle = Portal.gc.gAppUnit + " -- " + string.Format("单据[{0}]的商品列表", m_Key);
                var customerInfo = new PageSaleInformation().GetCustomerInfo();
                // Only the exact string "1" adds ExtendField8 to the displayed columns. Any other
                // value takes the shorter list.
                if (customerInfo.IsCPYEnterprise == "1")
                {
                    var displayColumn = "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7,ExtendField8";
                    this.winGridView2.DisplayColumns = displayColumn;
                }
                else
                {
                    var displayColumn = "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7";
                    this.winGridView2.DisplayColumns = displayColumn;
                }
                this.winGridView2.ColumnNameAlias = BLLFactory<GarvoDex_BillRelation>.Instance.GetColumnNameAlias();
                // The key is passed through SqlEscape before it goes into the quoted literal, so a
                // quote in an ID cannot end the string early.
                string where = string.Format(" BillID='{0}'", SqlEscape(m_Key));
                // Sorting by SortV keeps the line order the same as the order used by the two
                // export methods.
                string order = "order by SortV asc";
                List<GarvoDex_BillRelationInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(where, order);
                this.winGridView2.DataSource = list;

                // Called only after DataSource is set, because CreateSummary looks up the lower
                // grid's columns by name.
                CreateSummary();
            }

        }

        /// <summary>
        /// Turns any value into text and doubles each single quote so it can sit inside a quoted
        /// SQL literal. For example, A'B becomes A''B. Convert.ToString of null returns an empty
        /// string, so a null key gives ''.
        /// </summary>
        private static string SqlEscape(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Changes only the shown text of the upper grid; the bound values stay as they are. Dates
        /// on or before 1900-01-01 are shown blank, other dates as yyyy-MM-dd HH:mm. A Status of
        /// "1" is shown as "已审核". The quantity and amount fields are reformatted as decimals.
        /// </summary>
        private void gridView1_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            string fieldName = e.Column.FieldName;   //列名
            if (e.Column.ColumnType == typeof(DateTime))
            {
                if (e.Value != null)
                {
                    // The DBNull test comes first, so Convert.ToDateTime is never handed DBNull.
                    if (e.Value == DBNull.Value || Convert.ToDateTime(e.Value) <= Convert.ToDateTime("1900-1-1"))
                    {
                        e.DisplayText = "";
                    }
                    else
                    {
                        e.DisplayText = Convert.ToDateTime(e.Value).ToString("yyyy-MM-dd HH:mm");
                    }
                }
            }
            else if (fieldName == "Status")
            {
                if (e.Value != null)
                {
                    // Status values other than "1" keep the grid's default text.
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "已审核";
                }
            }
            else if (fieldName == "ExtendField2") //商品数量
            {
                if (e.Value != null)
                {
                    // ExtendField2 holds text (merge and split write it as a string), so it goes
                    // through the string-to-decimal conversion before the g0 format.
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (fieldName == "ExtendField3") //发票金额
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
        }
        /// <summary>
        /// Gives the six quantity, price, amount and tax columns of the lower grid the same decimal
        /// g0 text. All other columns keep the grid's default text.
        /// </summary>
        private void gridView2_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            string fieldName = e.Column.FieldName;   //列名
            if (fieldName == "ProductNum")//商品数量
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (fieldName == "PriceNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (fieldName == "AmountNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (fieldName == "PriceInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (fieldName == "DutyNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (fieldName == "AmountInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
        }

        /// <summary>
        /// Re-applies saved widths each time the upper grid's data source changes, even when the
        /// new list is empty. On first use there is no file yet, so the current widths are saved
        /// first, and that first layout becomes the stored default. Exceptions are passed on to the
        /// code that set DataSource.
        /// </summary>
        private void gridView1_DataSourceChanged(object sender, EventArgs e)
        {
            var gridView = winGridView1.gridView1;
            try
            {
                string filepath = System.Windows.Forms.Application.StartupPath + "\\" + "\\config\\";
                string fileurl = filepath + "FrmBill02_GarvoDex_Bill.xml";
                // Creates the file before reading, so ReadXml below always has a file to load.
                if (!System.IO.File.Exists(fileurl))
                {
                    SaveDataGridViewStyle();
                }
                DataTable dt = new DataTable();
                dt.TableName = "FrmBill02_GarvoDex_Bill";  //表名
                dt.Columns.Add("ColName");
                dt.Columns.Add("ColWidth");
                dt.ReadXml(fileurl);
                foreach (DataRow row in dt.Rows)
                {
                    // Names and widths are trimmed before use. For example, the saved row "SaleNo"
                    // with "150" sets that column's width to 150. A saved name with no matching
                    // column makes the lookup fail, and the exception goes to the catch below.
                    gridView.Columns[row["ColName"].ToString().Trim()].Width = int.Parse(row["ColWidth"].ToString().Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same as the upper-grid handler, but it only runs when the lower grid has both columns
        /// and rows. Binding an empty list or null leaves the current widths alone.
        /// </summary>
        private void gridView2_DataSourceChanged(object sender, EventArgs e)
        {
            var gridView = winGridView2.gridView1;
            if (gridView.Columns.Count > 0 && gridView.RowCount > 0)
            {
                try
                {
                    string filepath = System.Windows.Forms.Application.StartupPath + "\\" + "\\config\\";
                    string fileurl = filepath + "FrmBill02_GarvoDex_BillRelation.xml";
                    if (!System.IO.File.Exists(fileurl))
                    {
                        // Records the lower grid's current widths as the starting layout when no
                        // file exists yet.
                        SaveDataGridView2Style();
                    }
                     DataTable dt = new DataTable();
                    dt.TableName = "FrmBill02_GarvoDex_BillRelation";  //表名
                    dt.Columns.Add("ColName");
                    dt.Columns.Add("ColWidth");
                    dt.ReadXml(fileurl);
                    foreach (DataRow row in dt.Rows)
                    {
                        gridView.Columns[row["ColName"].ToString().Trim()].Width = int.Parse(row["ColWidth"].ToString().Trim());
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }


        }

        /// <summary>
        /// Sets a column's width by field name. If the name as given is not found, it tries the
        /// upper-case form before giving up. If neither form matches, nothing changes.
        /// </summary>
        private void SetGridColumWidth(GridView gridView1, string columnName, int width)
        {
            GridColumn col = gridView1.Columns.ColumnByFieldName(columnName);
            if (col != null)
            {
                col.Width = width;
            }
            else
            {
                col = gridView1.Columns.ColumnByFieldName(columnName.ToUpper());
                if (col != null)
                {
                    col.Width = width;
                }
            }
        }

        private void gridView2_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the upper grid's footer. The old summaries are cleared first, so repeated calls
        /// do not stack items. It shows a row count and sums of quantity, untaxed amount, tax and
        /// total.
        /// </summary>
        private void CreateHeadSummary()
        {
            GridView view = winGridView1.gridView1;
            if (view != null && view.Columns.Count > 0)
            {
                // Remove summaries.
                view.GroupSummary.Clear();
                foreach (GridColumn c in view.Columns) c.Summary.Clear();

                // Totals the tax in code rather than through the grid. Each row is rounded to 2
                // places, half away from zero, before adding. For example, 1.005 and 2.004 round
                // to 1.01 and 2.00, giving 3.01. A null cell adds 0, because Convert.ToDecimal of
                // null is 0.
                decimal sum = 0.00m;
                for (int i = 0; i < view.RowCount; i++) {
                    sum += Math.Round(Convert.ToDecimal(view.GetRowCellValue(i, "DutyNum")), 2, MidpointRounding.AwayFromZero);
                }

                // Disable column auto-width.
                view.OptionsView.ColumnAutoWidth = false;
                // Show the Total Summary.
                view.OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleAlways;
                // The footer row holds the column summaries added below.
                view.OptionsView.ShowFooter = true;
                view.OptionsView.ShowGroupedColumns = true;
                view.OptionsView.ShowGroupPanel = false;
                GridColumn col1 = view.Columns["Status"];
                 // A new summary item is added to these columns each time this runs, after the
                 // earlier ones were cleared above.
                 col1.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { 
                        new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "Status", "记录数：{0}")
                    });
                GridColumn col2 = view.Columns["ExtendField2"];
                col2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { 
                        new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ExtendField2", "总数量：{0:N4}")
                    });
                GridColumn col3 = view.Columns["AmountNoDuty"];
                col3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { 
                        new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountNoDuty", "不含税总金额：{0:C2}")
                    });
                // The tax total is formatted into the display string now, so the footer shows the
                // value computed above rather than a sum the grid works out.
                GridColumn col4 = view.Columns["DutyNum"];
                col4.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { 
                        new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "DutyNum", $"总税额：{sum:N2}")
                    });
                // ExtendField3 is summed by the grid and shown in the current culture's currency
                // format with 2 decimals.
                GridColumn col5 = view.Columns["ExtendField3"];
                col5.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { 
                        new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ExtendField3", "总金额：{0:C2}")
                    });
            }
        }

        /// <summary>
        /// Rebuilds the lower grid's footer. It clears old items first, then adds a line count on
        /// ProductCode, a quantity sum with 4 decimals and a currency sum of AmountInDuty, all
        /// computed by the grid.
        /// </summary>
        private void CreateSummary()
        {
            GridView view = winGridView2.gridView1;
            if (view != null&&view.Columns.Count>0)
            {
                // Remove summaries.
                view.GroupSummary.Clear();
                foreach (GridColumn c in view.Columns) c.Summary.Clear();
               // Disable column auto-width.
                view.OptionsView.ColumnAutoWidth = false;
                // Show the Total Summary.
                view.OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleAlways;
                view.OptionsView.ShowFooter = true;
                view.OptionsView.ShowGroupedColumns = true;
                view.OptionsView.ShowGroupPanel = false;
                GridColumn col1 = view.Columns["ProductCode"];
                col1.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { 
                        new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "ProductCode", "记录数：{0}")
                    });
                GridColumn col2 = view.Columns["ProductNum"];
                col2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { 
                        new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ProductNum", "总数量：{0:N4}")
                    });
                GridColumn col3 = view.Columns["AmountInDuty"];
                col3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { 
                        new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountInDuty", "总金额：{0:C2}")
                    });
            }
        }

        /// <summary>
        /// Turns the timer off on its first tick, so it never fires again.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
        }

        /// <summary>
        /// Refresh: reloads the bill list and then the lines of the focused bill.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            BindMDData();
        }

        /// <summary>
        /// Search dialog. The results are still limited to Status 1, and both texts are matched as
        /// substrings. An empty box gives '%%', which matches every non-null value. Only quotes are
        /// doubled, so a % or _ typed by the user still acts as a LIKE wildcard. The DisplayColumns
        /// and aliases set by the last BindData are kept.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            FrmBillFind frm = new FrmBillFind();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                string saleNo = frm.txtSaleNo.Text.Trim();
                string customerName = frm.txtCustomerName.Text.Trim();
                string where = $" Status=1 and SaleNo like '%{SqlEscape(saleNo)}%' and CustomerName like '%{SqlEscape(customerName)}%' ";
                List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.Find(where);
                // The lines are cleared or reloaded right after the list is replaced, so they
                // match the new focused row.
                winGridView1.DataSource = list;
                CreateHeadSummary();
                if (list.Count == 0)
                {
                    winGridView2.DataSource = null;
                }
                else
                {
                    BindDetail();
                }

                // Re-locks the columns after the new data source, in the same way as BindData.
                setWinGridView1ColumnsStatus();

            }
        }

        /// <summary>
        /// Sets each checked bill back to Status 0 with Type '-'. When nothing is checked, the
        /// first selected row is used instead. When nothing is selected either, it returns without
        /// a message. After the rebind these bills leave the list, because only Status 1 is shown.
        /// </summary>
        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            List<int> ct = this.winGridView1.GetCheckedRows();
            if (ct.Count == 0)
            {
                if (this.winGridView1.gridView1.GetSelectedRows().Length != 0)
                {
                    int i = this.winGridView1.gridView1.GetSelectedRows()[0];
                    ct.Add(i);
                }
                else
                {
                    return;
                }
            }
            try
            {
                // Each bill is updated with its own statement. An exception stops the loop and is
                // logged and shown, and the list is not rebound.
                foreach (int index in ct) {
                    string key = this.winGridView1.GridView1.GetRowCellDisplayText(index, "ID");
                    string sql = $"Update GarvoDex_Bill set Status=0,Type='-' where id='{SqlEscape(key)}'";
                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                }
                MessageDxUtil.ShowTips("单据反审核成功。");
                BindData();
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Merges the checked bills into the first one in check order. Its lines move to that bill,
        /// the others get Status 100, and its quantity and amount totals are recomputed. All
        /// checked bills must show the same customer name and type. Unlike the other actions, a
        /// selected but unchecked row does not count.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            try
            {
                var globalParameter = new PageGlobal().GetGlobalParameter();
                string mergeFlag = globalParameter.MergePara;
                // An empty MergePara counts as "0", which skips the combining of lines by product
                // name further down.
                if (string.IsNullOrEmpty(mergeFlag)) mergeFlag = "0";
                List<string> customerList = new List<string>();
                List<string> typeList = new List<string>();
                List<string> idList = new List<string>();

                List<int> ct = this.winGridView1.GetCheckedRows();
                if (ct.Count < 1)
                {
                    MessageDxUtil.ShowError("至少选择一张单据。");
                    return;
                }
                foreach (int index in ct)
                {
                    string Id = this.winGridView1.GridView1.GetRowCellDisplayText(index, "ID");
                    idList.Add(Id);
                    string customerName = this.winGridView1.GridView1.GetRowCellDisplayText(index, "CustomerName");
                    customerList.Add(customerName);
                    string typeName = this.winGridView1.GridView1.GetRowCellDisplayText(index, "Type");
                    typeList.Add(typeName);
                }
                // Compares the customer names as displayed. Checking a single bill passes both
                // tests; its totals are then recomputed and nothing is moved.
                var set = new HashSet<string>(customerList);
                if (set.Count != 1)
                {
                    MessageDxUtil.ShowError("只有相同客户才能合并，请重新选择。");
                    return;
                }
                var set1 = new HashSet<string>(typeList);
                if (set1.Count != 1)
                {
                    MessageDxUtil.ShowError("只有相同发票类型才能合并，请重新选择。");
                    return;
                }

                // Sums over every line of every checked bill. For example, bill X with quantity 2
                // and amount 10 plus bill Y with quantity 3 and amount 20 gives "5" and "30" on
                // the surviving bill.
                decimal ProductNum = 0;
                decimal SumAmount = 0;
                for (int i = 0; i < idList.Count; i++)
                {
                    string where = string.Format(" BillID='{0}'", SqlEscape(idList[i]));
                    List<GarvoDex_BillRelationInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(where);
                    foreach (var item in list)
                    {
                        ProductNum += item.ProductNum;
                        SumAmount += item.AmountInDuty;
                    }
                }
                // The first ID in check order keeps its record. Each of the others has its lines
                // moved to it and is then set to Status 100, which hides it from this list.
                string newId = idList[0];
                for (int i = 1; i < idList.Count; i++)
                {
                    var sql = $"Update GarvoDex_BillRelation set BillID='{SqlEscape(newId)}' where BillID='{SqlEscape(idList[i])}'";
                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, sql);
                    sql = $"Update GarvoDex_Bill set Status=100 where id='{SqlEscape(idList[i])}'";
                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                }

                // The totals are written as decimal text into ExtendField2 and ExtendField3, which
                // the upper grid formats for display.
                string updateString = $"Update GarvoDex_Bill set ExtendField2='{ProductNum.ToString()}',ExtendField3='{SumAmount.ToString()}' where id='{SqlEscape(newId)}'";
                BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updateString);

                // With MergePara "1", the surviving bill's lines are combined by product name and
                // written back.
                if (mergeFlag.Equals("1"))
                {
                    string where = $" BillID='{SqlEscape(newId)}' ";
                    List<GarvoDex_BillRelationInfo> listBR = BLLFactory<GarvoDex_BillRelation>.Instance.Find(where);
                    // For each line, its quantity, amounts and tax are overwritten with sums taken
                    // over every line in listBR that has its ProductName, using the values those
                    // lines hold at that moment.
                    listBR.ForEach(c =>
                    {
                        var newList = listBR.Where(a => a.ProductName == c.ProductName);
                        c.ProductNum = newList.Sum(x => x.ProductNum);
                        c.AmountInDuty = newList.Sum(x => x.AmountInDuty);
                        c.AmountNoDuty = newList.Sum(x => x.AmountNoDuty);
                        c.DutyNum = newList.Sum(x => x.DutyNum);
                    });
                    // The comparer decides which lines count as duplicates, and Distinct keeps one
                    // of each such group.
                    listBR = listBR.Distinct(new GarvoDex_BillRelationInfotNoComparer()).ToList();
                    listBR.ForEach(c =>
                    {
                        // The unit prices are worked out again from the new totals. A total
                        // quantity of zero makes this decimal division throw, and the catch below
                        // reports it.
                        c.PriceInDuty = c.AmountInDuty / c.ProductNum;
                        c.PriceNoDuty = c.AmountNoDuty / c.ProductNum;
                    });
                    // All lines of the surviving bill are deleted and the reduced list is inserted
                    // in their place.
                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(where);
                    listBR.ForEach(c =>
                    {
                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(c);
                    });

                }

                MessageDxUtil.ShowTips("发票合并成功。");
                BindData();
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Splits one bill into new bills of at most MaxDetailNum lines each. Each new bill copies
        /// the customer fields, and the original is set to Status 100. Exactly one bill is allowed;
        /// when nothing is checked, the first selected row is used.
        /// </summary>
        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            try
            {
                var globalParameter = new PageGlobal().GetGlobalParameter();
                if(globalParameter==null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // The limit must be positive. A value of zero or below stops with a message asking
                // for it to be set.
                int maxNum = Common.convert(globalParameter.MaxDetailNum);
                if (!(maxNum > 0))
                {
                    MessageDxUtil.ShowError("请在系统参数中设置明细最大行数。");
                    return;
                }

                List<int> ct = this.winGridView1.GetCheckedRows();
                if (ct.Count == 0)
                {
                    if (this.winGridView1.gridView1.GetSelectedRows().Length != 0)
                    {
                        int i = this.winGridView1.gridView1.GetSelectedRows()[0];
                        ct.Add(i);
                    }
                    else
                    {
                        return;
                    }
                }
                if (!(ct.Count == 1))
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }

                foreach (int index in ct)
                {
                    string Key = this.winGridView1.GridView1.GetRowCellDisplayText(index, "ID");
                    GarvoDex_BillInfo mainInfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(Key);
                    string where = string.Format(" BillID='{0}'", SqlEscape(Key));
                    List<GarvoDex_BillRelationInfo> detailInfoList = BLLFactory<GarvoDex_BillRelation>.Instance.Find(where);
                    // Only bills with more lines than the limit are split. A bill with exactly the
                    // limit is refused.
                    if (!(detailInfoList.Count > maxNum))
                    {
                        MessageDxUtil.ShowError($"当前单据无需拆分，单据商品明细大于{maxNum}行的才可以拆分。");
                        return;
                    }

                    var newBatchList = new List<GarvoDex_BillRelationInfo>();
                    int rowNum = 0;
                    int sums = 0;
                    // Cuts the lines, in the order Find returns them, into batches of maxNum. For
                    // example, 25 lines with a limit of 10 give bills -1, -2 and -3 with 10, 10
                    // and 5 lines.
                    for (int i = 0; i <detailInfoList.Count; i++)
                    {
                        newBatchList.Add(detailInfoList[i]);
                        rowNum++;
                        // The second test flushes the last, shorter batch. When the count is an
                        // exact multiple of the limit, both tests are true on the last line and
                        // that batch is still flushed only once.
                        if (rowNum == maxNum||i==detailInfoList.Count-1)
                        {
                            sums++;
                            //创建新的发票主子表
                            GarvoDex_BillInfo newBillInfo = new GarvoDex_BillInfo();
                            newBillInfo.ID = System.Guid.NewGuid().ToString();
                            // The new SaleNo is the original number, the date and the batch
                            // counter. For example, S001 split on 2 March 2024 gives
                            // S001-20240302-1, S001-20240302-2 and so on.
                            newBillInfo.SaleNo = mainInfo.SaleNo + "-"+DateTime.Now.ToString("yyyyMMdd")+"-"+sums.ToString();
                            newBillInfo.Status = mainInfo.Status;
                            newBillInfo.Type = mainInfo.Type;
                            newBillInfo.BtypeId = mainInfo.BtypeId;
                            newBillInfo.CustomerName = mainInfo.CustomerName;
                            newBillInfo.CustomerDutyNo = mainInfo.CustomerDutyNo;
                            newBillInfo.CustomerInfo = mainInfo.CustomerInfo;
                            newBillInfo.CustomerBank = mainInfo.CustomerBank;
                            newBillInfo.Payee = mainInfo.Payee;
                            newBillInfo.Reviewer = mainInfo.Reviewer;
                            newBillInfo.ExtendField1 = mainInfo.ExtendField1;
                            newBillInfo.ExtendField5 = mainInfo.ExtendField5;
                            // The quantity and amount fields (ExtendField2 and ExtendField3) are
                            // totalled from this batch's lines.
                            newBillInfo.ExtendField2 = newBatchList.Sum(x => x.ProductNum).ToString();
                            newBillInfo.ExtendField3 = newBatchList.Sum(x => x.AmountInDuty).ToString();
                            newBillInfo.CreateTime = DateTime.Now;
                            BLLFactory<GarvoDex_Bill>.Instance.Insert(newBillInfo);

                            foreach(var item in newBatchList)
                            {
                                //更新子表的发票编号
                                string sql = $"Update GarvoDex_BillRelation set BillID='{newBillInfo.ID}' where ID='{SqlEscape(item.ID)}'";
                                BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, sql);
                            }

                            // Resets the counter and the list so the next line starts a new batch.
                            rowNum = 0;
                            newBatchList.Clear();
                        }
                    }

                    // The original bill is hidden only after all its lines have been moved to new
                    // bills.
                    string updateString = $"Update GarvoDex_Bill set Status=100 where id='{SqlEscape(Key)}'";
                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updateString);
                }

                MessageDxUtil.ShowTips("发票拆分成功。");
                BindData();
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            // The export button runs the whole export through doExportBill.
            doExportBill();
        }

        /// <summary>
        /// Exports each checked bill (or the first selected one) to an XML file and then sets it to
        /// Status 2. All three import folders must be set and exist, even when every bill is of one
        /// type. The bills are handled one at a time, so an error stops the loop, and bills already
        /// written keep Status 2.
        /// </summary>
        private void doExportBill()
        {
            try
            {

                var parameter = new PageGlobal().GetGlobalParameter();
                if (parameter == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // Stores the folders in fields, because exportToXml reads them from there and not
                // from the parameter.
                folder = parameter.ImportFolder;
                folder2 = parameter.ImportFolder2;
                folder3 = parameter.ImportFolder3;
                if ((string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(folder2) || string.IsNullOrEmpty(folder3)))
                {
                    MessageDxUtil.ShowError("请在系统参数中设置发票导入目录。");
                    return;
                }
                if ((!Directory.Exists(folder) || !Directory.Exists(folder2) || !Directory.Exists(folder3)))
                {
                    MessageDxUtil.ShowError("请在系统参数中正确设置发票导入目录，并检查目录是否存在。");
                    return;
                }
                List<int> ct = this.winGridView1.GetCheckedRows();
                // The first selected row is read only when nothing is checked. With nothing
                // selected either, this indexing throws, and the catch below reports it as an
                // error.
                if (ct.Count == 0) ct.Add(this.winGridView1.gridView1.GetSelectedRows()[0]);

                foreach (int index in ct)
                {
                    //更新状态
                    string key = this.winGridView1.GridView1.GetRowCellDisplayText(index, "ID");
                    // The file is written before the status changes. If writing fails, that bill
                    // stays at Status 1 and can be exported again.
                    exportToXml(key, parameter);
                    string sql = $"Update GarvoDex_Bill set Status=2 where id='{SqlEscape(key)}'";
                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                }
                MessageDxUtil.ShowTips("发票导出成功。");
                // Exported bills drop out of the list, since only Status 1 is shown.
                BindData();

            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Chooses the folder, a file-name prefix and a type code from the bill type, then hands
        /// off to the electronic or the ordinary writer. For example, an ordinary bill S001 for
        /// customer N goes to folder\PT-N-S001.xml. An unmatched type keeps the default folder and
        /// uses the key as the file name.
        /// </summary>
        private void exportToXml(object key, GlobalParameter parameter)
        {
            string path = folder;
            string fileName = key.ToString();
            // Changes the shared parameter object itself. Later bills in the same export run
            // already see "36.0", and that value ends up in the version element of the XML.
            if (parameter.InterfaceVersion.Equals("3.0"))
            {
                parameter.InterfaceVersion = "36.0";
            }

            int btype = 0;
            GarvoDex_BillInfo billInfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(key);
            // When no customer matches BtypeId, the name is empty. The file is then named like
            // PT--S001.xml.
            GarvoDex_CustomerInfo customerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByTypeId(billInfo.BtypeId);
            string name = string.Empty;
            if (customerInfo != null)
            {
                name = customerInfo.Name;
            }
            if (billInfo.Type.Equals("普通发票"))
            {
                btype = 0;
                path = folder;
                fileName = "PT-" + name + "-" + billInfo.SaleNo;
            }
            else if (billInfo.Type.Equals("增值税发票") || billInfo.Type.Equals("专用发票"))
            {
                btype = 1;
                path = folder2;
                fileName = "ZY-" + name + "-" + billInfo.SaleNo;
            }
            else if (billInfo.Type.Equals("电子发票"))
            {
                btype = 2;
                path = folder3;
                fileName = "DZ-" + name + "-" + billInfo.SaleNo;
            }
            fileName = fileName + ".xml";
            // WriteAllText overwrites any earlier file with the same name.
            path = path + "\\" + fileName;

            if (billInfo.Type.Equals("电子发票"))
            {
                exportDZFP(path, billInfo, parameter, key);
            }
            else
            {
                exportNormalFP(path, billInfo, parameter, key, btype);
            }
        }


        /// <summary>
        /// Writes one electronic invoice as GBK-encoded XML. The seller fields come from
        /// GetCustomerInfo and the buyer fields from the bill. A first pass over the lines, in
        /// SortV order, works out the header totals and the line count. A second pass writes the
        /// item list. Both passes skip lines whose ExtendField5 is "1".
        /// </summary>
        internal static bool exportDZFP(string path, GarvoDex_BillInfo billInfo, GlobalParameter parameter, object key)
        {
            DataCustomerInfo customerInfo = new PageSaleInformation().GetCustomerInfo();
            string where = string.Format(" BillID='{0}'", SqlEscape(key));
            string order = "order by SortV asc";
            List<GarvoDex_BillRelationInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(where, order);

            decimal sumDuty = 0m;
            decimal sumNoduty = 0m;
            decimal sumAmount = 0m;

            // rowNumber counts every line that is written and becomes the size attribute of the
            // item list below.
            int rowNumber = 0;
            foreach (GarvoDex_BillRelationInfo item in list)
            {
                if (item.ExtendField5 == "1") continue;
                string PriceInDuty = "";//含税单价
                string PriceNoDuty = "";//不含税单价

                decimal duty = 0m;
                // Lines with ExtendField7 set to "1" add no tax, and only their untaxed amount is
                // counted. ProductNum must not be zero, because both branches divide by it.
                if (item.ExtendField7 == "1")
                {
                    PriceInDuty = Convert.ToDecimal(item.AmountNoDuty / item.ProductNum).ToString("g0");
                    PriceNoDuty = item.AmountNoDuty.ToString("g0");
                    duty = 0.00m;
                }
                else
                {
                    PriceInDuty = Convert.ToDecimal(item.AmountInDuty / item.ProductNum).ToString("g0");
                    PriceNoDuty = Convert.ToDecimal(item.AmountNoDuty).ToString("g0");
                    duty = item.AmountInDuty - item.AmountNoDuty;
                }

                // Example: a line with untaxed amount 100 and taxed amount 113 adds 13 tax, 100
                // untaxed and 113 total. A line flagged "1" with untaxed amount 50 adds 50 to both
                // the untaxed total and the grand total.
                sumDuty += duty;
                sumNoduty += Convert.ToDecimal(PriceNoDuty);
                sumAmount += Convert.ToDecimal(PriceNoDuty) + Convert.ToDecimal(duty);
                rowNumber++;

            }


            StringBuilder jsonString = new StringBuilder("<?xml version=\"1.0\" encoding=\"GBK\"?>");
            jsonString.AppendLine();
            jsonString.AppendLine("<business id=\"FPKJ\" comment=\"发票开具\">");
            jsonString.AppendLine("<REQUEST_COMMON_FPKJ class=\"REQUEST_COMMON_FPKJ\">");
            jsonString.AppendLine("<COMMON_FPKJ_FPT class=\"COMMON_FPKJ_FPT\">");
            // Each text value is trimmed where shown, has carriage returns and line feeds removed,
            // and goes through SecurityElement.Escape so characters such as & and < cannot break
            // the XML.
            jsonString.AppendLine(string.Format("<FPQQLSH>{0}</FPQQLSH>", System.Security.SecurityElement.Escape(billInfo.SaleNo.Trim().Replace("\r", "").Replace("\n", ""))));

            jsonString.AppendLine("<KPLX>0</KPLX>");
            jsonString.AppendLine(string.Format("<BMB_BBH>{0}</BMB_BBH>", parameter.InterfaceVersion.Replace("\r", "").Replace("\n", "")));//编码表版本号
            jsonString.AppendLine(" <HSBZ>0</HSBZ>");//0:不含税 ;1:含税
            jsonString.AppendLine(string.Format("<XSF_NSRSBH>{0}</XSF_NSRSBH>", System.Security.SecurityElement.Escape(customerInfo.TaxCode.Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<XSF_MC>{0}</XSF_MC>", System.Security.SecurityElement.Escape(customerInfo.CustomerName.Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<XSF_DZDH>{0}</XSF_DZDH>", System.Security.SecurityElement.Escape(customerInfo.AddressTel.Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<XSF_YHZH>{0}</XSF_YHZH>", System.Security.SecurityElement.Escape(customerInfo.BankNameAccount.Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<GMF_NSRSBH>{0}</GMF_NSRSBH>", System.Security.SecurityElement.Escape(billInfo.CustomerDutyNo.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<GMF_MC>{0}</GMF_MC>", System.Security.SecurityElement.Escape(billInfo.CustomerName.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<GMF_DZDH>{0}</GMF_DZDH>", System.Security.SecurityElement.Escape(billInfo.CustomerInfo.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<GMF_YHZH>{0}</GMF_YHZH>", System.Security.SecurityElement.Escape(billInfo.CustomerBank.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine("<KPR></KPR>");
            jsonString.AppendLine(string.Format("<SKR>{0}</SKR>", System.Security.SecurityElement.Escape(billInfo.Payee.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<FHR>{0}</FHR>", System.Security.SecurityElement.Escape(billInfo.Reviewer.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine("<YFP_DM></YFP_DM>");
            jsonString.AppendLine("<YFP_HM></YFP_HM>");

            // The totals are written with default decimal formatting and no rounding.
            jsonString.AppendLine(string.Format("<JSHJ>{0}</JSHJ>", sumAmount));
            jsonString.AppendLine(string.Format("<HJJE>{0}</HJJE>", sumNoduty));
            jsonString.AppendLine(string.Format("<HJSE>{0}</HJSE>", sumDuty));
            // A flag of "0" leaves the remark empty. Any other value writes the remark after
            // trimming and removing line breaks, and cuts it to its first 240 characters. For
            // example, a 300-character remark is written as 240.
            if (parameter.FlagExportRemark.Equals("0"))
            {
                jsonString.AppendLine("<BZ></BZ>");
            }
            else
            {
                jsonString.AppendLine(string.Format("<BZ>{0}</BZ>", System.Security.SecurityElement.Escape(billInfo.ExtendField5.Trim().Replace("\r", "").Replace("\n", "").Length > 240 ? billInfo.ExtendField5.Trim().Replace("\r", "").Replace("\n", "").Remove(240) : billInfo.ExtendField5.Replace("\r", "").Replace("\n", "").Trim())));
            }
            jsonString.AppendLine("</COMMON_FPKJ_FPT>");
            // The size attribute comes from the first pass, so it matches the number of items
            // written below.
            jsonString.AppendLine($"<COMMON_FPKJ_XMXXS class=\"COMMON_FPKJ_XMXX\" size=\"{rowNumber}\">");

            // The line number counts only written lines, so numbering stays consecutive when
            // flagged lines are skipped.
            int size = 1;
            foreach (var detail in list)
            {
                // Lines with ExtendField5 == "1" are left out of the item list, and out of the
                // header totals above as well.
                if (detail.ExtendField5 == "1") continue;
                string PriceInDuty = "";//含税单价
                string PriceNoDuty = "";//不含税单价

                decimal duty = 0m;
                if (detail.ExtendField7 == "1")
                {
                    PriceInDuty = Convert.ToDecimal(detail.AmountNoDuty / detail.ProductNum).ToString("g0");
                    PriceNoDuty = detail.AmountNoDuty.ToString("g0");
                    duty = 0.00m;
                }
                else
                {
                    PriceInDuty = Convert.ToDecimal(detail.AmountInDuty / detail.ProductNum).ToString("g0");
                    PriceNoDuty = Convert.ToDecimal(detail.AmountInDuty).ToString("g0");
                    duty = detail.AmountInDuty - detail.AmountNoDuty;
                }

                //商品信息
                jsonString.AppendLine("<COMMON_FPKJ_XMXX>");
                jsonString.AppendLine(string.Format("<FPHXZ>{0}</FPHXZ>", size));
                jsonString.AppendLine(string.Format("<SPBM>{0}</SPBM>", System.Security.SecurityElement.Escape(detail.ProductDutyCode.Trim().Replace("\r", "").Replace("\n", ""))));
                jsonString.AppendLine(string.Format("<ZXBM>{0}</ZXBM>", ""));
                jsonString.AppendLine("<YHZCBS></YHZCBS>");
                jsonString.AppendLine("<ZZSTSGL></ZZSTSGL>");
                // LSLBS is 1 only when FlagExportIncludeTax is "1" and the line's ExtendField7 is
                // "1". In every other case it is empty.
                if (parameter.FlagExportIncludeTax.Equals("1"))
                {
                    if (detail.ExtendField7 == "1")
                    {
                        jsonString.AppendLine("<LSLBS>1</LSLBS>");
                    }
                    else
                    {
                        jsonString.AppendLine("<LSLBS></LSLBS>");
                    }
                }
                else
                {
                    jsonString.AppendLine("<LSLBS></LSLBS>");
                }
                jsonString.AppendLine(string.Format("<XMMC>{0}</XMMC>", System.Security.SecurityElement.Escape(detail.ProductName.Trim())));

                // GGXH depends on two flags. Both "0" leaves it empty. Only the type flag set
                // gives ExtendField4. Only the SKU flag set gives ProductSku. Both set give
                // ProductSku followed by ExtendField4 with no separator.
                if (parameter.FlagExportProductSku.Equals("0"))
                {
                    if (parameter.FlagExportProductType.Equals("0"))
                    {
                        jsonString.AppendLine("<GGXH></GGXH>");
                    }
                    else
                    {
                        jsonString.AppendLine(string.Format("<GGXH>{0}</GGXH>", System.Security.SecurityElement.Escape(detail.ExtendField4.Trim())));
                    }
                }
                else
                {
                    if (parameter.FlagExportProductType.Equals("0"))
                    {
                        jsonString.AppendLine(string.Format("<GGXH>{0}</GGXH>", System.Security.SecurityElement.Escape(detail.ProductSku.Trim())));
                    }
                    else
                    {
                        jsonString.AppendLine(string.Format("<GGXH>{0}</GGXH>", System.Security.SecurityElement.Escape(detail.ProductSku.Trim()) + System.Security.SecurityElement.Escape(detail.ExtendField4.Trim())));
                    }
                }
                jsonString.AppendLine(string.Format("<DW>{0}</DW>", System.Security.SecurityElement.Escape(detail.ProductUnit.Trim().Replace("\r", "").Replace("\n", ""))));
                // Quantity is rounded to 6 places, unit price to 8 and amount to 2, all half away
                // from zero.
                jsonString.AppendLine(string.Format("<XMSL>{0}</XMSL>", Math.Round(detail.ProductNum, 6, MidpointRounding.AwayFromZero).ToString("g0")));
                jsonString.AppendLine(string.Format("<XMDJ>{0}</XMDJ>", Math.Round(detail.PriceNoDuty, 8, MidpointRounding.AwayFromZero).ToString("g0")));
                jsonString.AppendLine(string.Format("<XMJE>{0}</XMJE>", Math.Round(detail.AmountNoDuty, 2, MidpointRounding.AwayFromZero).ToString("g0")));
                if (!detail.ExtendField7.Equals("1"))
                {
                    // The rate is stored as a percentage. For example, 13 is written as 0.13.
                    // Lines flagged "1" write 0.
                    jsonString.AppendLine(string.Format("<SL>{0}</SL>", Math.Round(detail.DutyPercent / 100m, 6, MidpointRounding.AwayFromZero).ToString("g0")));
                }
                else
                {
                    jsonString.AppendLine(string.Format("<SL>{0}</SL>", 0));
                }
                if (!detail.ExtendField7.Equals("1"))
                {
                    // The tax is the taxed amount minus the untaxed amount, rounded to 2 places.
                    // Lines flagged "1" write 0.
                    jsonString.AppendLine(string.Format("<SE>{0}</SE>", Math.Round(duty, 2, MidpointRounding.AwayFromZero).ToString("g0")));
                }
                else
                {
                    jsonString.AppendLine(string.Format("<SE>{0}</SE>", 0));
                }
                jsonString.AppendLine("<KCE></KCE>");
                jsonString.AppendLine("</COMMON_FPKJ_XMXX>");
                size++;
            }


            jsonString.AppendLine("</COMMON_FPKJ_XMXXS>");
            jsonString.AppendLine("</REQUEST_COMMON_FPKJ>");
            jsonString.AppendLine("</business>");
            jsonString = jsonString.Replace("$head_zfj$", "GBK");
            // The text is encoded as GBK, matching the encoding named in the XML declaration.
            System.IO.File.WriteAllText(path, jsonString.ToString(), Encoding.GetEncoding("GBK"));
            return true;
        }

        /// <summary>
        /// Writes one ordinary or special invoice as GBK-encoded XML. A generated number goes in
        /// Djh, the buyer, remark and reviewer come from the bill, and one line element is written
        /// per line in SortV order. Lines whose ExtendField5 is "1" are skipped, and the others are
        /// numbered consecutively.
        /// </summary>
        internal static bool exportNormalFP(string path, GarvoDex_BillInfo billInfo, GlobalParameter parameter, object key, int btype)
        {
            Random rad = new Random();
            // Random.Next leaves out the upper bound, so the suffix is a three-digit number from
            // 100 to 998.
            int i = rad.Next(100, 999);
            // The timestamp from DateTimeToStamp is followed by the three random digits.
            string DJH = Portal.gc.DateTimeToStamp(DateTime.Now).ToString() + i.ToString();
            // The encoding name starts as a placeholder and is replaced with GBK just before the
            // file is written.
            StringBuilder jsonString = new StringBuilder("<?xml version=\"1.0\" encoding=\"$head_zfj$\"?>");
            jsonString.AppendLine();
            jsonString.AppendLine("<Kp>");
            jsonString.AppendLine("<Version>2.0</Version>");
            jsonString.AppendLine("<Fpxx>");
            jsonString.AppendLine("<Zsl>1</Zsl>");
            jsonString.AppendLine("<Fpsj>");
            jsonString.AppendLine("<Fp>");
            jsonString.AppendLine(string.Format("<Djh>{0}</Djh>", DJH));
            jsonString.AppendLine(string.Format("<Gfmc>{0}</Gfmc>", System.Security.SecurityElement.Escape(billInfo.CustomerName.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<Gfsh>{0}</Gfsh>", System.Security.SecurityElement.Escape(billInfo.CustomerDutyNo.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<Gfyhzh>{0}</Gfyhzh>", System.Security.SecurityElement.Escape(billInfo.CustomerBank.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<Gfdzdh>{0}</Gfdzdh>", System.Security.SecurityElement.Escape(billInfo.CustomerInfo.Trim().Replace("\r", "").Replace("\n", ""))));
            // Same remark rule as the electronic export: "0" leaves it empty, and any other value
            // gives the trimmed text without line breaks, cut to 240 characters.
            if (parameter.FlagExportRemark.Equals("0"))
            {
                jsonString.AppendLine("<Bz></Bz>");
            }
            else
            {
                jsonString.AppendLine(string.Format("<Bz>{0}</Bz>", System.Security.SecurityElement.Escape(billInfo.ExtendField5.Trim().Replace("\r", "").Replace("\n", "").Length > 240 ? billInfo.ExtendField5.Trim().Replace("\r", "").Replace("\n", "").Remove(240) : billInfo.ExtendField5.Trim().Replace("\r", "").Replace("\n", ""))));
            }
            jsonString.AppendLine(string.Format("<Fhr>{0}</Fhr>", System.Security.SecurityElement.Escape(billInfo.Reviewer.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<Skr>{0}</Skr>", System.Security.SecurityElement.Escape(billInfo.Payee.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<Spbmbbh>{0}</Spbmbbh>", parameter.InterfaceVersion.Replace("\r", "").Replace("\n", "")));
            jsonString.AppendLine("<Hsbz>0</Hsbz>");
            string where = string.Format(" BillID='{0}'", SqlEscape(key));
            string order = "order by SortV asc";
            // The lines are read after the header, in the same SortV order used by the grid and
            // the electronic export.
            List<GarvoDex_BillRelationInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(where, order);
            //商品信息
            jsonString.AppendLine("<Spxx>");
            int size = 1;
            foreach (var detail in list)
            {
                if (detail.ExtendField5 == "1") continue;
                //商品信息
                jsonString.AppendLine("<Sph>");
                jsonString.AppendLine(string.Format("<Xh>{0}</Xh>", size));
                jsonString.AppendLine(string.Format("<Spmc>{0}</Spmc>", System.Security.SecurityElement.Escape(detail.ProductName.Trim())));
                if (parameter.FlagExportProductSku.Equals("0"))
                {
                    if (parameter.FlagExportProductType.Equals("0"))
                    {
                        jsonString.AppendLine("<Ggxh></Ggxh>");
                    }
                    else
                    {
                        jsonString.AppendLine(string.Format("<Ggxh>{0}</Ggxh>", System.Security.SecurityElement.Escape(detail.ExtendField4.Trim())));
                    }
                }
                else
                {
                    if (parameter.FlagExportProductType.Equals("0"))
                    {
                        jsonString.AppendLine(string.Format("<Ggxh>{0}</Ggxh>", System.Security.SecurityElement.Escape(detail.ProductSku.Trim())));
                    }
                    else
                    {
                        jsonString.AppendLine(string.Format("<Ggxh>{0}</Ggxh>", System.Security.SecurityElement.Escape(detail.ProductSku.Trim()) + System.Security.SecurityElement.Escape(detail.ExtendField4.Trim())));
                    }
                }
                jsonString.AppendLine(string.Format("<Jldw>{0}</Jldw>", System.Security.SecurityElement.Escape(detail.ProductUnit.Trim().Replace("\r", "").Replace("\n", ""))));
                jsonString.AppendLine(string.Format("<Spbm>{0}</Spbm>", System.Security.SecurityElement.Escape(detail.ProductDutyCode.Trim().Replace("\r", "").Replace("\n", ""))));
                jsonString.AppendLine(string.Format("<Qyspbm>{0}</Qyspbm>", ""));

                // The three exemption elements are filled only when FlagExportIncludeTax is "1"
                // and the line's ExtendField7 is "1". Otherwise all three are empty.
                if (parameter.FlagExportIncludeTax.Equals("1"))
                {
                    if (detail.ExtendField7 == "1")
                    {
                        jsonString.AppendLine("<Syyhzcbz>1</Syyhzcbz>");
                        jsonString.AppendLine("<Lslbz>1</Lslbz>");
                        jsonString.AppendLine("<Yhzcsm>免税</Yhzcsm>");
                    }
                    else
                    {
                        jsonString.AppendLine("<Syyhzcbz></Syyhzcbz>");
                        jsonString.AppendLine("<Lslbz></Lslbz>");
                        jsonString.AppendLine("<Yhzcsm></Yhzcsm>");
                    }
                }
                else
                {
                    jsonString.AppendLine("<Syyhzcbz></Syyhzcbz>");
                    jsonString.AppendLine("<Lslbz></Lslbz>");
                    jsonString.AppendLine("<Yhzcsm></Yhzcsm>");
                }

                string PriceInDuty = "";//含税单价
                string PriceNoDuty = "";//不含税单价
                string FXJ = "";
                decimal duty = 0m;
                // With FlagExportIncludeTax "1" the tax is taken as 0; otherwise it is the taxed
                // amount minus the untaxed amount. ProductNum must not be zero, because both
                // branches divide by it.
                if (parameter.FlagExportIncludeTax.Equals("1"))
                {
                    PriceInDuty = Convert.ToDecimal(detail.AmountNoDuty / detail.ProductNum).ToString("g0");
                    PriceNoDuty = detail.AmountNoDuty.ToString("g0");
                    FXJ = "0";
                    duty = 0.00m;
                }
                else
                {
                    PriceInDuty = Convert.ToDecimal(detail.AmountInDuty / detail.ProductNum).ToString("g0");
                    PriceNoDuty = Convert.ToDecimal(detail.AmountNoDuty).ToString("g0");
                    FXJ = Convert.ToDecimal(detail.AmountInDuty).ToString("g0");
                    duty = detail.AmountInDuty - detail.AmountNoDuty;
                }
                // The stored unit price and amount are written with default decimal formatting and
                // no rounding.
                jsonString.AppendLine(string.Format("<Dj>{0}</Dj>", detail.PriceNoDuty));
                jsonString.AppendLine(string.Format("<Sl>{0}</Sl>", detail.ProductNum.ToString("g0")));
                jsonString.AppendLine(string.Format("<Je>{0}</Je>", detail.AmountNoDuty));
                if (!detail.ExtendField7.Equals("1"))
                {
                    // The percentage becomes a fraction without rounding. For example, 13 gives
                    // 0.13. Lines flagged "1" in ExtendField7 give 0.
                    jsonString.AppendLine(string.Format("<Slv>{0}</Slv>", (detail.DutyPercent / 100m)));
                }
                else
                {
                    jsonString.AppendLine(string.Format("<Slv>{0}</Slv>", 0m));
                }
                jsonString.AppendLine("<Kce>0</Kce>");
                // The tax element is filled only when FlagExportIncludeTax is "0". With "1" it is
                // left empty.
                if (parameter.FlagExportIncludeTax.Equals("0"))
                {
                    jsonString.AppendLine(string.Format("<Se>{0}</Se>", duty.ToString("g0")));
                }
                else
                {
                    jsonString.AppendLine("<Se></Se>");
                }

                jsonString.AppendLine("</Sph>");
                size++;
            }

            jsonString.AppendLine("</Spxx>");
            jsonString.AppendLine("</Fp>");
            jsonString.AppendLine("</Fpsj>");
            jsonString.AppendLine("</Fpxx>");
            jsonString.AppendLine("</Kp>");
            // Replaces the placeholder in the XML declaration so the declared encoding matches the
            // GBK bytes written below.
            jsonString = jsonString.Replace("$head_zfj$", "GBK");
            //文件写入
            System.IO.File.WriteAllText(path, jsonString.ToString(), Encoding.GetEncoding("GBK"));
            return true;
        }

        private void toolStripSeparator3_Click(object sender, EventArgs e)
        {

        }


    }
}
