/*
 * Holds the invoicing parameters as one flat object: warning days, issue limits, split and merge
 * sizes, export and sync flags, signer names and the three import folders. Almost every value is a
 * string, with "1"/"0" style flags and numbers kept as text, so readers must parse them. The
 * DefaultValue attributes only describe defaults and do not assign them, so a new instance has
 * null in every string property. Only IsDefaultDir starts with a real value, through its
 * initializer.
 */
using System.Windows.Forms;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    //项目参数；
    public class GlobalParameter
    {
        #region 初始化字段的默认值

        /// <summary>
        /// Warning-day thresholds per invoice kind, stored as digit strings such as "16" and "6";
        /// any numeric use needs parsing by the reader.
        /// </summary>
        [System.ComponentModel.DefaultValue("16")]
        public string TaxInvoiceDuty { set; get; } //专用发票战票警报天数；
        [System.ComponentModel.DefaultValue("6")]
        public string PlainInvoiceDuty { set; get; } //普通发票战票警报天数；
        [System.ComponentModel.DefaultValue("6")]
        public string ElectronicInvoiceDuty { set; get; } //电子发票战票警报天数；
        /// <summary>
        /// Issue limits per invoice kind, per run and per month, each described with a default of
        /// "0" as text.
        /// </summary>
        [System.ComponentModel.DefaultValue("0")]
        public string MaxVTaxInvoiceNoDuty { set; get; } //专用发票最大开票份数；
        [System.ComponentModel.DefaultValue("0")]
        public string MaxVPlainInvoiceNoDut { set; get; } //普通发票最大开票份数；
        [System.ComponentModel.DefaultValue("0")]
        public string MaxVElectronicInvoiceNoDuty { set; get; } //电子发票最大开票份数；
        [System.ComponentModel.DefaultValue("0")]
        public string MonthMaxVTaxInvoiceNoDuty { set; get; } //专用发票月份最大开票份数；
        [System.ComponentModel.DefaultValue("0")]
        public string MonthMaxVPlainInvoiceNoDut { set; get; } //普通发票月份最大开票份数；
        [System.ComponentModel.DefaultValue("0")]
        public string MonthMaxVElectronicInvoiceNoDuty { set; get; } //电子发票月份最大开票份数；

        [System.ComponentModel.DefaultValue("8")]
        public string MaxDetailNum { get; set; } //报表发票明细最大份数（废弃）；

        /// <summary>
        /// Split and merge sizes are also text, "20" and "200" by default; nothing in this class
        /// checks that they are numeric or how they relate.
        /// </summary>
        [System.ComponentModel.DefaultValue("20")]
        public string MinSplitNumber { get; set; } //最小拆分商品数；
        [System.ComponentModel.DefaultValue("200")]
        public string MaxMergeNumber { get; set; } //最大合并商品数；
        [System.ComponentModel.DefaultValue("0")]
        public string MergePara { get; set; }

        /// <summary>
        /// The backing field keeps whatever was set even while IsDefaultDir is true, so turning
        /// IsDefaultDir off later brings the stored folder back.
        /// </summary>
        private string myImportFolder;
        /// <summary>
        /// 普通发票导入文件目录
        /// </summary>
        public string ImportFolder
        {
            set
            {
                myImportFolder = value;
            }
            get
            {
                // With IsDefaultDir true the stored value is ignored and the folder is built from
                // the startup folder plus a fixed subfolder name, so a program started from D:\App
                // gets D:\App\普通发票导入文件; the folder is not created here.
                if (IsDefaultDir)
                {
                    return Application.StartupPath + "\\普通发票导入文件";
                }
                else
                {
                    return myImportFolder;
                }
            }

        }
        private string myImportFolder2;
        /// <summary>
        /// 专用发票导入文件目录
        /// </summary>
        public string ImportFolder2
        {
            set
            {
                myImportFolder2 = value;
            }
            get
            {
                // Same rule as ImportFolder with its own subfolder; with IsDefaultDir false this
                // returns null until a value is set.
                if (IsDefaultDir)
                {
                    return Application.StartupPath + "\\专用发票导入文件";
                }
                else
                {
                    return myImportFolder2;
                }
            }

        }
        private string myImportFolder3;
        /// <summary>
        /// 电子发票导入文件目录
        /// </summary>
        public string ImportFolder3
        {
            set
            {
                myImportFolder3 = value;
            }
            get
            {
                // Same rule again for the third folder, so all three switch together on the single
                // IsDefaultDir flag.
                if (IsDefaultDir)
                {
                    return Application.StartupPath + "\\电子发票导入文件";
                }
                else
                {
                    return myImportFolder3;
                }
            }
        }

        /// <summary>
        /// Matched by substring elsewhere: globalSetting.Setting picks name lengths from it, and
        /// IsInstallKyy checks that it contains the plugin's ItemName.
        /// </summary>
        [System.ComponentModel.DefaultValue("航天税控盘版")]
        public string SystemType { set; get; } //系统类型；
        [System.ComponentModel.DefaultValue("2.0")]
        public string SystemVersion { set; get; } //系统版本；
        [System.ComponentModel.DefaultValue("1")]
        public string ExportXml { set; get; } //销项xml报表；
        [System.ComponentModel.DefaultValue("0")]
        public string ExportExcel { set; get; } //销项excel报表；
        /// <summary>
        /// Properties without a DefaultValue attribute, like this one and the signer names below,
        /// have no described default at all.
        /// </summary>
        public string CopyScrennType { set; get; } //主界面冲红查看条件；
        public string SystemTypeAddress { set; get; } //系统类型所在目录；
        [System.ComponentModel.DefaultValue("36.0")]
        public string InterfaceVersion { set; get; } //系统接口版本；
        public string Drawer { set; get; } //开票人；
        public string Payee { set; get; } //收款人；
        public string Reviewer { set; get; } //复核人；
        public string TaxNumberRequired { set; get; } //税号验证是否必填；
        public string SpecialtyInfoRequired { set; get; } //专票开具验证标识；
        [System.ComponentModel.DefaultValue("1")]
        public string ExportMode { set; get; } //销项excel报表导出模式；
        [System.ComponentModel.DefaultValue("1")]
        public string flagYPZS { set; get; } //商品编码后添加空格（暂时无用）
        [System.ComponentModel.DefaultValue("1")]
        public string flagJSKP { set; get; } //金税开票输出控制参数为0手工输出；
        [System.ComponentModel.DefaultValue("1")]
        public string CopyMode { set; get; } //冲红发票模式；
        [System.ComponentModel.DefaultValue("1")]
        public string CopyModeCopy { set; get; } //红冲不调用发票打印程序
        [System.ComponentModel.DefaultValue("1")]
        public string CopyModeCopyPrint { set; get; } //红冲发票调用发票打印程序
        [System.ComponentModel.DefaultValue("1")]
        public string DeleteTemp { set; get; } //临时文件自动删除；
        [System.ComponentModel.DefaultValue("")]
        public string KPMode { set; get; } //开票模式；
        [System.ComponentModel.DefaultValue("1")]
        public string OpenAdjustTailDiff { set; get; } //开启发票尾差自动调整；
        public string HTCopyProductCategoryCode { set; get; } //踩单红字预览打印商品简码；
        public string BWCopyProductCategoryCode { set; get; } //不踩单红字预览打印商品简码；
        [System.ComponentModel.DefaultValue("1")]
        public string FlagExportProductSku { set; get; } //导出excel销项报表线上商品SKU；
        [System.ComponentModel.DefaultValue("1")]
        public string FlagExportProductType { set; get; } //导出excel销项报表线上商品类型；
        [System.ComponentModel.DefaultValue("1")]
        public string FlagExportIsTaxFree { set; get; } //导出excel销项报表线上是否免税；
        [System.ComponentModel.DefaultValue("1")]
        public string FlagExportIncludeTax { set; get; } //导出excel销项报表线上是否含税；
        [System.ComponentModel.DefaultValue("0")]
        public string FlagExportRemark { set; get; } //导出excel销项报表线上备注；
        [System.ComponentModel.DefaultValue("0")]
        public string FlagDutyPercent { set; get; } //税率；
        [System.ComponentModel.DefaultValue("1")]
        public string FlagReWriteGJP { set; get; } //重写高科喷；
        /// <summary>
        /// Five comma-separated values in one string; nothing in this class splits or checks them.
        /// </summary>
        [System.ComponentModel.DefaultValue("1,1,1,1,1")]
        public string MProductPara { set; get; } //商品参数；
        [System.ComponentModel.DefaultValue("0")]
        public string FlagEnableSyncProductName { set; get; } //映射商品参数；
        [System.ComponentModel.DefaultValue("0")]
        public string FlagEnableSyncPbaseinfo { set; get; } //同步线下商品基础信息；
        [System.ComponentModel.DefaultValue("0")]
        public string FlagEnableSyncSku { set; get; } //同步线上商品SKU；
        [System.ComponentModel.DefaultValue("0")]
        public string FlagEnableSyncType { set; get; } //同步商品类型；
        [System.ComponentModel.DefaultValue("0")]
        public string FlagEnableSyscCustomer { set; get; } //同步购方基础信息；
        [System.ComponentModel.DefaultValue("0")]
        public string FlagEnableSyncBbaseinfo { set; get; } //同步线上商品基础信息；
        [System.ComponentModel.DefaultValue("")]
        public string FlagUpdateLog { set; get; } //更新日志；
        [System.ComponentModel.DefaultValue("1")]
        public string FlagSplitOrder { set; get; } //云端读取订单格式；
        [System.ComponentModel.DefaultValue("1")]
        public string FlagSplitOrderState { set; get; } //云端读取订单状态；
        [System.ComponentModel.DefaultValue("1")]
        public string FlagIsydJsr { set; get; } //用友订单是否开启省市去开;

        /// <summary>
        /// The initializer, not the attribute, makes this true on construction, which is why the
        /// three import folders point under the startup folder until a caller sets it false.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool IsDefaultDir { set; get; } = true;
        #endregion

        /// <summary>
        /// Assigns nothing beyond the IsDefaultDir initializer.
        /// </summary>
        public GlobalParameter() { }
    }

}
