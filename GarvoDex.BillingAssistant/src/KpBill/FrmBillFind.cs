using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// 单据查询: the caller reads the boxes after OK. txtSType.EditValue is the chosen branch ID
    /// (matched against ExtendField10), "" for all branches.
    /// </summary>
    public class FrmBillFind : BaseForm
    {
        public Label label1, label2, label3, label4, label5, label6, label7;
        public TextBox txtSaleNo, txtCustomerName, txtInvoiceNo;
        public ComboBox comboBox1;
        public ComboBoxEdit txtSType;
        public DateTimePicker Dstart, DEnd;
        Button btnOK, btnCancel;

        public FrmBillFind()
        {
            InitializeComponent();
            Dstart.Value = DateTime.Today.AddMonths(-1);
            DEnd.Value = DateTime.Today;
        }

        /// <summary>A branch of the bills' 分支机构 columns; ToString is the ID the callers match.</summary>
        public class Branch
        {
            public string ID { get; set; }
            public string Name { get; set; }
            public override string ToString() => ID;
        }

        void FrmBillFind_Load(object sender, EventArgs e)
        {
            txtSType.Items.Add(new Branch { ID = "", Name = "全部" });
            DataTable dt = DbHelper.GetData("SELECT DISTINCT ExtendField9, ExtendField10 FROM GarvoDex_Bill WHERE ExtendField10<>''");
            var branches = dt.Rows.Cast<DataRow>().SelectMany(r =>
            {
                string[] ids = Convert.ToString(r["ExtendField10"]).Split(','), names = Convert.ToString(r["ExtendField9"]).Split(',');
                return ids.Select((id, i) => new Branch { ID = id.Trim(), Name = (names.Length == ids.Length ? names[i] : id).Trim() });
            }).Where(b => b.ID != "").GroupBy(b => b.ID).Select(g => g.First()).OrderBy(b => b.Name);
            foreach (var b in branches) txtSType.Items.Add(b);
            txtSType.SelectedIndex = 0;
        }

        void btnOK_Click(object sender, EventArgs e)
        {
            if (Dstart.Value.Date > DEnd.Value.Date)
            {
                MessageDxUtil.ShowWarning("开始日期不能晚于结束日期。");
                return;
            }
            DialogResult = DialogResult.OK;
        }

        void Row(Label label, Control box, string caption, int y)
        {
            label.AutoSize = true;
            label.Location = new Point(20, y + 4);
            label.Text = caption;
            box.Location = new Point(100, y);
            box.Width = box is DateTimePicker ? 125 : 280;
            Controls.Add(label);
            Controls.Add(box);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label(); this.label2 = new Label(); this.label3 = new Label(); this.label4 = new Label();
            this.label5 = new Label(); this.label6 = new Label(); this.label7 = new Label();
            this.txtSaleNo = new TextBox(); this.txtCustomerName = new TextBox(); this.txtInvoiceNo = new TextBox();
            this.comboBox1 = new ComboBox();
            this.txtSType = new ComboBoxEdit();
            this.Dstart = new DateTimePicker(); this.DEnd = new DateTimePicker();
            this.btnOK = new Button(); this.btnCancel = new Button();
            this.SuspendLayout();
            Row(this.label1, this.txtSaleNo, "单据编号：", 20);
            Row(this.label4, this.txtCustomerName, "客户名称：", 50);
            Row(this.label3, this.txtInvoiceNo, "发票号码：", 80);
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] { "全部", "销售单", "销售退货单" });
            this.comboBox1.SelectedIndex = 0;
            Row(this.label2, this.comboBox1, "单据类型：", 110);
            this.txtSType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.txtSType.DisplayMember = "Name";
            Row(this.label5, this.txtSType, "分支机构：", 140);
            this.Dstart.Format = this.DEnd.Format = DateTimePickerFormat.Short;
            this.DEnd.Width = 125;
            Row(this.label6, this.Dstart, "单据日期：", 170);
            this.DEnd.Location = new Point(255, 170);
            this.label7.AutoSize = true;
            this.label7.Location = new Point(232, 174);
            this.label7.Text = "至";
            this.Controls.Add(this.label7);
            this.Controls.Add(this.DEnd);
            this.btnOK.Location = new Point(200, 215);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(295, 215);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(410, 260);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmBillFind";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "单据查询";
            this.Load += new EventHandler(this.FrmBillFind_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
