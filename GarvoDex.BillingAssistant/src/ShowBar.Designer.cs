namespace GarvoDex.BillingAssistant.UI
{
  partial class ShowBar
  {
    /// <summary>
    /// 必需的设计器变量。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.PictureBox logoPictureBox;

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
    /// 设计器支持所需的方法 - 不要
    /// 使用代码编辑器修改此方法的内容。
    /// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GarvoDex.BillingAssistant.UI.ShowBar));
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logoPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("logoPictureBox.Image")));
            this.logoPictureBox.Location = new System.Drawing.Point(10, 9);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(104, 89);
            this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.logoPictureBox.TabIndex = 13;
            this.logoPictureBox.TabStop = false;
            // 
            // ShowBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(124, 107);
            this.ControlBox = false;
            this.Controls.Add(this.logoPictureBox);
            this.FormBorderEffect = DevExpress.XtraEditors.FormBorderEffect.None;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShowBar";
            this.Padding = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);

    }

    #endregion

    #region AssemblyInfo
    public string AssemblyTitle   // 获取安装程序title信息
    {
      get
      {
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
        if (attributes.Length > 0)
        {
          System.Reflection.AssemblyTitleAttribute titleAttribute = (System.Reflection.AssemblyTitleAttribute)attributes[0];
          if (titleAttribute.Title != "")
          {
            return titleAttribute.Title;
          }
        }
        return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
      }
    }
    /// <summary>
    /// 获取安装程序显示版本信息
    /// </summary>
    public string AssemblyVersion
    {
      get
      {
        return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
      }
    }
    /// <summary>
    /// 获取安装程序注释信息
    /// </summary>
    public string AssemblyDescription
    {
      get
      {
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
        if (attributes.Length == 0)
        {
          return "";
        }
        return ((System.Reflection.AssemblyDescriptionAttribute)attributes[0]).Description;
      }
    }
    /// <summary>
    /// 获取安装程序产品信息
    /// </summary>
    public string AssemblyProduct
    {
      get
      {
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
        if (attributes.Length == 0)
        {
          return "";
        }
        return ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
      }
    }
    /// <summary>
    /// 获取安装程序的版权信息
    /// </summary>
    public string AssemblyCopyright
    {
      get
      {
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
        if (attributes.Length == 0)
        {
          return "";
        }
        return ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;
      }
    }
    /// <summary>
    /// 获取安装程序的公司信息
    /// </summary>
    public string AssemblyCompany
    {
      get
      {
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
        if (attributes.Length == 0)
        {
          return "";
        }
        return ((System.Reflection.AssemblyCompanyAttribute)attributes[0]).Company;
      }
    }
    #endregion

    #region 进度条
    /// <summary>
    /// 关闭进度窗体
    /// </summary>
    /// <param name="nValue"></param>
    public bool Increase(int nValue)
    {
        this.Close();
        return true;
    }
    #endregion

  }
}
