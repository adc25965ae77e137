/*
 * Provides cells and selection handling for outline views of BookChap themes on the search form.
 * GetView reuses or builds a borderless, non-editable text field, tags it with its row and shows
 * the item's Name whatever the column. On a selection change, the outline view's Tag picks the
 * direction. Tag 0 appends the selected item itself to dsSelThemes, and any other Tag removes it.
 * tvSelThemes is then detached, reattached and given a fresh ThemeConnDelegate over the same list.
 * The outline view's Window must be a FrmSearch, or the casts throw.
 */
using System;
using System.Collections.Generic;
using Foundation;
using CoreGraphics;
using AppKit; 

namespace GalroVex
{
	public class ThemeConnDelegate : NSOutlineViewDelegate
	{
		private const string CellIdentifier = "BookChapCell";
		private BookChapOutlineDataSource DataSource; 

		public ThemeConnDelegate(BookChapOutlineDataSource datasource)
		{
			this.DataSource = datasource; 
		}
		public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			var outlineItem = item as BookChap;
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
			// The row is kept in Tag so the EditingEnded handler can fetch the matching item with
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
			// The English and German titles are listed separately, but every branch assigns Name.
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

		/// <summary>
		/// Returning true lets any row be selected, so every click reaches SelectionDidChange.
		/// </summary>
		public override bool ShouldSelectItem(NSOutlineView outlineView, NSObject item)
		{
			return true;
		}
		public override void SelectionDidChange(NSNotification notification)
		{
			// The managed wrapper of the outline view is shared with the form and stays alive
			// after the handler ends.
			var outlineView = (NSOutlineView)notification.Object;
			{
				var index = (int)outlineView.SelectedRow;
				// A negative index means no row is selected, and ItemAtRow would have nothing to
				// return.
				if (index < 0)
					return;
				// Adding places the same object in the list, so a repeated selection adds it
				// again. Remove deletes only the first equal entry and does nothing when none is
				// found.
				if (outlineView.Tag == 0)
				{
					((FrmSearch)outlineView.Window).tvSelThemes.DataSource = null;
					((FrmSearch)outlineView.Window).dsSelThemes.BookChaps.Add((BookChap)outlineView.ItemAtRow(index));
					((FrmSearch)outlineView.Window).tvSelThemes.DataSource = ((FrmSearch)outlineView.Window).dsSelThemes;
					((FrmSearch)outlineView.Window).tvSelThemes.Delegate = new ThemeConnDelegate(((FrmSearch)outlineView.Window).dsSelThemes);
				}
				else
				{
					((FrmSearch)outlineView.Window).dsSelThemes.BookChaps.Remove((BookChap)outlineView.ItemAtRow(index));
					((FrmSearch)outlineView.Window).tvSelThemes.DataSource = null;
					((FrmSearch)outlineView.Window).tvSelThemes.DataSource = ((FrmSearch)outlineView.Window).dsSelThemes;
					((FrmSearch)outlineView.Window).tvSelThemes.Delegate = new ThemeConnDelegate(((FrmSearch)outlineView.Window).dsSelThemes);
				}
			}
		}

		/// <summary>
		/// Returning true lets the user drag any column to a new position.
		/// </summary>
		public override bool ShouldReorder(NSOutlineView outlineView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}
}
