/*
 * Builds invoice data for two kinds of tax-control invoicing software from a bill header and its
 * line items, and drives one of them directly. BaiWangKp first builds the BaiWang copy data. It
 * then calls CheckBaiWangState, which needs the main invoicing window and an invoice window whose
 * title matches the category, and brings that window to the front. Next it maps each line into a
 * sales-list row, imports the invoice and parses the reply for the invoice code and number.
 * CreateBaiWangFpData and CreateAisinoFpCopyData each turn the same bill into a header plus one
 * detail row per line, summing totals as they go and reporting problems through an out message
 * instead of throwing. Category 0, 1 or 2 picks the invoice kind in all three paths, while global
 * parameters read on each call decide remarks, tax-inclusive mode, tax-free handling and how the
 * specification text is built.
 * BaiWangKp has moved to FrmBill01.BaiWang.cs, which builds (this file is left out of the build).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.IO.Ports;
using System.Security;
using System.Xml.Serialization;
using System.Security.Cryptography;
using DevExpress.Utils;
using DevExpress.XtraLayout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraBars;
using Updater.Core;
//更新下载器
using ExtensionHelper;
using WHC.Framework.Commons;
using WHC.Framework.BaseUI;
using WHC.Framework.ControlUtil;
using GarvoDex.KP;
using WHC.Pager.Entity;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;


namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// 主窗口面板
    /// </summary>
    public partial class FrmBill01
    {
        /// <summary>
        /// 百望的
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public static bool CheckBaiWangState(int category, bool isSwitchThisWindow)
        {
            try
            {
                // The main invoicing window must exist, found by both its window class and its
                // title.
                if (WinApi.FindWindow("TMainMultFormfrm", "税控开票系统") == IntPtr.Zero)
                {
                    return false;
                }
                // A null title makes FindWindow match by class alone, so only the first top-level
                // window of that class is checked.
                IntPtr ipInvoice = WinApi.FindWindow("TCustomBaseForm", null);
                if (ipInvoice == IntPtr.Zero)
                {
                    return false;
                }
                WindowInfo window = WinApi.GetWindowInfo(ipInvoice);
                var invoId = window.WindowText;
                // Each category needs its own kind name in the window title; the text checked for
                // category 0 does not appear inside the electronic-invoice title, so an electronic
                // window fails that check, and a category other than 0, 1 or 2 accepts any title.
                if (category == 1 && !invoId.Contains("增值税专用发票"))
                {
                    return false;
                }
                if (category == 0 && !invoId.Contains("增值税普通发票"))
                {
                    return false;
                }
                if (category == 2 && !invoId.Contains("增值税电子普通发票"))
                {
                    return false;
                }
                // The window is activated only when the caller asks for it; otherwise this is a
                // pure state check.
                if (isSwitchThisWindow)
                {
                    WinApi.SwitchThisWindow(ipInvoice, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are passed on to the caller instead of being turned into false, so
                // BaiWangKp's catch reports them.
                throw ex;
            }
        }

        public static BaiWangFpCopyData CreateBaiWangFpData(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, out string msg)
        {
            // Settings are read outside the try, so a failure here reaches the caller instead of
            // coming back as a null result.
            GlobalParameter glob = new PageGlobal().GetGlobalParameter();
            msg = "";
            try
            {
                DateTime now = DateTime.Now;
                // A non-numeric MaxDetailNum throws here and comes back as null with the exception
                // message.
                int maxDetailNum = int.Parse(glob.MaxDetailNum);
                maxDetailNum = 8;
                // The fpdm and fphm set here are copied into every detail row below.
                BaiWangFpCopyData baiWangInvoice = new BaiWangFpCopyData()
                {
                    bbh = glob.InterfaceVersion,
                    fpdm = "9999988888",
                    fphm = "99998888"
                };
                // The invoice kind code depends on the category; any other category leaves fpzl_dm
                // unset, and every row copies that.
                if (category == 1)
                {
                    baiWangInvoice.fpzl_dm = "004";
                }
                else if (category == 0)
                {
                    baiWangInvoice.fpzl_dm = "007";
                }
                else if (category == 2)
                {
                    baiWangInvoice.fpzl_dm = "026";
                }
                baiWangInvoice.fpzt = "3";
                // Address with phone, and bank name with account, are joined with no separator
                // between them.
                baiWangInvoice.gf_dzdh = item.CustomerInfo + item.CustomerTelephone;
                baiWangInvoice.gf_nsrmc = item.CustomerName;
                baiWangInvoice.gf_nsrsbh = item.CustomerDutyNo;
                baiWangInvoice.gf_yhzh = item.CustomerBankName + item.CustomerBank;
                // Only today's date is used; the time part is always 23:59:58.00 whatever the
                // current time is.
                baiWangInvoice.kprq = DateTime.Today.ToString("yyyy-MM-dd 23:59:58.00");
                // The remark is exported only when FlagExportRemark is "1", and a null
                // ExtendField5 becomes an empty string.
                baiWangInvoice.bz = glob.FlagExportRemark.Equals("1") ? (string.IsNullOrEmpty(item.ExtendField5) ? string.Empty : item.ExtendField5) : string.Empty;
                baiWangInvoice.skpbh = "";
                baiWangInvoice.ssyf = DateTime.Today.ToString("yyyyMM");
                // First() throws on an empty line list, so an empty bill comes back as null with
                // the exception message.
                baiWangInvoice.zyspmc = sub_data.First().ProductName;
                // Electronic invoices (category 2) always get qdbz "0"; the others get "1" when
                // the line count exceeds the limit, which is capped at 8, so 9 lines give "1" and
                // 8 give "0".
                if (maxDetailNum <= 0 && category != 2)
                {
                    baiWangInvoice.qdbz = "1";
                }
                else if (category != 2)
                {
                    baiWangInvoice.qdbz = sub_data.Count > (maxDetailNum > 0 && maxDetailNum <= 8 ? maxDetailNum : 8) ? "1" : "0";
                }
                else
                {
                    baiWangInvoice.qdbz = "0";
                }
                baiWangInvoice.Sub_Data = new List<BaiWangFpCopyData_Info>();
                Decimal TotalAmount = 0;
                Decimal TotalNoTaxAmount = 0;
                Decimal TotalTaxAmount = 0;
                Decimal TotalTaxAmountNotRound = 0;
                int sequence = 1;
                foreach (var orderItem in sub_data)
                {
                    Decimal dprice = 0;
                    Decimal dnoTaxPrice = 0;//不含税单价
                    Decimal dAmount = 0;
                    Decimal dnoTaxAmount = 0;//不含税金额
                    Decimal dTaxAmount = 0;
                    // With FlagExportIncludeTax "0" the figures come from the net amount, e.g.
                    // AmountNoDuty 100 at 13 gives gross 113 and tax 13; any other value derives
                    // them from AmountInDuty instead.
                    if (glob.FlagExportIncludeTax.Equals("0"))
                    {
                        dAmount = Math.Round(orderItem.AmountNoDuty * (1 + (decimal)orderItem.DutyPercent * 0.01m), 14);
                        dnoTaxAmount = orderItem.AmountNoDuty;
                        dTaxAmount = orderItem.AmountNoDuty * (decimal)orderItem.DutyPercent * 0.01m;
                        dprice = dAmount / orderItem.ProductNum;
                        dnoTaxPrice = orderItem.AmountNoDuty / orderItem.ProductNum;
                    }
                    else
                    {
                        dAmount = orderItem.AmountInDuty;
                        dnoTaxAmount = orderItem.AmountInDuty / (1 + (decimal)orderItem.DutyPercent * 0.01m);
                        dTaxAmount = orderItem.AmountInDuty - dnoTaxAmount;
                        dnoTaxPrice = dnoTaxAmount / orderItem.ProductNum;
                        dprice = orderItem.AmountInDuty / orderItem.ProductNum;
                    }
                    BaiWangFpCopyData_Info inModel = new BaiWangFpCopyData_Info();

                    inModel.hsbz = "1";
                    //单价含税标识默认值为1-含税
                    inModel.spdj = dprice.ToString().Contains('.') ? dprice.ToString().TrimEnd('0').TrimEnd('.').Trim() : dprice.ToString();
                    inModel.je = dAmount.ToString();
                    // Row tax is rounded to two places with the default to-even rule, so 0.125
                    // becomes 0.12.
                    inModel.se = Math.Round(dTaxAmount, 2).ToString();
                    // The rate is shown as a trimmed fraction, e.g. 13 gives "0.13" and 6 gives
                    // "0.06"; a zero rate is written as "0.00".
                    inModel.sl = Convert.ToDecimal(orderItem.DutyPercent) * 0.01m == 0 ? "0.00" : (Convert.ToDecimal(orderItem.DutyPercent) * 0.01m).ToString().TrimEnd('0').TrimEnd('.');
                    inModel.yhzcbz = "0";
                    inModel.yhzc = "";
                    // The net total adds the gross minus the rounded tax for each line, e.g. 113 -
                    // 13.00 = 100.00, so it agrees with the rounded row tax.
                    TotalNoTaxAmount += Math.Round(dAmount - Math.Round(dTaxAmount, 2), 2);
                    TotalTaxAmount += dTaxAmount;
                    // Despite its name this total sums the rounded row tax, and it becomes the
                    // header se.
                    TotalTaxAmountNotRound += Math.Round(dTaxAmount, 2); 
                    // With FlagExportIsTaxFree "0", each line whose ExtendField7 is not "1" gets
                    // the preferential flag, zero price, tax and rate, and its rounded
                    // AmountNoDuty is added to the net total on top of the amount already added
                    // above.
                    if (glob.FlagExportIsTaxFree.Equals("0"))
                    {
                        if (orderItem.ExtendField7 != "1")
                        {
                            inModel.spdj = "0.00";
                            inModel.se = "0.00";
                            inModel.sl = "0.00";
                            inModel.yhzcbz = "1";
                            inModel.yhzc = "免税";
                            TotalNoTaxAmount += Math.Round(orderItem.AmountNoDuty, 2);
                        }
                    }
                    // The gross total sums dAmount without rounding.
                    TotalAmount += dAmount;
                    // Empty strings fall back to "0.00" so the output never carries blank amount
                    // fields.
                    inModel.spdj = string.IsNullOrEmpty(inModel.spdj) ? "0.00" : inModel.spdj;
                    inModel.je = string.IsNullOrEmpty(inModel.je) ? "0.00" : inModel.je;
                    inModel.se = string.IsNullOrEmpty(inModel.se) ? "0.00" : inModel.se;
                    inModel.sl = string.IsNullOrEmpty(inModel.sl) ? "0.00" : inModel.sl;

                    // The quantity is trimmed the same way as the price, e.g. 2.000 becomes "2".
                    inModel.spsl = orderItem.ProductNum.ToString().Contains('.') ? orderItem.ProductNum.ToString().TrimEnd('0').TrimEnd('.').Trim() : orderItem.ProductNum.ToString();//开票数量
                    inModel.spsl = string.IsNullOrEmpty(inModel.spsl) ? "0.00" : inModel.spsl;//开票数量

                    inModel.fpzl_dm = baiWangInvoice.fpzl_dm;
                    inModel.fpdm = baiWangInvoice.fpdm;
                    inModel.fphm = baiWangInvoice.fphm;
                    // fpmxxh numbers the rows from 1 in list order.
                    inModel.fpmxxh = sequence.ToString();
                    inModel.spmc = orderItem.ProductName;
                    string ProductSku = string.Empty;//打印产品规格
                    // Specification text: with both flags "1" it is ProductSku and ExtendField4
                    // joined with no separator and line breaks removed, e.g. "A1" and "red" give
                    // "A1red"; with only the SKU flag it is ProductSku, with only the type flag it
                    // is ExtendField4, and otherwise it is empty.
                    if (glob.FlagExportProductSku.Equals("1"))
                    {
                        if (glob.FlagExportProductType.Equals("1"))
                        {
                            ProductSku = string.IsNullOrEmpty(orderItem.ProductSku) ?
                            (string.IsNullOrEmpty(orderItem.ExtendField4) ? string.Empty : orderItem.ExtendField4.Trim().Replace("\r", "").Replace("\n", ""))
                            :
                            (string.IsNullOrEmpty(orderItem.ExtendField4) ? orderItem.ProductSku.Trim().Replace("\r", "").Replace("\n", "") : orderItem.ProductSku.Trim().Replace("\r", "").Replace("\n", "") + orderItem.ExtendField4.Trim().Replace("\r", "").Replace("\n", ""));
                        }
                        else
                        {
                            ProductSku = string.IsNullOrEmpty(orderItem.ProductSku) ? string.Empty : orderItem.ProductSku;
                        }
                    }
                    else
                    {
                        if (glob.FlagExportProductType.Equals("1"))
                        {
                            ProductSku = string.IsNullOrEmpty(orderItem.ExtendField4) ? string.Empty : orderItem.ExtendField4;
                        }
                        else
                        {
                            ProductSku = string.Empty;//打印产品规格
                        }
                    }
                    inModel.ggxh = ProductSku;
                    // The unit is trimmed, loses line breaks and is XML-escaped, so "kg&box"
                    // becomes "kg&amp;box".
                    inModel.jldw = SecurityElement.Escape(orderItem.ProductUnit.Trim().Replace("\r", "").Replace("\n", ""));
                    inModel.scbm = orderItem.ProductCode;
                    // ExtendField8 "1" marks a line as refined oil, which the mixing check at the
                    // end relies on.
                    inModel.spzl = orderItem.ExtendField8 == "1" ? "成品油" : "";
                    baiWangInvoice.Sub_Data.Add(inModel);
                    sequence++;
                }
                // The header totals come from the running sums, so they are only correct after
                // every line has been processed.
                baiWangInvoice.hjje = TotalNoTaxAmount.ToString();
                baiWangInvoice.hjje = string.IsNullOrEmpty(baiWangInvoice.hjje) ? "0.00" : baiWangInvoice.hjje;
                baiWangInvoice.jshj = TotalAmount.ToString();
                baiWangInvoice.jshj = string.IsNullOrEmpty(baiWangInvoice.jshj) ? "0.00" : baiWangInvoice.jshj;
                // Multiplying by 1.00m adds two decimal places to the text, e.g. 13 becomes
                // "13.00".
                baiWangInvoice.se = (TotalTaxAmountNotRound * 1.00m).ToString();
                baiWangInvoice.se = string.IsNullOrEmpty(baiWangInvoice.se) ? "0.00" : baiWangInvoice.se;
                // The header rate is set only when every row has the same rate text; mixed rates
                // leave it null.
                if (baiWangInvoice.Sub_Data.GroupBy(f => f.sl).Count() == 1)
                {
                    baiWangInvoice.sl = baiWangInvoice.Sub_Data.First().sl;
                }
                else
                {
                    baiWangInvoice.sl = null;
                }
                // Refined-oil lines may not be mixed with other lines; the data is still returned
                // with msg set, so callers must check msg and not only test for null.
                int YhzcProductCount = baiWangInvoice.Sub_Data.Count(f => f.spzl == "成品油");
                if (YhzcProductCount > 0)
                {
                    if (YhzcProductCount != baiWangInvoice.Sub_Data.Count)
                    {
                        msg = "成品油商品和常规商品不能混开";
                        return baiWangInvoice;
                    }
                }
                msg = "";
                return baiWangInvoice;
            }
            catch (Exception ex)
            {
                // Any failure while building returns null, with the exception message in msg.
                msg = ex.Message;
                return null;
            }
        }//百望数据转化

        /// <summary>
        /// 创建爱信诺数据
        /// </summary>
        /// <param name="category"></param>
        /// <param name="item"></param>
        /// <param name="sub_data"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static FpCopyData CreateAisinoFpCopyData(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, out string msg)
        {
            // Both settings reads run outside the try, so their failures reach the caller.
            GlobalParameter glob = new PageGlobal().GetGlobalParameter();
            DataCustomerInfo saleInfo = new PageSaleInformation().GetCustomerInfo();
            try
            {
                DateTime now = DateTime.Now;
                FpCopyData FpCopyData = new FpCopyData()//主发票
                {
                    bmbbbh = glob.InterfaceVersion
                };
                string prductList = string.Empty;//商品名称拼接，由于主发票需要
                FpCopyData.bz = glob.FlagExportRemark.Equals("1") ? (string.IsNullOrEmpty(item.ExtendField5) ? string.Empty : item.ExtendField5) : string.Empty;
                // A non-numeric MaxDetailNum throws here and comes back as null with the message.
                int maxDetailNum = int.Parse(glob.MaxDetailNum);
                maxDetailNum = 8;
                FpCopyData.fhr = item.Reviewer;
                // The category picks the one-letter invoice kind; any other category leaves fpzl
                // unset, and every row copies that.
                if (category == 1)
                {
                    FpCopyData.fpzl = "s";
                }
                else if (category == 0)
                {
                    FpCopyData.fpzl = "c";
                }
                else if (category == 2)
                {
                    FpCopyData.fpzl = "p";
                }
                FpCopyData.gfdzdh = item.CustomerInfo + item.CustomerTelephone;
                FpCopyData.gfmc = item.CustomerName;
                FpCopyData.gfsh = item.CustomerDutyNo;
                FpCopyData.gfyhzh = item.CustomerBankName + item.CustomerBank;
                // Invoice date and tax month both use tomorrow, so on the last day of a month ssyf
                // already names the next month.
                FpCopyData.kprq = now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
                FpCopyData.skr = item.Payee;
                FpCopyData.ssyf = now.AddDays(1).ToString("yyyyMM");
                FpCopyData.xsdjbh = item.SaleNo;
                FpCopyData.zyspmc = "";
                // The list flag follows the same rule as the BaiWang builder: always "0" for
                // category 2, otherwise "1" only above the limit, which is capped at 8.
                if (maxDetailNum <= 0 && category != 2)
                {
                    FpCopyData.qdbz = "1";
                }
                else if (category != 2)
                {
                    FpCopyData.qdbz = sub_data.Count > (maxDetailNum > 0 && maxDetailNum <= 8 ? maxDetailNum : 8) ? "1" : "0";
                }
                else
                {
                    FpCopyData.qdbz = "0";
                }
                FpCopyData.DataList = new List<FpCopyData_Info>();
                Decimal TotalAmount = 0;
                Decimal TotalNoTaxAmount = 0;
                Decimal TotalTaxAmount = 0;
                Decimal TotalTaxAmountNotRound = 0;
                foreach (var orderItem in sub_data)
                {
                    // Only the first line's name, with the "等" suffix added, becomes the main
                    // product name.
                    if (string.IsNullOrEmpty(FpCopyData.zyspmc))
                    {
                        FpCopyData.zyspmc = orderItem.ProductName + "等";
                    }
                    Decimal dprice = 0;
                    Decimal dAmount = 0;
                    Decimal dnoTaxPrice = 0;
                    Decimal dnoTaxAmount = 0;
                    Decimal dTaxAmount = 0;

                    dnoTaxPrice = orderItem.PriceInDuty / (1 + (decimal)orderItem.DutyPercent * 0.01m);
                    // The price is the two-place gross divided by quantity, rounded away from
                    // zero; e.g. 113 over 3 at 13% gives 37.666…, re-rounding price times quantity
                    // restores 113.00, the net amount is 100 and the tax is 13.
                    dprice = Math.Round(orderItem.AmountInDuty, 2, MidpointRounding.AwayFromZero) / orderItem.ProductNum;
                    dAmount = Math.Round(dprice * orderItem.ProductNum, 2, MidpointRounding.AwayFromZero);
                    dnoTaxAmount = Math.Round(orderItem.AmountInDuty, 2, MidpointRounding.AwayFromZero) / (1 + (decimal)orderItem.DutyPercent * 0.01m);
                    // Tax uses the unrounded AmountInDuty minus the net amount, so it can differ
                    // from the rounded gross by less than a cent.
                    dTaxAmount = orderItem.AmountInDuty - dnoTaxAmount;

                    FpCopyData_Info inModel = new FpCopyData_Info();
                    inModel.dj = dprice.ToString();
                    inModel.je = dnoTaxAmount.ToString();
                    inModel.se = dTaxAmount.ToString();
                    inModel.slv = Convert.ToDecimal(orderItem.DutyPercent) * 0.01m == 0 ? "0.00" : (Convert.ToDecimal(orderItem.DutyPercent) * 0.01m).ToString().TrimEnd('0').TrimEnd('.');
                    inModel.xsyh = "0";
                    inModel.yhsm = "";
                    inModel.lslvbs = "";

                    TotalNoTaxAmount += dnoTaxAmount;
                    TotalTaxAmount += dTaxAmount;
                    // Here the rounded tax total uses away-from-zero rounding, unlike the default
                    // to-even rounding in the BaiWang builder.
                    TotalTaxAmountNotRound += Math.Round(dTaxAmount, 2, MidpointRounding.AwayFromZero);
                    // With FlagExportIsTaxFree "1", zero-rate lines get trimmed price and amount,
                    // zero tax and rate, and the preferential and zero-rate flags set to "1".
                    if (glob.FlagExportIsTaxFree.Equals("1"))
                    {
                        if (orderItem.DutyPercent == 0)
                        {
                            inModel.dj = dprice.ToString().TrimEnd('0').TrimEnd('.');
                            inModel.je = dnoTaxAmount.ToString().TrimEnd('0').TrimEnd('.');
                            inModel.se = "0.00";
                            inModel.slv = "0.00";
                            inModel.xsyh = "1";
                            inModel.yhsm = "免税";
                            inModel.lslvbs = "1";
                            TotalNoTaxAmount += orderItem.AmountInDuty;
                        }
                    }
                    TotalAmount += dAmount;
                    inModel.dj = string.IsNullOrEmpty(inModel.dj) ? "0.00" : inModel.dj;
                    inModel.je = string.IsNullOrEmpty(inModel.je) ? "0.00" : inModel.je;
                    inModel.se = string.IsNullOrEmpty(inModel.se) ? "0.00" : inModel.se;
                    inModel.slv = string.IsNullOrEmpty(inModel.slv) ? "0.00" : inModel.slv;
                    inModel.FLBM = orderItem.ProductDutyCode;
                    inModel.fpzl = FpCopyData.fpzl;
                    string ProductSku = string.Empty;
                    // Here the flags count as on when they are non-empty and not "0", while the
                    // BaiWang builder requires exactly "1"; joined parts are separated by a space,
                    // e.g. "A1 red".
                    if (!string.IsNullOrEmpty(glob.FlagExportProductSku) && !glob.FlagExportProductSku.Equals("0"))
                    {
                        if (!string.IsNullOrEmpty(glob.FlagExportProductType) && !glob.FlagExportProductType.Equals("0"))
                        {
                            ProductSku = string.IsNullOrEmpty(orderItem.ProductSku) ?
                            (string.IsNullOrEmpty(orderItem.ExtendField4) ? "" : orderItem.ExtendField4.Trim().Replace("\r", "").Replace("\n", ""))
                            :
                            (string.IsNullOrEmpty(orderItem.ExtendField4) ? orderItem.ProductSku.Trim().Replace("\r", "").Replace("\n", "") : orderItem.ProductSku.Trim().Replace("\r", "").Replace("\n", "") + " " + orderItem.ExtendField4.Trim().Replace("\r", "").Replace("\n", ""));
                        }
                        else
                        {
                            ProductSku = string.IsNullOrEmpty(orderItem.ProductSku) ? "" : orderItem.ProductSku.Trim().Replace("\r", "").Replace("\n", "");
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(glob.FlagExportProductType) && !glob.FlagExportProductType.Equals("0"))
                        {
                            ProductSku = string.IsNullOrEmpty(orderItem.ExtendField4) ? "" : orderItem.ExtendField4.Trim().Replace("\r", "").Replace("\n", "");
                        }
                        else
                        {
                            ProductSku = string.Empty;//打印产品规格
                        }
                    }

                    inModel.ggxh = ProductSku.InsusSubstring(globalSetting.ProductGGXHlenth);
                    inModel.jldw = SecurityElement.Escape(orderItem.ProductUnit.Trim().Replace("\r", "").Replace("\n", ""));
                    // The quantity is always trimmed, e.g. 2.000 becomes "2", and an empty result
                    // falls back to "0.00".
                    inModel.sl = orderItem.ProductNum.ToString().TrimEnd('0').TrimEnd('.');
                    inModel.sl = string.IsNullOrEmpty(inModel.sl) ? "0.00" : inModel.sl;
                    inModel.spbh = orderItem.ProductCode;
                    inModel.spmc = orderItem.ProductName.InsusSubstring(globalSetting.ProductNamelenth);
                    inModel.spzl = orderItem.ExtendField8 == "1" ? "成品油" : "";
                    // Each row repeats the header list flag as 1 or 0.
                    inModel.FPHXZ = FpCopyData.qdbz == "1" ? 1 : 0;
                    FpCopyData.DataList.Add(inModel);
                }
                // The net total is the gross total minus the rounded tax, trimmed, e.g. 113.00 ×
                // 1.00 − 13.00 = 100.0000, which becomes "100".
                FpCopyData.hjje = (TotalAmount * 1.00m - TotalTaxAmountNotRound).ToString().TrimEnd('0').TrimEnd('.');
                FpCopyData.hjje = string.IsNullOrEmpty(FpCopyData.hjje) ? "0.00" : FpCopyData.hjje;
                // The header tax is the rounded tax total trimmed the same way, e.g. 13.0000
                // becomes "13".
                FpCopyData.hjse = (TotalTaxAmountNotRound * 1.00m).ToString().TrimEnd('0').TrimEnd('.');
                FpCopyData.hjse = string.IsNullOrEmpty(FpCopyData.hjse) ? "0.00" : FpCopyData.hjse;
                // The header rate is kept only when all rows share one rate text, and is otherwise
                // null.
                if (FpCopyData.DataList.GroupBy(f => f.slv).Count() == 1)
                {
                    FpCopyData.slv = FpCopyData.DataList.First().slv;
                }
                else
                {
                    FpCopyData.slv = null;
                }
                // A mix of refined-oil and other lines is returned with msg set; an all-oil
                // invoice and an invoice with no oil lines each get their own fixed yysbz flag
                // string.
                int YhzcProductCount = FpCopyData.DataList.Count(f => f.spzl == "成品油");
                if (YhzcProductCount > 0)
                {
                    if (YhzcProductCount != FpCopyData.DataList.Count)
                    {
                        msg = "成品油商品和常规商品不能混开";
                        return FpCopyData;
                    }
                    else
                    {
                        FpCopyData.yysbz = "00000000001000000000";
                    }
                }
                else
                {
                    FpCopyData.yysbz = "00000000000000000000";
                }
                msg = "";
                return FpCopyData;
            }
            catch (Exception ex)
            {
                // Any exception while building returns null, with its message in msg.
                msg = ex.Message;
                return null;
            }
        }
    }
}
