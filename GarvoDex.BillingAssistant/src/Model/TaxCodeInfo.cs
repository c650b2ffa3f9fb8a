using Microsoft.CSharp;
using System;

namespace GarvoDex.BillingAssistant.UI.Model
{
    /// <summary>
    /// One node in the tax classification tree. ParCode points to the parent node and Sonnum counts
    /// the children.
    /// </summary>
    public class TaxCodeInfo
    {
        /// <summary>
        /// 所属类目名称
        /// </summary>
        public string CategoryName
        {
            get;
            set;
        }

        /// <summary>
        /// 唯一标识
        /// </summary>
        public string id
        {
            get;
            set;
        }

        /// <summary>
        /// 上级编码
        /// </summary>
        public string ParCode
        {
            get;
            set;
        }

        /// <summary>
        /// 其他政策
        /// </summary>
        public string Policies
        {
            get;
            set;
        }

        /// <summary>
        /// 商品和服务分类供应链版备注
        /// </summary>
        public string Remark
        {
            get;
            set;
        }

        /// <summary>
        /// 类自备注1
        /// </summary>
        public string Remark1
        {
            get;
            set;
        }

        /// <summary>
        /// 类自备注2
        /// </summary>
        public string Remark2
        {
            get;
            set;
        }

        /// <summary>
        /// 类自备注3
        /// </summary>
        public string Remark3
        {
            get;
            set;
        }

        /// <summary>
        /// 类自备注4
        /// </summary>
        public string Remark4
        {
            get;
            set;
        }

        /// <summary>
        /// 类自备注5
        /// </summary>
        public string Remark5
        {
            get;
            set;
        }

        /// <summary>
        /// 类自备注6
        /// </summary>
        public string Remark6
        {
            get;
            set;
        }

        /// <summary>
        /// 子节点的数量
        /// </summary>
        public int Sonnum
        {
            get;
            set;
        }

        /// <summary>
        /// 税收编码  
        /// </summary>
        public string TaxCode
        {
            get;
            set;
        }

        /// <summary>
        /// 税收分类简称
        /// </summary>
        public string TaxCodeLong
        {
            get;
            set;
        }

        /// <summary>
        /// 税收分类编码的名称，来源商品和服务税收分类编码表
        /// </summary>
        public string TaxName
        {
            get;
            set;
        }

        /// <summary>
        /// 税收分类名称备注，在该分类节点下的商品，对该备注有严格要求，生成发票时必须规范填写
        /// </summary>
        public string TaxNameNotes
        {
            get;
            set;
        }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal TaxRate1
        {
            // TaxRate1 is the rate in use. The doc comments mark TaxRate2 to TaxRate4 as
            // abandoned.
            get;
            set;
        }

        /// <summary>
        /// 预备税率 废弃
        /// </summary>
        public decimal TaxRate2
        {
            get;
            set;
        }

        /// <summary>
        /// 预备税率 废弃
        /// </summary>
        public decimal TaxRate3
        {
            get;
            set;
        }

        /// <summary>
        /// 预备税率 废弃
        /// </summary>
        public decimal TaxRate4
        {
            get;
            set;
        }

        /// <summary>
        /// 税率备注
        /// </summary>
        public string TaxRateNotes
        {
            get;
            set;
        }

        /// <summary>
        /// 税收分类简称
        /// </summary>
        public string TaxShortName
        {
            get;
            set;
        }

        /// <summary>
        /// 类型 1、货物 2、服务 3、不征税 4、免税 5、通用发票 6、增值税拓展编码 7、国际基金会 8、即开型彩票 9数电票 10非应税业务
        /// </summary>
        public int Type
        {
            get;
            set;
        }
    }
}
