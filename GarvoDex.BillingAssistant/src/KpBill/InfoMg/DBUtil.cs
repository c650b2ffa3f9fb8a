/*
 * Gives the customer screens a DataTable of every GarvoDex_Customer row, with columns renamed to
 * display captions; both methods run the same unfiltered query through DbHelper.GetData.
 */
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;

namespace GarvoDex.BillingAssistant.UI.KpBill.InfoMg
{
   public class DBUtil
    {
        private string selectsql = @"SELECT ID,Code 单位编码,Name 单位全名,ExtendField1  单位开票名称,DutyNo 税号,Address 地址电话,BankAccount 银行账号
            FROM GarvoDex_Customer";
        public System.Data.DataTable GetAllData()
       {
          
            return DbHelper.GetData(selectsql);
        }
        /// <summary>
        /// 过滤Table
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetTableData(string filterStr)
        {
            System.Data.DataTable dts = DbHelper.GetData(selectsql);
            return dts;
        }
    }
}
