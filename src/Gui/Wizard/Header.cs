/*
 * A white title bar docked to the top of its parent, 56 pixels high, showing one bold label whose
 * text is the Title property.
 */
namespace Gui.Wizard
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// 页顶的标题栏
    /// </summary>
    [Designer(typeof(HeaderDesigner))]
    public class Header : UserControl
    {
        private Label vTitle = new Label();

        public Header()
        {
            Dock = DockStyle.Top;
            Height = 56;
            BackColor = Color.White;
            vTitle.Location = new Point(16, 18);
            vTitle.AutoSize = true;
            // Derived from the control's font at construction; later font changes do not reach the
            // title.
            vTitle.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(vTitle);
        }

        public string Title
        {
            get
            {
                return vTitle.Text;
            }
            set
            {
                vTitle.Text = value;
            }
        }
    }
}
