using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

namespace GalroVex
{
	/// <summary>
	/// Table delegate for the remedy cross-reference list; selecting a remedy opens it in the book
	/// view on the third tab.
	/// </summary>
	public class RemInfoDelegate:NSTableViewDelegate
	{
		const string CellIdentifier = "TableCell";
		XRefTableViewDataSource DataSource;
		public RemInfoDelegate (XRefTableViewDataSource datasource)
		{
			this.DataSource = datasource;
		}
		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			// Row height follows the second configured font size, 1.35 times it, so a 12 pt font
			// gives 16.2 pt rows.
			tableView.RowHeight = ModDeclare.nFontSize [1] * 1.35f;
			// This pattern allows you reuse existing views when they are no-longer in use.
			// If the returned view is null, you instance up a new view
			// If a non-null view is returned, you modify it enough to reflect the new data
			var view = (NSTextField)tableView.MakeView (CellIdentifier, this);
			if (view == null) {

				// Setup view properties
				view = new NSTextField () { Identifier = CellIdentifier, BackgroundColor = NSColor.Clear, Bordered = false, Selectable = false, Editable = false };
				// The font is set only on newly created cells; reused cells keep the size they
				// were created with.
				view.Font = NSFont.FromFontName (view.Font.FontName, ModDeclare.nFontSize [1]);
			}
			tableColumn.HeaderCell.Font = NSFont.FromFontName (view.Font.FontName, ModDeclare.nFontSize [1]);

			// Setup contents
			if (row < DataSource.XRL.Count) {
				var item = DataSource.XRL [(int)row];

				// Matches the column title in English or German; any other column is left with its
				// previous text.
				switch (tableColumn.Title) {
				case "Remedy":
				case "Arznei":
					view.StringValue = item.SName;
					break;
				} // end switch
			} //end if
			return view;
		}
		public override void SelectionDidChange (NSNotification notification)
		{
			var tableView = (NSTableView)notification.Object;
			//if no remedy is selected: return
			if (tableView.SelectedRow < 0)
				return;
			// Assumes this table lives in the main window; the cast throws if it is hosted
			// elsewhere.
			MainWindow frmRep = (MainWindow)tableView.Window;

			frmRep.TabView1.SelectAt (2);
			frmRep.vwBookView.DataSource = ModDeclare.dsRx;
			frmRep.vwBookView.Delegate = new BookChapOutlineDelegate (ModDeclare.dsRx);
			XRefList item = DataSource.XRL [(int)tableView.SelectedRow];

			// When the remedy is not among the loaded chapters the tree is filtered first, so the
			// row search below can find it.
			bool bExist = false;
			foreach (BookChap ps in ModDeclare.dsRx.BookChaps) {
				if (ps.Name == item.SName) {
					bExist = true;
					break;
				}
			}
			// Filter Tree for remedies
			if (!bExist) {
				frmRep.FilterTree (3, 0);
			}

			//position repertory Chart to selected Remedy and show Materia Medica
			for (int row = 0; row < frmRep.vwBookView.RowCount; row++) {
				// Only the first row whose name matches is selected; if none matches, the
				// selection is left as it was.
				if (((BookChap)frmRep.vwBookView.ItemAtRow (row)).Name == item.SName) {
					frmRep.vwBookView.SelectRow (row, true);
					frmRep.vwBookView.ScrollRowToVisible (row);
					break;
				}
			}; //end for next
				
		}
		public override bool ShouldReorder (NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}

	public class RIButton:NSButton
	{
		public RIButton (CoreGraphics.CGRect rect):base(rect)
		{
		}
		public override void DrawRect (CoreGraphics.CGRect dirtyRect)
		{
			// Fill background
			NSColor.White.DrawSwatchInRect (dirtyRect);
			NSStringAttributes mysa;
			ModDeclare.MyFont fnt = new ModDeclare.MyFont ();
			ModLoadSave.LoadFontSettings ("Remedy Pane Sub Font", 14, ref fnt);
			mysa = ModMain.SetColorFont (fnt);
			mysa.Font = NSFont.FromFontName (fnt.Name, fnt.Size);
			mysa.ForegroundColor = NSColor.Blue;
			NSStringDrawing.DrawInRect (this.Cell.Title, new CoreGraphics.CGRect (new CoreGraphics.CGPoint (0f, 0f), this.Frame.Size), mysa);
		}
	}

	#region ----------MyRepertory Form --

	/// <summary>
	/// Source list of the repertory form; each click appends the clicked remedy to the selected
	/// list.
	/// </summary>
	public class MyRepRemSrcDelegate:NSTableViewDelegate
	{
		const string CellIdentifier = "TableCell";
		XRefTableViewDataSource DataSource;
		public MyRepRemSrcDelegate (XRefTableViewDataSource datasource)
		{
			this.DataSource = datasource;
		}
		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			tableView.RowHeight = ModDeclare.nFontSize [1] * 1.35f;
			// This pattern allows you reuse existing views when they are no-longer in use.
			// If the returned view is null, you instance up a new view
			// If a non-null view is returned, you modify it enough to reflect the new data
			var view = (NSTextField)tableView.MakeView (CellIdentifier, this);
			if (view == null) {

				// Setup view properties
				view = new NSTextField () { Identifier = CellIdentifier, BackgroundColor = NSColor.Clear, Bordered = false, Selectable = false, Editable = false };
			}
			// Unlike the remedy info list, the font is reapplied on every call, so reused cells
			// follow font size changes.
			view.Font = NSFont.FromFontName (view.Font.FontName, ModDeclare.nFontSize [1]);
			tableColumn.HeaderCell.Font = NSFont.FromFontName (view.Font.FontName, ModDeclare.nFontSize [1]);

