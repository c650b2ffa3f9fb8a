using System.Windows.Forms;

namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager
{
    partial class FrmAddTax : WHC.Framework.BaseUI.BaseForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtTaxDeviceSN = new TextBox();
            this.鉴权添加 = new Button();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "税盘SN编号：";
            //
            // txtTaxDeviceSN
            //
            this.txtTaxDeviceSN.AutoCompleteSource = AutoCompleteSource.FileSystem;
            this.txtTaxDeviceSN.Location = new System.Drawing.Point(12, 63);
            this.txtTaxDeviceSN.Name = "txtTaxDeviceSN";
            this.txtTaxDeviceSN.Size = new System.Drawing.Size(271, 22);
            this.txtTaxDeviceSN.TabIndex = 1;
            //
            // 鉴权添加
            //
            this.鉴权添加.Location = new System.Drawing.Point(53, 145);
            this.鉴权添加.Name = "鉴权添加";
            this.鉴权添加.Size = new System.Drawing.Size(163, 32);
            this.鉴权添加.TabIndex = 2;
            this.鉴权添加.Text = "鉴权添加";
            this.鉴权添加.UseVisualStyleBackColor = true;
            this.鉴权添加.Click += new System.EventHandler(this.鉴权添加_Click);
            //
            // FrmAddTax
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(295, 313);
            this.Controls.Add(this.鉴权添加);
            this.Controls.Add(this.txtTaxDeviceSN);
            this.Controls.Add(this.label1);
            this.Name = "FrmAddTax";
            this.Text = "添加税盘鉴权";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label label1;
        private TextBox txtTaxDeviceSN;
        private Button 鉴权添加;
    }
}
