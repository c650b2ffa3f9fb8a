using System;
using System.Linq;
using System.Text;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi;
using Newtonsoft.Json;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    // 凯盈云开票 (SystemType mode): buttons 18-20 issue the checked pending bills as plain, special or electronic
    // invoices through the KYY cloud; button 21 collects the results of bills still being issued (Status 4).
    public partial class FrmBill01
    {
        private void toolStripButton18_Click(object sender, EventArgs e) => KyyIssue(0);
        private void toolStripButton19_Click(object sender, EventArgs e) => KyyIssue(1);
        private void toolStripButton20_Click(object sender, EventArgs e) => KyyIssue(2);

        private void toolStripButton21_Click(object sender, EventArgs e)
        {
            foreach (var b in BLLFactory<GarvoDex_Bill>.Instance.Find(" Status in(4) and ExtendField6 like '凯盈云流水号:%'" + sqlcondition))
                if (!KyyResult(b, KYYRequest.KyyLXRequestApi(b.ExtendField6.Substring("凯盈云流水号:".Length), 1), false)) return;
            BindData();
        }

        private void KyyIssue(int btype)
        {
            var ids = CheckedBillIds();
            if (ids.Count == 0) { MessageDxUtil.ShowError("至少选择一张单据。"); return; }
            var dc = KYYRequest.CheckDefaultSaxPan();
            if (dc.code != 0) { MessageDxUtil.ShowError((string)dc.Msg); return; }
            try
            {
                foreach (string id in ids)
                {
                    var b = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                    if (b == null || b.Status > 1) continue;
                    if (string.IsNullOrEmpty(b.CustomerName) || btype == 1 && string.IsNullOrEmpty(b.CustomerDutyNo))
                    {
                        MessageDxUtil.ShowError("单据[" + b.SaleNo + "]" + (btype == 1 ? "开具专用发票需要客户名称和税号。" : "的客户名称为空。"));
                        continue;
                    }
                    var lines = BLLFactory<GarvoDex_BillRelation>.Instance.Find(" BillID='" + EscapeSqlValue(id) + "'", "order by SortV asc").Where(o => o.ExtendField5 != "1")
                        .Select(l => new InvoiceDetailDto { ItemName = l.ProductName, Specifications = l.ProductSku, Unit = l.ProductUnit, Quantity = l.ProductNum, UnitPrice = l.PriceInDuty, UnitPriceTaxExcluded = l.PriceNoDuty, Amount = l.AmountInDuty, AmountTaxExcluded = l.AmountNoDuty, TaxExcludingAmount = l.AmountNoDuty, TaxRate = l.DutyPercent / 100m, Tax = l.DutyNum, CatalogCode = l.ProductDutyCode, CatalogName = l.ExtendField3 }).ToList();
                    var data = new
                    {
                        InvoiceType = btype, SerialNo = b.SaleNo, BuyerName = b.CustomerName, BuyerTaxNumber = b.CustomerDutyNo, BuyerAddressPhone = b.CustomerInfo, BuyerTel = b.CustomerTelephone, BuyerBankAccount = (b.CustomerBankName + " " + b.CustomerBank).Trim(),
                        SellerName = KYYRequest.CompanyName, SellerTaxNumber = KYYRequest.CompanySaxNumber, SellerAddressPhone = (KYYRequest.CompanyAdd + " " + KYYRequest.CompanyTel).Trim(), SellerBankAccount = (KYYRequest.CompanyBankname + " " + KYYRequest.CompanyBankAcount).Trim(),
                        Drawer = KYYRequest.Draweer, Payee = b.Payee, Reviewer = b.Reviewer, Remark = b.ExtendField5, Amount = lines.Sum(l => l.Amount), AmountTaxExcluded = lines.Sum(l => l.AmountTaxExcluded), Tax = lines.Sum(l => l.Tax), Details = lines
                    };
                    b.Type = BillTypeName(btype);
                    if (!KyyResult(b, KYYRequest.KyyRequestApi(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data))), true)) break;
                }
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
            BindData();
        }

        // Code 0: issued, the bill gets the invoice number, code and time (Status 2); code 1 when issuing: still being issued, Status 4 with
        // the serial number for the results query; otherwise the message is shown and false returned.
        private bool KyyResult(GarvoDex_BillInfo b, dynamic r, bool issuing)
        {
            if (r.code == 0) (b.Status, b.ExtendField6, b.ExtendField7, b.ExtendField8) = (2, (string)r.Fphm, (string)r.Fpdm, (string)r.InvoiceTime);
            else if (r.code == 1 && issuing) (b.Status, b.ExtendField6) = (4, "凯盈云流水号:" + r.SeqNumber);
            else if (r.code == 1) return true;
            else { MessageDxUtil.ShowError("单据[" + b.SaleNo + "]" + r.Msg); return false; }
            b.ExtendField11 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            BLLFactory<GarvoDex_Bill>.Instance.Update(b, b.ID);
            return true;
        }
    }
}
