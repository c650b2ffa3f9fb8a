/*
 * Shows the rows of GarvoDex_TaxDiscImpower in a grid and lets the user add a tax device, delete
 * one or set one as default. Filltable runs on Load and is the only refresh path. The add and
 * set-default dialogs call back into it through their OnSave event, and a successful delete calls
 * it directly. Row actions read the focused row's cells by the column names that the select query
 * gives, so those aliases and the names looked up here must stay in step.
 */
using DevExpress.XtraEditors;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using System;
using System.Data;
using System.Windows.Forms;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager
{
    /// <summary>
    ///税盘鉴权管理
    /// </summary>
    public partial class TaxDishForm : WHC.Framework.BaseUI.BaseForm
    {
        public TaxDishForm()
        {
            InitializeComponent();
        }
        private void TaxDishForm_Load(object sender, EventArgs e)
        {
            Filltable();
        }

        public void Filltable()
        {
            // Columns are aliased to Chinese headings. DisplayColumns and the focused-row lookups
            // below use these aliases, and they also use id, which keeps its own name.
            string strSQL = "select id,TaxDeviceSN 税盘SN,CompanyName 公司名称,DeviceKey 鉴权密钥," +
                              "UseDefault 默认使用 from GarvoDex_TaxDiscImpower";
            DataTable dt = DbHelper.GetData(strSQL);
            TaxDiscGridView.DisplayColumns = "税盘SN,公司名称,鉴权密钥, 默认使用,ProductSku";
            TaxDiscGridView.DataSource = dt;
        }

        private void 添加税盘_Click(object sender, EventArgs e)
        {
            FrmAddTax frm = new FrmAddTax();
            frm.OnSave += f_OnSave;
            frm.ShowDialog();
        }

        private void 设置默认_Click(object sender, EventArgs e)
        {
            // With no focused row this button does nothing, while delete shows a prompt instead.
            if (TaxDiscGridView.GridView1.GetFocusedRow() != null)
            {
                var row = TaxDiscGridView.GridView1.GetFocusedRow();
                string id = TaxDiscGridView.GridView1.GetFocusedRowCellDisplayText("id");
                string deviceSn = TaxDiscGridView.GridView1.GetFocusedRowCellDisplayText("税盘SN");

                FrmUpdateDefault frm = new FrmUpdateDefault(deviceSn);
                frm.OnSave += f_OnSave;
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// Both dialogs use this OnSave handler, and it reloads the whole table.
        /// </summary>
        void f_OnSave()
        {
            Filltable();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void simpleButton3_Click(object sender, EventArgs e)
        {
            if (TaxDiscGridView.GridView1.GetFocusedRow() != null)
            {
                var row = TaxDiscGridView.GridView1.GetFocusedRow();
                string id = TaxDiscGridView.GridView1.GetFocusedRowCellDisplayText("id");
                string deviceSn = TaxDiscGridView.GridView1.GetFocusedRowCellDisplayText("税盘SN");
                if (MessageDxUtil.ShowYesNoAndTips("是否删除税盘:"+ deviceSn ) == DialogResult.Yes)
                {
                    long idValue;
                    // An id that does not parse as a long becomes NULL in the statement. In SQL a
                    // comparison with NULL is never true, so that delete matches no row.
                    string strSQL = "delete from  GarvoDex_TaxDiscImpower where id=" + (long.TryParse(id, out idValue) ? idValue.ToString() : "NULL");
                    if (GarvoDex.BillingAssistant.UI.KpBill.DataSync.DbHelper.exesql(strSQL) > 0)
                    {
                        MessageBox.Show("删除成功");
                        Filltable();
                    }
                    else
                    {
                        MessageBox.Show("删除失败");
                    }
                }
            }
            else {
                MessageBox.Show("请选择要删除税盘");
            }
        }

    }
}
