using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using GarvoDex.BillingAssistant.UI.Settings;

namespace GarvoDex.BillingAssistant.UI.SelectControls
{
    /// <summary>One row of GarvoDex_C_PKPinfoRation: how a product is invoiced for one customer.</summary>
    public class CPrationForm : BaseForm
    {
        public delegate void ComFlush();
        /// <summary>Called after a save, so the list behind refreshes.</summary>
        public static ComFlush OnComAction;

        readonly int id;
        string cid, pid;
        readonly ComboBox cboProduct = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, AutoCompleteMode = AutoCompleteMode.SuggestAppend, AutoCompleteSource = AutoCompleteSource.ListItems };
        readonly TextBox txtName = new TextBox(), txtSku = new TextBox(), txtType = new TextBox(), txtDutyCode = new TextBox(), txtDutyName = new TextBox();
        readonly NumericUpDown numRate = new NumericUpDown { Maximum = 100 };
        readonly CheckBox chkGift = new CheckBox { Text = "赠品" }, chkCPY = new CheckBox { Text = "成品油" };

        /// <summary>Adds a row for the customer.</summary>
        public CPrationForm(string cid, string cname) : this(0)
        {
            this.cid = cid;
            Text = "添加商品开票信息 - " + cname;
        }

        /// <summary>Edits the row with this ID.</summary>
        public CPrationForm(int id)
        {
            this.id = id;
            Text = "修改商品开票信息";
            ClientSize = new Size(430, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            string[] captions = { "商品", "商品开票名称", "规格", "型号", "税收编码", "税收编码名称", "税率(%)" };
            Control[] edits = { cboProduct, txtName, txtSku, txtType, txtDutyCode, txtDutyName, numRate };
            for (int i = 0; i < edits.Length; i++)
            {
                Controls.Add(new Label { Text = captions[i], Location = new Point(20, 23 + i * 34), AutoSize = true });
                edits[i].Location = new Point(120, 20 + i * 34);
                edits[i].Width = 280;
                Controls.Add(edits[i]);
            }
            chkGift.Location = new Point(120, 258);
            chkCPY.Location = new Point(230, 258);
            Button ok = new Button { Text = "保存", Location = new Point(220, 310) }, cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(320, 310) };
            ok.Click += (s, e) => Save();
            Controls.AddRange(new Control[] { chkGift, chkCPY, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            cboProduct.DisplayMember = "商品";
            cboProduct.ValueMember = "ID";
            cboProduct.DataSource = DbHelper.GetData("SELECT ID, ISNULL(Code,'') + ' ' + ISNULL(ExtendField1,'') 商品, Name, SKU, ExtendField4, DutyCode, ExtendField3, ExtendField5 FROM GarvoDex_Product ORDER BY Code");
            if (id != 0) LoadRow(id);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (id != 0)
                cboProduct.SelectedValue = pid;
            else
            {
                cboProduct.SelectedIndex = -1;
                cboProduct.SelectedIndexChanged += (s, a) => FillFromProduct();
            }
        }

        static DataTable Query(string sql, params object[] values)
        {
            using (SqlConnection con = new SqlConnection(ConnectionInfo.getConnString()))
            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                DataTable t = new DataTable();
                new SqlDataAdapter(cmd).Fill(t);
                return t;
            }
        }

        void LoadRow(int id)
        {
            DataTable t = Query("SELECT * FROM GarvoDex_C_PKPinfoRation WHERE ID=@p0", id);
            if (t.Rows.Count == 0) return;
            DataRow r = t.Rows[0];
            cid = Convert.ToString(r["Cid"]);
            pid = Convert.ToString(r["Pid"]);
            cboProduct.Enabled = false;
            txtName.Text = Convert.ToString(r["KPName"]);
            txtSku.Text = Convert.ToString(r["ProductSku"]);
            txtType.Text = Convert.ToString(r["ProductType"]);
            txtDutyCode.Text = Convert.ToString(r["ProductDutyCode"]);
            txtDutyName.Text = Convert.ToString(r["ProductDutyCodename"]);
            numRate.Value = r["DutyPercent"] == DBNull.Value ? 0 : Convert.ToDecimal(r["DutyPercent"]);
            chkGift.Checked = Convert.ToString(r["IsGift"]) == "1";
            chkCPY.Checked = Convert.ToString(r["IsCPY"]) == "1";
        }

        /// <summary>A newly picked product brings its own invoicing data as the starting point.</summary>
        void FillFromProduct()
        {
            DataRowView p = cboProduct.SelectedItem as DataRowView;
            if (p == null) return;
            txtName.Text = Convert.ToString(p["Name"]);
            txtSku.Text = Convert.ToString(p["SKU"]);
            txtType.Text = Convert.ToString(p["ExtendField4"]);
            txtDutyCode.Text = Convert.ToString(p["DutyCode"]);
            txtDutyName.Text = Convert.ToString(p["ExtendField3"]);
            decimal rate;
            if (decimal.TryParse(Convert.ToString(p["ExtendField5"]), out rate) && rate >= 0 && rate <= 100) numRate.Value = rate;
        }

        void Save()
        {
            if (id == 0) pid = Convert.ToString(cboProduct.SelectedValue);
            if (string.IsNullOrEmpty(pid))
            {
                MessageDxUtil.ShowWarning("请选择商品");
                return;
            }
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                MessageDxUtil.ShowWarning("商品开票名称不能为空");
                return;
            }
            if (Query("SELECT ID FROM GarvoDex_C_PKPinfoRation WHERE Cid=@p0 AND Pid=@p1 AND ID<>@p2", cid, pid, id).Rows.Count > 0)
            {
                MessageDxUtil.ShowWarning("该客户已有此商品的开票信息");
                return;
            }
            object[] v = { txtName.Text.Trim(), txtSku.Text.Trim(), txtType.Text.Trim(), txtDutyCode.Text.Trim(), txtDutyName.Text.Trim(), (int)numRate.Value, chkGift.Checked ? 1 : 0, chkCPY.Checked ? 1 : 0, cid, pid, id };
            if (id == 0)
                Query("INSERT INTO GarvoDex_C_PKPinfoRation (KPName, ProductSku, ProductType, ProductDutyCode, ProductDutyCodename, DutyPercent, IsGift, IsCPY, Cid, Pid) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)", v);
            else
                Query("UPDATE GarvoDex_C_PKPinfoRation SET KPName=@p0, ProductSku=@p1, ProductType=@p2, ProductDutyCode=@p3, ProductDutyCodename=@p4, DutyPercent=@p5, IsGift=@p6, IsCPY=@p7 WHERE ID=@p10", v);
            OnComAction?.Invoke();
            DialogResult = DialogResult.OK;
        }
    }
}
