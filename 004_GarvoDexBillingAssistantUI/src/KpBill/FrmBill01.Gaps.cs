using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    // FrmBill01 members that the kept pieces call and no file declares; exportDZFP/exportNormalFP joined from FrmBill02.
    public partial class FrmBill01
    {
        private static decimal AssemblyVersion = Convert.ToDecimal(Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", ""));
        private static decimal Version = 4800;
        public static string billPath = Application.StartupPath + "\\\\config\\" + ConnectionInfo.getconfigString() + "FrmBill01_GarvoDex_Bill.xml";
        public static string billrelationPath = Application.StartupPath + "\\\\config\\" + ConnectionInfo.getconfigString() + "FrmBill01_GarvoDex_BillRelation.xml";

        private class tempclass
        {
            public string ID { get; set; }
            public string StypeID { get; set; }
        }

        private void 保存列配置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(billPath));
            winGridView1.gridView1.SaveLayoutToXml(billPath);
            winGridView2.gridView1.SaveLayoutToXml(billrelationPath);
        }

        private void 保存列配置ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            保存列配置ToolStripMenuItem_Click(sender, e);
        }

        private void dropDownButton1_Click(object sender, EventArgs e)
        {
            rateMenu.Show(dropDownButton1, 0, dropDownButton1.Height);
        }

        private void 导出Excel文件ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            verifyExportBill(0, 1);
        }

        private void 导出Excel文件ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            verifyExportBill(1, 1);
        }

        private void 导出Excel文件ToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            verifyExportBill(2, 1);
        }

        // 导出单据: the listed bills, with the displayed columns, to an Excel file.
        private void toolStripButton13_Click(object sender, EventArgs e)
        {
            var view = winGridView1.gridView1;
            if (view.RowCount == 0)
            {
                MessageDxUtil.ShowTips("没有可导出的单据。");
                return;
            }
            var dlg = new SaveFileDialog { Filter = "Excel文件(*.xls)|*.xls", FileName = "待处理单据" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xls" };
            if (dlg.ShowDialog() != DialogResult.OK) return;
            var alias = winGridView1.ColumnNameAlias;
            var cols = winGridView1.DisplayColumns.Split(',').Where(c => view.Columns.ColumnByFieldName(c) != null).ToList();
            var book = new HSSFWorkbook();
            var sheet = book.CreateSheet("单据");
            var head = sheet.CreateRow(0);
            for (int c = 0; c < cols.Count; c++)
                head.CreateCell(c).SetCellValue(alias != null && alias.ContainsKey(cols[c]) ? alias[cols[c]] : cols[c]);
            for (int r = 0; r < view.RowCount; r++)
            {
                var row = sheet.CreateRow(r + 1);
                for (int c = 0; c < cols.Count; c++)
                    row.CreateCell(c).SetCellValue(view.GetRowCellDisplayText(r, cols[c]));
            }
            using (var fs = File.Create(dlg.FileName)) book.Write(fs);
            MessageDxUtil.ShowTips("单据导出成功。");
        }

        // IDs of the checked bills, or of the selected row when none is checked.
        private List<string> CheckedBillIds()
        {
            List<int> rows = winGridView1.GetCheckedRows();
            if (rows.Count == 0 && winGridView1.gridView1.GetSelectedRows().Length > 0)
                rows.Add(winGridView1.gridView1.GetSelectedRows()[0]);
            return rows.Select(r => winGridView1.GridView1.GetRowCellDisplayText(r, "ID")).Where(id => !string.IsNullOrEmpty(id)).ToList();
        }

        private static string BillTypeName(int btype) => btype == 0 ? "普通发票" : btype == 1 ? "专用发票" : "电子发票";

        /// <summary>
        /// Checks the settings and the chosen bills before they are exported or issued as invoices of
        /// type btype (0 plain, 1 special, 2 electronic) and sets the import folders.
        /// </summary>
        private bool doVerifyBill(int btype)
        {
            var parameter = new PageGlobal().GetGlobalParameter();
            if (parameter == null)
            {
                MessageDxUtil.ShowError("请先设置系统参数。");
                return false;
            }
            folder = parameter.ImportFolder;
            folder2 = parameter.ImportFolder2;
            folder3 = parameter.ImportFolder3;
            string dir = btype == 0 ? folder : btype == 1 ? folder2 : folder3;
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            {
                MessageDxUtil.ShowError("请在系统参数中正确设置" + BillTypeName(btype) + "导入目录，并检查目录是否存在。");
                return false;
            }
            var ids = CheckedBillIds();
            if (ids.Count == 0)
            {
                MessageDxUtil.ShowError("至少选择一张单据。");
                return false;
            }
            int maxLines = Common.convert(parameter.MaxDetailNum);
            foreach (string id in ids)
            {
                var bill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                if (bill == null) continue;
                if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod) && !Portal.gc.UserName.Equals(bill.ExtendField14))
                {
                    MessageDxUtil.ShowWarning("你没有权限处理他人单据：" + bill.SaleNo);
                    return false;
                }
                if (string.IsNullOrEmpty(bill.CustomerName))
                {
                    MessageDxUtil.ShowError("单据[" + bill.SaleNo + "]的客户名称为空。");
                    return false;
                }
                if (btype == 1 && string.IsNullOrEmpty(bill.CustomerDutyNo))
                {
                    MessageDxUtil.ShowError("单据[" + bill.SaleNo + "]开具专用发票需要客户税号。");
                    return false;
                }
                var lines = BLLFactory<GarvoDex_BillRelation>.Instance.Find(string.Format(" BillID='{0}'", EscapeSqlValue(id))).Where(o => o.ExtendField5 != "1").ToList();
                if (lines.Count == 0)
                {
                    MessageDxUtil.ShowError("单据[" + bill.SaleNo + "]没有商品明细。");
                    return false;
                }
                if (lines.Any(o => string.IsNullOrEmpty(o.ProductName)))
                {
                    MessageDxUtil.ShowError("单据[" + bill.SaleNo + "]有商品名称为空的明细。");
                    return false;
                }
                if (maxLines > 0 && lines.Count > maxLines && !MessageDxUtil.ShowYesNoAndTips("单据[" + bill.SaleNo + "]明细超过" + maxLines + "行，将以清单开具，是否继续？").Equals(DialogResult.Yes))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the chosen bills as invoice files for the invoicing software, type 0 as XML and 1
        /// as an Excel list, into the import folder of btype, and marks them exported (Status 2).
        /// </summary>
        private void doExportBill(int btype, int type)
        {
            try
            {
                var parameter = new PageGlobal().GetGlobalParameter();
                if (parameter.InterfaceVersion.Equals("3.0")) parameter.InterfaceVersion = "36.0";
                string dir = btype == 0 ? folder : btype == 1 ? folder2 : folder3;
                string prefix = btype == 0 ? "PT-" : btype == 1 ? "ZY-" : "DZ-";
                int count = 0;
                foreach (string id in CheckedBillIds())
                {
                    var item = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                    if (item == null) continue;
                    bool done;
                    if (type == 0)
                    {
                        string file = Path.Combine(dir, prefix + item.CustomerName + "-" + item.SaleNo + ".xml");
                        done = btype == 2 ? exportDZFP(file, item, parameter, item.ID) : exportNormalFP(file, item, parameter, item.ID, btype);
                    }
                    else
                    {
                        var lines = BLLFactory<GarvoDex_BillRelation>.Instance.Find(string.Format(" BillID='{0}'", EscapeSqlValue(id)), "order by SortV asc").Where(o => o.ExtendField5 != "1").ToList();
                        done = CreateFpCopyDataToExcel(btype, item, lines, prefix + item.CustomerName + "-" + item.SaleNo + ".xls", out string dataFile);
                    }
                    if (!done) continue;
                    var b = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                    b.Status = 2;
                    b.Type = BillTypeName(btype);
                    BLLFactory<GarvoDex_Bill>.Instance.Update(b, b.ID);
                    count++;
                }
                MessageDxUtil.ShowTips("发票导出成功，共" + count + "张。");
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Writes the invoice list of a bill as an Excel file (goods name, model, unit, quantity,
        /// price, amount, tax rate, tax, tax code) into the import folder of category, for the
        /// invoicing software's list import.
        /// </summary>
        public static bool CreateFpCopyDataToExcel(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, string excelName, out string dataFile)
        {
            string dir = category == 0 ? folder : category == 1 ? folder2 : folder3;
            dataFile = Path.Combine(string.IsNullOrEmpty(dir) ? Application.StartupPath : dir, excelName);
            try
            {
                var book = new HSSFWorkbook();
                var sheet = book.CreateSheet("Sheet1");
                string[] head = { "货物或应税劳务名称", "规格型号", "计量单位", "数量", "单价", "金额", "税率", "税额", "税收分类编码" };
                var row = sheet.CreateRow(0);
                for (int c = 0; c < head.Length; c++) row.CreateCell(c).SetCellValue(head[c]);
                int r = 1;
                foreach (var d in sub_data)
                {
                    row = sheet.CreateRow(r++);
                    row.CreateCell(0).SetCellValue(string.IsNullOrEmpty(d.ExtendField1) ? d.ProductName : d.ExtendField1);
                    row.CreateCell(1).SetCellValue(d.ProductSku ?? "");
                    row.CreateCell(2).SetCellValue(d.ProductUnit ?? "");
                    row.CreateCell(3).SetCellValue((double)d.ProductNum);
                    row.CreateCell(4).SetCellValue((double)Math.Round(d.PriceNoDuty, 6, MidpointRounding.AwayFromZero));
                    row.CreateCell(5).SetCellValue((double)Math.Round(d.AmountNoDuty, 2, MidpointRounding.AwayFromZero));
                    row.CreateCell(6).SetCellValue(d.DutyPercent / 100.0);
                    row.CreateCell(7).SetCellValue((double)Math.Round(d.DutyNum, 2, MidpointRounding.AwayFromZero));
                    row.CreateCell(8).SetCellValue(d.ProductDutyCode ?? "");
                }
                using (var fs = File.Create(dataFile)) book.Write(fs);
                return true;
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Sets every line of a bill to the given tax rate (percent) and recomputes tax, net amount
        /// and net price from the tax-inclusive amount.
        /// </summary>
        private void UpdateBillRelationInfoRate(string billId, int rate)
        {
            var lines = BLLFactory<GarvoDex_BillRelation>.Instance.Find(string.Format(" BillID='{0}'", EscapeSqlValue(billId)));
            foreach (var br in lines)
            {
                br.DutyPercent = rate;
                br.DutyNum = Math.Round(br.AmountInDuty * rate / (100 + rate), 2, MidpointRounding.AwayFromZero);
                br.AmountNoDuty = br.AmountInDuty - br.DutyNum;
                if (br.ProductNum != 0) br.PriceNoDuty = br.AmountNoDuty / br.ProductNum;
                BLLFactory<GarvoDex_BillRelation>.Instance.Update(br, br.ID);
            }
        }

        /// <summary>
        /// Adds a line to the sub-bill being built, whose net total must stay within maxNoDuty: when
        /// the line does not fit, the batch so far is written as sub-bill SplitNo first; a line over
        /// the limit by itself is cut by quantity, its first part filling the batch. mode is the
        /// caller's split option (5, 7, 8, 9).
        /// </summary>
        private void SplitOrderWithAmountNoDuty(List<GarvoDex_BillRelationInfo> makeList, GarvoDex_BillRelationInfo line, decimal maxNoDuty, GarvoDex_BillInfo bill, string billId, int mode)
        {
            if (makeList.Count > 0 && line.AmountNoDuty <= maxNoDuty && makeList.Sum(o => o.AmountNoDuty) + line.AmountNoDuty > maxNoDuty)
                FlushSplit(makeList, bill, billId);
            while (line.AmountNoDuty > maxNoDuty && line.PriceNoDuty > 0)
            {
                decimal num = Math.Floor((maxNoDuty - makeList.Sum(o => o.AmountNoDuty)) / line.PriceNoDuty);
                if (num > 0)
                {
                    var part = ClassUtils.Mapper<GarvoDex_BillRelationInfo, GarvoDex_BillRelationInfo>(line);
                    part.ProductNum = num;
                    part.AmountNoDuty = Math.Round(num * line.PriceNoDuty, 2, MidpointRounding.AwayFromZero);
                    part.DutyNum = Math.Round(part.AmountNoDuty * line.DutyPercent / 100, 2, MidpointRounding.AwayFromZero);
                    part.AmountInDuty = part.AmountNoDuty + part.DutyNum;
                    line.ProductNum -= num;
                    line.AmountNoDuty -= part.AmountNoDuty;
                    line.DutyNum -= part.DutyNum;
                    line.AmountInDuty -= part.AmountInDuty;
                    makeList.Add(part);
                }
                if (makeList.Count == 0) break;
                FlushSplit(makeList, bill, billId);
            }
            if (line.ProductNum != 0 || line.AmountInDuty != 0) makeList.Add(line);
        }

        private void FlushSplit(List<GarvoDex_BillRelationInfo> makeList, GarvoDex_BillInfo bill, string billId)
        {
            SplitNo++;
            CreateOrderForSplit(bill, SplitNo, makeList, billId);
            makeList.Clear();
        }

        /// <summary>
        /// Writes sub-bill number no of the bill billId (SaleNo C-&lt;SaleNo&gt;-Mnn) with the given
        /// lines, as the other split options do.
        /// </summary>
        private void CreateOrderForSplit(GarvoDex_BillInfo bill, int no, List<GarvoDex_BillRelationInfo> lines, string billId)
        {
            var model = ClassUtils.Mapper<GarvoDex_BillInfo, GarvoDex_BillInfo>(bill);
            model.ID = GenerateId();
            model.SaleNo = "C-" + bill.SaleNo + "-M" + no.ToString("00");
            model.CreateTime = DateTime.Now;
            model.ExtendField2 = lines.Sum(o => o.ProductNum).ToString();
            model.ExtendField3 = lines.Sum(o => o.AmountInDuty).ToString();
            model.ExtendField4 = "C," + billId;
            model.ExtendField14 = Portal.gc.UserName;
            BLLFactory<GarvoDex_Bill>.Instance.Insert(model);
            int sort = 0;
            foreach (var l in lines)
            {
                var n = ClassUtils.Mapper<GarvoDex_BillRelationInfo, GarvoDex_BillRelationInfo>(l);
                n.ID = GenerateId();
                n.BillID = model.ID;
                n.SortV = ++sort;
                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(n);
            }
        }

        /// <summary>
        /// Issues the chosen bills as invoices of category (0 plain, 1 special, 2 electronic)
        /// through the tax-control client in the batch window FrmBill06 (printing them when isPrint);
        /// the main window is hidden meanwhile, as FrmBill06's 返回 expects.
        /// </summary>
        private void PrintInvoiceByControl(int category, bool isPrint)
        {
            if (!doVerifyBill(category)) return;
            billtype = category;
            Billlist = CheckedBillIds();
            var f = new FrmBill06(this, main);
            foreach (var c in f.Controls.Find("chkSaveAndPrint", true).OfType<CheckBox>()) c.Checked = isPrint;
            foreach (var c in f.Controls.Find("chkSaveNoPrint", true).OfType<CheckBox>()) c.Checked = !isPrint;
            f.FormClosed += (s, e) => { main?.Show(); BindData(); };
            main?.Hide();
            f.Show();
        }

        public static bool exportDZFP(string path, GarvoDex_BillInfo billInfo, GlobalParameter parameter, object key)
        {
            DataCustomerInfo customerInfo = new PageSaleInformation().GetCustomerInfo();
            string where = string.Format(" BillID='{0}'", EscapeSqlValue(Convert.ToString(key)));
            string order = "order by SortV asc";
            List<GarvoDex_BillRelationInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(where, order);

            decimal sumDuty = 0m;
            decimal sumNoduty = 0m;
            decimal sumAmount = 0m;

            // rowNumber counts every loaded line and becomes the size attribute of the item list
            // below.
            int rowNumber = 0;
            foreach (GarvoDex_BillRelationInfo item in list)
            {
                string PriceInDuty = "";//含税单价
                string PriceNoDuty = "";//不含税单价

                decimal duty = 0m;
                // ExtendField7 == "1" marks a tax-exempt line (the "是否免税" column). Its tax is
                // forced to 0 and its price comes from the untaxed amount.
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

                sumDuty += duty;
                // PriceNoDuty holds the untaxed line amount here, not a unit price. So HJJE is the
                // sum of the untaxed amounts.
                sumNoduty += Convert.ToDecimal(PriceNoDuty);
                // JSHJ is the untaxed amount plus tax for each line. For example, 100.00 + 13.00
                // gives 113.00.
                sumAmount += Convert.ToDecimal(PriceNoDuty) + Convert.ToDecimal(duty);
                rowNumber++;

            }


            // The declared encoding is GBK, but the file is written with Encoding.Default (the
            // system ANSI code page). The two match only on machines whose code page is GBK.
            StringBuilder jsonString = new StringBuilder("<?xml version=\"1.0\" encoding=\"GBK\"?>");
            jsonString.AppendLine();
            jsonString.AppendLine("<business id=\"FPKJ\" comment=\"发票开具\">");
            jsonString.AppendLine("<REQUEST_COMMON_FPKJ class=\"REQUEST_COMMON_FPKJ\">");
            jsonString.AppendLine("<COMMON_FPKJ_FPT class=\"COMMON_FPKJ_FPT\">");
            jsonString.AppendLine(string.Format("<FPQQLSH>{0}</FPQQLSH>", System.Security.SecurityElement.Escape(billInfo.SaleNo.Trim().Replace("\r", "").Replace("\n", ""))));

            jsonString.AppendLine("<KPLX>0</KPLX>");
            // The code-table version goes out as configured, with only line breaks removed.
            jsonString.AppendLine(string.Format("<BMB_BBH>{0}</BMB_BBH>", parameter.InterfaceVersion.Replace("\r", "").Replace("\n", "")));//编码表版本号
            // HSBZ 0 declares that the amounts below are tax-exclusive.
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

            jsonString.AppendLine(string.Format("<JSHJ>{0}</JSHJ>", sumAmount));
            jsonString.AppendLine(string.Format("<HJJE>{0}</HJJE>", sumNoduty));
            jsonString.AppendLine(string.Format("<HJSE>{0}</HJSE>", sumDuty));
            if (parameter.FlagExportRemark.Equals("0"))
            {
                jsonString.AppendLine("<BZ></BZ>");
            }
            else
            {
                // The remark has its line breaks removed and is cut to its first 240 characters.
                // FlagExportRemark "0" sends an empty remark instead.
                jsonString.AppendLine(string.Format("<BZ>{0}</BZ>", System.Security.SecurityElement.Escape(billInfo.ExtendField5.Trim().Replace("\r", "").Replace("\n", "").Length > 240 ? billInfo.ExtendField5.Trim().Replace("\r", "").Replace("\n", "").Remove(240) : billInfo.ExtendField5.Replace("\r", "").Replace("\n", "").Trim())));
            }
            jsonString.AppendLine("</COMMON_FPKJ_FPT>");
            jsonString.AppendLine($"<COMMON_FPKJ_XMXXS class=\"COMMON_FPKJ_XMXX\" size=\"{rowNumber}\">");

            int size = 1;
            foreach (var detail in list)
            {
                // Lines with ExtendField5 == "1" are left out of the item list, but the header
                // totals above still include them.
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
                // FPHXZ takes the running counter, which only increases for lines that are
                // written.
                jsonString.AppendLine(string.Format("<FPHXZ>{0}</FPHXZ>", size));
                jsonString.AppendLine(string.Format("<SPBM>{0}</SPBM>", System.Security.SecurityElement.Escape(detail.ProductDutyCode.Trim().Replace("\r", "").Replace("\n", ""))));
                jsonString.AppendLine(string.Format("<ZXBM>{0}</ZXBM>", ""));
                jsonString.AppendLine("<YHZCBS></YHZCBS>");
                jsonString.AppendLine("<ZZSTSGL></ZZSTSGL>");
                // LSLBS is 1 only when tax-inclusive export is on and the line is tax-exempt.
                // Otherwise it is empty.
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

                // The two flags choose what goes into GGXH: nothing, the model (ExtendField4), the
                // SKU, or the SKU followed directly by the model.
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
                // Quantity is rounded to 6 places, unit price to 8, and amount to 2, all with
                // midpoint values rounded away from zero. For example, 1.005 becomes 1.01.
                jsonString.AppendLine(string.Format("<XMSL>{0}</XMSL>", Math.Round(detail.ProductNum, 6, MidpointRounding.AwayFromZero).ToString("g0")));
                jsonString.AppendLine(string.Format("<XMDJ>{0}</XMDJ>", Math.Round(detail.PriceNoDuty, 8, MidpointRounding.AwayFromZero).ToString("g0")));
                jsonString.AppendLine(string.Format("<XMJE>{0}</XMJE>", Math.Round(detail.AmountNoDuty, 2, MidpointRounding.AwayFromZero).ToString("g0")));
                if (!detail.ExtendField7.Equals("1"))
                {
                    // DutyPercent is stored as a percentage, so 13 is written as 0.13. Exempt
                    // lines always get 0.
                    jsonString.AppendLine(string.Format("<SL>{0}</SL>", Math.Round(detail.DutyPercent / 100m, 6, MidpointRounding.AwayFromZero).ToString("g0")));
                }
                else
                {
                    jsonString.AppendLine(string.Format("<SL>{0}</SL>", 0));
                }
                if (!detail.ExtendField7.Equals("1"))
                {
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
            System.IO.File.WriteAllText(path, jsonString.ToString(), Encoding.Default);
            return true;
        }

        public static bool exportNormalFP(string path, GarvoDex_BillInfo billInfo, GlobalParameter parameter, object key, int btype)
        {
            Random rad = new Random();
            int i = rad.Next(100, 999);
            // Djh is a timestamp followed by a random 100–998 (the upper bound of Next is
            // exclusive). Two bills exported in the same timestamp unit can still collide.
            string DJH = Portal.gc.DateTimeToStamp(DateTime.Now).ToString() + i.ToString();
            // The encoding placeholder is replaced with GBK just before the write below.
            StringBuilder jsonString = new StringBuilder("<?xml version=\"1.0\" encoding=\"$head_zfj$\"?>");
            jsonString.AppendLine();
            jsonString.AppendLine("<Kp>");
            jsonString.AppendLine("<Version>2.0</Version>");
            jsonString.AppendLine("<Fpxx>");
            // Each Kp file always declares a single invoice (Zsl 1).
            jsonString.AppendLine("<Zsl>1</Zsl>");
            jsonString.AppendLine("<Fpsj>");
            jsonString.AppendLine("<Fp>");
            jsonString.AppendLine(string.Format("<Djh>{0}</Djh>", DJH));
            jsonString.AppendLine(string.Format("<Gfmc>{0}</Gfmc>", System.Security.SecurityElement.Escape(billInfo.CustomerName.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<Gfsh>{0}</Gfsh>", System.Security.SecurityElement.Escape(billInfo.CustomerDutyNo.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<Gfyhzh>{0}</Gfyhzh>", System.Security.SecurityElement.Escape(billInfo.CustomerBank.Trim().Replace("\r", "").Replace("\n", ""))));
            jsonString.AppendLine(string.Format("<Gfdzdh>{0}</Gfdzdh>", System.Security.SecurityElement.Escape(billInfo.CustomerInfo.Trim().Replace("\r", "").Replace("\n", ""))));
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
            string where = string.Format(" BillID='{0}'", EscapeSqlValue(Convert.ToString(key)));
            string order = "order by SortV asc";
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

                // The preferential-policy fields are filled only for exempt lines when
                // tax-inclusive export is on. They then read "免税".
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
                // With tax-inclusive export on, tax is left at 0 and Se is written empty.
                // Otherwise Se is the line's taxed amount minus its untaxed amount.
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
                // Dj and Je use the stored PriceNoDuty and AmountNoDuty without rounding. The
                // values computed just above are not used for these two tags.
                jsonString.AppendLine(string.Format("<Dj>{0}</Dj>", detail.PriceNoDuty));
                jsonString.AppendLine(string.Format("<Sl>{0}</Sl>", detail.ProductNum.ToString("g0")));
                jsonString.AppendLine(string.Format("<Je>{0}</Je>", detail.AmountNoDuty));
                if (!detail.ExtendField7.Equals("1"))
                {
                    // Slv is the rate as a fraction, for example 13 becomes 0.13, and it is 0 for
                    // exempt lines.
                    jsonString.AppendLine(string.Format("<Slv>{0}</Slv>", (detail.DutyPercent / 100m)));
                }
                else
                {
                    jsonString.AppendLine(string.Format("<Slv>{0}</Slv>", 0m));
                }
                jsonString.AppendLine("<Kce>0</Kce>");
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
            jsonString = jsonString.Replace("$head_zfj$", "GBK");
            //文件写入
            System.IO.File.WriteAllText(path, jsonString.ToString(), Encoding.Default);
            return true;
        }
    }
}
