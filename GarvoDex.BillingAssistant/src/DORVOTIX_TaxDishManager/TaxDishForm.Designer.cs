namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager
{
    partial class TaxDishForm:WHC.Framework.BaseUI.BaseForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaxDishForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.TaxDiscGridView = new WHC.Pager.WinControl.WinGridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            this.设置默认 = new System.Windows.Forms.Button();
            this.添加税盘 = new System.Windows.Forms.Button();

            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.TaxDiscGridView);
            this.panel1.Location = new System.Drawing.Point(1, 41);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(799, 411);
            this.panel1.TabIndex = 0;
            //
            // TaxDiscGridView
            //
            this.TaxDiscGridView.AppendedMenu = null;
            this.TaxDiscGridView.ColumnNameAlias = ((System.Collections.Generic.Dictionary<string, string>)(resources.GetObject("TaxDiscGridView.ColumnNameAlias")));
            this.TaxDiscGridView.DataSource = null;
            this.TaxDiscGridView.DisplayColumns = "";
            this.TaxDiscGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TaxDiscGridView.FixedColumns = null;
            this.TaxDiscGridView.Location = new System.Drawing.Point(0, 0);
            this.TaxDiscGridView.MinimumSize = new System.Drawing.Size(540, 0);
            this.TaxDiscGridView.Name = "TaxDiscGridView";
            this.TaxDiscGridView.PrintTitle = "";
            this.TaxDiscGridView.ShowAddMenu = true;
            this.TaxDiscGridView.ShowCheckBox = false;
            this.TaxDiscGridView.ShowDeleteMenu = true;
            this.TaxDiscGridView.ShowEditMenu = true;
            this.TaxDiscGridView.ShowExportButton = true;
            this.TaxDiscGridView.Size = new System.Drawing.Size(799, 411);
            this.TaxDiscGridView.TabIndex = 20;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.simpleButton3);
            this.panel2.Controls.Add(this.设置默认);
            this.panel2.Controls.Add(this.添加税盘);
            this.panel2.Location = new System.Drawing.Point(1, 1);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(799, 34);
            this.panel2.TabIndex = 1;
            // 
            // simpleButton3
            // 
            this.simpleButton3.Appearance.ForeColor = System.Drawing.Color.Red;
            this.simpleButton3.Appearance.Options.UseForeColor = true;
            this.simpleButton3.Location = new System.Drawing.Point(113, 9);
            this.simpleButton3.Name = "simpleButton3";
            this.simpleButton3.Size = new System.Drawing.Size(65, 22);
            this.simpleButton3.TabIndex = 22;
            this.simpleButton3.Text = "删除税盘";
            this.simpleButton3.Click += new System.EventHandler(this.simpleButton3_Click);

            // 
            // 设置默认
            // 
            this.设置默认.Location = new System.Drawing.Point(192, 9);
            this.设置默认.Name = "设置默认";
            this.设置默认.Size = new System.Drawing.Size(75, 23);
            this.设置默认.TabIndex = 2;
            this.设置默认.Text = "设置默认";
            this.设置默认.UseVisualStyleBackColor = true;
            this.设置默认.Click += new System.EventHandler(this.设置默认_Click);

            // 
            // 添加税盘
            //     
            this.添加税盘.Location = new System.Drawing.Point(11, 8);
            this.添加税盘.Name = "添加税盘";
            this.添加税盘.Size = new System.Drawing.Size(92, 23);
            this.添加税盘.TabIndex = 1;
            this.添加税盘.Text = "添加税盘";
            this.添加税盘.UseVisualStyleBackColor = true;
            this.添加税盘.Click += new System.EventHandler(this.添加税盘_Click);
            // 
            // TaxDishForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "TaxDishForm";
            this.Text = "税盘鉴权管理";
            this.Load += new System.EventHandler(this.TaxDishForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button 设置默认;
        private System.Windows.Forms.Button 添加税盘;
        private WHC.Pager.WinControl.WinGridView TaxDiscGridView;

        /// <summary>
        /// 删除
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton simpleButton3;
    }
}
