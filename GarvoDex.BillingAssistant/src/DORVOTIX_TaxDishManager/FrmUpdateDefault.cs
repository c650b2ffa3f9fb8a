/*
 * Lets the user choose one row of GarvoDex_TaxDiscImpower by its TaxDeviceSN, edit that row's
 * company and drawer details, and make it the default. The constructor loads the whole table into
 * dt, keyed by TaxDeviceSN, and fills the combo box. Each selection change copies the matching row
 * into the text boxes. The button first clears UseDefault on every row that has it set, then
 * writes the text boxes back and sets UseDefault=1 on the chosen row, then closes the form and
 * raises OnSave.
 */
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager
{
    public partial class FrmUpdateDefault : Form
    {
        public delegate void Save();
        public event Save OnSave;
        DataTable dt = null;
        /// <summary>
        /// An empty or unknown TDsn still gives a selection, because InitComboBox falls back to the
        /// first device.
        /// </summary>
        public FrmUpdateDefault(string TDsn = "")
        {
            InitializeComponent();
            InitComboBox(TDsn);
        }

        public void InitComboBox(string TDsn)
        {
            dt= DbHelper.GetData("select *  from GarvoDex_TaxDiscImpower");
            //设置主键
            dt.PrimaryKey = new DataColumn[] { dt.Columns["TaxDeviceSN"] };
            foreach(DataRow dr in dt.Rows)
            {
                taxDiscBox.Items.Add(dr["TaxDeviceSN"].ToString());
            }
            if (taxDiscBox.Items.Count > 0)
            {
                // Setting the selection raises SelectedIndexChanged, which fills the text boxes;
                // dt is already assigned at this point, so the handler's null guard passes.
                taxDiscBox.SelectedItem = TDsn;
                if (taxDiscBox.SelectedIndex == -1)
                    taxDiscBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        private void button1_Click(object sender, EventArgs e)
        {
            KPapi.KYYRequest.DeviceKEY = null;
            KPapi.KYYRequest.TaxDeviceSN = null;
            string selectTD = taxDiscBox.Text;
            
            // Both statements run as one batch, and the order matters: clearing UseDefault comes
            // first, so the chosen row still ends with 1 even if it was already the default.
            string sql = "update GarvoDex_TaxDiscImpower set  UseDefault=0 where UseDefault=1;" +
                 "update GarvoDex_TaxDiscImpower set  CompanyName='" + EscapeSql(CompanyNametb.Text) + "',CompanySaxNumber='" + EscapeSql(CompanySaxNumbertb.Text) + "',CompanyAdd='" + EscapeSql(CompanyAddtb.Text) + "',CompanyTel='" + EscapeSql(CompanyTeltb.Text) + "',CompanyBankname='" + EscapeSql(CompanyBanknametb.Text) + "',CompanyBankAcount='" + EscapeSql(CompanyBankAcounttb.Text) + "',Draweer='" + EscapeSql(Draweertb.Text) + "',UseDefault=1 where TaxDeviceSN='" + EscapeSql(selectTD) + "'";
            var res= DbHelper.exesql(sql);
            if(res>0)
            {
                MessageBox.Show("默认使用的税盘设置成功！", "提示");
                // Updating the cached row means that reselecting this device in the open form
                // shows the saved values without a reload.
                var row = dt.Rows.Find(selectTD);
                if(row!=null)
                {
                    row["CompanyName"] = CompanyNametb.Text;
                    row["CompanySaxNumber"] = CompanySaxNumbertb.Text;
                    row["CompanyAdd"] = CompanyAddtb.Text;
                    row["CompanyTel"] = CompanyTeltb.Text;
                    row["CompanyBankname"] = CompanyBanknametb.Text;
                    row["CompanyBankAcount"] = CompanyBankAcounttb.Text;
                    row["Draweer"] = Draweertb.Text;

                }
            }
            else
            {
                MessageBox.Show("执行出错！", "提示");
            }
            this.Close();
            OnSave();
        }

        private void taxDiscBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Returns when the event fires before InitComboBox has assigned dt.
            if (dt == null)
                return;
            string selectTD = (string)taxDiscBox.SelectedItem;
            // A serial with no matching row gives null, and the text boxes keep their current
            // contents.
            var row = dt.Rows.Find(selectTD);
            if(row!=null)
            {
                CompanyNametb.Text = row["CompanyName"].ToString();
                CompanySaxNumbertb.Text =row["CompanySaxNumber"].ToString();
                CompanyAddtb.Text = row["CompanyAdd"].ToString();
                CompanyTeltb.Text = row["CompanyTel"].ToString();
                CompanyBanknametb.Text = row["CompanyBankname"].ToString();
                CompanyBankAcounttb.Text = row["CompanyBankAcount"].ToString();
                Draweertb.Text = row["Draweer"].ToString();
            }
        }
    }
}
