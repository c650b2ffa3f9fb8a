/*
 * Registers one tax-device serial. The click handler rejects a serial already stored in
 * GarvoDex_TaxDiscImpower, gets its key through KYYRequest.TaxDiscGetKey, and inserts a row with
 * an empty DeviceSN and UseDefault 0. It then closes the form and raises OnSave. The caller
 * subscribes to OnSave before ShowDialog so that it can reload its list.
 */
using DevExpress.XtraEditors;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi;
using System;
using System.Windows.Forms;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager
{
    /// <summary>
    /// 添加税盘鉴权
    /// </summary>
    public partial class FrmAddTax : BaseForm
    {
        public FrmAddTax()
        {
            InitializeComponent();
        }

        private void 鉴权添加_Click(object sender, EventArgs e)
        {
            string taxDeviceSN = this.txtTaxDeviceSN.Text;

            //去重
            string sqlSelTax = "SELECT COUNT(*) as count from GarvoDex_TaxDiscImpower where TaxDeviceSN='"+ taxDeviceSN.Replace("'", "''") + "'";
            System.Data.DataTable dtTax =DbHelper.GetData(sqlSelTax);
            // COUNT(*) with no grouping returns one row, so cell [0][0] is the number of matching
            // rows; any count above zero stops here, before the key is requested.
            if (int.Parse(dtTax.Rows[0][0].ToString()) > 0) {
                MessageBox.Show("数据库已有该DeviceSN，请勿重复鉴权","错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //根据DeviceSN获取DeviceKey
            string strKey = KYYRequest.TaxDiscGetKey(taxDeviceSN);
            // A reply that begins with the error prefix is shown to the user and ends the handler
            // before anything is inserted.
            if(strKey.Substring(0, 5) == "错误信息:")
            {
                MessageBox.Show("鉴权失败," + strKey, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //添加
            string strInsert = "INSERT INTO GarvoDex_TaxDiscImpower(DeviceSN,TaxDeviceSN,DeviceKey,UseDefault)"+ "VALUES('', '" + taxDeviceSN.Replace("'", "''") + "', '" + strKey.Replace("'", "''") + "', 0);";
            DbHelper.exesql(strInsert);

            this.Close();
            OnSave();
        }

        public event Save OnSave;

        public delegate void Save();
    }
}
