/*
 * A table view delegate that fills one text cell per row from the SName of the matching XRefList
 * in the data source given to the constructor. Cells are reused under a single identifier; when
 * none is available, a borderless, read-only field is created. Each cell is cleared before it is
 * filled, and columns may be reordered.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
	public class FileListDelegate : NSTableViewDelegate
	{
		private const string CellIdentifier = "TableCell";
		private AuthorDataSource DataSource;

		public FileListDelegate(AuthorDataSource datasource)
		{
			DataSource = datasource;
		}

		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			NSTextField v = (NSTextField)tableView.MakeView(CellIdentifier, this);

			if (v == null)
			{
				v = new NSTextField();
				v.Identifier = CellIdentifier;
				v.BackgroundColor = NSColor.Clear;
				v.Bordered = false;
				v.Selectable = false;
				v.Editable = false;
			}
			v.StringValue = "";
			// Rows past the list end get a blank cell and no lookup, which avoids an
			// index error.
			if (row < DataSource.XRL.Count)
			{
				XRefList m = DataSource.XRL[(int)row];
				switch (tableColumn.Title)
				{
					// Only columns titled Image or Device show the name; cells in other columns
					// stay blank.
					case "Image":
					case "Device":
						v.StringValue = m.SName;
						break;
				}
			}

			return v;
		}

		public override bool ShouldReorder(NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}
}
