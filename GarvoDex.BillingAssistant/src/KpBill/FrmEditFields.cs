using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// Edits some properties of one record (ID) in text boxes, with 上一条/下一条 through IDList;
    /// 保存 saves and raises OnDataSaved, 确定 saves and closes with OK.
    /// </summary>
    public abstract class FrmEditFields<T> : BaseEditForm where T : class
    {
        readonly Dictionary<string, TextBox> boxes = new Dictionary<string, TextBox>();
        Button btnPrevious, btnNext, btnSave, btnOK, btnCancel;
        protected T Info;

        /// <param name="fields">property names; a leading '-' shows the field read-only</param>
        protected FrmEditFields(string title, Dictionary<string, string> alias, params string[] fields)
        {
            InitializeComponent(title, alias, fields);
        }

        protected abstract T Find(string id);
        protected abstract void Save(T info);

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ShowRecord();
        }

        void ShowRecord()
        {
            Info = Find(ID);
            if (Info == null) MessageDxUtil.ShowWarning("该记录不存在，可能已被删除。");
            foreach (var b in boxes)
                b.Value.Text = Info == null ? "" : Convert.ToString(typeof(T).GetProperty(b.Key).GetValue(Info));
            int i = IDList == null ? -1 : IDList.IndexOf(ID);
            btnPrevious.Enabled = i > 0;
            btnNext.Enabled = i >= 0 && i < IDList.Count - 1;
            btnSave.Enabled = btnOK.Enabled = Info != null;
        }

        bool SaveRecord()
        {
            foreach (var b in boxes)
            {
                if (b.Value.ReadOnly) continue;
                var p = typeof(T).GetProperty(b.Key);
                try
                {
                    p.SetValue(Info, Convert.ChangeType(b.Value.Text.Trim(), p.PropertyType));
                }
                catch (FormatException)
                {
                    MessageDxUtil.ShowWarning(b.Value.Tag + "应为数字。");
                    b.Value.Focus();
                    return false;
                }
            }
            Save(Info);
            ProcessDataSaved(this, EventArgs.Empty);
            return true;
        }

        void Step(int step)
        {
            ID = IDList[IDList.IndexOf(ID) + step];
            ShowRecord();
        }

        private void InitializeComponent(string title, Dictionary<string, string> alias, string[] fields)
        {
            this.SuspendLayout();
            int y = 15;
            foreach (var f in fields)
            {
                string name = f.TrimStart('-');
                string caption = alias.TryGetValue(name, out var a) && a != "" ? a : name;
                this.Controls.Add(new Label { AutoSize = true, Location = new Point(15, y + 4), Text = caption + "：" });
                var box = new TextBox { Location = new Point(120, y), Size = new Size(300, 21), ReadOnly = f[0] == '-', Tag = caption, Name = "txt" + name };
                this.Controls.Add(box);
                boxes[name] = box;
                y += 28;
            }
            this.btnPrevious = new Button { Location = new Point(15, y + 10), Text = "上一条" };
            this.btnNext = new Button { Location = new Point(95, y + 10), Text = "下一条" };
            this.btnSave = new Button { Location = new Point(185, y + 10), Text = "保存" };
            this.btnOK = new Button { Location = new Point(265, y + 10), Text = "确定" };
            this.btnCancel = new Button { Location = new Point(345, y + 10), Text = "取消", DialogResult = DialogResult.Cancel };
            this.btnPrevious.Click += (s, e) => Step(-1);
            this.btnNext.Click += (s, e) => Step(1);
            this.btnSave.Click += (s, e) => { if (SaveRecord()) MessageDxUtil.ShowTips("保存成功。"); };
            this.btnOK.Click += (s, e) => { if (SaveRecord()) DialogResult = DialogResult.OK; };
            this.Controls.AddRange(new Control[] { this.btnPrevious, this.btnNext, this.btnSave, this.btnOK, this.btnCancel });
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(440, y + 50);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = title;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
