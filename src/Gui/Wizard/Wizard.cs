/*
 * A page-by-page wizard: a bottom panel of Back, Next and Cancel buttons, with at most one page
 * docked above it. Setting PageIndex swaps the shown page and resets the buttons. Next lets the
 * current page's CloseFromNext handlers change or veto the target, then raises ShowFromNext on the
 * new page; on the last page it raises FinishClick instead.
 */
namespace Gui.Wizard
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// 向导:逐页显示,下方一排按钮
    /// </summary>
    public class Wizard : UserControl
    {
        private PageCollection vPages;
        private int vPageIndex = -1;
        private WizardPage vShown;
        private Button vBack = new Button();
        private Button vNext = new Button();
        private Button vCancel = new Button();

        public event PageButtonClickEventHandler FinishClick;
        public event PageButtonClickEventHandler CancelClick;

        public Wizard()
        {
            vPages = new PageCollection(this);
            Panel buttons = new Panel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 40;
            // Right-docked controls stack from the last one added, so Cancel ends up rightmost and
            // Back leftmost.
            vCancel.Dock = vNext.Dock = vBack.Dock = DockStyle.Right;
            vBack.Text = "< 上一步";
            vCancel.Text = "取消";
            vBack.Click += delegate { Back(); };
            vNext.Click += delegate { Next(); };
            vCancel.Click += delegate { Cancel(); };
            buttons.Controls.AddRange(new Control[] { vBack, vNext, vCancel });
            Controls.Add(buttons);
            // Start state: no page, with Back and Next disabled; with no pages Count - 1 is -1, so
            // Next carries the finish caption.
            PageIndex = -1;
        }

        public PageCollection Pages
        {
            get
            {
                return vPages;
            }
        }

        /// <summary>当前页,设置时显示该页</summary>
        public int PageIndex
        {
            get
            {
                return vPageIndex;
            }
            set
            {
                // The old page is detached before the new one is added, so the wizard holds one
                // page at a time.
                if (vShown != null)
                    Controls.Remove(vShown);
                vPageIndex = value;
                vShown = value < 0 ? null : vPages[value];
                if (vShown != null)
                {
                    vShown.Dock = DockStyle.Fill;
                    Controls.Add(vShown);
                    // The front of the z-order docks last, so Fill takes the space left above the
                    // button panel.
                    vShown.BringToFront();
                }
                vBack.Enabled = value > 0;
                vNext.Enabled = value >= 0;
                vNext.Text = value == vPages.Count - 1 ? "完成" : "下一步 >";
            }
        }

        /// <summary>“上一步”是否可用</summary>
        public bool BackEnabled
        {
            get
            {
                return vBack.Enabled;
            }
            set
            {
                vBack.Enabled = value;
            }
        }

        internal void Next()
        {
            if (vPageIndex == vPages.Count - 1)
            {
                if (FinishClick != null)
                    FinishClick(this, new PageButtonClickEventArgs(vShown));
                return;
            }
            PageEventArgs e = new PageEventArgs(vPageIndex + 1, vPages);
            // A handler vetoes the move by setting e.PageIndex back to the current index, or may
            // send it to another index.
            vShown.OnCloseFromNext(e);
            if (e.PageIndex == vPageIndex)
                return;
            PageIndex = e.PageIndex;
            // Raised on the newly shown page, with its index.
            vShown.OnShowFromNext(new PageEventArgs(vPageIndex, vPages));
        }

        internal void Back()
        {
            PageIndex = vPageIndex - 1;
        }

        internal void Cancel()
        {
            if (CancelClick != null)
                CancelClick(this, new PageButtonClickEventArgs(vShown));
        }
    }
}
