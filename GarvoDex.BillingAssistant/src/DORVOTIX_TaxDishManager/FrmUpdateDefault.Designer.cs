namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager
{
    partial class FrmUpdateDefault
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.taxDiscBox = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.CompanyNametb = new System.Windows.Forms.TextBox();
            this.CompanySaxNumbertb = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.CompanyAddtb = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.CompanyTeltb = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.CompanyBanknametb = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.CompanyBankAcounttb = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.Draweertb = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "税盘信息:";
            // 
            // taxDiscBox
            // 
            this.taxDiscBox.FormattingEnabled = true;
            this.taxDiscBox.Location = new System.Drawing.Point(89, 39);
            this.taxDiscBox.Name = "taxDiscBox";
            this.taxDiscBox.Size = new System.Drawing.Size(212, 20);
            this.taxDiscBox.TabIndex = 1;
            this.taxDiscBox.SelectedIndexChanged += new System.EventHandler(this.taxDiscBox_SelectedIndexChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(120, 280);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(77, 30);
            this.button1.TabIndex = 2;
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(24, 76);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 12);
            this.label2.TabIndex = 3;
            this.label2.Text = "公司名称:";
            // 
            // CompanyNametb
            // 
            this.CompanyNametb.Location = new System.Drawing.Point(89, 67);
            this.CompanyNametb.Name = "CompanyNametb";
            this.CompanyNametb.Size = new System.Drawing.Size(212, 21);
            this.CompanyNametb.TabIndex = 4;
            // 
            // CompanySaxNumbertb
            // 
            this.CompanySaxNumbertb.Location = new System.Drawing.Point(89, 97);
            this.CompanySaxNumbertb.Name = "CompanySaxNumbertb";
            this.CompanySaxNumbertb.Size = new System.Drawing.Size(212, 21);
            this.CompanySaxNumbertb.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(24, 106);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "公司税号:";
            // 
            // CompanyAddtb
            // 
            this.CompanyAddtb.Location = new System.Drawing.Point(89, 130);
            this.CompanyAddtb.Name = "CompanyAddtb";
            this.CompanyAddtb.Size = new System.Drawing.Size(212, 21);
            this.CompanyAddtb.TabIndex = 8;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(24, 139);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 12);
            this.label4.TabIndex = 7;
            this.label4.Text = "公司地址:";
            // 
            // CompanyTeltb
            // 
            this.CompanyTeltb.Location = new System.Drawing.Point(89, 161);
            this.CompanyTeltb.Name = "CompanyTeltb";
            this.CompanyTeltb.Size = new System.Drawing.Size(212, 21);
            this.CompanyTeltb.TabIndex = 10;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(24, 170);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 12);
            this.label5.TabIndex = 9;
            this.label5.Text = "公司电话:";
            // 
            // CompanyBanknametb
            // 
            this.CompanyBanknametb.Location = new System.Drawing.Point(89, 189);
            this.CompanyBanknametb.Name = "CompanyBanknametb";
            this.CompanyBanknametb.Size = new System.Drawing.Size(212, 21);
            this.CompanyBanknametb.TabIndex = 12;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(24, 198);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(59, 12);
            this.label6.TabIndex = 11;
            this.label6.Text = "开户银行:";
            // 
            // CompanyBankAcounttb
            // 
            this.CompanyBankAcounttb.Location = new System.Drawing.Point(89, 217);
            this.CompanyBankAcounttb.Name = "CompanyBankAcounttb";
            this.CompanyBankAcounttb.Size = new System.Drawing.Size(212, 21);
            this.CompanyBankAcounttb.TabIndex = 14;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(24, 226);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(59, 12);
            this.label7.TabIndex = 13;
            this.label7.Text = "银行账号:";
            // 
            // Draweertb
            // 
            this.Draweertb.Location = new System.Drawing.Point(89, 243);
            this.Draweertb.Name = "Draweertb";
            this.Draweertb.Size = new System.Drawing.Size(212, 21);
            this.Draweertb.TabIndex = 16;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(24, 252);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(59, 12);
            this.label8.TabIndex = 15;
            this.label8.Text = "开 票 人:";
            // 
            // FrmUpdateDefault
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 323);
            this.Controls.Add(this.Draweertb);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.CompanyBankAcounttb);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.CompanyBanknametb);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.CompanyTeltb);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.CompanyAddtb);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.CompanySaxNumbertb);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.CompanyNametb);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.taxDiscBox);
            this.Controls.Add(this.label1);
            this.Name = "FrmUpdateDefault";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "默认使用税盘设置";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox taxDiscBox;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox CompanyNametb;
        private System.Windows.Forms.TextBox CompanySaxNumbertb;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox CompanyAddtb;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox CompanyTeltb;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox CompanyBanknametb;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox CompanyBankAcounttb;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox Draweertb;
        private System.Windows.Forms.Label label8;
    }
}
