using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WHC.Framework.Commons;
using WHC.Framework.BaseUI;
using GarvoDex.KP;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    // BaiWangKp: issuing through the BaiWang invoicing software.
    public partial class FrmBill01
    {
        /// <summary>
        /// 百望开票
        /// </summary>
        /// <param name="category">票种</param>
        /// <param name="item">开票头信息</param>
        /// <param name="sub_data">开票子信息</param>
        /// <param name="isPrint">是否打印</param>
        /// <param name="InvoiceCode">发票代码</param>
        /// <param name="InvoiceNo">发票号码</param>
        /// <returns></returns>
        public static bool BaiWangKp(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, bool isPrint, out string InvoiceCode, out string InvoiceNo)
        {
            // Both out values must be assigned before any return, so they start empty and stay
            // empty on every failure path.
            InvoiceCode = "";
            InvoiceNo = "";
            try
            {
                #region 开票
                string KPResult;
                GlobalParameter glob = new PageGlobal().GetGlobalParameter();
                DataCustomerInfo saleInfo = new PageSaleInformation().GetCustomerInfo();
                string ErrMsg = "";
                // Any exception inside the builder is caught there and reported through ErrMsg, so
                // bad line data does not throw at this point.
                BaiWangFpCopyData copydata = CreateBaiWangFpData(category, item, sub_data, out ErrMsg);
                // Passing true brings the matching invoice window to the front before the import;
                // a missing or wrong window returns false with no message box, unlike the later
                // failures.
                if (!CheckBaiWangState(category, true))
                {
                    return false;
                }

                // Every '|' is stripped from the customer text fields, while Reviewer, Payee and
                // ExtendField5 are copied unchanged; a null customer field makes Replace throw,
                // which the catch turns into a message box.
                My发票 myinvoice = new My发票()
                {
                    复核人 = item.Reviewer,
                    客户地址 = item.CustomerInfo.Replace("|", ""),
                    客户电话 = item.CustomerInfo.Replace("|", ""),
                    客户开户行 = item.CustomerBank.Replace("|", ""),
                    客户名称 = item.CustomerName.Replace("|", ""),
                    客户纳税人识别号 = item.CustomerDutyNo.Replace("|", ""),
                    客户银行账号 = item.CustomerBank.Replace("|", ""),
                    收款人 = item.Payee,
                    备注 = item.ExtendField5,
                    发票List = new List<My销货清单List>()
                };
                foreach (var i in sub_data)
                {
                    My销货清单List inModel = new My销货清单List();
                    Decimal AmountTax = 0;
                    Decimal PriceTax = 0;
                    Decimal AmountNoTax = 0;
                    Decimal PriceNoTax = 0;
                    AmountTax = i.AmountInDuty;
                    PriceTax = i.PriceInDuty;
                    // The net amount is backed out of the gross, e.g. AmountInDuty 113 at
                    // DutyPercent 13 gives 113 / 1.13 = 100, and with ProductNum 2 the net price
                    // is 50; a ProductNum of 0 throws and ends in the catch.
                    AmountNoTax = i.AmountInDuty / (1 + (Convert.ToDecimal(i.DutyPercent) / 100));
                    PriceNoTax = AmountNoTax / i.ProductNum;
                    // Only ExtendField7 equal to "1" takes the exempt branch; any other value,
                    // null included, is treated as a taxed line.
                    if (i.ExtendField7 != "1")
                    {
                        inModel.含税单价 = PriceTax.ToString();
                        inModel.含税金额 = AmountTax.ToString();
                        inModel.不含税单价 = PriceNoTax.ToString();
                        inModel.不含税金额 = AmountNoTax.ToString();
                        // The rate is written as a fraction, so DutyPercent 13 becomes "0.13".
                        Decimal DutyPercent = Convert.ToDecimal(i.DutyPercent) * 0.01m;
                        inModel.税率 = DutyPercent.ToString();
                        // Tax is taken as the difference between gross and net, so gross always
                        // equals net plus tax, e.g. 113 - 100 = 13; none of these strings are
                        // rounded, so they carry full decimal precision.
                        Decimal DutyAmount = AmountTax - AmountNoTax;
                        inModel.税额 = DutyAmount.ToString();
                        inModel.免税 = "";
                    }
                    else
                    {
                        // Trailing zeros are trimmed, e.g. 12.50 becomes "12.5"; zero is written
                        // as "0.00" directly, because trimming "0.00" would leave an empty string.
                        inModel.含税单价 = i.PriceInDuty == 0 ? "0.00" : i.PriceInDuty.ToString().TrimEnd('0').TrimEnd('.');
                        inModel.含税金额 = i.AmountInDuty == 0 ? "0.00" : AmountTax.ToString().TrimEnd('0').TrimEnd('.');
                        // An exempt line carries no tax, so its tax-inclusive and tax-exclusive
                        // values are the same.
                        inModel.不含税单价 = inModel.含税单价;
                        inModel.不含税金额 = inModel.含税金额;
                        inModel.税率 = "免税";
                        inModel.税额 = "0.00";
                        inModel.免税 = "免税";
                    }
                    inModel.单位 = i.ProductUnit.Replace("|", "");
                    string ProductSku = string.Empty;//打印产品规格
                    inModel.规格 = i.ProductSku;
                    inModel.数量 = i.ProductNum.ToString();
                    inModel.税收编码 = i.ProductDutyCode;
                    // The item name is the product name prefixed with ExtendField3 between
                    // asterisks, e.g. ExtendField3 "A" and name "B" give "*A*B".
                    inModel.项目名称 = "*" + i.ExtendField3 + "*" + i.ProductName.Replace("|", "");
                    myinvoice.发票List.Add(inModel);
                }
                // isPrint is passed on as 1 or 0, and the result is read only as the returned
                // reply string.
                KPResult = My发票.导入(myinvoice, isPrint ? 1 : 0, (IDelay)instance);
                // Success is recognised solely by the transfer-complete text appearing anywhere in
                // the reply.
                if (!KPResult.Contains("传送完毕"))
                {
                    MessageBox.Show("操作失败", "信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }
                // The reply is split on '|' with empty entries dropped, so an empty field shifts
                // every later one left; position 1 is read as the code, 2 as the number and 3 as
                // the date.
                string[] resultArr = KPResult.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (resultArr.Length <= 2 || string.IsNullOrEmpty(resultArr[2]))
                {
                    MessageBox.Show("操作失败，开票软件返回发票号码不正确:" + KPResult, "信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }
                Dictionary<string, object> keyValues = new Dictionary<string, object> {
                        {"InvoiceNumber",resultArr[2]},
                        {"InvoiceCode",resultArr[1]},
                        {"InvoiceDate",resultArr[3]},
                        {"MakeInvoiceTime",DateTime.Now},
                        {"UpdateTime",DateTime.Now}
                    };
                // A State entry is added only for categories 0, 1 and 2; any other category leaves
                // it out.
                if (category == 1)
                {
                    keyValues.Add("State", (int)InvoiceStatusType.KPCG_ZZSZYFP);
                }
                else if (category == 0)
                {
                    keyValues.Add("State", (int)InvoiceStatusType.KPCG_ZZSPTFP);
                }
                else if (category == 2)
                {
                    keyValues.Add("State", (int)InvoiceStatusType.KPCG_ZZSDZFP);
                }
                // The out values are filled only here, after the reply has passed both checks.
                InvoiceCode = resultArr[1];
                InvoiceNo = resultArr[2];
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from the window check, the row mapping or the reply parsing all end
                // here as a message box with false, and the out values stay empty.
                MessageBox.Show(ex.Message, "信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }
            #endregion
        }
    }
}
