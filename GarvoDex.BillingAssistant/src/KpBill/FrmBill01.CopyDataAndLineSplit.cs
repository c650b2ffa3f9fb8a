/*
 * Builds invoice-export objects for two tax-device formats from a bill and its detail lines,
 * checks that the invoicing program's window matches the requested invoice kind, and splits one
 * bill into two new bills by chosen detail lines. Both builders read the global parameters, turn
 * each line's amounts, rate, quantity and spec text into strings, total them into header fields,
 * and report through the out message. An exception gives null plus its message, while a mix of oil
 * and other goods gives the entity plus a message, so callers must check msg as well as null. The
 * split handler reads the bill grid and the detail grid, inserts two new bills with re-parented
 * copies of the lines, then sets the source bill to status 100 and rebinds the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using ExtensionHelper;
using log4net;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using Newtonsoft.Json;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;
namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock, IDelay
    {
        #region 百望创建金税盘发票类

        /// <summary>
        /// 创建金税盘发票类
        /// </summary>
        /// <param name="category">发票分类</param>
        /// <param name="item">单据信息</param>
        /// <param name="sub_data">单据商品列表</param>
        /// <returns></returns>
        public static BaiWangFpCopyData CreateBaiWangFpData(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, out string msg)
        {
            // The parameters are read before the try block, so a failure here is not turned into a
            // message; everything after it is.
            GlobalParameter param = new PageGlobal().GetGlobalParameter();
            msg = "";
            try
            {
                DateTime d = System.DateTime.Now;
                // MaxDetailNum must still parse as an integer, or the method returns null with the
                // parse error in msg, even though the next line sets the limit to 8.
                int maxDetailNum = Int32.Parse(param.MaxDetailNum);
                maxDetailNum = 8;
                BaiWangFpCopyData entity = new BaiWangFpCopyData()
                {
                    bbh = param.InterfaceVersion,
                    fpdm = "9999988888",
                    fphm = "99998888"
                };

                // Categories 1, 0 and 2 pick the invoice kind code; any other value leaves fpzl_dm
                // unset.
                if (category == 1)
                {
                    entity.fpzl_dm = "004"; //专票
                }
                else if (category == 0)
                {
                    entity.fpzl_dm = "007";
                }
                else if (category == 2)
                {
                    entity.fpzl_dm = "026"; //增值税电子专票
                }

                entity.fpzt = "3";
                entity.gf_dzdh = item.CustomerInfo + item.CustomerTelephone;
                entity.gf_nsrmc = item.CustomerName;
                entity.gf_nsrsbh = item.CustomerDutyNo;
                entity.gf_yhzh = item.CustomerBankName + item.CustomerBank;
                // kprq is today's date with a fixed late time of day written into the format
                // string, and ssyf below is today's year and month.
                entity.kprq = System.DateTime.Today.ToString("yyyy-MM-dd 23:59:58.00");
                // The remark goes out only when FlagExportRemark is exactly "1"; a null or empty
                // ExtendField5 becomes an empty string.
                entity.bz = param.FlagExportRemark.Equals("1") == true ? string.IsNullOrEmpty(item.ExtendField5) ? string.Empty : item.ExtendField5 : string.Empty;
                entity.skpbh = "";
                entity.ssyf = System.DateTime.Today.ToString("yyyyMM");
                // First() throws on an empty detail list, which the catch turns into a null result
                // with the exception text in msg.
                entity.zyspmc = sub_data.First().ProductName;
                if (maxDetailNum <= 0 && category != 2) //增值税电子专票不限制明细行数
                {
                    entity.qdbz = "1";
                }
                else
                {
                    if (category != 2)
                    {
                        // With the limit at 8, categories 0 and 1 get qdbz "1" only above eight
                        // lines: nine lines give "1", eight give "0". Category 2 takes the else
                        // branch and gets "0" whatever the count.
                        entity.qdbz = sub_data.Count > (maxDetailNum <= 0 || maxDetailNum > 8 ? 8 : maxDetailNum) ? "1" : "0";
                    }
                    else
                    {
                        entity.qdbz = "0";
                    }
                }

                entity.Sub_Data = new List<BaiWangFpCopyData_Info>();
                decimal jshj = 0M;
                decimal hjje = 0M;
                decimal totalTax = 0M;
                decimal totalRoundTax = 0M;
                int count = 1;
                foreach (GarvoDex_BillRelationInfo det in sub_data)
                {
                    decimal spdj = 0M;
                    decimal spje = 0M;
                    decimal spjehj = 0M;
                    decimal spjewsje = 0M;
                    decimal spjesje = 0M;

                    //不含税
                    if (param.FlagExportIncludeTax.Equals("0") == true)
                    {
                        // When FlagExportIncludeTax is "0" the amounts are treated as net:
                        // AmountNoDuty 100, DutyPercent 13 and ProductNum 4 give gross 113, tax 13
                        // and a gross unit price of 28.25. A ProductNum of zero throws
                        // DivideByZeroException and the method returns null.
                        spjehj = Math.Round((det.AmountNoDuty * (decimal.One + det.DutyPercent * 0.01M)), 14);
                        spjewsje = det.AmountNoDuty;
                        spjesje = det.AmountNoDuty * det.DutyPercent * 0.01M;
                        spdj = spjehj / det.ProductNum;
                        spje = det.AmountNoDuty / det.ProductNum;
                    }
                    else
                    {
                        // Otherwise the gross is split back out: AmountInDuty 113 at 13 percent
                        // gives net 113 / 1.13 = 100 and tax 13, and spdj is again the gross unit
                        // price, 28.25 for four units.
                        spjehj = det.AmountInDuty;
                        spjewsje = det.AmountInDuty / (decimal.One + det.DutyPercent * 0.01M);
                        spjesje = det.AmountInDuty - spjewsje;
                        spje = spjewsje / det.ProductNum;
                        spdj = det.AmountInDuty / det.ProductNum;
                    }

                    BaiWangFpCopyData_Info baiWangInvoiceData_Info = new BaiWangFpCopyData_Info();
                    baiWangInvoiceData_Info.hsbz = "1"; //含税价标志：默认为1
                    // Trailing zeros are dropped only when the text has a decimal point, so
                    // 28.2500 becomes "28.25" and 30.00 becomes "30", while a plain 30 is left
                    // alone instead of losing its zero.
                    baiWangInvoiceData_Info.spdj = spdj.ToString().Contains('.') == true ? spdj.ToString().TrimEnd('0').TrimEnd('.') : spdj.ToString();
                    // je carries the unrounded gross amount, while se is the tax rounded to two
                    // places with Math.Round's default banker's rounding, where 0.125 becomes
                    // 0.12.
                    baiWangInvoiceData_Info.je = spjehj.ToString();
                    baiWangInvoiceData_Info.se = Math.Round(spjesje, 2).ToString();
                    string strSl;
                    // The rate is written as a fraction, so DutyPercent 13 gives "0.13" and 6
                    // gives "0.06"; a zero rate is written directly as "0.00" instead of going
                    // through the trimming.
                    if (det.DutyPercent * 0.01M == 0)
                    {
                        strSl = "0.00";

                    }
                    else
                    {
                        decimal sl = det.DutyPercent * 0.01M;
                        strSl = sl.ToString().TrimEnd('0').TrimEnd('.');
                    }
                    baiWangInvoiceData_Info.sl = strSl;
                    baiWangInvoiceData_Info.yhzcbz = "0";
                    baiWangInvoiceData_Info.yhzc = "";
                    // hjje adds each line's net as the gross minus the two-place tax, rounded to
                    // two places, so a 113 gross with 13.00 tax adds 100.00.
                    hjje = hjje + Math.Round(spjehj - Math.Round(spjesje, 2), 2);
                    totalTax += spjesje;

                    // totalRoundTax sums the same two-place tax values and later becomes the
                    // header se.
                    totalRoundTax += Math.Round(spjesje, 2);

                    // When this flag is "0", lines whose ExtendField7 is not "1" are written as
                    // tax-exempt. Their net amount is counted in hjje only once, above.
                    if (param.FlagExportIsTaxFree.Equals("0") == true)
                    {
                        if (det.ExtendField7 != "1") //1免税 0非免税 ,发票免税
                        {
                            baiWangInvoiceData_Info.spdj = "0.00";
                            baiWangInvoiceData_Info.se = "0.00";
                            baiWangInvoiceData_Info.sl = "0.00";
                            baiWangInvoiceData_Info.yhzcbz = "1";
                            baiWangInvoiceData_Info.yhzc = "免税";
                        }
                    }

                    // jshj sums the unrounded gross amounts of all lines and becomes the header
                    // jshj.
                    jshj += spjehj;
                    // These fallbacks replace any empty string with "0.00" so no line field is
                    // sent blank.
                    baiWangInvoiceData_Info.spdj = string.IsNullOrEmpty(baiWangInvoiceData_Info.spdj) ? "0.00" : baiWangInvoiceData_Info.spdj;
                    baiWangInvoiceData_Info.je = string.IsNullOrEmpty(baiWangInvoiceData_Info.je) ? "0.00" : baiWangInvoiceData_Info.je;
                    baiWangInvoiceData_Info.se = string.IsNullOrEmpty(baiWangInvoiceData_Info.se) ? "0.00" : baiWangInvoiceData_Info.se;
                    baiWangInvoiceData_Info.sl = string.IsNullOrEmpty(baiWangInvoiceData_Info.sl) ? "0.00" : baiWangInvoiceData_Info.sl;
                    // Quantity uses the same trimming as the unit price: 2.000 becomes "2" and
                    // 1.50 becomes "1.5".
                    baiWangInvoiceData_Info.spsl = det.ProductNum.ToString().Contains('.') == true ? det.ProductNum.ToString().TrimEnd('0').TrimEnd('.') : det.ProductNum.ToString();


                    baiWangInvoiceData_Info.spsl = string.IsNullOrEmpty(baiWangInvoiceData_Info.spsl) ? "0.00" : baiWangInvoiceData_Info.spsl;
                    // Each line repeats the header's invoice kind, code and number, and fpmxxh
                    // numbers the lines from 1 in input order.
                    baiWangInvoiceData_Info.fpzl_dm = entity.fpzl_dm;
                    baiWangInvoiceData_Info.fpdm = entity.fpdm;
                    baiWangInvoiceData_Info.fphm = entity.fphm;
                    baiWangInvoiceData_Info.fpmxxh = count.ToString();
                    baiWangInvoiceData_Info.spmc = det.ProductName;
                    string spggxh;
                    // Both flags must be exactly "1" to count: both on joins the trimmed SKU and
                    // ExtendField4 with no separator and no line breaks, SKU only uses the SKU as
                    // stored, type only uses ExtendField4 as stored, and neither leaves ggxh
                    // empty. SKU "A1" with ExtendField4 "Red" gives "A1Red".
                    if (param.FlagExportProductSku.Equals("1") == true)
                    {
                        if (param.FlagExportProductType.Equals("1") == true)
                        {
                            spggxh = string.IsNullOrEmpty(det.ProductSku) == true ? string.IsNullOrEmpty(det.ExtendField4) == true ? string.Empty : det.ExtendField4.Trim().Replace("\r", "").Replace("\n", "") : string.IsNullOrEmpty(det.ExtendField4) == true ? det.ProductSku.Trim().Replace("\r", "").Replace("\n", "") : det.ProductSku.Trim().Replace("\r", "").Replace("\n", "") + det.ExtendField4.Trim().Replace("\r", "").Replace("\n", "");
                        }
                        else
                        {
                            spggxh = string.IsNullOrEmpty(det.ProductSku) == true ? string.Empty : det.ProductSku;
                        }
                    }
                    else
                    {
                        if (param.FlagExportProductType.Equals("1") == true)
                        {
                            spggxh = string.IsNullOrEmpty(det.ExtendField4) == true ? string.Empty : det.ExtendField4;
                        }
                        else
                        {
                            spggxh = string.Empty;
                        }
                    }
                    baiWangInvoiceData_Info.ggxh = spggxh;
                    // The unit is trimmed, stripped of line breaks and XML-escaped by
                    // SecurityElement.Escape, so "<box>" becomes "&lt;box&gt;"; a null ProductUnit
                    // throws and ends in a null result.
                    baiWangInvoiceData_Info.jldw = SecurityElement.Escape(det.ProductUnit.Trim().Replace("\r", "").Replace("\n", ""));
                    baiWangInvoiceData_Info.scbm = det.ProductCode;
                    // ExtendField8 "1" marks a line as refined oil, which the mixing check at the
                    // end counts.
                    baiWangInvoiceData_Info.spzl = det.ExtendField8 == "1" ? "成品油" : ""; //成品油
                    entity.Sub_Data.Add(baiWangInvoiceData_Info);
                    count++;
                }
                // Header totals use decimal's own ToString, so their decimal places follow the
                // sums rather than a fixed format.
                entity.hjje = hjje.ToString();
                entity.hjje = string.IsNullOrEmpty(entity.hjje) ? "0.00" : entity.hjje;
                entity.jshj = jshj.ToString();
                entity.jshj = string.IsNullOrEmpty(entity.jshj) ? "0.00" : entity.jshj;
                // Multiplying by 1.00M gives the tax total at least two decimal places, so a total
                // of 13 is written as "13.00".
                entity.se = (totalRoundTax * 1.00M).ToString();
                entity.se = string.IsNullOrEmpty(entity.se) ? "0.00" : entity.se;

                // A header rate is set only when every line has the same sl string; mixed rates
                // leave it null.
                if (entity.Sub_Data.GroupBy(p => p.sl).Count() == 1)
                {
                    entity.sl = entity.Sub_Data.First().sl;
                }
                else
                {
                    entity.sl = null;
                }

                //判断开票类型是否是成品油--成品油商品和常规商品不能混开
                int spzlCount = entity.Sub_Data.Count(p => p.spzl == "成品油");
                // A mix of oil and other lines sets the message but still returns the built
                // entity, so a caller must treat a non-empty msg as a failure even when the result
                // is not null.
                if (spzlCount > 0 && spzlCount != entity.Sub_Data.Count)
                {
                    msg = "成品油商品和常规商品不能混开";
                    return entity;
                }

                msg = "";
                return entity;
            }
            catch (Exception ex)
            {
                // Any exception, from parsing, an empty list, a zero quantity or a null field,
                // ends here as null with its message.
                msg = ex.Message;
                return null;
            }
        }
        #endregion

        #region 辽宁航天爱信诺创建税控盘发票类

        /// <summary>
        /// 创建税控盘发票类
        /// </summary>
        /// <param name="category">发票分类</param>
        /// <param name="item">单据信息</param>
        /// <param name="sub_data">单据商品列表</param>
        /// <returns></returns>
        public static FpCopyData CreateAisinoFpCopyData(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, out string msg)
        {
            // Parameters are read outside the try, so only failures after this point are reported
            // through msg.
            GlobalParameter param = new PageGlobal().GetGlobalParameter();
            DataCustomerInfo customer = new PageSaleInformation().GetCustomerInfo();

            msg = "";
            try
            {
                DateTime d = System.DateTime.Now;
                FpCopyData entity = new FpCopyData();
                entity.bmbbbh = param.InterfaceVersion;
                string remark = string.Empty; //获取备注信息
                // As in the other builder, MaxDetailNum must still parse as an integer or the
                // method returns null, though the limit used is 8.
                int maxDetailNum = Int32.Parse(param.MaxDetailNum);
                maxDetailNum = 8; //后台没有配置最大开票行数

                //备注栏
                if (param.FlagExportRemark.Equals("1") == true)
                {
                    remark = string.IsNullOrEmpty(item.ExtendField5) == true ? string.Empty : item.ExtendField5;
                }
                else
                {
                    remark = string.Empty;
                }
                // The remark follows FlagExportRemark the same way; fhr and skr come from the
                // bill's reviewer and payee.
                entity.bz = remark;
                entity.fhr = item.Reviewer;//复核人 税控盘使用单据的复核员
                // Categories 1, 0 and 2 map to "s", "c" and "p"; other values leave fpzl unset.
                if (category == 1)
                {
                    entity.fpzl = "s"; //专票
                }
                else if (category == 0)
                {
                    entity.fpzl = "c";
                }
                else if (category == 2)
                {
                    entity.fpzl = "p"; //增值税普通发票(电子)
                }
                entity.gfdzdh = item.CustomerInfo + item.CustomerTelephone;
                entity.gfmc = item.CustomerName;
                entity.gfsh = item.CustomerDutyNo;
                entity.gfyhzh = item.CustomerBankName + item.CustomerBank;
                // kprq is tomorrow's date with the current time of day and ssyf is tomorrow's year
                // and month, so a bill built on the last day of a month reports the next month.
                entity.kprq = d.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
                entity.skr = item.Payee;
                entity.ssyf = d.AddDays(1).ToString("yyyyMM");
                entity.xsdjbh = item.SaleNo;
                // zyspmc starts empty so the loop fills it once, from the first line's name plus
                // "等"; an empty list leaves it empty.
                entity.zyspmc = "";
                if (maxDetailNum <= 0 && category != 2) //增值税电子专票不限制明细行数
                {
                    entity.qdbz = "1";
                }
                else
                {
                    if (category != 2)
                    {
                        // Same listing rule: above eight lines, categories 0 and 1 get qdbz "1";
                        // category 2 gets "0".
                        entity.qdbz = sub_data.Count > (maxDetailNum <= 0 || maxDetailNum > 8 ? 8 : maxDetailNum) ? "1" : "0";
                    }
                    else
                    {
                        entity.qdbz = "0";
                    }
                }

                entity.DataList = new List<FpCopyData_Info>();
                // hjje sums each line's rounded gross and spje sums each line's tax rounded away
                // from zero; the header net is their difference.
                decimal hjje = 0M;
                decimal spje = 0M;
                decimal spje2 = 0M;
                decimal hjse = 0M;
                foreach (GarvoDex_BillRelationInfo det in sub_data)
                {
                    if (string.IsNullOrEmpty(entity.zyspmc))
                    {
                        entity.zyspmc = det.ProductName + "等"; //默认值
                    }
                    decimal dj = 0M;
                    decimal je = 0M;
                    decimal spje3 = 0M;
                    decimal spje4 = 0M;
                    decimal se = 0M;
                    dj = (det.PriceInDuty / (decimal.One + det.DutyPercent * 0.01M));
                    // je is the gross unit price: the gross rounded to two places away from zero,
                    // divided by quantity, so 113 over 4 gives 28.25, and spje3 multiplies back to
                    // 113.00. A zero quantity throws and the method returns null.
                    je = Math.Round(det.AmountInDuty, 2, MidpointRounding.AwayFromZero) / det.ProductNum;
                    spje3 = Math.Round((je * det.ProductNum), 2, MidpointRounding.AwayFromZero);
                    // spje4 is the line's net from the rounded gross, 113 / 1.13 = 100, and se is
                    // the unrounded gross minus that net, 13; these become the line's dj, je and
                    // se texts.
                    spje4 = Math.Round(det.AmountInDuty, 2, MidpointRounding.AwayFromZero) / (1 + det.DutyPercent * 0.01M);
                    se = det.AmountInDuty - spje4;

                    FpCopyData_Info info = new FpCopyData_Info();
                    info.dj = je.ToString();
                    info.je = spje4.ToString();
                    info.se = se.ToString();
                    string strSlv;
                    if (det.DutyPercent * 0.01M == 0)
                    {
                        strSlv = "0.00";
                    }
                    else
                    {
                        decimal Slv = det.DutyPercent * 0.01M;
                        strSlv = Slv.ToString().TrimEnd('0').TrimEnd('.');
                    }
                    info.slv = strSlv;
                    info.xsyh = "0";
                    info.yhsm = "";
                    info.lslvbs = "";

                    spje2 = spje2 + spje4;
                    hjse = hjse + se;
                    // The header tax uses each line's tax rounded with
                    // MidpointRounding.AwayFromZero, so 0.125 counts as 0.13, while the line keeps
                    // its unrounded se text.
                    spje += Math.Round(se, 2, MidpointRounding.AwayFromZero);

                    // Here exemption applies when FlagExportIsTaxFree is "1" and the rate is zero,
                    // unlike the other builder's test on "0" and ExtendField7; exempt lines get
                    // trimmed price and net text, zero tax and rate, and the preferential markers.
                    if (param.FlagExportIsTaxFree.Equals("1") == true)
                    {
                        if (det.DutyPercent == 0)
                        {
                            info.dj = je.ToString().TrimEnd('0').TrimEnd('.');
                            info.je = spje4.ToString().TrimEnd('0').TrimEnd('.');
                            info.se = "0.00";
                            info.slv = "0.00";
                            info.xsyh = "1";  //销售优惠
                            info.yhsm = "免税"; //优惠说明
                            info.lslvbs = "1"; //增值税特殊管理
                            spje2 = spje2 + det.AmountInDuty;
                        }
                    }

                    // hjje adds spje3 for every line, exempt or not.
                    hjje = hjje + spje3;
                    info.dj = string.IsNullOrEmpty(info.dj) ? "0.00" : info.dj;
                    info.je = string.IsNullOrEmpty(info.je) ? "0.00" : info.je;
                    info.se = string.IsNullOrEmpty(info.se) ? "0.00" : info.se;
                    info.slv = string.IsNullOrEmpty(info.slv) ? "0.00" : info.slv;
                    info.FLBM = det.ProductDutyCode;
                    info.fpzl = entity.fpzl;

                    string dprintStr = "";
                    // Here a flag counts as on when it is non-empty and not "0", so "2" also
                    // enables it, and the trimmed, line-break-free SKU and ExtendField4 are joined
                    // with a space: "A1" and "Red" give "A1 Red".
                    if (!string.IsNullOrEmpty(param.FlagExportProductSku) && !param.FlagExportProductSku.Equals("0"))
                    {
                        if (!string.IsNullOrEmpty(param.FlagExportProductType) && !param.FlagExportProductType.Equals("0"))
                        {
                            dprintStr = string.IsNullOrEmpty(det.ProductSku) ? string.IsNullOrEmpty(det.ExtendField4) ? "" : (det.ExtendField4.Trim().Replace("\r", "").Replace("\n", "")) : string.IsNullOrEmpty(det.ExtendField4) ? (det.ProductSku.Trim().Replace("\r", "").Replace("\n", "")) : det.ProductSku.Trim().Replace("\r", "").Replace("\n", "") + " " + (det.ExtendField4.Trim().Replace("\r", "").Replace("\n", ""));

                        }
                        else
                        {
                            dprintStr = string.IsNullOrEmpty(det.ProductSku) ? "" : (det.ProductSku.Trim().Replace("\r", "").Replace("\n", ""));
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(param.FlagExportProductType) && !param.FlagExportProductType.Equals("0"))
                        {
                            dprintStr = string.IsNullOrEmpty(det.ExtendField4) ? "" : (det.ExtendField4.Trim().Replace("\r", "").Replace("\n", ""));
                        }
                        else
                        {
                            dprintStr = string.Empty;
                        }
                    }
                    // The spec and, below, the product name pass through InsusSubstring with
                    // lengths from globalSetting before being stored.
                    info.ggxh = dprintStr.InsusSubstring(globalSetting.ProductGGXHlenth); //把数据库预留的值全部开出去
                    info.jldw = SecurityElement.Escape(det.ProductUnit.Trim().Replace("\r", "").Replace("\n", ""));
                    // Quantity text loses trailing zeros only when a decimal point is present, and
                    // an empty result becomes "0.00".
                    info.sl = det.ProductNum.ToString().Contains('.') == true ? det.ProductNum.ToString().TrimEnd('0').TrimEnd('.') : det.ProductNum.ToString();
                    info.sl = string.IsNullOrEmpty(info.sl) ? "0.00" : info.sl;
                    info.spbh = det.ProductCode;
                    info.spmc = det.ProductName.InsusSubstring(globalSetting.ProductNamelenth); //把数据库预留的值全部开出去
                    info.spzl = det.ExtendField8 == "1" ? "成品油" : ""; //成品油
                    // Every line copies the header's listing flag, 1 when qdbz is "1" and 0
                    // otherwise.
                    info.FPHXZ = entity.qdbz == "1" ? 1 : 0; //启用清单费用
                    entity.DataList.Add(info);
                }

                //解决总金额误差
                decimal yu = hjje * 1.00M - spje;
                // The header net is summed rounded gross minus summed rounded tax: lines of 113.00
                // and 56.50 with taxes 13.00 and 6.50 give 169.50 - 19.50 = 150.00, written "150".
                // The 1.00M factor keeps a decimal point in the text, so trimming removes only
                // fractional zeros.
                entity.hjje = yu.ToString().TrimEnd('0').TrimEnd('.');
                entity.hjje = string.IsNullOrEmpty(entity.hjje) ? "0.00" : entity.hjje;
                // hjse is the rounded tax total with trailing zeros removed, so 19.50 becomes
                // "19.5".
                entity.hjse = (spje * 1.00M).ToString().TrimEnd('0').TrimEnd('.');
                entity.hjse = string.IsNullOrEmpty(entity.hjse) ? "0.00" : entity.hjse;

                // The header rate is filled only when all lines share one slv string; with no
                // lines the group count is zero and it stays null.
                if (entity.DataList.GroupBy(p => p.slv).Count() == 1)
                {
                    entity.slv = entity.DataList.First().slv;
                }
                else
                {
                    entity.slv = null;
                }


                //判断开票类型是否是成品油--成品油商品和常规商品不能混开
                int spzlCount = entity.DataList.Count(p => p.spzl == "成品油");
                // yysbz gets one fixed flag string when every line is oil and another when none
                // is; a mix returns the entity with msg set and yysbz left unset.
                if (spzlCount > 0)
                {
                    if (spzlCount == entity.DataList.Count)
                    {
                        entity.yysbz = "00000000001000000000";
                    }
                    else
                    {
                        msg = "成品油商品和常规商品不能混开";
                        return entity;
                    }
                }
                else
                {
                    entity.yysbz = "00000000000000000000";
                }

                msg = "";
                return entity;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return null;
            }
        }
        #endregion

        /// <summary>
        /// 检查百旺窗口状态
        /// </summary>
        /// <param name="category">发票类型</param>
        /// <param name="isSwitchThisWindow">切换发票窗口</param>
        /// <returns></returns>
        public static bool CheckBaiWangState(int category, bool isSwitchThisWindow)
        {
            try
            {
                // The main invoicing window is looked up by class and caption first, and only if
                // it exists is the invoice window looked up by class alone, with no caption.
                IntPtr hand = WinApi.FindWindow("TMainMultFormfrm", "税控开票系统"); //主窗口句柄
                if (hand != IntPtr.Zero)
                {
                    IntPtr activeFPKJhand = WinApi.FindWindow("TCustomBaseForm", null);
                    if (activeFPKJhand != IntPtr.Zero)
                    {
                        WindowInfo activeFPKJwindowInfo = WinApi.GetWindowInfo(activeFPKJhand);
                        // The invoice window's caption must contain the name of the requested
                        // kind; categories other than 0, 1 and 2 pass without a caption check.
                        if ((category == 1) && !(activeFPKJwindowInfo.WindowText.Contains("增值税专用发票"))) //通过判断发票窗口内容匹配当前发票种类
                        {
                            return false;
                        }
                        if ((category == 0) && !(activeFPKJwindowInfo.WindowText.Contains("增值税普通发票")))
                        {
                            return false;
                        }
                        if ((category == 2) && !(activeFPKJwindowInfo.WindowText.Contains("增值税电子普通发票")))
                        {
                            return false;
                        }
                        // The window is brought forward only after the caption matches, and only
                        // when isSwitchThisWindow is true.
                        if (isSwitchThisWindow == true)
                        {
                            WinApi.SwitchThisWindow(activeFPKJhand, true);
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Exceptions go back to the caller instead of becoming false.
                throw e;
            }


        }


        /// <summary>
        /// Splits one bill into two new bills, one with the checked detail lines and one with the
        /// rest, then sets the source bill's status to 100 and rebinds the grid.
        /// </summary>
        private void 按所选明细拆分ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // A null parameter set stops the split with a prompt to configure the system
                // first.
                GlobalParameter param = new PageGlobal().GetGlobalParameter();
                if (param == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // Checked rows in the bill grid take priority; if none are checked the first
                // selected row is used, and with neither the handler returns without a message.
                List<int> selIndex = winGridView1.GetCheckedRows();
                if (selIndex.Count == 0)
                {

                    if (this.winGridView1.gridView1.GetSelectedRows().Length > 0)
                    {
                        int selrow = this.winGridView1.gridView1.GetSelectedRows()[0];
                        selIndex.Add(selrow);
                    }
                    else
                    { return; }
                }
                // Exactly one bill may be split at a time; two checked rows are rejected.
                if (selIndex.Count != 1)
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }
                // Users other than "admin" who lack Limit_Other_Othersmod may split only bills
                // whose ExtendField14 equals their user name.
                var mysale = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);

                if (mysale)
                {
                    if (!Portal.gc.UserName.Equals(this.winGridView1.GridView1.GetRowCellDisplayText(selIndex[0], "ExtendField14")))
                    {
                        MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }

                // The lines to move are the checked rows of the detail grid, and at least one is
                // required.
                var indexlist = this.winGridView2.GetCheckedRows();

                if (indexlist.Count == 0)
                {
                    MessageDxUtil.ShowError("请先选择拆分的发票明细");
                    return;
                }
                string strSqlIn = "";
                string strID = "";
                GarvoDex_BillInfo aBill = new GarvoDex_BillInfo();
                if (indexlist != null)
                {
                    // Each checked line supplies its BillID and ID; the bill is reloaded per row,
                    // so strID and aBill end up holding the last row's values, and each ID is
                    // wrapped in single quotes with embedded quotes doubled.
                    foreach (var index in indexlist)
                    {
                        strID = this.winGridView2.GridView1.GetRowCellDisplayText(index, "BillID");
                        aBill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(strID);
                        string billrelationid = this.winGridView2.GridView1.GetRowCellDisplayText(index, "ID");
                        strSqlIn = strSqlIn + "'" + (billrelationid ?? string.Empty).Replace("'", "''") + "',";
                    }
                }
                // Drops the trailing comma, so two lines give 'id1','id2'.
                strSqlIn = strSqlIn.TrimEnd(',');

                string safeID = (strID ?? string.Empty).Replace("'", "''");
                // The two filters divide the bill's lines into the checked set and its complement;
                // if every line is checked, the second list is empty and the second new bill gets
                // no lines and zero totals.
                string strWhere = string.Format(" BillID ='{0}' and  ID in ({1})", safeID, strSqlIn);
                string strWhereForOut = string.Format(" BillID ='{0}' and  ID  not in ({1})", safeID, strSqlIn);
                List<GarvoDex_BillRelationInfo> FirdaleBillRelationInfoList = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhere);
                List<GarvoDex_BillRelationInfo> secondaleBillRelationInfoList = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhereForOut);

                // Pass 1 builds the bill holding the checked lines and pass 2 the bill holding the
                // rest; for source sale number S100 they are C-S100-M1 and C-S100-M2.
                for (int i = 1; i <= 2; i++)
                {
                    #region 新建蓝票

                    GarvoDex_BillInfo itemCheck = new GarvoDex_BillInfo();
                    itemCheck.ID = GenerateId();
                    itemCheck.SaleNo = "C-" + aBill.SaleNo + "-M" + i;
                    itemCheck.Status = aBill.Status;
                    itemCheck.Type = aBill.Type;
                    itemCheck.BtypeId = aBill.BtypeId;
                    itemCheck.CustomerName = aBill.CustomerName;
                    itemCheck.CustomerDutyNo = aBill.CustomerDutyNo;
                    itemCheck.CustomerInfo = aBill.CustomerInfo;
                    itemCheck.CustomerTelephone = aBill.CustomerTelephone;
                    itemCheck.CustomerBankName = aBill.CustomerBankName;
                    itemCheck.CustomerBank = aBill.CustomerBank;
                    itemCheck.Payee = aBill.Payee;
                    itemCheck.Reviewer = aBill.Reviewer;
                    itemCheck.ExtendField1 = aBill.ExtendField1;
                    itemCheck.CreateTime = DateTime.Now;
                    decimal sumProductNum = 0;
                    decimal sumAmount = 0;
                    if (i == 1) //第一份首发票
                    {
                        foreach (var vo in FirdaleBillRelationInfoList)
                        {
                            sumProductNum += vo.ProductNum;
                            sumAmount += vo.AmountInDuty;
                            // Each line gets a new ID and is pointed at the new bill before it is
                            // inserted.
                            vo.ID = GenerateId();
                            vo.BillID = itemCheck.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(vo);
                        }
                    }
                    if (i == 2) //第2份发票
                    {
                        foreach (var vo in secondaleBillRelationInfoList)
                        {
                            sumProductNum += vo.ProductNum;
                            sumAmount += vo.AmountInDuty;
                            vo.ID = GenerateId();
                            vo.BillID = itemCheck.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(vo);
                        }
                    }

                    // Quantity and gross totals are stored on the new bill header; lines of
                    // quantity 2 and 3 with gross 113 and 56.5 sum to 5 and 169.5.
                    itemCheck.ExtendField2 = sumProductNum.ToString(); //商品数量冗余到发票主表
                    itemCheck.ExtendField3 = sumAmount.ToString(); //商品价税合计金额冗余到发票主表
                    // ExtendField4 records "C," followed by the source bill ID, and ExtendField14
                    // below makes the current user the new bill's owner.
                    itemCheck.ExtendField4 = "C," + strID;
                    itemCheck.ExtendField5 = aBill.ExtendField5; //复制备注信息
                    itemCheck.ExtendField9 = aBill.ExtendField9;
                    itemCheck.ExtendField10 = aBill.ExtendField10;
                    itemCheck.ExtendField14 = Portal.gc.UserName;
                    BLLFactory<GarvoDex_Bill>.Instance.Insert(itemCheck);

                    #endregion
                }
                // The source bill is set to status 100 only after both new bills and their lines
                // are inserted; an exception earlier leaves its status unchanged.
                string strCom = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", safeID);
                BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, strCom);
                MessageDxUtil.ShowTips("发票拆分成功。");
                BindData();
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown, and the grid is not rebound.
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

    }
}
