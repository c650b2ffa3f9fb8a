using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.KpBill;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons.Excel;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>客户信息管理: customers (GarvoDex_Customer), synced from the ERP through DBUtil. Rights pw00-pw05.</summary>
    public class FrmGarvoDex_Customer : FrmMasterData<GarvoDex_CustomerInfo>
    {
        public FrmGarvoDex_Customer()
            : base("客户信息管理", "客户", 0, BLLFactory<GarvoDex_Customer>.Instance, code => BLLFactory<GarvoDex_Customer>.Instance.FindByCode(code), true,
                  "Code,Name,ExtendField1,DutyNo,Address,Telephone,BankName,BankAccount,ExtendField2,SimpleN",
                  "Name,DutyNo,Address,Telephone,BankName,BankAccount,ExtendField2")
        {
        }

        protected override void Sync(DBUtil db, BackgroundWorker worker, bool difference, out int total, out int insert, out int modify)
        {
            if (difference) db.SynchroCustomerWithDifference(worker, out total, out insert, out modify);
            else db.SynchroCustomer(worker, out total, out insert, out modify);
        }
    }

    /// <summary>
    /// A master-data list (customers or products): search, sync from the ERP (all or changed only),
    /// Excel import by column captions, edit, delete and export. The rights are rightBase+0..5 in
    /// the order 同步, 同步差异, EXCEL导入, 修改, 删除, 导出 (RightsMgForm).
    /// </summary>
    public abstract class FrmMasterData<T> : BaseForm where T : BaseEntity, new()
    {
        readonly string noun;
        readonly BaseBLL<T> bll;
        readonly Func<string, T> findByCode;
        readonly bool importInserts;
        readonly string[] editFields;
        readonly Dictionary<string, string> alias;
        readonly WinGridView grid;
        readonly TextBox txtFind;
        readonly ProgressBar progress;
        List<T> items = new List<T>();

        protected FrmMasterData(string title, string noun, int rightBase, BaseBLL<T> bll, Func<string, T> findByCode, bool importInserts, string displayColumns, string editFields)
        {
            this.noun = noun; this.bll = bll; this.findByCode = findByCode; this.importInserts = importInserts;
            this.editFields = editFields.Split(',');
            alias = bll.GetColumnNameAlias();
            Text = title;
            Size = new System.Drawing.Size(1000, 620);
            StartPosition = FormStartPosition.CenterParent;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Padding = new Padding(4) };
            txtFind = new TextBox { Width = 140, Margin = new Padding(3, 5, 3, 3) };
            txtFind.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) BindData(); };
            bar.Controls.Add(txtFind);
            string[] captions = { "查询", "同步" + noun + "信息", "同步差异" + noun + "信息", importInserts ? "EXCEL导入" + noun + "信息" : "EXCEL导入税收编码", "修改", "删除", "导出", "关闭" };
            EventHandler[] actions = { (s, e) => BindData(), (s, e) => SyncAll(false), (s, e) => SyncAll(true), (s, e) => ImportExcel(), (s, e) => EditSelected(), (s, e) => DeleteChecked(), (s, e) => Export(), (s, e) => Close() };
            for (int i = 0; i < captions.Length; i++)
            {
                var button = new Button { Text = captions[i], AutoSize = true, Visible = i == 0 || i == 7 || Portal.gc.GetLimit(rightBase + i - 1) };
                button.Click += actions[i];
                bar.Controls.Add(button);
            }
            grid = new WinGridView { Dock = DockStyle.Fill, ShowCheckBox = true, ShowLineNumber = true, PrintTitle = title, ColumnNameAlias = alias, DisplayColumns = displayColumns, ShowExportButton = Portal.gc.GetLimit(rightBase + 5) };
            bool canEdit = Portal.gc.GetLimit(rightBase + 3);
            grid.ShowEditMenu = canEdit;
            if (canEdit) grid.OnEditSelected += (s, e) => EditSelected();
            grid.OnRefresh += (s, e) => BindData();
            progress = new ProgressBar { Dock = DockStyle.Bottom, Height = 16, Visible = false };
            Controls.Add(grid);
            Controls.Add(progress);
            Controls.Add(bar);
            Load += (s, e) => BindData();
        }

        protected abstract void Sync(DBUtil db, BackgroundWorker worker, bool difference, out int total, out int insert, out int modify);

        /// <summary>Completes an entity before it is saved (edit or Excel import).</summary>
        protected virtual void Complete(T item) { }

        static string Get(T item, string prop) => Convert.ToString(typeof(T).GetProperty(prop).GetValue(item, null));

        void BindData()
        {
            try
            {
                string key = txtFind.Text.Trim();
                items = bll.Find("", "order by Code");
                grid.DataSource = items.Where(o => key.Length == 0 || new[] { "Code", "Name", "ExtendField1", "SimpleN" }.Any(p => Get(o, p).IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            }
            catch (Exception ex)
            {
                MessageDxUtil.ShowError("读取" + noun + "信息失败：" + ex.Message);
            }
        }

        List<T> Checked()
        {
            var list = grid.GetCheckedRows().Select(h => grid.gridView1.GetRow(h)).OfType<T>().ToList();
            if (list.Count == 0 && grid.gridView1.GetRow(grid.gridView1.FocusedRowHandle) is T focused) list.Add(focused);
            return list;
        }

        void SyncAll(bool difference)
        {
            if (MessageDxUtil.ShowYesNoAndTips("确定从账套" + (difference ? "同步有变化的" : "同步全部") + noun + "信息吗？") != DialogResult.Yes) return;
            int total = 0, insert = 0, modify = 0;
            FormWork.Run(this, progress, w => Sync(new DBUtil(), w, difference, out total, out insert, out modify), () =>
            {
                MessageDxUtil.ShowTips(string.Format("同步完成：共{0}条，新增{1}条，修改{2}条", total, insert, modify));
                BindData();
            });
        }

        void EditSelected()
        {
            T item = grid.gridView1.GetRow(grid.gridView1.FocusedRowHandle) as T;
            if (item == null) { MessageDxUtil.ShowTips("请选择要修改的" + noun); return; }
            using (var dlg = new Form { Text = "修改" + noun + "信息", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var boxes = new Dictionary<string, TextBox>();
                int y = 12;
                foreach (string p in new[] { "Code" }.Concat(editFields))
                {
                    dlg.Controls.Add(new Label { Text = alias.TryGetValue(p, out var c) ? c : p, Left = 12, Top = y + 3, Width = 100 });
                    var box = new TextBox { Text = Get(item, p), Left = 116, Top = y, Width = 300, ReadOnly = p == "Code" };
                    dlg.Controls.Add(box);
                    boxes[p] = box;
                    y += 30;
                }
                var ok = new Button { Text = "保存", Left = 236, Top = y + 6, DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "取消", Left = 336, Top = y + 6, DialogResult = DialogResult.Cancel };
                dlg.Controls.AddRange(new Control[] { ok, cancel });
                dlg.AcceptButton = ok; dlg.CancelButton = cancel;
                dlg.ClientSize = new System.Drawing.Size(432, y + 44);
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                foreach (string p in editFields) typeof(T).GetProperty(p).SetValue(item, boxes[p].Text.Trim(), null);
                Complete(item);
                try
                {
                    bll.Update(item, Get(item, "ID"));
                }
                catch (Exception ex)
                {
                    MessageDxUtil.ShowError("保存失败：" + ex.Message);
                }
                BindData();
            }
        }

        void DeleteChecked()
        {
            List<T> list = Checked();
            if (list.Count == 0) { MessageDxUtil.ShowTips("请选择要删除的" + noun); return; }
            if (MessageDxUtil.ShowYesNoAndWarning(string.Format("确定删除选中的{0}条{1}信息吗？", list.Count, noun)) != DialogResult.Yes) return;
            foreach (T item in list) bll.Delete(Get(item, "ID"));
            BindData();
        }

        /// <summary>Rows of the first sheet whose column captions are the list's captions (as 导出 writes them); matched by code.</summary>
        void ImportExcel()
        {
            using (var dlg = new OpenFileDialog { Filter = "Excel(*.xls;*.xlsx)|*.xls;*.xlsx" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                try
                {
                    MessageDxUtil.ShowTips(ImportRows(FormWork.ReadExcel(dlg.FileName)));
                }
                catch (Exception ex)
                {
                    MessageDxUtil.ShowError("导入失败：" + ex.Message);
                }
                BindData();
            }
        }

        string ImportRows(DataTable t)
        {
            string codeCol = alias["Code"];
            if (!t.Columns.Contains(codeCol)) throw new Exception("表格缺少列：" + codeCol);
            var props = editFields.Where(p => t.Columns.Contains(alias[p])).ToList();
            int insert = 0, modify = 0, skip = 0;
            foreach (DataRow r in t.Rows)
            {
                string code = Convert.ToString(r[codeCol]).Trim();
                T item = code.Length == 0 ? null : findByCode(code);
                if (item == null && (!importInserts || code.Length == 0)) { skip++; continue; }
                bool isNew = item == null;
                if (isNew)
                {
                    item = new T();
                    typeof(T).GetProperty("ID").SetValue(item, Guid.NewGuid().ToString("N"), null);
                    typeof(T).GetProperty("Code").SetValue(item, code, null);
                    typeof(T).GetProperty("TypeId").SetValue(item, "", null);
                        }
                        foreach (string p in props) typeof(T).GetProperty(p).SetValue(item, Convert.ToString(r[alias[p]]).Trim(), null);
                        Complete(item);
                        if (isNew) { bll.Insert(item); insert++; }
                        else { bll.Update(item, Get(item, "ID")); modify++; }
                    }
                    return string.Format("导入完成：新增{0}条，修改{1}条，跳过{2}条", insert, modify, skip);
        }

        void Export()
        {
            using (var dlg = new SaveFileDialog { Filter = "Excel(*.xlsx)|*.xlsx", FileName = Text + ".xlsx" })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                NOPItExcelHelper.DataTableToExcel(ExportTable(), dlg.FileName);
                MessageDxUtil.ShowTips("导出完成");
            }
        }

        /// <summary>The listed rows with the grid's visible columns, headed by their captions.</summary>
        DataTable ExportTable()
        {
            var cols = grid.gridView1.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            var t = new DataTable();
            foreach (var c in cols) t.Columns.Add(c.Caption);
            foreach (T item in (IEnumerable<T>)grid.DataSource ?? items) t.Rows.Add(cols.Select(c => (object)Get(item, c.FieldName)).ToArray());
            return t;
        }
    }
}
