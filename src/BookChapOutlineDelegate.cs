/*
 * Drives the main book/chapter outline view: it draws rows, loads chapters on demand, reacts to
 * selection and does type-to-select. The constructor loads the explorer font and falls back to
 * default font values if loading throws. GetView builds or reuses text fields coloured by the
 * chosen theme. ShouldExpandItem replaces a single placeholder chapter with chapters read from the
 * book's .nma file. SelectionDidChange uses a static flag to guard against re-entry. It expands a
 * selected book and selects that book's first chapter, then saves the tab's scroll position, calls
 * LoadOVData and shows or hides panels according to the active tab index.
 */
using System;
using System.IO;
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;
using System.Drawing;
using Nevron.Nov.Chart;


using Nevron.Nov.DataFormats.Rtf;
using Nevron.Nov.Drawing;
using Nevron.Nov.Layout;
using Nevron.Nov.Presentation;
using Nevron.Nov.Windows.Presentation;
using Nevron.Nov.Graphics.Effects;
using Nevron.Nov.Text;

namespace GalroVex
{
	public class BookChapOutlineDelegate : NSOutlineViewDelegate
	{
		private const string CellIdentifier = "BookChapCell";
		private ModDeclare.MyFont fntExplorer;
		private static bool Selecting; //static so we know which instance is selecting
		private BookChapOutlineDataSource DataSource;

		public BookChapOutlineDelegate(BookChapOutlineDataSource datasource)
		{
			DataSource = datasource;
			try {
				ModLoadSave.LoadFontSettings ("Explorer Font", (nfloat)ModDeclare.nFontSize [0], ref fntExplorer);
			} catch {
				// The default values are written only when the name differs from the default font
				// name. Otherwise whatever LoadFontSettings left in the struct stays.
				if (fntExplorer.Name != ModDeclare.sDefaultFont) {
					fntExplorer.Name = ModDeclare.sDefaultFont;
					fntExplorer.Size = ModDeclare.nFontSize[0];
					fntExplorer.Bold = false;
					fntExplorer.Colour = NSColor.Black;
					fntExplorer.Italic = false;
					fntExplorer.Underline = false;
				}
			}
		}

		public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) {
			
			// This pattern allows you reuse existing views when they are no-longer in use.
			// If the returned view is null, you instance up a new view
			// If a non-null view is returned, you modify it enough to reflect the new data
			BookChap bc = item as BookChap;
			NSTextField view = (NSTextField)outlineView.MakeView(tableColumn.Title, this);
			if (view == null) {
			
				view = new NSTextField();
				view.Identifier = tableColumn.Title;
				view.BackgroundColor = NSColor.Clear;
				view.Bordered = false;
				view.Selectable = false;
				view.Editable = false;
			}
			view.Font = NSFont.FromFontName (fntExplorer.Name, (nfloat)fntExplorer.Size);
			// With a theme chosen, the text uses the theme's second colour. Otherwise it uses the
			// tree foreground colour.
			if (ModDeclare.CTChosenColourTheme != null) {
				view.TextColor = ModDeclare.CTChosenColourTheme.Colors[1];
			} else {
				view.TextColor = ModDeclare.cTreeForeCol;
			}
			// Stores the row so that the EditingEnded handler can find this item again with
			// ItemAtRow.
			view.Tag = outlineView.RowForItem(item);
			view.EditingEnded+= delegate(object sender, EventArgs e) {
				BookChap bk = outlineView.ItemAtRow(view.Tag) as BookChap; 
				string sImag = view.Identifier;
				if (sImag == "Book" || sImag == "Buch") {
					bk.Name = view.StringValue;
				} else {
					bk.Name = view.StringValue;
				}
			};
		
		
			switch (tableColumn.Title)
			{
			case "Book":
			case "Buch":
					view.StringValue = bc.Name;
				break;
			case "Chapter":
			case "Kapitel":
				view.StringValue = bc.Name;
				break;
			default:
				view.StringValue = bc.Name;
				break;
			}
		
			view.SizeToFit();
			return view;
		}


		public override nfloat GetRowHeight(NSOutlineView outlineView, NSObject item)
		{
			// Row height is 2.5 times the font's cap height. For example, a cap height of 8 points
			// gives 20-point rows.
			return NSFont.FromFontName (fntExplorer.Name, (nfloat)fntExplorer.Size).CapHeight * 2.5f;
		}

