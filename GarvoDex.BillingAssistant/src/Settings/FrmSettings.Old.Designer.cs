namespace GarvoDex.BillingAssistant.UI.Settings
{
    partial class FrmSettings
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSettings));
            this.firefoxDialog1 = new WHC.Framework.BaseUI.Settings.FirefoxDialog();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // firefoxDialog1
            // 
            this.firefoxDialog1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.firefoxDialog1.ImageList = null;
            this.firefoxDialog1.Location = new System.Drawing.Point(0, 0);
            this.firefoxDialog1.Name = "firefoxDialog1";
            this.firefoxDialog1.Size = new System.Drawing.Size(972, 734);
            this.firefoxDialog1.TabIndex = 0;
            this.firefoxDialog1.Load += new System.EventHandler(this.firefoxDialog1_Load);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "settings.png");
            this.imageList1.Images.SetKeyName(1, "database_connect.png");
            this.imageList1.Images.SetKeyName(2, "computer (2).png");
            this.imageList1.Images.SetKeyName(3, "Mail_Gmail.png");
            this.imageList1.Images.SetKeyName(4, "tele-32.png");
            this.imageList1.Images.SetKeyName(5, "sound.png");
            this.imageList1.Images.SetKeyName(6, "product.png");
            this.imageList1.Images.SetKeyName(7, "favb32.png");
            this.imageList1.Images.SetKeyName(8, "blinklist (2).png");
            this.imageList1.Images.SetKeyName(9, "Clock (4).png");
            this.imageList1.Images.SetKeyName(10, "cog (2).png");
            this.imageList1.Images.SetKeyName(11, "group.png");
            this.imageList1.Images.SetKeyName(12, "Home.png");
            this.imageList1.Images.SetKeyName(13, "mail32.png");
            this.imageList1.Images.SetKeyName(14, "LorryGreen.png");
            this.imageList1.Images.SetKeyName(15, "picture (2).png");
            this.imageList1.Images.SetKeyName(16, "print.png");
            this.imageList1.Images.SetKeyName(17, "security (2).png");
            this.imageList1.Images.SetKeyName(18, "Star On.png");
            this.imageList1.Images.SetKeyName(19, "statistics_32.png");
            this.imageList1.Images.SetKeyName(20, "Stats.png");
            this.imageList1.Images.SetKeyName(21, "unlock.png");
            this.imageList1.Images.SetKeyName(22, "User-32 (2).png");
            // 
            // FrmSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(972, 734);
            this.Controls.Add(this.firefoxDialog1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmSettings";
            this.Text = "系统参数";
            this.Load += new System.EventHandler(this.FrmSettings_Load);
            this.ResumeLayout(false);
        }

        private WHC.Framework.BaseUI.Settings.FirefoxDialog firefoxDialog1;
        private System.Windows.Forms.ImageList imageList1;
    }
}
