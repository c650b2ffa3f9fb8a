using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.Settings;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>坐标查找工具 (FrmPositionTool), what runs here: the points and areas named in PosParm.mdb are saved to Positionconfig.xml and read back.</summary>
    [Collection("SqlServer")]
    public class PositionToolTests : IDisposable
    {
        readonly GlobalParameter saved = new PageGlobal().GetGlobalParameter();
        readonly string config = Path.Combine(Application.StartupPath, "Positionconfig.xml");
        readonly byte[] before;

        public PositionToolTests()
        {
            before = File.Exists(config) ? File.ReadAllBytes(config) : null;
            File.Delete(config);
        }

        public void Dispose()
        {
            new PageGlobal().SaveGlobalParameter(saved);
            if (before == null) File.Delete(config);
            else File.WriteAllBytes(config, before);
        }

        static T Get<T>(Form f, string name) => (T)f.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);

        static void Call(Form f, string name, params object[] args) => f.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, args);

        /// <summary>The tool as its Load fills it (its mouse hook and window search need Windows).</summary>
        static FrmPositionTool Open(string point, string area)
        {
            var tool = new FrmPositionTool();
            _ = tool.Handle;
            Call(tool, "Iniitem");
            Get<ComboBox>(tool, "Buttonlxcom").SelectedValue = point;
            Get<ComboBox>(tool, "wblxcom").SelectedValue = area;
            return tool;
        }

        [Fact]
        public void A_saved_click_point_and_text_area_are_read_back()
        {
            var page = new PageGlobal();
            var global = page.GetGlobalParameter();
            global.SystemType = "航天税控盘版";
            page.SaveGlobalParameter(global);

            var tool = Open("Print", "InvoiceNo");
            Assert.Equal((7, 2), (Get<ComboBox>(tool, "Buttonlxcom").Items.Count, Get<ComboBox>(tool, "wblxcom").Items.Count));
            foreach (var (box, value) in new[] { ("BXt", "650"), ("BYt", "96"), ("TX1", "120"), ("TY1", "40"), ("TX2", "260"), ("TY2", "62") })
                Get<TextBox>(tool, box).Text = value;
            var shown = Dialogs.Answering(() => { Call(tool, "button1_Click_1", tool, EventArgs.Empty); Call(tool, "button4_Click", tool, EventArgs.Empty); }, f => DialogResult.OK);
            Assert.Equal(new[] { "保存成功", "保存成功" }, shown.ConvertAll(s => s.Text));
            tool.Dispose();

            var again = Open("Import", "InvoiceCode");
            Assert.Equal(("0", "0", "0"), (Get<TextBox>(again, "BXt").Text, Get<TextBox>(again, "BYt").Text, Get<TextBox>(again, "TX1").Text));
            Get<ComboBox>(again, "Buttonlxcom").SelectedValue = "Print";
            Get<ComboBox>(again, "wblxcom").SelectedValue = "InvoiceNo";
            Assert.Equal("650 96 120 40 260 62", string.Join(" ", Array.ConvertAll(new[] { "BXt", "BYt", "TX1", "TY1", "TX2", "TY2" }, b => Get<TextBox>(again, b).Text)));
            again.Dispose();
        }
    }
}
