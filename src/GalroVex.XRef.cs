/*
 * Feeds an outline view a two-level tree of books and their chapters from the BookChaps list, and
 * re-sorts that list when the user clicks a column header. The view asks for child counts,
 * children and expandability, and a null item means the root. Calls for the root read BookChaps
 * directly; all other calls cast the item to BookChap and read its Chapters.
 */
using Foundation;
using System;
using System.Collections.Generic;
using AppKit;

namespace GalroVex
{
    #region MacsStuff
    public class BookChapOutlineDataSource : NSOutlineViewDataSource
    {
        public List<BookChap> BookChaps = new List<BookChap>();

        /// <summary>
        /// Only the Name key is handled, and any other key returns without changing the order. Only
        /// the top-level books are reordered, not the chapters inside them.
        /// </summary>
        public void Sort(string key, bool ascending)
        {
            if (key == "Name")
            {
                
                if (ascending)
                {
                    BookChaps.Sort(delegate (BookChap x, BookChap y) {
                        return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);                        });

                }
                else
                {
                    BookChaps.Sort(delegate (BookChap x, BookChap y) {
                        // Negating the comparison reverses the order, so names run from Z to A.
                        return -1 * string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                    });
                }
            }
        }

        public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            if (item == null)
            {
                return BookChaps.Count;
            }
            else
            {
                return ((BookChap)item).Chapters.Count;
            }
        }

        public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            if (item == null)
            {
                return BookChaps[(int)childIndex];
            }
            else
            {
                return ((BookChap)item).Chapters[(int)childIndex];
            }
        }

        public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            if (item == null)
            {
                // For a null item the answer comes from the first book, so BookChaps must hold at
                // least one entry whenever the root is queried.
                return BookChaps[0].IsProductGroup;
            }
            else
            {
                return ((BookChap)item).IsProductGroup;
            }
        }

        public override void SortDescriptorsChanged(NSOutlineView outlineView, NSSortDescriptor[] oldDescriptors)
        {
            // This sorts by the first of the new descriptors.
            var descriptors = outlineView.SortDescriptors;
            if (descriptors == null || descriptors.Length == 0)
                return;
            Sort(descriptors[0].Key, descriptors[0].Ascending);
            // The reload is needed because sorting the list does not notify the view of the new
            // order.
            outlineView.ReloadData();
        }
    }
    #endregion

}
