using System;
using System.Drawing;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.UI.Settings;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// 智能拆分: invoice kind (radioButton1/2/6) and split method (radioButton3/4/5/7/8/9); the caller
    /// saves them as FlagSplitOrderState/FlagSplitOrder, which preselect them next time.
    /// </summary>
    public class FrmBillType : BaseForm
    {
        public RadioButton radioButton1, radioButton2, radioButton3, radioButton4, radioButton5, radioButton6, radioButton7, radioButton8, radioButton9;
        GroupBox groupBox1, groupBox2;
        Button btnOK, btnCancel;

        public FrmBillType()
        {
            InitializeComponent();
            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            RadioButton[] kinds = { radioButton1, radioButton2, radioButton6 }, ways = { radioButton3, radioButton4, radioButton5, radioButton7, radioButton8, radioButton9 };
            int k = Common.convert(g?.FlagSplitOrderState), w = Common.convert(g?.FlagSplitOrder);
            (k >= 1 && k <= 3 ? kinds[k - 1] : radioButton1).Checked = true;
            (w >= 1 && w <= 6 ? ways[w - 1] : radioButton3).Checked = true;
        }

        static RadioButton Radio(GroupBox box, string text, int x, int y)
        {
            var r = new RadioButton { AutoSize = true, Location = new Point(x, y), Text = text };
            box.Controls.Add(r);
            return r;
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.groupBox2 = new GroupBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.groupBox1.Location = new Point(12, 10);
            this.groupBox1.Size = new Size(330, 55);
            this.groupBox1.Text = "发票类型";
            this.radioButton1 = Radio(this.groupBox1, "普通发票", 20, 22);
            this.radioButton2 = Radio(this.groupBox1, "专用发票", 120, 22);
            this.radioButton6 = Radio(this.groupBox1, "电子发票", 220, 22);
            this.groupBox2.Location = new Point(12, 75);
            this.groupBox2.Size = new Size(330, 190);
            this.groupBox2.Text = "拆分方式（按所选发票类型的最大不含税限额）";
            this.radioButton3 = Radio(this.groupBox2, "按含税金额累计拆分", 20, 22);
            this.radioButton4 = Radio(this.groupBox2, "按不含税限额拆分（超限额明细整额拆出）", 20, 49);
            this.radioButton5 = Radio(this.groupBox2, "按不含税金额组合拆分 方式一", 20, 76);
            this.radioButton7 = Radio(this.groupBox2, "按不含税金额组合拆分 方式二", 20, 103);
            this.radioButton8 = Radio(this.groupBox2, "按不含税金额组合拆分 方式三", 20, 130);
            this.radioButton9 = Radio(this.groupBox2, "按不含税金额组合拆分 方式四", 20, 157);
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(170, 278);
            this.btnOK.Text = "确定";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(265, 278);
            this.btnCancel.Text = "取消";
            this.Controls.AddRange(new Control[] { this.groupBox1, this.groupBox2, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(354, 315);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmBillType";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "填写单据类型";
            this.ResumeLayout(false);
        }
    }
}
