/*
 * Tests the wizard control on its own, with three empty pages per test. They cover event order and
 * vetoes on Next, Finish and Cancel, how PageIndex follows page inserts and removals, and which
 * properties the Header designer hides.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Gui.Wizard;
using Xunit;

namespace Setup.Tests
{
    public class WizardTests
    {
        private readonly Wizard wizard = new Wizard();
        private readonly WizardPage a = new WizardPage(), b = new WizardPage(), c = new WizardPage();

        [Fact]
        public void Next_ClosesThenShows_AHandlerKeepsThePage_BackGoesBack()
        {
            wizard.Pages.AddRange(new[] { a, b, c });
            wizard.PageIndex = 0;
            List<string> seen = new List<string>();
            a.CloseFromNext += (s, e) => seen.Add("close a, to " + e.PageIndex);
            b.ShowFromNext += (s, e) => seen.Add("show b");
            wizard.Next();
            // CloseFromNext on the old page sees target 1 before ShowFromNext runs on the new one.
            Assert.Equal(new[] { "close a, to 1", "show b" }, seen);
            Assert.Same(wizard, b.Parent);
            // Leaving a page detaches it from the wizard.
            Assert.Null(a.Parent);

            // Setting the target back to the current index vetoes the move.
            b.CloseFromNext += (s, e) => e.PageIndex = 1;
            wizard.Next();
            Assert.Equal(1, wizard.PageIndex);
            wizard.Back();
            Assert.Equal(0, wizard.PageIndex);
            Assert.Same(wizard, a.Parent);
        }

        [Fact]
        public void NextOnTheLastPageFinishes_CancelCancels()
        {
            WizardPage finished = null, cancelled = null;
            wizard.FinishClick += (s, e) => finished = e.Page;
            wizard.CancelClick += (s, e) => cancelled = e.Page;
            wizard.Pages.AddRange(new[] { a, b });
            // PageIndex is never set here; Next finishing with page b shows that adding the pages
            // left b current.
            wizard.Next();
            Assert.Same(b, finished);
            wizard.Back();
            wizard.Cancel();
            Assert.Same(a, cancelled);
        }

        [Fact]
        public void InsertAndRemove_KeepPageIndex()
        {
            Assert.Equal(-1, wizard.PageIndex);
            wizard.Pages.Add(a);
            wizard.Pages.Add(c);
            wizard.Pages.Insert(1, b);
            // After b is removed, index 1 shows c; removing the last page falls back to the
            // previous index, and an empty wizard returns to -1.
            Assert.Equal(1, wizard.PageIndex);
            wizard.Pages.Remove(b);
            Assert.Equal(1, wizard.PageIndex);
            Assert.Same(wizard, c.Parent);
            Assert.Null(b.Parent);
            wizard.Pages.Remove(c);
            Assert.Equal(0, wizard.PageIndex);
            wizard.Pages.Remove(a);
            Assert.Equal(-1, wizard.PageIndex);
        }

        [Fact]
        public void HeaderDesigner_HidesBackgroundImageAndDrawGrid()
        {
            // Outside a designer host the property is still there.
            Assert.NotNull(TypeDescriptor.GetProperties(new Header())["BackgroundImage"]);
            DesignSurface surface = new DesignSurface(typeof(Form));
            IComponent header = ((IDesignerHost)surface.GetService(typeof(IDesignerHost))).CreateComponent(typeof(Header));
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(header);
            Assert.NotNull(properties["Title"]);
            // Sited by a designer host, Header hides BackgroundImage and DrawGrid but keeps Title.
            Assert.Null(properties["BackgroundImage"]);
            Assert.Null(properties["DrawGrid"]);
        }
    }
}
