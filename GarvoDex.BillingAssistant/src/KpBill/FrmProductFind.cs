using System;
using System.Drawing;
using System.Windows.Forms;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>开票报表 查询: product filters, bill-date range (单据日期) and issue-date range (开票日期).</summary>
    public class FrmProductFind : BaseForm
    {
        public TextBox txtProductCode, txtProductName, txtProductSku, txtProductType;
        public CheckBox checkCPY, checkDutyFree, checkIsGift;
        public DateTimePicker BillDstart, BillDend, KPDstart, KPDend;
        Button btnOK, btnCancel;

        public FrmProductFind()
        {
            InitializeComponent();
            BillDstart.Value = KPDstart.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            BillDend.Value = KPDend.Value = DateTime.Today;
        }

        void btnOK_Click(object sender, EventArgs e)
        {
            if (BillDstart.Value.Date > BillDend.Value.Date || KPDstart.Value.Date > KPDend.Value.Date)
            {
                MessageDxUtil.ShowWarning("开始日期不能晚于结束日期。");
                return;
            }
            DialogResult = DialogResult.OK;
        }

        T Add<T>(T c, int x, int y, int width) where T : Control
        {
            c.Location = new Point(x, y);
            if (width > 0) c.Width = width; else c.AutoSize = true;
            Controls.Add(c);
            return c;
        }

        TextBox Box(string caption, int y)
        {
            Add(new Label { Text = caption }, 20, y + 4, 0);
            return Add(new TextBox(), 100, y, 280);
        }

        DateTimePicker Dates(string caption, int y, out DateTimePicker end)
        {
            Add(new Label { Text = caption }, 20, y + 4, 0);
            Add(new Label { Text = "至" }, 232, y + 4, 0);
            end = Add(new DateTimePicker { Format = DateTimePickerFormat.Short }, 255, y, 125);
            return Add(new DateTimePicker { Format = DateTimePickerFormat.Short }, 100, y, 125);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.txtProductCode = Box("商品编码：", 20);
            this.txtProductName = Box("商品名称：", 50);
            this.txtProductSku = Box("规格：", 80);
            this.txtProductType = Box("型号：", 110);
            this.checkCPY = Add(new CheckBox { Text = "成品油" }, 100, 140, 0);
            this.checkDutyFree = Add(new CheckBox { Text = "免税" }, 190, 140, 0);
            this.checkIsGift = Add(new CheckBox { Text = "赠品" }, 280, 140, 0);
            this.BillDstart = Dates("单据日期：", 170, out this.BillDend);
            this.KPDstart = Dates("开票日期：", 200, out this.KPDend);
            this.btnOK = Add(new Button { Text = "确定" }, 200, 245, 75);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel = Add(new Button { Text = "取消", DialogResult = DialogResult.Cancel }, 295, 245, 75);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(410, 290);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmProductFind";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "开票报表查询";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
