/*
 * Shows the invoice mapping rows for one customer, picked from a searchable lookup, and lets the
 * user filter, add, edit and delete them. Choosing a customer, the refresh button and a successful
 * delete all call filltable. filltable queries GarvoDex_C_PKPinfoRation joined with customers and
 * products, then binds the result to the grid. Text filtering and case sensitivity act only on the
 * loaded table's DefaultView, without a new query. On load, filltable is assigned to
 * CPrationForm.OnComAction, the form used for adding and editing.
 */
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using GarvoDex.BillingAssistant.UI.Settings;
using System;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using GarvoDex.BillingAssistant.UI.SelectControls;

namespace GarvoDex.BillingAssistant.UI.KpBill.InfoMg
{
    public partial class FrmCustomer_PorductcontrastTB : BaseForm
    {
        public FrmCustomer_PorductcontrastTB()
        {
            InitializeComponent();
           
        }
        #region 查询过滤下拉框相关
        /// <summary>
        /// The hidden ID column becomes the lookup's value, and the 单位全名 column, filled here from
        /// ExtendField1, is the text it shows.
        /// </summary>
        private void BindProductItems()
        {
            string displayName = "单位全名";
            string name = "ID";


           
            var qp = new DBUtil();
            System.Data.DataTable customerTable = DbHelper.GetData("SELECT ID,Code 单位编码,ExtendField1  单位全名,Name 单位开票名称,DutyNo 税号,Address 地址电话,BankAccount 银行账号 FROM GarvoDex_Customer");
            

            this.txtCustomer.Properties.ValueMember = name;
            this.txtCustomer.Properties.DisplayMember =  displayName;
            this.txtCustomer.Properties.DataSource = customerTable;

            this.txtCustomer.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.txtCustomer.Properties.NullValuePromptShowForEmptyValue = true;
            this.txtCustomer.Properties.PopulateViewColumns();
            // PopulateViewColumns must run first, because the ID column only exists in the view
            // after it. Hiding ID keeps it out of the drop-down while it stays the EditValue.
            this.txtCustomer.Properties.View.Columns[name].Visible = false;
            

        }
        #endregion 查询过滤下拉框相关
        private void FrmCustomer_PorductcontrastTB_Load(object sender, EventArgs e)
        {
            // The assignment replaces any callback set earlier, so the most recently loaded
            // instance of this form is the one registered.
            CPrationForm.OnComAction = new CPrationForm.ComFlush(filltable);
            this.BindProductItems();
            LimitRun();
        }
        void LimitRun()
        {
            // The admin user skips every check. For anyone else, each missing right hides its
            // button, and lacking the delete right also turns off the grid's edit menu.
            if (!Portal.gc.UserName.Equals("admin"))
            {
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_PtypeDkpinfo_add))
                    simpleButton1.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_PtypeDkpinfo_Del))
                {
                    this.gridControl1.ShowEditMenu = false;
                    simpleButton3.Visible = false;
                }
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_PtypeDkpinfo_mod))
                    simpleButton4.Visible = false;
   
            }
        }
        public void filltable()
        {

            // Without a selected customer, the grid is emptied and a warning shown instead of
            // running a query.
            if (this.txtCustomer.EditValue ==null)
            {
                MessageDxUtil.ShowWarning("没有选择客户");
                this.gridControl1.DataSource = null;
                return;
            }
            string cid = this.txtCustomer.EditValue.ToString();
            if (!string.IsNullOrEmpty(cid))
            {

                // The id goes in as a quoted literal with single quotes doubled, so a'b becomes
                // 'a''b'. 税率 is cast to VARCHAR so the row filter can compare it as text.
                string sql = string.Format(@"SELECT z.ID,
           Z.PID,
           P.Code 商品编码,
           P.ExtendField1 商品全名,
           Z.KPName 商品开票名称,
           Z.ProductDutyCode 税收编码,
           z.ProductDutyCodename 税收编码名称,
           Z.ProductSku 规格,
           Z.ProductType 型号,
           P.Unit 基本单位,
           CAST(ISNULL(Z.DutyPercent,0) AS VARCHAR(100)) 税率,
           P.SimpleN 商品拼音码
          FROM GarvoDex_C_PKPinfoRation z 
          LEFT JOIN dbo.GarvoDex_Customer c ON Z.Cid = c.ID
          LEFT JOIN dbo.GarvoDex_Product P ON Z.PID = P.ID  WHERE z.cid = '{0}'", cid.Replace("'", "''"));
                System.Data.DataTable dw = DbHelper.GetData(sql);
                string columns = "商品编码,商品全名,商品开票名称,税收编码,税收编码名称,规格,型号,基本单位,税率,商品拼音码";
                this.gridControl1.DisplayColumns = columns;
              
                // Reapplying the current filter text keeps the filter across reloads. For the
                // input 10%, the LIKE terms search for 10[%], a literal percent sign, while 税率
                // must equal '10%' exactly.
                dw.DefaultView.RowFilter = string.IsNullOrWhiteSpace(txtProduct.Text) ? "" : string.Format("商品编码 like '%{0}%' or 商品全名 like '%{0}%' or 商品开票名称 like '%{0}%' or 税收编码 like '%{0}%' or 税收编码名称 like '%{0}%' or 规格 like '%{0}%' or 型号 like '%{0}%' or 基本单位 like '%{0}%' or  税率 = '{1}' or  商品拼音码 like '%{0}%'", EscapeLikeValue(txtProduct.Text.Trim()), txtProduct.Text.Trim().Replace("'", "''"));
                
                this.gridControl1.DataSource = dw;
               
            }
        }
        /// <summary>
        /// Escapes text for a DataView LIKE pattern. Wildcard and bracket characters are wrapped in
        /// brackets so they match literally, and single quotes are doubled; for example, a*b'c
        /// becomes a[*]b''c.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
        #region 查询过滤下拉框相关
        #region 客户控件相关
        private void txtCustomer_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
        }
        #endregion
        #endregion 查询过滤下拉框相关

        /// <summary>
        /// Wired to the customer lookup, so choosing a customer loads its rows at once.
        /// </summary>
        private void txtProduct_EditValueChanged(object sender, EventArgs e)
        {
            this.filltable();
        }
        #region 功能按钮
        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void simpleButton2_Click(object sender, EventArgs e)
        {
            filltable();
        }
        private void simpleButton1_Click(object sender, EventArgs e)
        {
            if (this.txtCustomer.EditValue == null)
            {
                MessageDxUtil.ShowWarning("没有选择客户");
                return;
            }
            string cid = this.txtCustomer.EditValue.ToString();
            string cname=this.txtCustomer.Text;

            if (!string.IsNullOrEmpty(cid))
            {
                CPrationForm dw = new CPrationForm(cid, cname);
                dw.ShowDialog();
            }
        }
        private void Editinfo()
        {
            if (this.txtCustomer.EditValue == null)
            {
                MessageDxUtil.ShowWarning("没有选择客户");
                return;
            }
            // The check uses the selection, but the values below come from the focused row.
            if (this.gridControl1.GridView1.GetSelectedRows().Length == 0)
            {
                MessageBox.Show("请选择要修改信息");
                return;
            }
            string cid = this.txtCustomer.EditValue.ToString();
            string cname = this.txtCustomer.Text;
            var dd=this.gridControl1.gridView1.GetFocusedRowCellValue("ID");
            // The cast needs ID to come back as an int. The dialog is opened by this row id, not
            // by customer.
            int ddid = (int)this.gridControl1.gridView1.GetFocusedRowCellValue("ID");
            string shangID = (string)this.gridControl1.gridView1.GetFocusedRowCellValue("PID");
            string shangAllName = this.gridControl1.GridView1.GetFocusedRowCellDisplayText("商品开票名称");
            if (!string.IsNullOrEmpty(cid))
            {
                CPrationForm dw = new CPrationForm(ddid);
                dw.ShowDialog();
            }

        }
        private void simpleButton4_Click(object sender, EventArgs e)
        {
            Editinfo();
        }
        private void simpleButton3_Click(object sender, EventArgs e)
        {
            if (this.txtCustomer.EditValue == null)
            {
                MessageDxUtil.ShowWarning("没有选择客户");
                return;
            }
            if (this.gridControl1.GridView1.GetSelectedRows().Length == 0)
            {
                MessageBox.Show("请选择要删除信息");
                return;
            }
            // Only the first selected row is deleted, found by the display text of its ID cell.
            int rowhandle = this.gridControl1.GridView1.GetSelectedRows()[0];
            string pid= this.gridControl1.GridView1.GetRowCellDisplayText(rowhandle, "ID");
            string shangAllName = this.gridControl1.GridView1.GetRowCellDisplayText(rowhandle, "商品全名");
            if (System.Windows.Forms.MessageBox.Show("确定要删除" + shangAllName + "?", "Confirm Message", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Cancel)
            {
                return ;
            }
            string sql = "delete from  GarvoDex_C_PKPinfoRation where ID='" + (pid ?? "").Replace("'", "''") + "'";
            // A positive count means a row was removed. The grid then reloads through filltable,
            // which reapplies the current filter.
            if (DbHelper.exesql(sql) > 0)
            {
                MessageBox.Show("删除成功");
                filltable();
            }
            else
            {
                MessageBox.Show("删除失败");
            }

        }

        private void gridControl1_OnEditSelected(object sender, EventArgs e)
        {
            Editinfo();
        }

        private void txtProduct_TextChanged(object sender, EventArgs e)
        {
            // Works only on a table that filltable has already bound. Before that, the text is
            // simply kept for the next reload.
            var table = gridControl1.DataSource as System.Data.DataTable;
            if (table != null)
            {
                var text = (sender as TextBox).Text;
                var view = table.DefaultView;
                if (string.IsNullOrWhiteSpace(text))
                {
                    view.RowFilter = "";
                }
                else
                {
                    // Uses the same expression and escaping as filltable, so typing and reloading
                    // give the same rows.
                    view.RowFilter = string.Format("商品编码 like '%{0}%' or 商品全名 like '%{0}%' or 商品开票名称 like '%{0}%' or 税收编码 like '%{0}%' or 税收编码名称 like '%{0}%' or 规格 like '%{0}%' or 型号 like '%{0}%' or 基本单位 like '%{0}%' or  税率 = '{1}' or  商品拼音码 like '%{0}%'", EscapeLikeValue(text.Trim()), text.Trim().Replace("'", "''"));
                }

            }
        }

        private void CaseQFcheck_CheckedChanged(object sender, EventArgs e)
        {
            var table = gridControl1.DataSource as System.Data.DataTable;
            if (table != null)
            {
                // CaseSensitive changes how RowFilter compares strings. It is set only on the
                // currently bound table; a table loaded later by filltable starts with its own
                // default, whatever the checkbox shows.
                table.CaseSensitive = this.CaseQFcheck.Checked;
            }
        }
        #endregion

        
    }
}
