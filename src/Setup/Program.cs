/*
 * Starts the setup program by enabling visual styles, then running SetupForm until that window
 * closes.
 */
using System.Windows.Forms;

namespace Setup
{
    public enum Language
    {
        en=1,
        zh_CN=2,
        zh_CHT=3
    }

    static class Program
    {
        /// <summary>
        /// 程序入口
        /// </summary>
        [System.STAThread]
        static void Main()
        {
            // Called before any form is created so that its controls are drawn with visual styles.
            Application.EnableVisualStyles();
            Application.Run(new SetupForm());
        }
    }
}
