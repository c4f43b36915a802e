/*
 * Event argument types and delegate signatures for wizard page events: one pairs a page index that
 * can be changed after creation with the page collection, and the other holds a single page
 * reference.
 */
namespace Gui.Wizard
{
    public delegate void PageButtonClickEventHandler(object sender, PageButtonClickEventArgs e);
    public delegate void PageEventHandler(object sender, PageEventArgs e);

    public class PageEventArgs : System.EventArgs
    {
        private int vPageIndex;
        private PageCollection vPages;

        /// <summary>
        /// Stores both values as given; nothing checks that pageIndex falls within pages, and
        /// either argument may be null.
        /// </summary>
        public PageEventArgs(int pageIndex, PageCollection pages)
        {
            vPageIndex = pageIndex;
            vPages = pages;
        }

        /// <summary>将要显示的页,处理程序可改动</summary>
        public int PageIndex
        {
            get
            {
                return vPageIndex;
            }
            // Accepts any integer, including negative values or values past the end of Pages.
            set
            {
                vPageIndex = value;
            }
        }

        public PageCollection Pages
        {
            get
            {
                return vPages;
            }
        }
    }

    public class PageButtonClickEventArgs : System.EventArgs
    {
        private WizardPage vPage;

        public PageButtonClickEventArgs(WizardPage page)
        {
            vPage = page;
        }

        /// <summary>按下按钮时的页</summary>
        public WizardPage Page
        {
            get
            {
                return vPage;
            }
        }
    }
}
