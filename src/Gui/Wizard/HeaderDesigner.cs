/*
 * Windows Forms designer for a header container control: it turns off the design-time grid and
 * hides the BackgroundImage and DrawGrid entries from the property grid.
 */
namespace Gui.Wizard
{
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    public class HeaderDesigner : ParentControlDesigner
    {
        protected override bool DrawGrid
        {
            get
            {
                return false;
            }
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            // Base filtering runs first so that these entries exist before they are removed.
            base.PreFilterProperties(properties);
            if (properties.Contains("BackgroundImage"))
                properties.Remove("BackgroundImage");

            if (properties.Contains("DrawGrid"))
                properties.Remove("DrawGrid");

        }
    }
}
