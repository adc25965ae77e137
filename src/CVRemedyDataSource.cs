using Foundation;
using AppKit;
using System.Collections.Generic;
using System;

namespace GalroVex
{
	public class CVRemedyDataSource : NSOutlineViewDataSource
	{
		internal List<BookChap> BookChaps = new List<BookChap>();

		/// <summary>
		/// Sort() the specified BookChaps.
		/// </summary>
		public void Sort(string key, bool ascending)
		{
			if (ascending)
			{
				BookChaps.Sort(delegate (BookChap x, BookChap y)
				{
					return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
				});
				return;
			}
			// descending
			BookChaps.Sort(delegate (BookChap x, BookChap y)
			{
				return (-1) * string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
			});
		}

		/// <summary>
		/// NSOutlineViewDataSource overrides
		/// </summary>
		public override nint GetChildrenCount (NSOutlineView outlineView, NSObject item)
		{
			// Always called from the root
			if (item == null)
				return BookChaps.Count;
			else
				return ((BookChap)item).Chapters.Count;
		}

		public override NSObject GetChild (NSOutlineView outlineView, nint childIndex, NSObject item)
		{
			if (item == null)
				return BookChaps [(int)childIndex];

			// return children
			return ((BookChap)item).Chapters [(int)childIndex];
		}

		public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
		{
			// You've to tell if the current row is expandable.
			if (item == null)
				return BookChaps [0].IsProductGroup;
			else
				// Expand if bool IsProductGroup = True
				return ((BookChap)item).IsProductGroup;
		}
			
		// We've also to handle Sorting by Header Clicks
		public override void SortDescriptorsChanged(NSOutlineView outlineView, NSSortDescriptor[] oldDescriptors)
		{
			// Sorts with the new descriptor and then reloads the view.
			var descriptors = outlineView.SortDescriptors;
			if (descriptors == null || descriptors.Length == 0)
				return;
			Sort(descriptors[0].Key, descriptors[0].Ascending);
			outlineView.ReloadData();
		}
	}
}
