using System.ComponentModel;
using System.Windows.Forms;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    /// <summary>
    /// 全局动态参数
    /// </summary>
    public class GlobalParameter
    {
        /// <summary>
        /// 票限税和专票
        /// </summary>
        [DefaultValue("16")]
        public string TaxInvoiceDuty { get; set; }

        /// <summary>
        /// 票限税和普票
        /// </summary>
        [DefaultValue("6")]
        public string PlainInvoiceDuty { get; set; }

        /// <summary>
        /// 票限税和电子发票
        /// </summary>
        [DefaultValue("6")]
        public string ElectronicInvoiceDuty { get; set; }

        /// <summary>
        /// 最大专票份数
        /// </summary>
        [DefaultValue("0")]
        public string MaxVTaxInvoiceNoDuty { get; set; }

        /// <summary>
        /// 最大普票份数
        /// </summary>
        [DefaultValue("0")]
        public string MaxVPlainInvoiceNoDut { get; set; }

        /// <summary>
        /// 最大电子发票份数
        /// </summary>
        [DefaultValue("0")]
        public string MaxVElectronicInvoiceNoDuty { get; set; }

        /// <summary>
        /// 当月剩余最大专票份数
        /// </summary>
        [DefaultValue("0")]
        public string MonthMaxVTaxInvoiceNoDuty { get; set; }

        /// <summary>
        /// 当月剩余最大普票份数
        /// </summary>
        [DefaultValue("0")]
        public string MonthMaxVPlainInvoiceNoDut { get; set; }

        /// <summary>
        /// 当月剩余最大电子发票份数
        /// </summary>
        [DefaultValue("0")]
        public string MonthMaxVElectronicInvoiceNoDuty { get; set; }

        /// <summary>
        /// Backing value kept even while IsDefaultDir is true, so it comes back once the flag is
        /// cleared.
        /// </summary>
        private string myImportFolder;
        /// <summary>
        /// 通发票导入文件目录
        /// </summary>
        public string ImportFolder 
        {
            // While IsDefaultDir is true the stored value is ignored. The folder is a fixed
            // subfolder of Application.StartupPath, so it moves with the install location.
            get 
            { 
                // Uses the shared IsDefaultDir flag, so this folder switches together with
                // ImportFolder2 and ImportFolder3.
                if(IsDefaultDir)
                    return Application.StartupPath + "\\普通发票导入文件";
                else
                    return myImportFolder;
            }
            // Setting a path does not clear IsDefaultDir. The new value only takes effect after
            // the flag is set to false.
            set { myImportFolder = value;}
        }

        private string myImportFolder2;
        /// <summary>
        /// 专用发票导入文件目录
        /// </summary>
        public string ImportFolder2
        {
            // Same rule as ImportFolder, with the special-invoice subfolder as the default.
            get 
            {
                if (IsDefaultDir)
                    return Application.StartupPath + "\\专用发票导入文件";
                else
                    return myImportFolder2;
            }
            // Like ImportFolder, this stores the value without touching IsDefaultDir.
            set { myImportFolder2 = value; }
        }

        private string myImportFolder3;
        /// <summary>
        /// 电子发票导入文件目录
        /// </summary>
        public string ImportFolder3
        {
            // Same rule as ImportFolder, with the electronic-invoice subfolder as the default.
            get 
            {
                if (IsDefaultDir)
                    return Application.StartupPath + "\\电子发票导入文件";
                else
                    return myImportFolder3;
            }
            // Like ImportFolder, this stores the value without touching IsDefaultDir.
            set { myImportFolder3 = value; }
        }

        /// <summary>
        /// 开票支持详单份数
        /// </summary>
        [DefaultValue("8")]
        public string MaxDetailNum { get; set; }

        /// <summary>
        /// 依次拆分每领安明细行数，
        /// </summary>
        [DefaultValue("20")]
        public string MinSplitNumber { get; set; }

        /// <summary>
        /// 最大可拆分行数系统参数
        /// </summary>
        [DefaultValue("200")]
        public string MaxMergeNumber { get; set; }

        /// <summary>
        /// 合并名称含有客户名称的规则
        /// </summary>
        [DefaultValue("0")]
        public string MergePara { get; set; }

        /// <summary>
        /// 金税盘或者税控器系统类型
        /// </summary>
        [DefaultValue("航天税控盘版")]
        public string SystemType { get; set; }

        /// <summary>
        /// 金税盘或者税控器系统版本
        /// </summary>
        [DefaultValue("2.0")]
        public string SystemVersion { get; set; }

        /// <summary>
        /// 发票XML导出
        /// </summary>
        [DefaultValue("1")]
        public string ExportXml { get; set; }
        /// <summary>
        /// 发票Excel导出
        /// </summary>
        [DefaultValue("0")]
        public string ExportExcel { get; set; }

        /// <summary>
        /// 开票复写类型
        /// </summary>
        public string CopyScrennType { get; set; }

        /// <summary>
        /// 金税盘或者税控器系统类型导出
        /// </summary>
        public  string SystemTypeAddress { get; set; }

        /// <summary>
        /// 接口版本号
        /// </summary>
        [DefaultValue("36.0")]
        public string InterfaceVersion { get; set; }

        /// <summary>
        /// 开票代开 开票人
        /// </summary>
        public string Drawer { get; set; }

        /// <summary>
        /// 收款人默认值
        /// </summary>
        public string Payee { get; set; }

        /// <summary>
        /// 复合人
        /// </summary>
        public string Reviewer { get; set; }

        /// <summary>
        /// 购销方税号是否必开
        /// </summary>
        public string TaxNumberRequired { get; set; }

        /// <summary>
        /// 特殊行业信息是否必填
        /// </summary>
        public string SpecialtyInfoRequired { get; set; }

        /// <summary>
        /// 客户导出方式
        /// </summary>
        [DefaultValue("1")]
        public string ExportMode { get; set; }

        /// <summary>
        /// 打印赢邦专票，选择预览模式还是直接打印
        /// </summary>
        [DefaultValue("1")]
        public string flagYPZS { get; set; }

        /// <summary>
        /// 是否进行金税盘开票
        /// </summary>
        [DefaultValue("1")]
        public string flagJSKP { get; set; }

        /// <summary>
        /// 1复写类型是全屏复写；2是限制开票区域进行开票
        /// </summary>
        [DefaultValue("1")]
        public string CopyMode { get; set; }

        /// <summary>
        /// 3复写类型如果是限制开票区域进行开票时，
        /// 隔行复写模式
        /// </summary>
        [DefaultValue("1")]
        public string CopyModeCopy { get; set; }

        /// <summary>
        /// 4复写类型如果是限制开票区域进行开票时
        /// 限制区域复写打印
        /// </summary>
        [DefaultValue("1")]
        public string CopyModeCopyPrint { get; set; }

        /// <summary>
        /// 5常规设置-临时文件地址移入关于页面中，
        /// 常规设置-是否删除临时文件：1是0否
        /// </summary>
        [DefaultValue("1")]
        public string DeleteTemp { get; set; }

        /// <summary>
        /// 6开票模式 onlyRead、xxpt、jrfw，
        /// 开票 
        ///1、格式：华天开票录入模式@只读开票模式@接口开票模式 
        ///2、设置哪种模式前面为1，其他两种模式默认为0； 
        ///3、重启后让格式生效：例如1@0@0
        /// </summary>
        [DefaultValue("")]
        public string KPMode { get; set; }

        /// <summary>
        /// 是否开启尾差调整
        /// </summary>
        [DefaultValue("1")]
        public string OpenAdjustTailDiff { get; set; }

        /// <summary>
        /// 华天复写默认商品分类编码
        /// </summary>
        public string HTCopyProductCategoryCode { get; set; }

        /// <summary>
        /// 博为复写默认商品分类编码
        /// </summary>
        public string BWCopyProductCategoryCode { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [DefaultValue("1")]
        public string FlagExportProductSku { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DefaultValue("1")]
        public string FlagExportProductType { get; set; }

        /// <summary>
        /// 是否免税
        /// </summary>
        [DefaultValue("1")]
        public string FlagExportIsTaxFree { get; set; }

        /// <summary>
        /// 是否含税
        /// </summary>
        [DefaultValue("1")]
        public string FlagExportIncludeTax { get; set; }

        /// <summary>
        /// 商品备注
        /// </summary>
        [DefaultValue("0")]
        public string FlagExportRemark { get; set; }

        /// <summary>
        /// 单位前缀
        /// </summary>
        [DefaultValue("0")]
        public string FlagDutyPercent { get; set; }

        /// <summary>
        /// 优先使用商品简称替代商品名称输出
        /// </summary>
        [DefaultValue("1")]
        public string FlagReWriteGJP { get; set; }

        /// <summary>
        /// 维护商品信息 是否关联同步：商品名称、商品编码、类型、是否含税，关联同步1为同、0为不同步
        /// </summary>
        [DefaultValue("1,1,1,1,1")]
        public string MProductPara { get; set; }

        /// <summary>
        /// DefaultValue only describes a default to designers and serializers. It never assigns the
        /// property, so a new instance holds null here, as in every string setting of this class.
        /// </summary>
        [DefaultValue("0")]
        public string FlagEnableSyncProductName { get; set; }

        [DefaultValue("0")]
        public string FlagEnableSyncPbaseinfo { get; set; }

        [DefaultValue("0")]
        public string FlagEnableSyncSku { get; set; }

        [DefaultValue("0")]
        public string FlagEnableSyncType { get; set; }

        [DefaultValue("0")]
        public string FlagEnableSyscCustomer { get; set; }

        [DefaultValue("0")]
        public string FlagEnableSyncBbaseinfo { get; set; }

        /// <summary>
        /// 行业日志
        /// </summary>
        [DefaultValue("")]
        public string FlagUpdateLog { get; set; }

        /// <summary>
        /// 自动拆分电子发票
        /// </summary>
        [DefaultValue("1")]
        public string FlagSplitOrder { get; set; }

        /// <summary>
        /// 自动拆分电子发票-拆分后为新建状态
        /// </summary>
        [DefaultValue("1")]
        public string FlagSplitOrderState { get; set; }

        /// <summary>
        /// 益多票种竞速人
        /// </summary>
        [DefaultValue("1")]
        public string FlagIsydJsr { get; set; }

        /// <summary>
        /// 是否使用系统默认的导入文件目录
        /// </summary>
        [DefaultValue(true)]
        public bool IsDefaultDir { get; set; }

        /// <summary>
        /// IsDefaultDir is the only value given a real default. All the string settings stay null
        /// until loaded or assigned.
        /// </summary>
        public GlobalParameter()
        {
            // Needed because [DefaultValue(true)] does not initialise the property. Without it a
            // new instance would report false and return the unset custom folders.
            IsDefaultDir = true;
        }
    }
}
