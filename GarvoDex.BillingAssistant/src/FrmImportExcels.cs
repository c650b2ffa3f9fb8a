using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.UI.KpBill;
using NPOI.SS.UserModel;
using WHC.Framework.BaseUI;
using WHC.Pager.WinControl;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>
    /// 导入Excel: reads the first sheet of a workbook (header row = column names such as 单据编号,
    /// 客户编码*, 商品编码*) and imports its bills through DBUtil.SynExcelBill, showing each row's result.
    /// </summary>
    public class FrmImportExcels : BaseForm
    {
        /// <summary>True once bills have been imported, so the caller refreshes the pending tab.</summary>
        public bool finishSyncdta;

        static readonly string[] Required = { "单据编号", "客户编码*", "商品编码*", "商品数量*", "含税金额*", "税率*（整数）" };
        static readonly string[] Optional = { "客户全名", "税号", "地址电话", "地址", "电话", "开户银行", "银行账号", "商品全名", "规格", "型号", "基本单位", "含税单价", "税收编码", "税收编码名称" };

        string path;
        DataTable sheet;
        Label lblFile;
        WinGridView grid;
        ProgressBar progress;

        public FrmImportExcels()
        {
            InitializeComponent();
        }

        void InitializeComponent()
        {
            Text = "导入Excel";
            Size = new System.Drawing.Size(980, 620);
            StartPosition = FormStartPosition.CenterParent;
            var top = new Panel { Dock = DockStyle.Top, Height = 40 };
            var btnOpen = new Button { Text = "选择文件", Left = 8, Top = 8, Width = 90 };
            var btnImport = new Button { Text = "导入", Left = 104, Top = 8, Width = 80 };
            var btnClose = new Button { Text = "关闭", Left = 190, Top = 8, Width = 80 };
            lblFile = new Label { Left = 280, Top = 13, Width = 680 };
            btnOpen.Click += (s, e) => OpenFile();
            btnImport.Click += (s, e) => ImportBills();
            btnClose.Click += (s, e) => Close();
            top.Controls.AddRange(new Control[] { btnOpen, btnImport, btnClose, lblFile });
            grid = new WinGridView { Dock = DockStyle.Fill, ShowLineNumber = true, PrintTitle = "导入结果" };
            progress = new ProgressBar { Dock = DockStyle.Bottom, Height = 16, Visible = false };
            Controls.Add(grid);
            Controls.Add(progress);
            Controls.Add(top);
        }

        void OpenFile()
        {
            using (var dlg = new OpenFileDialog { Filter = "Excel(*.xls;*.xlsx)|*.xls;*.xlsx" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                try
                {
                    DataTable t = FormWork.ReadExcel(dlg.FileName);
                    string[] missing = Required.Where(c => !t.Columns.Contains(c)).ToArray();
                    if (missing.Length > 0) { MessageDxUtil.ShowError("表格缺少必填列：" + string.Join("，", missing)); return; }
                    foreach (string c in Optional) if (!t.Columns.Contains(c)) t.Columns.Add(c).DefaultValue = "";
                    foreach (DataRow r in t.Rows) foreach (string c in Optional) if (r[c] == DBNull.Value) r[c] = "";
                    path = dlg.FileName;
                    sheet = t;
                    lblFile.Text = path;
                    grid.DataSource = sheet;
                }
                catch (Exception ex)
                {
                    MessageDxUtil.ShowError("读取Excel失败：" + ex.Message);
                }
            }
        }

        void ImportBills()
        {
            if (sheet == null || sheet.Rows.Count == 0) { MessageDxUtil.ShowTips("请先选择有数据的Excel文件"); return; }
            int bills = 0, insertBills = 0, failBills = 0, lines = 0, insertLines = 0, failLines = 0;
            DataTable result = null;
            FormWork.Run(this, progress, w => new DBUtil().SynExcelBill(sheet, path, w, out bills, out insertBills, out failBills, out lines, out insertLines, out failLines, out result), () =>
            {
                finishSyncdta |= insertBills > 0;
                grid.DataSource = null;
                grid.DataSource = result;
                MessageDxUtil.ShowTips(string.Format("导入完成：单据{0}张，成功{1}张，失败{2}张；明细{3}条，成功{4}条，失败{5}条", bills, insertBills, failBills, lines, insertLines, failLines));
            });
        }
    }

    /// <summary>Background work with a progress bar, and reading a sheet, for the import and master-data forms.</summary>
    internal static class FormWork
    {
        public static void Run(Form form, ProgressBar progress, Action<BackgroundWorker> work, Action done)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += (s, e) => work(worker);
            worker.ProgressChanged += (s, e) => progress.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
            worker.RunWorkerCompleted += (s, e) =>
            {
                progress.Visible = false;
                form.UseWaitCursor = false;
                foreach (Control c in form.Controls) c.Enabled = true;
                if (e.Error != null) MessageDxUtil.ShowError("操作失败：" + e.Error.Message);
                else done();
            };
            foreach (Control c in form.Controls) c.Enabled = c == progress;
            progress.Value = 0;
            progress.Visible = true;
            form.UseWaitCursor = true;
            worker.RunWorkerAsync();
        }

        /// <summary>The first sheet as text: the first row gives the column names, blank rows are skipped.</summary>
        public static DataTable ReadExcel(string file)
        {
            var t = new DataTable();
            using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                ISheet sh = WorkbookFactory.Create(fs).GetSheetAt(0);
                IRow head = sh.GetRow(sh.FirstRowNum);
                if (head == null) return t;
                var cols = new System.Collections.Generic.Dictionary<int, string>();
                for (int i = head.FirstCellNum; i >= 0 && i < head.LastCellNum; i++)
                {
                    string name = Text(head.GetCell(i)).Trim();
                    if (name.Length > 0 && !t.Columns.Contains(name)) { t.Columns.Add(name); cols[i] = name; }
                }
                for (int r = sh.FirstRowNum + 1; r <= sh.LastRowNum; r++)
                {
                    IRow row = sh.GetRow(r);
                    if (row == null) continue;
                    DataRow dr = t.NewRow();
                    bool any = false;
                    foreach (var c in cols)
                    {
                        string v = Text(row.GetCell(c.Key)).Trim();
                        dr[c.Value] = v;
                        any |= v.Length > 0;
                    }
                    if (any) t.Rows.Add(dr);
                }
            }
            return t;
        }

        static string Text(ICell c)
        {
            if (c == null) return "";
            CellType type = c.CellType == CellType.Formula ? c.CachedFormulaResultType : c.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return DateUtil.IsCellDateFormatted(c) ? Convert.ToDateTime(c.DateCellValue).ToString("yyyy-MM-dd HH:mm:ss") : c.NumericCellValue.ToString();
                case CellType.String: return c.StringCellValue;
                case CellType.Boolean: return c.BooleanCellValue.ToString();
                default: return "";
            }
        }
    }
}
