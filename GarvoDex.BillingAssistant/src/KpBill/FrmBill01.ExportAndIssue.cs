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
    // FrmBill01: column layout, Excel and XML export and their checks, split helpers, device and batch issuing.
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

        internal static string BillTypeName(int btype) => btype == 0 ? "普通发票" : btype == 1 ? "专用发票" : "电子发票";

        /// <summary>The tax in a tax-inclusive amount at a whole-percent rate, to the cent.</summary>
        private static decimal TaxIn(decimal amount, int rate) => Math.Round(amount * rate / (100 + rate), 2, MidpointRounding.AwayFromZero);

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
                br.DutyNum = TaxIn(br.AmountInDuty, rate);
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
            return FrmBill02.exportDZFP(path, billInfo, parameter, key);
        }

        public static bool exportNormalFP(string path, GarvoDex_BillInfo billInfo, GlobalParameter parameter, object key, int btype)
        {
            return FrmBill02.exportNormalFP(path, billInfo, parameter, key, btype);
        }

        // The issuing entry points FrmBill06 calls.
        // 百旺 copy-screen issuing (CopyScrennType 0): the copy-screen flow BaiWangKp.
        public static bool BaiWangKp2(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, bool isPrint, out string InvoiceCode, out string InvoiceNo)
        {
            return BaiWangKp(category, item, sub_data, isPrint, out InvoiceCode, out InvoiceNo);
        }

        // 百旺 import issuing (other CopyScrennType): the 百旺(新) flow BaiWangKpNew.
        public static bool BaiWangKp3(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, bool isPrint, out string InvoiceCode, out string InvoiceNo)
        {
            return BaiWangKpNew(category, item, sub_data, isPrint, out InvoiceCode, out InvoiceNo);
        }
            // 税务UKey clients take the same window coordinates (BaiWangParameter) and flows as 百旺.
        public static bool BaiWangKpUkey(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, bool isPrint, out string InvoiceCode, out string InvoiceNo)
        {
            return BaiWangKp(category, item, sub_data, isPrint, out InvoiceCode, out InvoiceNo);
        }

        public static bool BaiWangKpUkey3(int category, GarvoDex_BillInfo item, List<GarvoDex_BillRelationInfo> sub_data, bool isPrint, out string InvoiceCode, out string InvoiceNo)
        {
            return BaiWangKpNew(category, item, sub_data, isPrint, out InvoiceCode, out InvoiceNo);
        }

        /// <summary>
        /// The tax-control device: the first GarvoDex.KP.IControl type in KpDevice.dll beside the
        /// program, or null when none is installed.
        /// </summary>
        public static IControl GetControl()
        {
            string file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KpDevice.dll");
            if (!System.IO.File.Exists(file))
            {
                MessageDxUtil.ShowError("未找到税控设备接口(KpDevice.dll)。");
                return null;
            }
            var type = System.Reflection.Assembly.LoadFile(file).GetTypes().FirstOrDefault(t => typeof(IControl).IsAssignableFrom(t) && !t.IsAbstract);
            return type == null ? null : (IControl)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Invoice header and lines for the device route, from the bill and its lines (lines with
        /// ExtendField5 "1" are left off, ExtendField7 "1" marks an exempt line).
        /// </summary>
        public static bool GetinvDetailList(int category, GarvoDex_BillInfo item, out InvTitle invTitle, out List<InvDetail> invDetailList)
        {
            GlobalParameter glob = new PageGlobal().GetGlobalParameter();
            invTitle = new InvTitle
            {
                Category = category, BuyerName = item.CustomerName, BuyerTaxNo = item.CustomerDutyNo, BuyerAddressTel = item.CustomerInfo + item.CustomerTelephone,
                BuyerBankAccount = item.CustomerBankName + item.CustomerBank, Remark = glob.FlagExportRemark == "1" ? item.ExtendField5 : "", Payee = item.Payee, Reviewer = item.Reviewer
            };
            var lines = BLLFactory<GarvoDex_BillRelation>.Instance.Find(string.Format(" BillID='{0}'", EscapeSqlValue(item.ID)), "order by SortV asc");
            invDetailList = lines.Where(i => i.ExtendField5 != "1").Select(i =>
            {
                bool free = i.ExtendField7 == "1";
                decimal rate = free ? 0 : i.DutyPercent / 100m;
                return new InvDetail
                {
                    Name = string.IsNullOrEmpty(i.ExtendField3) ? i.ProductName : "*" + i.ExtendField3 + "*" + i.ProductName, Spec = i.ProductSku, Unit = i.ProductUnit, TaxCode = i.ProductDutyCode,
                    Quantity = i.ProductNum, Price = i.PriceInDuty, Amount = i.AmountInDuty, TaxRate = rate, Tax = Math.Round(i.AmountInDuty - i.AmountInDuty / (1 + rate), 2), TaxFree = free
                };
            }).ToList();
            if (invDetailList.Count > 0) return true;
            MessageDxUtil.ShowError("单据没有可开票的明细。");
            return false;
        }
    }
}
