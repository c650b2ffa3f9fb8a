using System;
using System.Data;
using System.Linq;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using WHC.Framework.ControlUtil;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>The data layer as the program calls it (BLLFactory&lt;X&gt;.Instance), on the SQL Server stand-in.</summary>
    [Collection("SqlServer")]
    public class DataLayerTests
    {
        static string NewId() => Guid.NewGuid().ToString("N");

        static GarvoDex_BillInfo Bill(int status, string user = "admin") =>
            new GarvoDex_BillInfo { ID = NewId(), SaleNo = "XS-" + NewId(), Status = status, Type = "0", CustomerName = "甲公司", CustomerDutyNo = "91110000X", ExtendField12 = "2024-05-06", ExtendField14 = user };

        static GarvoDex_BillRelationInfo Line(GarvoDex_BillInfo bill, string code, decimal num, decimal price, int sort) =>
            new GarvoDex_BillRelationInfo { ID = NewId(), BillID = bill.ID, ProductCode = code, ProductName = "螺丝 " + code, ProductUnit = "个", ProductNum = num, PriceInDuty = price, AmountInDuty = num * price, DutyPercent = 13, DutyNum = Math.Round(num * price * 13 / 113, 2), SortV = sort, ExtendField5 = "0" };

        [Fact]
        public void Customer_product_and_bill_with_lines_go_in_and_come_back()
        {
            string code = "C" + NewId();
            Assert.True(BLLFactory<GarvoDex_Customer>.Instance.Insert(new GarvoDex_CustomerInfo { ID = NewId(), TypeId = "00001", Code = code, Name = "甲公司", DutyNo = "91110000X", BankName = "工商银行", Rec = 7 }));
            var customer = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(code);
            Assert.Equal(("甲公司", "91110000X", "工商银行", 7, ""), (customer.Name, customer.DutyNo, customer.BankName, customer.Rec, customer.Address));
            Assert.Equal(customer.ID, BLLFactory<GarvoDex_Customer>.Instance.FindByCloname("Rec", "7").ID);

            string pcode = "P" + NewId();
            Assert.True(BLLFactory<GarvoDex_Product>.Instance.Insert(new GarvoDex_ProductInfo { ID = NewId(), TypeId = "00009", Code = pcode, Name = "螺丝", Sku = "M6", Unit = "个", ExtendField5 = "13" }));
            var product = BLLFactory<GarvoDex_Product>.Instance.FindByCode(pcode);
            Assert.Equal(("螺丝", "M6", "个", "13"), (product.Name, product.Sku, product.Unit, product.ExtendField5));
            Assert.Null(BLLFactory<GarvoDex_Product>.Instance.FindByCode("no such code"));

            var bill = Bill(0);
            Assert.True(BLLFactory<GarvoDex_Bill>.Instance.Insert(bill));
            Assert.True(BLLFactory<GarvoDex_BillRelation>.Instance.Insert(Line(bill, pcode, 2.5m, 11.3m, 2)));
            Assert.True(BLLFactory<GarvoDex_BillRelation>.Instance.Insert(Line(bill, "Q" + pcode, 1, 0.01m, 1)));

            var found = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(bill.SaleNo);
            Assert.Equal((bill.ID, 0, "甲公司", "2024-05-06"), (found.ID, found.Status, found.CustomerName, found.ExtendField12));
            var line = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(bill.ID, pcode);
            Assert.Equal((2.5m, 11.3m, 28.25m, 13, "个"), (line.ProductNum, line.PriceInDuty, line.AmountInDuty, line.DutyPercent, line.ProductUnit));
            var lines = BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{bill.ID}'", "order by SortV asc");
            Assert.Equal(new[] { 0.01m, 11.3m }, lines.Select(l => l.PriceInDuty));
        }

        [Fact]
        public void Updates_by_entity_and_by_sql_and_delete_by_condition()
        {
            var customer = new GarvoDex_CustomerInfo { ID = NewId(), Code = "C" + NewId(), Name = "乙公司" };
            BLLFactory<GarvoDex_Customer>.Instance.Insert(customer);
            customer.Name = "乙公司（新）";
            customer.Address = "北京市";
            Assert.True(BLLFactory<GarvoDex_Customer>.Instance.Update(customer, customer.ID));
            var found = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(customer.Code);
            Assert.Equal(("乙公司（新）", "北京市"), (found.Name, found.Address));

            var bill = Bill(0);
            BLLFactory<GarvoDex_Bill>.Instance.Insert(bill);
            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(Line(bill, "P" + NewId(), 1, 5, 1));
            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(Line(bill, "P" + NewId(), 2, 5, 2));
            Assert.True(BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, $"Update GarvoDex_Bill set Status=100 where id='{bill.ID}'"));
            Assert.Equal(100, BLLFactory<GarvoDex_Bill>.Instance.FindByID(bill.ID).Status);
            Assert.False(BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, "Update GarvoDex_Bill set Status=100 where id='none'", null));
            Assert.True(BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, $"Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{bill.ID}'"));
            Assert.All(BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{bill.ID}'"), l => Assert.Equal((0, 0m, l.AmountInDuty), (l.DutyPercent, l.DutyNum, l.AmountNoDuty)));

            Assert.True(BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition($" BillID='{bill.ID}'", null));
            Assert.Empty(BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{bill.ID}'", null));
            Assert.True(BLLFactory<GarvoDex_Bill>.Instance.Delete(bill.ID));
            Assert.Null(BLLFactory<GarvoDex_Bill>.Instance.FindByID(bill.ID));
        }

        [Fact]
        public void GetBillRelationInfo_totals_issued_lines_per_product()
        {
            string p = "T" + NewId(), a = p + "A", b = p + "B";
            var issued1 = Bill(2);
            var issued2 = Bill(2, "clerk");
            var pending = Bill(0);
            foreach (var bill in new[] { issued1, issued2, pending }) BLLFactory<GarvoDex_Bill>.Instance.Insert(bill);
            foreach (var line in new[] { Line(issued1, a, 2, 10, 1), Line(issued1, b, 1, 4.5m, 2), Line(issued2, a, 3, 20, 1), Line(pending, a, 100, 10, 1) })
                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(line);

            var totals = BLLFactory<GarvoDex_BillRelation>.Instance.GetBillRelationInfo(new GarvoDex_BillRelationInfo { ProductCode = p }, "").OrderBy(t => t.ProductCode).ToList();
            Assert.Equal(new[] { a, b }, totals.Select(t => t.ProductCode));
            Assert.Equal((5m, 15m, 80m, 9.20m), (totals[0].SumProductNum, totals[0].AvgPriceInDuty, totals[0].SumAmountInDuty, totals[0].SumDutyNum));
            Assert.Equal((1m, 4.5m), (totals[1].SumProductNum, totals[1].SumAmountInDuty));

            var clerks = BLLFactory<GarvoDex_BillRelation>.Instance.GetBillRelationInfo(new GarvoDex_BillRelationInfo { ProductCode = p, sqlcondition = " and {0}>='2024-05-01'" }, "clerk");
            Assert.Equal((a, 3m), (clerks.Single().ProductCode, clerks.Single().SumProductNum));

            var details = BLLFactory<GarvoDex_Bill>.Instance.GetBillInfo(a, "个", " and {2}='admin'");
            Assert.Equal((issued1.SaleNo, 2m, 20m), (details.Single().SaleNo, details.Single().ProductNum, details.Single().AmountInDuty));
        }
    }
}
