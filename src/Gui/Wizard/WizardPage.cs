/*
 * A wizard page panel whose two events fire through internal On methods, which Wizard.Next calls
 * before leaving the page and after showing it.
 */
namespace Gui.Wizard
{
    using System.Windows.Forms;

    /// <summary>
    /// 向导的一页
    /// </summary>
    public class WizardPage : Panel
    {
        public event PageEventHandler CloseFromNext;
        public event PageEventHandler ShowFromNext;

        internal void OnCloseFromNext(PageEventArgs e)
        {
            if (CloseFromNext != null)
                CloseFromNext(this, e);
        }

        internal void OnShowFromNext(PageEventArgs e)
        {
            if (ShowFromNext != null)
                ShowFromNext(this, e);
        }
    }
}
