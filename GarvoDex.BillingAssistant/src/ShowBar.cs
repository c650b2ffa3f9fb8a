/*
 * A small fixed dialog that only shows the logo; Increase closes it.
 */
namespace GarvoDex.BillingAssistant.UI
{
  internal partial class ShowBar : DevExpress.XtraEditors.XtraForm
  {
    public ShowBar()
    {
      InitializeComponent();
    }
  }
}