			// Setup contents
			if (row < DataSource.XRL.Count) {
				var item = DataSource.XRL [(int)row];

				switch (tableColumn.Title) {
				case "Remedy":
				case "Arznei":
					view.StringValue = item.SName;
					break;
				case "Number":
					view.StringValue = item.NCount.ToString();
					break;
				// Any column other than the remedy and number columns shows the order reference.
				default:
					view.StringValue = item.LOrdRef.ToString();
					break;
				} // end switch
			} //end if
			return view;
		}
		public override void SelectionDidChange (NSNotification notification)
		{
			var tableView = (NSTableView)notification.Object;
			frmMyRepertory frmRep = (frmMyRepertory)tableView.Window;
			//if no remedy is selected: return
			if (tableView.SelectedRow < 0)
				return;
			// The same remedy can be added more than once; nothing checks for duplicates.
			XRefList item = DataSource.XRL [(int)tableView.SelectedRow];
			// The data source is detached before the list changes and attached again afterwards,
			// so the table reloads from the sorted list.
			frmRep.lstSelRemedy.DataSource = null;
			//add selected remedy to list of selected remedies
			frmRep.dsSelRemedy.XRL.Add (item);
            // sort remedy list
            frmRep.dsSelRemedy.XRL.Sort(new XRLSorter());
			//update list of selected remedies
			frmRep.lstSelRemedy.DataSource = frmRep.dsSelRemedy;
			// A new delegate is created each time, bound to the same selected-remedy source.
			frmRep.lstSelRemedy.Delegate = new MyRepRemSelDelegate (frmRep.dsSelRemedy);
		}
		public override bool ShouldReorder (NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}
	/// <summary>
	/// Delegate for the selected remedies; choosing one loads its grade into the stepper and the
	/// text field.
	/// </summary>
	public class MyRepRemSelDelegate:NSTableViewDelegate
	{
		const string CellIdentifier = "TableCell";
		XRefTableViewDataSource DataSource;
		public MyRepRemSelDelegate (XRefTableViewDataSource datasource)
		{
			this.DataSource = datasource;
		}
		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			tableView.RowHeight = ModDeclare.nFontSize [1] * 1.35f;
			// This pattern allows you reuse existing views when they are no-longer in use.
			// If the returned view is null, you instance up a new view
			// If a non-null view is returned, you modify it enough to reflect the new data
			var view = (NSTextField)tableView.MakeView (CellIdentifier, this);
			if (view == null) {

				// Setup view properties
				view = new NSTextField () { Identifier = CellIdentifier, BackgroundColor = NSColor.Clear, Bordered = false, Selectable = false, Editable = false };
			}
			view.Font = NSFont.FromFontName (view.Font.FontName, ModDeclare.nFontSize [1]);
			tableColumn.HeaderCell.Font = NSFont.FromFontName (view.Font.FontName, ModDeclare.nFontSize [1]);

			// Setup contents
			if (row < DataSource.XRL.Count) {
				var item = DataSource.XRL [(int)row];

				// Titles are compared in lower case, so any capitalisation of the English or
				// German names matches.
				switch (tableColumn.Title.ToLower()) {
				case "remedy":
				case "selected remedy":
				case "arznei":
					view.StringValue = item.SName;
					break;
				case "number":
				case "grade":
				case "grad":
					view.StringValue = item.NCount.ToString();
					break;
				default:
					view.StringValue = item.LOrdRef.ToString();
					break;
				} // end switch
			} //end if
			return view;
		}
		public override void SelectionDidChange (NSNotification notification)
		{

			var tableView = (NSTableView)notification.Object;
			frmMyRepertory frmRep = (frmMyRepertory)tableView.Window;
			//if no remedy is selected: return
			if (tableView.SelectedRow < 0)
				return;
			XRefList item = DataSource.XRL [(int)tableView.SelectedRow];

			((NSControl)frmRep.stGrade).IntValue = item.NCount;
			((NSControl)frmRep.tfGrade).IntValue = item.NCount;
			((NSControl)frmRep.stGrade).Enabled = true;
			((NSControl)frmRep.tfGrade).Enabled = true;
		}
		public override bool ShouldReorder (NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}

    #endregion

    #region ---------- General classes --------

    /// <summary>
    /// Orders remedies by short name, ignoring case, using the current culture's rules.
    /// </summary>
    class XRLSorter : System.Collections.Generic.IComparer<XRefList>
    {
        internal int Compare(XRefList x, XRefList y)
        {
            string s1 = x.SName;
            string s2 = y.SName;
            return String.Compare(s1, s2, StringComparison.CurrentCultureIgnoreCase);
        }

        #region IComparer<XRefList> Members

        /// <summary>
        /// The explicit interface member forwards to the internal method so that List.Sort can use
        /// it.
        /// </summary>
        int System.Collections.Generic.IComparer<XRefList>.Compare(XRefList x, XRefList y)
        {
            return Compare(x, y);
        }

        #endregion
    }

    #endregion
}
