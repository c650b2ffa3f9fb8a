using System.Windows.Forms;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>
    /// The OCR sample window, one instance. Nothing in the program opens it: the main window's
    /// handler for it is not wired to any button.
    /// </summary>
    public class OcrSampleForm : BaseForm
    {
        static OcrSampleForm instance;

        public static OcrSampleForm Instance()
        {
            if (instance == null || instance.IsDisposed) instance = new OcrSampleForm { Text = "OCR样本", StartPosition = FormStartPosition.CenterParent };
            return instance;
        }
    }
}
