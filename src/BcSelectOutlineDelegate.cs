/*
 * Shows each BookChap item as a read-only, borderless, transparent text field drawn in the
 * explorer font, which the constructor loads once. GetView reuses a field registered under the
 * column title, or builds one, then sets its font, stores the item's row in Tag and fills it with
 * the item's Name whatever the column. Row height follows the font's x-height. Expansion,
 * selection and column reordering are all allowed, and selection changes are ignored.
 */
using System;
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
	public class BcSelectOutlineDelegate : NSOutlineViewDelegate
	{
		private const string CellIdentifier = "BookChapCell";
		private ModDeclare.MyFont fntExplorer;
		private BookChapOutlineDataSource DataSource;

		public BcSelectOutlineDelegate(BookChapOutlineDataSource datasource)
		{
			DataSource = datasource;
			// The font is read once here. GetView and GetRowHeight each build an NSFont from this
			// struct on every call.
			ModLoadSave.LoadFontSettings ("Explorer Font",  (nfloat)ModDeclare.nFontSize [0], ref fntExplorer);
		}

		public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) {
			
			BookChap bc = item as BookChap;
			// MakeView returns a recycled view registered under the given identifier, or null. The
			// column title is used as that identifier, so fields are reused only within the same
			// column.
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
			// The row index kept in Tag lets the editing handler find the item again through
			// ItemAtRow once editing ends.
			view.Tag = outlineView.RowForItem(item);
			// Copies the edited text back into the item's Name.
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
		
			// Resizes the field to fit the text that was just assigned.
			view.SizeToFit();
			return view;
		}

	
		public override nfloat GetRowHeight(NSOutlineView outlineView, NSObject item)
		{
			// Row height is three times the font's x-height. For example, an x-height of 6 points
			// gives 18-point rows.
			return NSFont.FromFontName (fntExplorer.Name, (nfloat)fntExplorer.Size).XHeight * 3;
		}

		public override bool ShouldExpandItem(NSOutlineView outlineView, NSObject item)
		{
			return true;
		}



		public override bool ShouldSelectItem(NSOutlineView outlineView, NSObject item)
		{
			return true;
		}


		public override void SelectionDidChange (NSNotification notification)
		{
		}


		/// <summary>
		/// Lets the user drag columns into a new order.
		/// </summary>
		public override bool ShouldReorder(NSOutlineView outlineView, nint columnIndex, nint newColumnIndex){
			return true;
		}




	}
}