		public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item){
			//if is a book with not loaded chaps, load the chaps
			BookChap b = (BookChap)item;
			// A book with exactly one chapter entry, loaded metadata and a book name other than
			// the localized "My Notes" counts as not yet loaded, but only on tab 2 or 6. The
			// placeholder is cleared first, and then chapters are read from sLibPath + "Books" +
			// separator + MMFP + ".nma". Expansion is always allowed.
			if (b.Chapters.Count == 1 && b.MD != null && b.MD.SBook != ModLocal.GetLocalString ("My Notes") && ModDeclare.nTabCtlIndex == 2) {  //Books
				b.Chapters.Clear ();  //remove pseudo chapter to prevent a +ve for no expandable items
				ModMain.ReadChapters (ModDeclare.sLibPath+"Books" + Path.DirectorySeparatorChar + b.MD.MMFP + ".nma", b, false);
			} else  if (b.Chapters.Count == 1 && b.MD != null && b.MD.SBook != ModLocal.GetLocalString ("My Notes") && ModDeclare.nTabCtlIndex == 6) { //Search
				b.Chapters.Clear ();
				ModMain.ReadChapters (ModDeclare.sLibPath+"Books" + Path.DirectorySeparatorChar + b.MD.MMFP + ".nma", b, false);
			}
			return true;
		}
	

		public override bool ShouldSelectItem(NSOutlineView outlineView, NSObject item)
		{
			return true;
		}


		public override void SelectionDidChange (NSNotification notification)
		{
			//return if SelectionDidChange called recursively
			if (Selecting) return;
			// Set before the code below calls DeselectRow and SelectRow, so the notifications
			// those calls raise return at once.
			Selecting = true;
			 
			NSOutlineView ov = (NSOutlineView)notification.Object;
			MainWindow mwc = ModDeclare.mainWindowController.Window;
			try {
				// SelectedRow is -1 when nothing is selected.
				if (ov.SelectedRow > -1) {
					nint selRow = ov.SelectedRow;
					BookChap b = (BookChap)ov.ItemAtRow (selRow);
					// Auto-expansion happens only when the outline's Tag is 0, the item has
					// chapters and its SParent does not contain "My Notes".
					if (ov.Tag == 0 && b.Chapters.Count > 0 && !b.SParent.Contains ("My Notes")) {
						ov.ExpandItem ((NSObject)b);  //BookChap auto expands in the box to its left;
						//select first chapter
						if (b.Chapters.Count > 0) {
							ov.DeselectRow (selRow);  //deselect to ensure scrolling to the right line to highlight
							ov.SelectRow (ov.RowForItem (b.Chapters [0]), true);
							// Scrolls to the last row and then back to the book, so the view has
							// to scroll up to reach the book row.
							ov.ScrollRowToVisible (ov.RowCount - 1);
							ov.ScrollRowToVisible (ov.RowForItem (b));
						}
					}
				}
			} catch (Exception ex) {
				string s = ex.Message;
			}

			// Tabs below index 5 save slider sl1's value as the scroll position. Higher tabs
			// always store 0.
			if (ModDeclare.nTabCtlIndex < 5) {
				if (ModDeclare.bShowHier) {
					ModDeclare.VscrValue [ModDeclare.nTabCtlIndex].ScrollPosn = mwc.sl1.IntValue;
				} else {
					ModDeclare.VscrValue [ModDeclare.nTabCtlIndex].ScrollPosn = mwc.sl1.IntValue;
				}
			} else {//chrt, ftav, search, not scroll able
				if (ModDeclare.bShowHier) {
					ModDeclare.VscrValue [ModDeclare.nTabCtlIndex].ScrollPosn = 0;
				} else {						ModDeclare.VscrValue [ModDeclare.nTabCtlIndex].ScrollPosn = 0;
				}
			}
			// The flag is cleared before LoadOVData and panel switching, so only the
			// expand-and-select step above is guarded.
			Selecting = false;


			mwc.LoadOVData (ov);  //loads view open chap; 

			// Tabs without a case here leave the panels unchanged.
			switch (ModDeclare.nTabCtlIndex) {
				case 1:  //hot today
					// On tab 1, loaded chapter 1701 shows pnlQRep and hides rdv and sl1. Any other
					// chapter reverses this.
					if (ModDeclare.nLoadedChapter == 1701) {
						mwc.pnlQRep.Hidden = false;
						mwc.rdv.Hidden = true;
						mwc.sl1.Hidden = true;
					} else {
						mwc.pnlQRep.Hidden = true;
						mwc.rdv.Hidden = false;
						mwc.sl1.Hidden = false;
					}
					break;
				case 5:  //ftav
				mwc.pnlQRep.Hidden = true;
				mwc.rdv.Hidden = false;
				mwc.sl1.Hidden = false;
				break;
				case 6:  //search
				mwc.pnlQRep.Hidden = true;
				mwc.rxdv.Hidden = true;
				mwc.nhMM.Hidden = false;
				break;
			}
		}


		public override NSObject GetNextTypeSelectMatch (NSOutlineView outlineView, 
			NSObject startItem, NSObject endItem, string searchString)
			
		{
			// Scans only the top-level BookChaps in order and ignores startItem and endItem. It
			// returns the first name that starts with the typed text, ignoring case, or null. For
			// example, "ge" matches "Genesis".
			foreach (BookChap bk  in DataSource.BookChaps) {
				if (bk.Name.ToLower().StartsWith(searchString.ToLower(), StringComparison.CurrentCultureIgnoreCase))
					return bk;
			}
			return null;
		}


		/// <summary>
		/// Lets the user drag columns into a new order.
		/// </summary>
		public override bool ShouldReorder(NSOutlineView outlineView, nint columnIndex, nint newColumnIndex){
			return true;
		}




	}
}
