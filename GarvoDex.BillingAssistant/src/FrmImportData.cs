using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.Settings;
using WHC.Framework.BaseUI;
using WHC.Pager.WinControl;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>
    /// 导入单据: lists the ERP bills of the chosen types and dates that are not imported yet
    /// (DBUtil.GetBillData) and imports the checked ones (DBUtil.SynchroBill).
    /// </summary>
    public class FrmImportData : BaseForm
    {
        /// <summary>True once bills have been imported, so the caller refreshes the pending tab.</summary>
        public bool finishSyncdta;

        DBUtil dbUtil;
        bool multiType;
        CheckedListBox lstType;
        DateTimePicker dtFrom, dtTo;
        TextBox txtBillNo, txtComment, txtExplain;
        ComboBox cmbCustomer, cmbSType, cmbKpStatus;
        WinGridView grid;
        ProgressBar progress;

        public FrmImportData()
        {
            InitializeComponent();
        }

        void InitializeComponent()
        {
            Text = "导入单据";
            Size = new System.Drawing.Size(980, 620);
            StartPosition = FormStartPosition.CenterParent;
            var top = new Panel { Dock = DockStyle.Top, Height = 130 };
            lstType = new CheckedListBox { Left = 8, Top = 8, Width = 200, Height = 114, CheckOnClick = true };
            lstType.ItemCheck += (s, e) =>
            {
                if (!multiType && e.NewValue == CheckState.Checked)
                    for (int i = 0; i < lstType.Items.Count; i++) if (i != e.Index) lstType.SetItemChecked(i, false);
            };
            dtFrom = new DateTimePicker { Format = DateTimePickerFormat.Short, Value = DateTime.Today.AddDays(1 - DateTime.Today.Day) };
            dtTo = new DateTimePicker { Format = DateTimePickerFormat.Short, Value = DateTime.Today };
            txtBillNo = new TextBox(); txtComment = new TextBox(); txtExplain = new TextBox();
            cmbCustomer = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            cmbSType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            cmbKpStatus = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            cmbKpStatus.Items.AddRange(new object[] { "全部", "未开票", "已开票" });
            cmbKpStatus.SelectedIndex = 1;
            var fields = new Control[] { dtFrom, dtTo, cmbCustomer, txtBillNo, txtComment, txtExplain, cmbSType, cmbKpStatus };
            string[] captions = { "开始日期", "结束日期", "客户", "单据编号", "摘要", "备注", "分支机构", "开票状态" };
            for (int i = 0; i < fields.Length; i++)
            {
                int x = 220 + (i % 3) * 240, y = 10 + (i / 3) * 38;
                top.Controls.Add(new Label { Text = captions[i], Left = x, Top = y + 4, Width = 60 });
                fields[i].SetBounds(x + 62, y, 160, 24);
                top.Controls.Add(fields[i]);
            }
            var btnQuery = new Button { Text = "查询", Left = 700, Top = 86, Width = 80 };
            var btnImport = new Button { Text = "导入", Left = 790, Top = 86, Width = 80 };
            var btnClose = new Button { Text = "关闭", Left = 880, Top = 86, Width = 80 };
            btnQuery.Click += (s, e) => QueryBills();
            btnImport.Click += (s, e) => ImportBills();
            btnClose.Click += (s, e) => Close();
            top.Controls.AddRange(new Control[] { lstType, btnQuery, btnImport, btnClose });
            grid = new WinGridView { Dock = DockStyle.Fill, ShowCheckBox = true, ShowLineNumber = true, PrintTitle = "单据" };
            progress = new ProgressBar { Dock = DockStyle.Bottom, Height = 16, Visible = false };
            Controls.Add(grid);
            Controls.Add(progress);
            Controls.Add(top);
            Load += FrmImportData_Load;
        }

        void FrmImportData_Load(object sender, EventArgs e)
        {
            try
            {
                dbUtil = new DBUtil();
                bool zdy = dbUtil.GetBillIsZDY();
                multiType = zdy || ConnectionInfo.getVersionString().StartsWith("分销");
                // The book's bill types (ExtendField1) and which of them it uses (ExtendField2, 0/1 flags).
                string[] names = (Portal.gc.AccounBook.ExtendField1 ?? "").Split(',');
                string[] used = (Portal.gc.AccounBook.ExtendField2 ?? "").Split(',');
                for (int i = 0; i < names.Length; i++)
                    if (names[i].Trim().Length > 0 && (i >= used.Length || used[i].Trim() != "0")) lstType.Items.Add(names[i]);
                if (lstType.Items.Count > 0) lstType.SetItemChecked(0, true);
                // Branches exist only where the book has a branch template (SQLH1_1); without one there is no choice.
                DataTable stype = null;
                try { stype = dbUtil.GetSType(); } catch (Exception) { }
                if (stype != null && stype.Rows.Count > 0)
                {
                    cmbSType.DataSource = WithAll(stype, "FullName", "TypeId");
                    cmbSType.DisplayMember = "FullName"; cmbSType.ValueMember = "TypeId";
                }
                else cmbSType.Enabled = false;
                // The customer filter takes the ERP customer's TypeID.
                cmbCustomer.DataSource = WithAll(dbUtil.GetGjpCustomer(), "单位全名", "TypeID");
                cmbCustomer.DisplayMember = "单位全名"; cmbCustomer.ValueMember = "TypeID";
                cmbKpStatus.Enabled = zdy;
            }
            catch (Exception ex)
            {
                MessageDxUtil.ShowError("读取账套信息失败：" + ex.Message);
            }
        }

        static DataTable WithAll(DataTable t, string name, string id)
        {
            DataRow all = t.NewRow();
            all[name] = "全部"; all[id] = "";
            t.Rows.InsertAt(all, 0);
            return t;
        }

        BillImportPara BuildPara()
        {
            return new BillImportPara
            {
                BillType = string.Join(",", lstType.CheckedItems.Cast<string>()),
                DateFrom = dtFrom.Value.ToString("yyyy-MM-dd"),
                DateTo = dtTo.Value.ToString("yyyy-MM-dd") + " 23:59:59",
                Customer = Convert.ToString(cmbCustomer.SelectedValue),
                BillFrom = txtBillNo.Text.Trim(),
                Comment = txtComment.Text.Trim(),
                Explain = txtExplain.Text.Trim(),
                StypeID = cmbSType.Enabled ? Convert.ToString(cmbSType.SelectedValue) : "",
                KpStatus = cmbKpStatus.Enabled ? cmbKpStatus.Text : "",
            };
        }

        void QueryBills()
        {
            if (dbUtil == null) return;
            if (lstType.CheckedItems.Count == 0) { MessageDxUtil.ShowTips("请选择单据类型"); return; }
            try
            {
                grid.DataSource = dbUtil.GetBillData(BuildPara());
            }
            catch (Exception ex)
            {
                MessageDxUtil.ShowError("查询单据失败：" + ex.Message);
            }
        }

        void ImportBills()
        {
            DataTable dt = grid.DataSource as DataTable;
            List<DataRow> rows = dt == null ? new List<DataRow>() : grid.GetCheckedRows().Select(h => grid.gridView1.GetDataRow(h)).Where(r => r != null).ToList();
            if (rows.Count == 0) { MessageDxUtil.ShowTips("请勾选要导入的单据"); return; }
            BillImportPara para = BuildPara();
            para.BillSaleNoList = rows.Select(r => Convert.ToString(r["单据编号"])).ToList();
            if (dt.Columns.Contains("ID")) para.BillIDList = rows.Select(r => Convert.ToString(r["ID"])).ToList();
            int total = 0, insert = 0, modify = 0, lines = 0, insertLines = 0;
            FormWork.Run(this, progress, w => dbUtil.SynchroBill(para, w, out total, out insert, out modify, out lines, out insertLines), () =>
            {
                finishSyncdta |= insert + modify > 0;
                MessageDxUtil.ShowTips(string.Format("导入完成：单据{0}张，新增{1}张，更新{2}张；明细{3}条，新增{4}条", total, insert, modify, lines, insertLines));
                QueryBills();
            });
        }
    }
}
