using System;
using Foundation;
using AppKit;

namespace GalroVex
{
    /// <summary>
    /// Outline delegate for the repertory book list. The source outline has Tag 0, and the
    /// selection list has any other tag.
    /// </summary>
    public class RepSrchKFOutlineDelegate : NSOutlineViewDelegate
    {
        const string CellIdentifier = "BookChapCell";
        BookChapOutlineDataSource DataSource;
        #region Constructors
        public RepSrchKFOutlineDelegate(BookChapOutlineDataSource datasource)
        {
            this.DataSource = datasource;
        }
        #endregion
        #region Protected Methods
        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            BookChap thisCell = item as BookChap;
            // This pattern allows you reuse existing views when they are no-longer in use.
            // If the returned view is null, you instance up a new view
            // If a non-null view is returned, you modify it enough to reflect the new data
            NSTextField view = (NSTextField)outlineView.MakeView(tableColumn.Title, this);
            if (view == null)
            {
                view = new NSTextField();
                view.Identifier = tableColumn.Title;
                view.BackgroundColor = NSColor.Clear;
                view.Bordered = false;
                view.Selectable = false;
                view.Editable = false;
            }
            view.Tag = (nint)outlineView.RowForItem(item);
            view.EditingEnded += (sender, e) =>
            {
                BookChap bc = outlineView.ItemAtRow((int)view.Tag) as BookChap;
                switch (view.Identifier)
                {
                    case "Book":
                    case "Buch":
                        bc.Name =  view.StringValue;
                        break;
                    default:
                        bc.Name = view.StringValue; 
                        break;
                }
            };
            // This pattern allows you reuse existing views when they are no-longer in use.
            // If the returned view is null, you instance up a new view
            // If a non-null view is returned, you modify it enough to reflect the new data
            switch (tableColumn.Title)
            {
                case "Book":
                case "Buch":
                    view.StringValue = thisCell.Name;
                    break;
                case "Chapter":
                case "Kapitel":
                    view.StringValue = thisCell.Name;
                    break;
                default:
                    view.StringValue = thisCell.Name;
                    break;
            }
            
            // Resizes the reused view to fit its new text.
            view.SizeToFit();
            return view;
        }
        public override void SelectionDidChange(NSNotification notification)
        {
            var outlineView = (NSOutlineView)notification.Object;
            if ((long)outlineView.Tag == 0)
            {
                FrmSearch thisLws = (FrmSearch)((NSView)outlineView).Window;
                thisLws.lstRepSearch.DataSource = null;
                BookChap bc = outlineView.ItemAtRow(outlineView.SelectedRow) as BookChap;
                // Adds a copy built from Name and ChapCode, so the selection list holds its own
                // objects. Duplicates are allowed.
                if (bc != null)
                    thisLws.dsRepSearch.BookChaps.Add(new BookChap(bc.Name, bc.ChapCode));
                thisLws.lstRepSearch.DataSource = thisLws.dsRepSearch;
                thisLws.lstRepSearch.Delegate = new RepSrchKFOutlineDelegate(thisLws.dsRepSearch);
            }
            else
            {
                FrmSearch thisLwisrch = (FrmSearch)((NSView)outlineView).Window;
                // The selected row indexes directly into dsRepSearch. With no selection the row is
                // -1 and nothing is removed.
                int iRow = (int)outlineView.SelectedRow;
                outlineView.DataSource = null;
                if (iRow >= 0)
                    thisLwisrch.dsRepSearch.BookChaps.RemoveAt(iRow);
                outlineView.DataSource = thisLwisrch.dsRepSearch;
                outlineView.Delegate = new RepSrchKFOutlineDelegate(thisLwisrch.dsRepSearch);
            }
        }
        public override NSObject GetNextTypeSelectMatch(NSOutlineView outlineView, NSObject startItem, NSObject endItem, string searchString)
        {
            foreach (BookChap thisCell in DataSource.BookChaps)
            {
                // Both sides are lower-cased and then compared ordinally, so the match ignores
                // case without depending on culture.
                if (thisCell.Name.ToLower().StartsWith(searchString.ToLower(), StringComparison.Ordinal))
                {
                    return thisCell;
                }
            }
            return null;
        }
        public override bool ShouldReorder(NSOutlineView outlineView, nint columnIndex, nint newColumnIndex)
        {
            return true;
        }
        #endregion
    }
}
