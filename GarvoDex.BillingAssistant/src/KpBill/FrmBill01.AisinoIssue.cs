/*
 * Drives external desktop invoicing programs to issue an invoice for one bill, and returns the
 * invoice code and number through out parameters. Three static paths target the program wrapped by
 * AisinoInvoiceCopy. The first stages copy data and reads the result from an amount check. The
 * second loads an Excel list or an XML file through the program's import dialogs. The third uses
 * XML import only. BaiWangKpNew writes a copy row into the program's database file through
 * BaiWangInvoiceCopy, then polls the issue state. Two instance helpers find a data folder by
 * reading LoginSet.ini beside a running newskkp process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.Commons;
using WHC.Pager.WinControl;
using WHC.Framework.ControlUtil;
using System.IO;
using System.Threading;
using log4net;
using WHC.Framework.BaseUI;
using KPControl.SysSetParameter;
using GarvoDex.KP;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// 开票窗口
    /// </summary>
    public partial class FrmBill01 : BaseDock, IDelay
    {
        /// <summary>
        /// 航信拷屏开票
        /// </summary>
        /// <param name="category"></param>
        /// <param name="item"></param>
        /// <param name="sub_data"></param>
        /// <param name="isPrint"></param>
        /// <returns></returns>
        public static bool AisinoKp(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, bool isPrint, out string InvoiceCode, out string InvoiceNo)
        {
            // result is set on every branch that reaches the final return. The early returns
            // inside try also pass through the finally block, so temp-data cleanup runs on those
            // paths too.
            bool result;
            // CheckFpAmount sets this by ref. It decides whether the print and QR-code windows are
            // handled after a successful check.
            bool bPrinting = false;
            string tempXmlFile = "";
            AisinoParameter par = globalSetting.GetParamete<AisinoParameter>();
            AisinoInvoiceCopy kp = new AisinoInvoiceCopy(par);
            // The copy data is built before the try block. An exception from
            // CreateAisinoFpCopyData therefore reaches the caller with no message box and no
            // cleanup. A null result is only checked once the entry window has been confirmed.
            FpCopyData fp = CreateAisinoFpCopyData(category, item, sub_data, out tempXmlFile);

            string message = "";
            try
            {
                #region 正式开始导入
                // When the program is not running, no data is staged, and the user is asked to
                // open the program and the entry window for the category.
                bool kpIsRunning = kp.CheckAisinoProcess();//检测到开票软件窗口已开
                if (kpIsRunning)
                {
                    //定位开票软件窗口
                    FrmPositionTool.kptk_hwnd = kp.Fptk_hwnd;

                    // Leftover copy data is cleared before staging. Every DeleteTempData call in
                    // this method passes the same two arguments.
                    kp.DeleteTempData("88889999", "3333355555");

                    // The category picks the window to look for. Going by the prompt text, 1 means
                    // the special invoice, 2 the electronic one, and any other value the ordinary
                    // one.
                    bool isRightKpDlog = kp.CheckAisinoKpForm(category);//检测到对应的开票填开窗口

                    if (isRightKpDlog)
                    {
                        string dr = "";

                        if (fp == null)
                        {
                            MessageBox.Show("待开单据数据不正确");

                            InvoiceCode = "";
                            InvoiceNo = "";

                            return false;
                        }

                        if (string.IsNullOrEmpty(dr))
                        {
                            // The staging call depends on the exact text of SoftVersion. Only
                            // "201912" uses InsertTempData. Any other value, empty included, uses
                            // InsertTempData_Reshex. On either failure, staged data is cleared and
                            // the out values are left empty.
                            if (kp.SoftVersion == "201912")
                            {
                                if (!kp.InsertTempData(fp, kp.SoftPath))
                                {
                                    kp.DeleteTempData("88889999", "3333355555");
                                    MessageBox.Show("数据导入失败，请重新操作");
                                    result = false;

                                    InvoiceCode = "";
                                    InvoiceNo = "";

                                    return result;
                                }
                            }
                            else
                            {
                                if (!kp.InsertTempData_Reshex(fp, kp.SoftPath))
                                {
                                    kp.DeleteTempData("88889999", "3333355555");
                                    MessageBox.Show("数据导入失败，请重新操作");
                                    result = false;

                                    InvoiceCode = "";
                                    InvoiceNo = "";

                                    return result;
                                }
                            }

                            // The copy window is opened and its source selected only after staging
                            // has succeeded, so the window can load the staged invoice.
                            kp.OpenCopyWindow();//打开数据导入窗口

                            kp.SelectSourceFp();//导入数据导入窗口

                            string outFpHm = "";
                            string outFpDm = "";
                            string outDate = "";

                            #region 检测开票结果

                            // The expected total is fp.hjje plus fp.hjse, each converted with
                            // Convert.ToDecimal. For example, 100.00 and 13.00 give 113.00. A
                            // value that cannot be converted throws, and the catch below shows it.
                            // CheckFpAmount fills the number, code and date by ref and returns a
                            // status code.
                            int checkResult = kp.CheckFpAmount(false, Convert.ToDecimal(fp.hjje) + Convert.ToDecimal(fp.hjse), ref outFpHm, ref outFpDm, ref outDate, ref bPrinting);

                            #endregion

                            // 100 is the success code. The code and number are passed back from
                            // the ref outputs.
                            if (checkResult == 100)
                            {
                                // The print window is handled whenever the check reported that
                                // printing is under way (bPrinting). Otherwise only the temp data
                                // is cleared.
                                if (bPrinting)
                                {
                                    // If PrintFp returns false, no print, close or QR-window step
                                    // runs, but the invoice is still reported as issued.
                                    if (kp.PrintFp())//等待打印窗口
                                    {
                                        // When the caller did not ask for printing, the print
                                        // window is closed instead of printed.
                                        if (!isPrint)
                                        {
                                            // With isPrint false, the print window that opened is
                                            // closed rather than printed.
                                            kp.ClosePrintWindow();
                                        }
                                        else
                                        {
                                            kp.PrintFpDoc();//打印发票       
                                        }

                                        kp.CloseFpqrWindow();//关闭发票二维码窗口
                                    }

                                    // Clears the staged data right after the print windows are
                                    // handled. The finally block clears it once more.
                                    kp.DeleteTempData("88889999", "3333355555");

                                }
                                else
                                {
                                    try
                                    {
                                        // A cleanup failure here is only logged. It does not reach
                                        // the outer catch, which would report the issued invoice
                                        // as failed.
                                        kp.DeleteTempData("88889999", "3333355555");
                                    }
                                    catch (Exception er)
                                    {
                                        LogUtil.Log(true, "批量开票拷屏后删除拷屏数据异常:" + er.Message);
                                    }
                                }

                                Dictionary<string, object> fpFields = new Dictionary<string, object>() { { "InvoiceNumber", outFpHm }, { "InvoiceCode", outFpDm }, { "InvoiceDate", outDate } };

                                InvoiceCode = outFpDm;
                                InvoiceNo = outFpHm;
                                
                                result = true;
                            }
                            else if (checkResult == -1)
                            {
                                // Going by its message, -1 means the invoiced amount does not
                                // match the amount on the invoice face.
                                kp.DeleteTempData("88889999", "3333355555");

                                MessageBox.Show("开票失败，开票金额和票面金额不匹配", @"信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                result = false;

                                InvoiceCode = "";
                                InvoiceNo = "";
                            }
                            else if (checkResult == -2)
                            {
                                // Going by its message, -2 means the invoice code and number could
                                // not be read.
                                kp.DeleteTempData("88889999", "3333355555");

                                MessageBox.Show("开票失败，发票号码发票代码获取失败", @"信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                                result = false;

                                InvoiceCode = "";
                                InvoiceNo = "";
                            }
                            else
                            {
                                // Any other status is treated as success. It passes back whatever
                                // CheckFpAmount left in the ref outputs, which are empty strings
                                // if nothing was written.
                                InvoiceCode = outFpDm;
                                InvoiceNo = outFpHm;
                                
                                result = true;
                            }
                        }
                        else
                        {
                            MessageBox.Show($"导入开票数据失败：{message}");
                            result = false;

                            InvoiceCode = "";
                            InvoiceNo = "";
                        }
                    }
                    else
                    {
                        // The prompt uses the same category mapping as the window check: 1
                        // special, 2 electronic, anything else ordinary.
                        string msg = $@"请打开{(category == 1 ? "专用" : (category == 2 ? "电票" : "普票"))}发票填开窗口";
                        MessageBox.Show(msg, @"提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

                        result =  false;

                        InvoiceCode = "";
                        InvoiceNo = "";
                    }
                }
                else
                {                  
                    string msg = $@"请打开开票软件并打开{(category == 1 ? "专用" : (category == 2 ? "电票" : "普票"))}发票填开窗口";
                    MessageBox.Show(msg, @"提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

                    result = false;

                    InvoiceCode = "";
                    InvoiceNo = "";
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Clears staged data and shows the exception text. The out values are set empty so
                // the method still returns normally with false.
                kp.DeleteTempData("88889999", "3333355555");

                MessageBox.Show(ex.Message, @"信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                InvoiceCode = "";
                InvoiceNo = "";
                result = false;
            }
            finally
            {
                // Runs on every exit, including the early returns after a failed insert, so no
                // staged copy data is left in the program's store.
                kp.DeleteTempData("88889999", "3333355555");
            }
            return result;
        }

        /// <summary>
        /// 航信清单导入开票（电票走xml导入）
        /// </summary>
        /// <param name="category"></param>
        /// <param name="item"></param>
        /// <param name="sub_data"></param>
        /// <param name="isPrint"></param>
        /// <param name="InvoiceCode"></param>
        /// <param name="InvoiceNo"></param>
        /// <returns></returns>
        public static bool AisinoKp2(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, bool isPrint, out string InvoiceCode, out string InvoiceNo)
        {
            // result stays true unless an import step fails. Most failures return at once with
            // empty outputs.
            bool result = true;
            bool isCreate = true;
            InvoiceCode = "";
            InvoiceNo = "";
            string dataFile = "";
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
            // int.Parse runs outside the try block, so a non-numeric MaxDetailNum setting throws
            // to the caller. The next line then replaces the parsed value with 8.
            int maxDetailNum = int.Parse(globalParameter.MaxDetailNum);
            maxDetailNum = 8;
            AisinoParameter par = globalSetting.GetParamete<AisinoParameter>();
            AisinoInvoiceCopy kp = new AisinoInvoiceCopy(par);

            //清单文件名
            string excelName = "";
            // The list file name is built from category, customer and sale number. For example,
            // category 1, customer "C1" and SaleNo "S001" give "ZY-C1-S001.xls". A category other
            // than 0, 1 or 2 leaves the name empty.
            if (category == 0)
            {
                excelName = "PT-" + item.CustomerName + "-" + item.SaleNo + ".xls";
            }
            else if (category == 1)
            {
                excelName = "ZY-" + item.CustomerName + "-" + item.SaleNo + ".xls";
            }
            else if (category == 2)
            {
                excelName = "DZ-" + item.CustomerName + "-" + item.SaleNo + ".xls";
            }

            try
            {
                // CheckAisinoKpForm1 finds the entry window for the category without a separate
                // process check. When it returns false, the user is prompted and false is
                // returned.
                bool isRightKpDlog = kp.CheckAisinoKpForm1(category);//检测到对应的开票填开窗口
                if (isRightKpDlog)
                {
                    //定位开票软件窗口
                    FrmPositionTool.kptk_hwnd = kp.Fptk_hwnd;

                    // Paper categories fill the buyer fields and import an Excel detail list.
                    // Category 2 instead exports and imports an XML order.
                    if (category != 2)
                    {
                        LogUtil.Log(true, "录入购买方");
                        // The address field is CustomerInfo followed directly by
                        // CustomerTelephone, and the bank field is bank name followed by account,
                        // both with no separator. The remark is ExtendField5 only when
                        // FlagExportRemark is "1"; otherwise it is empty.
                        kp.WriteCustomerInfoWait(item.CustomerName, item.CustomerDutyNo, item.CustomerInfo + item.CustomerTelephone, item.CustomerBankName + item.CustomerBank, globalParameter.FlagExportRemark == "1" ? item.ExtendField5 : string.Empty, item.Payee, item.Reviewer);

                        // If the Excel file cannot be created, the method returns false without
                        // reading the code and number from the window.
                        isCreate = CreateFpCopyDataToExcel(category, item, sub_data, excelName, out dataFile);
                        if (!isCreate)
                        {
                            MessageDxUtil.ShowTips("生成发票清单文件失败。");
                            return false;
                        }
                        if (isCreate)
                        {
                            LogUtil.Log(true, "打开发票清单");
                            // The three list-import steps must run in this order: open the list
                            // dialog for the category, click the Excel load button, load the file.
                            // Each failure shows its own error code, 1 to 3, and returns false.
                            if (!kp.OpenQDLoadIn(category))
                            {
                                MessageDxUtil.ShowTips("打开发票清单失败,错误代码1。");
                                result = false;
                                InvoiceCode = "";
                                InvoiceNo = "";
                                return false;
                            }

                            if (!kp.ClickExcelLoad())
                            {
                                MessageDxUtil.ShowTips("发票清单导入失败,错误代码2。");
                                result = false;
                                InvoiceCode = "";
                                InvoiceNo = "";
                                return false;
                            }

                            if (kp.LoadExcelFile(dataFile))
                            {
                                bool isComplate = false;
                                // With maxDetailNum set to 8, both tests are the same check. For
                                // example, 9 detail rows pass true to ComplateQD, while 8 or fewer
                                // pass false.
                                if (sub_data.Count > maxDetailNum || sub_data.Count > 8)
                                {
                                    isComplate = true;
                                }
                                kp.ComplateQD(isComplate);
                            }
                            else
                            {
                                MessageDxUtil.ShowTips("发票清单处理失败,错误代码3。");
                                result = false;
                                InvoiceCode = "";
                                InvoiceNo = "";
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // The XML path is kept in dataFile so the finally block can delete it.
                        dataFile = folder3 + "\\DZ-" + item.CustomerName + "-" + item.SaleNo + ".xml";
                        isCreate = exportDZFP(dataFile, item, globalParameter, item.ID);
                        // When exportDZFP returns false, no message is shown and result stays
                        // true. The code and number are then read from the window below.
                        if (isCreate)
                        {
                            // OpenLoadXml gets the flagJSKP setting. LoadXmlFile and
                            // SelectLoadInOrder both take item.ID along with the file.
                            if (!kp.OpenLoadXml(globalParameter.flagJSKP))
                            {
                                MessageDxUtil.ShowTips("打开xml文件失败,错误代码1。");
                                result = false;
                                InvoiceCode = "";
                                InvoiceNo = "";
                                return false;
                            }

                            if (!kp.LoadXmlFile(dataFile, item.ID))
                            {
                                MessageDxUtil.ShowTips("加载xml文件失败,错误代码2。");
                                result = false;
                                InvoiceCode = "";
                                InvoiceNo = "";
                                return false;
                            }

                            if (!kp.SelectLoadInOrder(item.ID))
                            {
                                MessageDxUtil.ShowTips("导入xml文件失败,错误代码3。");
                                result = false;
                                InvoiceCode = "";
                                InvoiceNo = "";
                                return false;
                            }
                        }
                    }

                    if (result)
                    {
                        // The code and number are read from the window for the category before the
                        // optional print. RunPrint runs only when isPrint is true.
                        string fpdm = kp.GetFpdm(category);
                        string fphm = kp.GetFphm(category);
                        if (isPrint)
                        {
                            kp.RunPrint(isPrint);
                        }
                        InvoiceCode = fpdm;
                        InvoiceNo = fphm;
                        result = true;
                    }
                }
                else
                {
                    string msg = "请打开开票软件并打开" + (category == 1 ? "专用" : (category == 2 ? "电票" : "普票")) + "发票填开窗口";
                    MessageBox.Show(msg, @"提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

                    result = false;
                    InvoiceCode = "";
                    InvoiceNo = "";
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                InvoiceCode = "";
                InvoiceNo = "";
                result = false;
                return result;
            }
            finally
            {
                //删除临时文件
                string imageFolder = Application.StartupPath + "\\\\image";
                // When DeleteTemp is "1", every file in the image folder under the startup path is
                // deleted, along with the data file, on every exit path. Directory.GetFiles throws
                // when that folder is missing. An exception raised in this block leaves the method
                // in place of its return value.
                if (globalParameter.DeleteTemp.Equals("1"))
                {
                    foreach (string file in Directory.GetFiles(imageFolder))
                    {
                        File.Delete(file);
                    }
                    // File.Exists is false for an empty dataFile, so nothing is deleted when no
                    // data file path was set.
                    if (File.Exists(dataFile))
                    {
                        File.Delete(dataFile);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 航信xml导入开票
        /// </summary>
        /// <param name="category"></param>
        /// <param name="item"></param>
        /// <param name="sub_data"></param>
        /// <param name="isPrint"></param>
        /// <param name="InvoiceCode"></param>
        /// <param name="InvoiceNo"></param>
        /// <returns></returns>
        public static bool AisinoKp3(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, bool isPrint, out string InvoiceCode, out string InvoiceNo)
        {
            // result stays true unless an import step fails. Each failure returns false directly.
            bool result = true;
            InvoiceCode = "";
            InvoiceNo = "";
            string xmlFile = "";
            bool isCreate = true;
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
            // As in AisinoKp2, int.Parse throws to the caller on a non-numeric setting, and the
            // parsed value is then replaced by 8.
            int maxDetailNum = int.Parse(globalParameter.MaxDetailNum);
            maxDetailNum = 8;
            AisinoParameter par = globalSetting.GetParamete<AisinoParameter>();
            AisinoInvoiceCopy kp = new AisinoInvoiceCopy(par);

            try
            {
                // Confirms the entry window for the category and stores its handle before any
                // export.
                bool isRightKpDlog = kp.CheckAisinoKpForm1(category);//检测到对应的开票填开窗口
                if (isRightKpDlog)
                {
                    //定位开票软件窗口
                    FrmPositionTool.kptk_hwnd = kp.Fptk_hwnd;

                    // Category 0 writes an ordinary invoice XML to folder and category 1 a special
                    // one to folder2, both through exportNormalFP. Any other value, 2 included,
                    // writes an electronic invoice XML to folder3 through exportDZFP. For example,
                    // SaleNo "S001" and customer "C1" in category 0 give folder +
                    // "\PT-C1-S001.xls" with an .xml extension instead.
                    if (category == 0)
                    {
                        xmlFile = folder + "\\PT-" + item.CustomerName + "-" + item.SaleNo + ".xml";
                        isCreate = exportNormalFP(xmlFile, item, globalParameter, item.ID, category);
                    }
                    else if (category == 1)
                    {
                        xmlFile = folder2 + "\\ZY-" + item.CustomerName + "-" + item.SaleNo + ".xml";
                        isCreate = exportNormalFP(xmlFile, item, globalParameter, item.ID, category);
                    }
                    else
                    {
                        xmlFile = folder3 + "\\DZ-" + item.CustomerName + "-" + item.SaleNo + ".xml";
                        isCreate = exportDZFP(xmlFile, item, globalParameter, item.ID);
                    }

                    // If XML creation fails, the method returns false without reading the
                    // window's code and number.
                    if (!isCreate)
                    {
                        // XML creation failing returns false before any dialog is opened, and the
                        // out values keep the empty strings set at the start.
                        MessageDxUtil.ShowTips("生成xml文件失败。");
                        return false;
                    }
                    if (isCreate)
                    {
                        // The three import steps run in this order: open the XML import dialog,
                        // load the file, select the order by item.ID. All three share one message
                        // and differ only in the error code.
                        if (!kp.OpenLoadXml(globalParameter.flagJSKP))
                        {
                            MessageDxUtil.ShowTips("导入操作失败,错误代码1。");
                            result = false;
                            InvoiceCode = "";
                            InvoiceNo = "";
                            return false;
                        }

                        if (!kp.LoadXmlFile(xmlFile, item.ID))
                        {
                            MessageDxUtil.ShowTips("导入操作失败,错误代码2。");
                            result = false;
                            InvoiceCode = "";
                            InvoiceNo = "";
                            return false;
                        }

                        if (!kp.SelectLoadInOrder(item.ID))
                        {
                            MessageDxUtil.ShowTips("导入操作失败,错误代码3。");
                            result = false;
                            InvoiceCode = "";
                            InvoiceNo = "";
                            return false;
                        }
                    }

                    if (result)
                    {
                        // The code and number are read by category from the program window after
                        // import. The optional print follows, so a print failure that throws is
                        // shown by the catch and false is returned.
                        string fpdm = kp.GetFpdm(category);
                        string fphm = kp.GetFphm(category);
                        if (isPrint)
                        {
                            kp.RunPrint(isPrint);
                        }
                        InvoiceCode = fpdm;
                        InvoiceNo = fphm;
                        result = true;
                    }
                }
                else
                {
                    // The out values were already set empty at the start, so this branch only
                    // prompts and returns.
                    string msg = "请打开开票软件并打开" + (category == 1 ? "专用" : (category == 2 ? "电票" : "普票")) + "发票填开窗口";
                    MessageBox.Show(msg, @"提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"信息", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return false;
            }
            finally
            {
                //删除临时文件
                string imageFolder = Application.StartupPath + "\\\\image";
                // Same cleanup as in AisinoKp2. It runs after every return, including the catch,
                // when DeleteTemp is "1".
                if (globalParameter.DeleteTemp.Equals("1"))
                {
                    foreach (string file in Directory.GetFiles(imageFolder))
                    {
                        File.Delete(file);
                    }
                    if (File.Exists(xmlFile))
                    {
                        File.Delete(xmlFile);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the path of a data file for the first running newskkp process, or "" when no
        /// process runs or no entry matches. Any exception, including one from reading the INI file
        /// or the database, is rethrown to the caller.
        /// </summary>
        public string GetBaiWangNewKpDbPath2()
        {
            string result;
            try
            {
                // Only the first matching process is used. Reading its MainModule can throw, and
                // that exception goes to the outer catch and is rethrown.
                Process[] processesByName = Process.GetProcessesByName("newskkp");
                if (processesByName.Count<Process>() != 0)
                {
                    // Keeps the executable's directory with its trailing backslash. For example,
                    // "C:\kp\newskkp.exe" gives "C:\kp\".
                    int num = processesByName[0].MainModule.FileName.LastIndexOf("\\");
                    string text = processesByName[0].MainModule.FileName.Substring(0, num + 1);
                    string[] array = File.ReadAllLines(text + "LoginSet.ini");
                    BaiWangV2Db BaiWangV2Db = new BaiWangV2Db();
                    string text2 = "";
                    string text3 = "";
                    string[] array2 = array;
                    for (int i = 0; i < array2.Length; i++)
                    {
                        string text4 = array2[i];
                        // A header line of exactly 14 characters, brackets included, sets text3 to
                        // the 12 characters inside. text3 holds the last header seen, so a header
                        // must come before its NSRSBH line to be used with it.
                        if (text4.StartsWith("[") && text4.EndsWith("]") && text4.Length == 14)
                        {
                            text3 = text4.Substring(1, text4.Length - 2);
                        }
                        if (text4.StartsWith("NSRSBH="))
                        {
                            // The text after the 7-character "NSRSBH=" prefix names a subfolder of
                            // the program directory.
                            text2 = text4.Substring(7).Replace("\r\n", "");
                            if (Directory.Exists(text + text2 + "\\"))
                            {
                                string sqlText = "SELECT count(*) FROM VInfo";
                                try
                                {
                                    // Probes yzx_V2.dat in that subfolder with a count query. The
                                    // subfolder is accepted when a non-empty table comes back.
                                    DataTable table = BaiWangV2Db.GetTable(string.Concat(new string[]
                                    {
                                        text,
                                        text2,
                                        "\\",
                                        "yzx_V2",
                                        ".dat"
                                    }), sqlText, 2);
                                    if (table != null && table.Rows.Count > 0)
                                    {
                                        // The returned file is named from the section header, not
                                        // the probed file. For example, header "[ABCDEFGHIJKL]"
                                        // and subfolder "X" give "C:\kp\X\ABCDEFGHIJKL_V2.dat".
                                        // With no header seen, the name is just "_V2.dat".
                                        result = text + text2 + "\\" + text3 + "_V2.dat";
                                        return result;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw ex;
                                }
                            }
                        }
                    }
                    // Reached when no NSRSBH line led to a subfolder whose probe returned rows.
                    result = "";
                }
                else
                {
                    result = "";
                }
            }
            catch (Exception ex2)
            {
                result = "";
                throw ex2;
            }
            return result;
        }

        /// <summary>
        /// Same INI scan and probe as GetBaiWangNewKpDbPath2, but it returns the matching subfolder
        /// with a trailing backslash. It returns "" when no process or match is found and rethrows
        /// any exception.
        /// </summary>
        public string GetBaiWangNewKpDbFolder2()
        {
            string result;
            try
            {
                Process[] processesByName = Process.GetProcessesByName("newskkp");
                if (processesByName.Count<Process>() != 0)
                {
                    int num = processesByName[0].MainModule.FileName.LastIndexOf("\\");
                    string text = processesByName[0].MainModule.FileName.Substring(0, num + 1);
                    string[] array = File.ReadAllLines(text + "LoginSet.ini");
                    BaiWangV2Db BaiWangV2Db = new BaiWangV2Db();
                    string text2 = "";
                    string[] array2 = array;
                    for (int i = 0; i < array2.Length; i++)
                    {
                        string text3 = array2[i];
                        if (text3.StartsWith("[") && text3.EndsWith("]") && text3.Length == 14)
                        {
                            text3.Substring(1, text3.Length - 2);
                        }
                        if (text3.StartsWith("NSRSBH="))
                        {
                            text2 = text3.Substring(7).Replace("\r\n", "");
                            if (Directory.Exists(text + text2 + "\\"))
                            {
                                string sqlText = "SELECT count(*) FROM VInfo";
                                try
                                {
                                    DataTable table = BaiWangV2Db.GetTable(string.Concat(new string[]
                                    {
                                        text,
                                        text2,
                                        "\\",
                                        "yzx_V2",
                                        ".dat"
                                    }), sqlText, 2);
                                    if (table != null && table.Rows.Count > 0)
                                    {
                                        // For example, subfolder "X" under "C:\kp\" gives
                                        // "C:\kp\X\".
                                        result = text + text2 + "\\";
                                        return result;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    throw ex;
                                }
                            }
                        }
                    }
                    result = "";
                }
                else
                {
                    result = "";
                }
            }
            catch (Exception ex2)
            {
                result = "";
                throw ex2;
            }
            return result;
        }

        /// <summary>
        /// 百旺(新)开票
        /// </summary>
        /// <param name="category"></param>
        /// <param name="item"></param>
        /// <param name="sub_data"></param>
        /// <param name="isPrint"></param>
        /// <param name="InvoiceCode"></param>
        /// <param name="InvoiceNo"></param>
        /// <returns></returns>
        public static bool BaiWangKpNew(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, bool isPrint, out string InvoiceCode, out string InvoiceNo)
        {
            // The outputs start empty, so every early return leaves them empty.
            InvoiceCode = "";
            InvoiceNo = "";

            bool flag;
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();

            string message = "";

            //公共数据部分
            BaiWangFpCopyData data = CreateBaiWangFpData(category, item, sub_data, out message);

            BaiWangParameter par = globalSetting.GetParamete<BaiWangParameter>();
            BaiWangInvoiceCopy kp = new BaiWangInvoiceCopy(par);

            try
            {
                //检测金税盘状态是否正常
                kp.CheckBaiWangStateNew(category, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                flag = false;
                return flag;
            }

            string dbFolder = "";
            string kpdbPath = "";
            string dbPath = "";
            string czy = "";
            string fhr = "";

            #region 获取并组装拷屏数据
            //开票硬件参数库路径 
            dbFolder = kp.GetBaiWangNewKpDbFolder();
            kpdbPath = kp.GetBaiWangNewKpDbPath();

            // Prefers log_V2.dat. When it is absent, the path switches to log_V5.dat without
            // checking that this file exists.
            string logDbPath = dbFolder + "log_V2.dat";
            if (!File.Exists(logDbPath))
            {
                logDbPath = dbFolder + "log_V5.dat";
            }

            //操作员，从后台数据库里获取开票软件处理当前操作员
             dbPath = dbFolder + "system_V2.dat";
            if (!File.Exists(dbPath))
            {
                dbPath = dbFolder + "system_V5.dat";
            }

            //获取开票员
            data.kpr = kp.GetThis_czy(logDbPath);//当前操作员

            //开票软件，从后台数据库里获取开票软件设置的收款账号
            data.xf_yhzh = kp.GetThis_yhzh(dbPath);            

            //开票数据数据库路径
            czy = kp.GetThis_skr(kpdbPath);

            // The payee from the data file wins. If it is empty, item.Payee is used, and if that
            // is null or empty, the result is an empty string. For example, an empty database
            // value and Payee "P1" give "P1".
            data.skr = !string.IsNullOrEmpty(czy) ? czy : string.IsNullOrEmpty(item.Payee) ? string.Empty : item.Payee;

            fhr = kp.GetThis_fhr(kpdbPath);
            // Same fallback order for the reviewer: data file value, then item.Reviewer, then
            // empty.
            data.fhr = !string.IsNullOrEmpty(fhr) ? fhr : string.IsNullOrEmpty(item.Reviewer) ? string.Empty : item.Reviewer;


            #endregion

            // An empty kpdbPath shows a message and returns false. The operator and payee lookups
            // above have already run with that path.
            if (!string.IsNullOrEmpty(kpdbPath) )
            {
                //导入svr之前删除svr中符合条件的行
                kp.DeleteTempCopyData(kpdbPath);

                try
                {
                    //拷屏数据
                    if (!kp.PutTempCopyData(kpdbPath, data))
                    {
                        MessageBox.Show("拷屏数据导入失败，请核对开票数据后重试");
                        flag = false;;
                    }
                    else
                    {
                        // The order matters: open the window for the category, load the staged
                        // copy data into it, then read the code and number the window shows.
                        kp.OpenCoyWindow(category);//打开开票窗口
                        
                        kp.SelectTempCopyKpData();//加载拷屏数据到开票软件

                        //检验发票代码和发票号码
                        string fpdm1 = kp.NewCopyFpdm();
                        string fphm1 = kp.NewCopyFphm();

                        //删除拷屏数据表内的数据
                        kp.DeleteTempCopyData(kpdbPath);

                        //判断发票代码发票号码是否正确  注意：公共数据填开的时候，发现开票窗口的发票代码和发票号码可能为空
                        if (fphm1 == fpdm1)
                        {
                            MessageBox.Show("发票代码或号码不正确");
                            flag = false;;
                        }
                        else
                        {
                            bool flag3 = false;

                            // Without isPrint, the issue button is never clicked. The method
                            // returns true while InvoiceCode and InvoiceNo stay empty.
                            if (!isPrint)//isNotPrint
                            {
                                flag3 = true;
                            }
                            else
                            {

                                // After clicking issue, the state is polled up to 30 times at
                                // one-second intervals. State 10 sets the outputs, any other
                                // non-zero state fails at once, and 0 means still pending. After a
                                // success, the next round sleeps one more second and breaks,
                                // unless the success came on the 30th round.
                                kp.KaiJuNewCopyFp(category);//点击开具按钮 
                                int n = 0;
                                while (n < 30)
                                {
                                    if (flag3)
                                    {
                                        Thread.Sleep(1000);
                                        break;
                                    }
                                    //检测开具状态
                                    int kjState = kp.CheckFpKjState(kpdbPath, fpdm1, fphm1);
                                    if (kjState == 10)
                                    {
                                        InvoiceCode = fpdm1;
                                        InvoiceNo = fphm1;
                                        flag3 = true;
                                    }
                                    else if (kjState != 0)
                                    {
                                        MessageBox.Show("发票开具失败");

                                        flag = false;
                                        return flag;
                                    }
                                    else
                                    {
                                        Thread.Sleep(1000);
                                    }
                                    n++;
                                }
                                // The issue message window is closed only after success. If 30
                                // rounds pass without state 10, the method reports failure.
                                if (flag3)
                                {
                                    kp.CloseKjMsgWindow();
                                }
                                else
                                {
                                    MessageBox.Show("发票开具失败");
                                    flag = false;
                                    return flag;
                                }
                            }
                            flag = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    //删除拷屏数据表内的数据
                    kp.DeleteTempCopyData(kpdbPath);

                    // The exception is logged and shown, and false is returned after the copy rows
                    // have been cleared.
                    LogUtil.Log(true, "新版百旺拷屏异常:"+e.Message);

                    MessageBox.Show(e.Message);
                    flag = false;
                }
            }
            else
            {
                MessageBox.Show("获取开票软件信息失败,请重新打开开票软件后重试");
                flag = false;
            }
            // flag is assigned on every path that reaches here: false for a failed insert, a bad
            // code or number, an exception or a missing path, and true otherwise.
            return flag;
        }
    }
}
