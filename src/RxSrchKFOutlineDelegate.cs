/*
 * Supplies text-field cells, selection handling and type-select for an outline view of BookChap
 * items. GetView reuses or builds a borderless, non-editable text field for each column, tags it
 * with its row and shows the item's Name. When the selection changes, the outline view's Tag picks
 * the action. With Tag 0, a copy of the selected item is appended to the form's dsData2. With any
 * other Tag, the entry at the selected index is removed from dsData2. In both cases ov2 is then
 * detached, reattached and given a new delegate.
 */
using System;
using Foundation;
using CoreGraphics;
using AppKit; 

namespace GalroVex
{
	public class RxSrchKFOutlineDelegate : NSOutlineViewDelegate
	{
		private const string CellIdentifier = "BookChapCell";
		private BookChapOutlineDataSource DataSource; 
		public RxSrchKFOutlineDelegate(BookChapOutlineDataSource datasource)
		{
			this.DataSource = datasource; 
		}
		public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			var outlineItem = item as BookChap;
			// MakeView looks up a reusable view by the column title. When it yields nothing, or
			// something that is not an NSTextField, a new field is built with that title as its
			// identifier so later calls can reuse it.
			NSTextField view = outlineView.MakeView(tableColumn.Title, this) as NSTextField;

			if (view == null)
			{
				view = new NSTextField { 	
					Identifier = tableColumn.Title,
					BackgroundColor = NSColor.Clear,
					Bordered = false,
					Selectable = false,
					Editable = false
				};
			}
			// The row number is stored so the EditingEnded handler can find the item again through
			// ItemAtRow.
			view.Tag = outlineView.RowForItem(item);
			view.EditingEnded += (sender, e) =>
			{
				var topic = outlineView.ItemAtRow(view.Tag) as BookChap;
				if (view.Identifier == "Book" || view.Identifier == "Buch")
					topic.Name = view.StringValue;
				else
					topic.Name = view.StringValue;
	
			};

			// Every branch shows the same Name. The cases differ only by English and German column
			// titles.
			switch (tableColumn.Title)
			{
				case "Book":
				case "Buch":
					view.StringValue = outlineItem.Name;
					break;	
				case "Chapter":
				case "Kapitel":
					view.StringValue = outlineItem.Name;
					break;
				default:
					view.StringValue = outlineItem.Name;
					break;
			}
			view.SizeToFit();
			return view;
		}
		//override Delegate Methode für eingestellte Filtereinstellungen
		public override void SelectionDidChange(NSNotification notification)
		{
			var outlineView = (NSOutlineView)notification.Object;
			// SelectedRow is -1 when nothing is selected, so nothing is changed.
			if (outlineView.SelectedRow < 0)
				return;
			if (outlineView.Tag == 0)
			{
				var form = (FrmSearch)outlineView.Window;
	
				var parent = (BookChap)outlineView.ItemAtRow(outlineView.SelectedRow);
				// A new BookChap with the same Name and ChapCode is added, not the selected object
				// itself. The check relies on how BookChap equality behaves.
				if (!form.dsData2.BookChaps.Contains(parent))
				{
					form.ov2.DataSource = null;
					form.dsData2.BookChaps.Add(new BookChap(parent.Name, parent.ChapCode));
					form.ov2.DataSource = form.dsData2;
					form.ov2.Delegate = new RepSrchKFOutlineDelegate(form.dsData2);
				}
			}
			else
			{
				var form = (FrmSearch)outlineView.Window;
				var selIndex = (int)outlineView.SelectedRow;

				form.ov2.DataSource = null;
				// The row index of the view that raised the event is used directly as an index
				// into dsData2.BookChaps. An index at or past the list's count throws
				// ArgumentOutOfRangeException.
				form.dsData2.BookChaps.RemoveAt(selIndex); 
				form.ov2.DataSource = form.dsData2;
				form.ov2.Delegate = new RepSrchKFOutlineDelegate(form.dsData2);
			}
		}
		public override NSObject GetNextTypeSelectMatch(NSOutlineView outlineView, NSObject startItem,
			NSObject endItem, string searchString)
		{
			// startItem and endItem are ignored. The first item in list order whose lower-cased
			// Name starts with the lower-cased search text wins, e.g. "ge" finds "Genesis".
			foreach (var item in DataSource.BookChaps)
			{
				if (item.Name.ToLower().StartsWith(searchString.ToLower(), StringComparison.Ordinal))
					return item;
			}
			return null;
		}
		public override bool ShouldReorder(NSOutlineView outlineView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}
}
