// Stand-in for WHC.Framework.BaseUI (not served here): base forms and message boxes on WinForms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace WHC.Framework.BaseUI
{
    public class BaseForm : XtraForm
    {
    }

    public class BaseDock : XtraForm
    {
        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode) FormOnLoad();
            base.OnLoad(e);
        }

        public virtual void FormOnLoad()
        {
        }

        /// <summary>Hosted in a tab (TopLevel false) the form keeps the visibility set before, as on .NET; Mono drops it.</summary>
        public new bool TopLevel
        {
            get { return base.TopLevel; }
            set { bool visible = Visible; base.TopLevel = value; if (visible && !Visible) Visible = true; }
        }
    }

    public class BaseEditForm : BaseForm
    {
        public string ID { get; set; }
        public List<string> IDList { get; set; } = new List<string>();
        public event EventHandler OnDataSaved;
        protected void ProcessDataSaved(object sender, EventArgs e) => OnDataSaved?.Invoke(sender, e);
    }

    public static class MessageDxUtil
    {
        /// <summary>Called from another thread (the program's worker threads), the box is shown on the UI thread through the open main form, as Mono cannot run it on a second thread.</summary>
        static DialogResult Show(string m, string t, MessageBoxButtons b, MessageBoxIcon i)
        {
            Form main = null;
            try { main = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated && !f.IsDisposed); } catch (InvalidOperationException) { }
            if (main != null && main.InvokeRequired) return (DialogResult)main.Invoke((Func<DialogResult>)(() => MessageBox.Show(m, t, b, i)));
            return MessageBox.Show(m, t, b, i);
        }
        public static DialogResult ShowTips(string message) => Show(message, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
        public static DialogResult ShowError(string message) => Show(message, "错误信息", MessageBoxButtons.OK, MessageBoxIcon.Error);
        public static DialogResult ShowWarning(string message) => Show(message, "警告信息", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        public static DialogResult ShowYesNoAndTips(string message) => Show(message, "提示信息", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
        public static DialogResult ShowYesNoAndWarning(string message) => Show(message, "警告信息", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
    }
}
