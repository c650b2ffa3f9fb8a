using System;
using System.Data;
using System.IO;
using System.Linq;
using GarvoDex.KP;
using KPControl.SysSetParameter;
using WHC.Framework.Commons;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>The copy-screen routes' reads and writes of an invoicing client's data (the stand-in layout named in InvoiceCopy.cs), on data files made here.</summary>
    [Collection("SqlServer")]
    public class ClientDataTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "clientdata-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(dir, true);

        static string Columns(Type t) => string.Join(",", t.GetFields().Where(f => f.FieldType == typeof(string) || f.FieldType == typeof(int)).Select(f => f.Name));

        string MakeFile(string name, Action<string> run, params string[] tables)
        {
            string file = Path.Combine(dir, name);
            File.WriteAllBytes(file, new byte[0]);
            foreach (string t in tables) run("create table " + t);
            return file;
        }

        [Fact]
        public void Aisino_copy_data_buyer_and_xml_selection_land_in_the_client_file()
        {
            var db = new OleDbHelper(Path.Combine(dir, "FpCopy.mdb"));
            MakeFile("FpCopy.mdb", s => db.ExecuteNoQuery(s), "TempFp (fpdm, fphm, " + Columns(typeof(FpCopyData)) + ")", "TempFpmx (fpdm, fphm, xh, " + Columns(typeof(FpCopyData_Info)) + ")",
                "TempGfxx (gfmc, gfsh, gfdzdh, gfyhzh, bz, skr, fhr)", "XmlLoadIn (djbh, xz)");
            var kp = new AisinoInvoiceCopy(new AisinoParameter()) { SoftPath = dir };
            var fp = new FpCopyData { fpzl = "c", gfmc = "甲公司", hjje = "100.00", hjse = "13.00" };
            fp.DataList.Add(new FpCopyData_Info { spmc = "螺丝", je = "60.00", FPHXZ = 0 });
            fp.DataList.Add(new FpCopyData_Info { spmc = "螺母", je = "40.00", FPHXZ = 0 });
            Func<string, DataTable> read = sql => db.ExecuteDataSet(sql).Tables[0];

            Assert.True(kp.InsertTempData(fp, dir));
            Assert.Equal("甲公司 100.00 13.00", string.Join(" ", read("select gfmc, hjje, hjse from TempFp where fpdm='88889999' and fphm='3333355555'").Rows[0].ItemArray));
            Assert.Equal("1 螺丝 60.00|2 螺母 40.00", string.Join("|", read("select xh, spmc, je from TempFpmx where fpdm='88889999' and fphm='3333355555' order by xh").Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray))));
            kp.DeleteTempData("88889999", "3333355555");
            Assert.Equal(0, read("select (select count(*) from TempFp) + (select count(*) from TempFpmx)").Rows[0][0]);

            kp.WriteCustomerInfoWait("乙公司", "9111", "北京 010", "工行 6222", "", "张三", "李四");
            kp.WriteCustomerInfoWait("甲公司", "9100", "上海 021", "建行 6227", "备注", "王五", "赵六");
            Assert.Equal("甲公司 9100 上海 021 建行 6227 备注 王五 赵六", string.Join(" ", read("select * from TempGfxx").Rows.Cast<DataRow>().Single().ItemArray));

            db.ExecuteNoQuery("insert into XmlLoadIn (djbh, xz) values ('b1', 1), ('b2', 0)");
            Assert.Equal((true, false), (kp.SelectLoadInOrder("b2"), kp.SelectLoadInOrder("b3")));
            Assert.Equal("b2", read("select djbh from XmlLoadIn where xz=1").Rows.Cast<DataRow>().Single()[0]);

            // A client folder without the data file: the clean-up that AisinoKp runs in its catch and finally does not throw.
            new AisinoInvoiceCopy(new AisinoParameter()) { SoftPath = Path.Combine(dir, "none") }.DeleteTempData("88889999", "3333355555");
        }

        [Fact]
        public void BaiWang_settings_copy_data_and_issue_state_are_read_from_the_client_files()
        {
            var db = new BaiWangV2Db();
            string log = MakeFile("log_V2.dat", s => db.Execute(Path.Combine(dir, "log_V2.dat"), s), "Dlrz (czy, dlsj)");
            string system = MakeFile("system_V2.dat", s => db.Execute(Path.Combine(dir, "system_V2.dat"), s), "Xfxx (yhzh)");
            string kpDb = MakeFile("yzx_V2.dat", s => db.Execute(Path.Combine(dir, "yzx_V2.dat"), s), "Kpsz (skr, fhr)", "Fpxx (fpdm, fphm, fpzt)",
                "TempCopyFp (" + Columns(typeof(BaiWangFpCopyData)) + ")", "TempCopyFpmx (" + Columns(typeof(BaiWangFpCopyData_Info)) + ")");
            db.Execute(log, "insert into Dlrz values ('张三', '2024-05-01 08:00:00'), ('李四', '2024-05-02 08:00:00')");
            db.Execute(system, "insert into Xfxx values ('工商银行 6222')");
            db.Execute(kpDb, "insert into Kpsz values ('王五', '赵六')");
            var kp = new BaiWangInvoiceCopy(new BaiWangParameter());

            Assert.Equal(("李四", "工商银行 6222", "王五", "赵六"), (kp.GetThis_czy(log), kp.GetThis_yhzh(system), kp.GetThis_skr(kpDb), kp.GetThis_fhr(kpDb)));
            Assert.Equal(("", false), (kp.GetThis_czy(Path.Combine(dir, "log_V5.dat")), kp.PutTempCopyData(Path.Combine(dir, "none.dat"), new BaiWangFpCopyData())));

            var data = new BaiWangFpCopyData { fpdm = "9999988888", fphm = "99998888", gf_nsrmc = "甲公司", jshj = "113.00" };
            data.Sub_Data.Add(new BaiWangFpCopyData_Info { fpdm = "9999988888", fphm = "99998888", fpmxxh = "1", spmc = "螺丝", je = "100.00" });
            Assert.True(kp.PutTempCopyData(kpDb, data));
            Assert.Equal("甲公司 113.00|1 螺丝 100.00", string.Join("|", new[] { "select gf_nsrmc, jshj from TempCopyFp", "select fpmxxh, spmc, je from TempCopyFpmx" }.Select(sql => string.Join(" ", db.GetTable(kpDb, sql, 2).Rows.Cast<DataRow>().Single().ItemArray))));
            kp.DeleteTempCopyData(kpDb);
            Assert.Equal(0L, db.GetTable(kpDb, "select (select count(*) from TempCopyFp) + (select count(*) from TempCopyFpmx)", 2).Rows[0][0]);

            Assert.Equal(0, kp.CheckFpKjState(kpDb, "031001900104", "00000007"));
            db.Execute(kpDb, "insert into Fpxx values (?, ?, ?)", "031001900104", "00000007", 10);
            Assert.Equal(10, kp.CheckFpKjState(kpDb, "031001900104", "00000007"));
        }
    }
}
