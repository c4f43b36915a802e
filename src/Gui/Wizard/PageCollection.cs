/*
 * Typed list of wizard pages that keeps its owning wizard's PageIndex in step with edits. Each
 * insert selects the new page, and removing the selected page moves the selection to a
 * neighbouring page.
 */
namespace Gui.Wizard
{
    using System;
    using System.Collections;
    using System.Windows.Forms;

    public class PageCollection : System.Collections.CollectionBase
    {
        private Wizard vParent;

        public PageCollection(Wizard parent)
        {
            vParent = parent;
        }

        public Wizard Parent
        {
            get
            {
                return vParent;
            }
        }

        public WizardPage this[int index]
        {
            get
            {
                return (WizardPage)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// List.Add runs OnInsertComplete, so adding a page also makes it the selected page.
        /// </summary>
        public int Add(WizardPage value)
        {
            return List.Add(value);
        }

        public void AddRange(WizardPage[] pages)
        {
            foreach (WizardPage page in pages)
            {
                Add(page);
            }
        }

        public int IndexOf(WizardPage value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, WizardPage value)
        {
            List.Insert(index, value);
        }

        public void Remove(WizardPage value)
        {
            List.Remove(value);
        }

        public bool Contains(WizardPage value)
        {
            return List.Contains(value);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            // Selects the page just inserted. Add, AddRange and Insert all reach here, so after
            // AddRange the last page of the array is selected.
            vParent.PageIndex = index;
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            // Only removing the selected page moves the selection; removing any other page leaves
            // PageIndex as it was.
            if (vParent.PageIndex == index)
            {
                if (index < InnerList.Count)
                {
                    vParent.PageIndex = index;
                }
                else
                {
                    // The removed page was the last one. With 3 pages and index 2 selected,
                    // removal leaves Count 2 and selects index 1; removing the only page yields
                    // -1.
                    vParent.PageIndex = InnerList.Count - 1;
                }
            }
        }
    }
}
