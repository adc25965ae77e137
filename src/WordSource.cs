/*
 * Shows a list of strings in a table view: WordSource holds the strings and reports their count as
 * rows, and WordDelegate creates or reuses a read-only text cell per row and shows that row's
 * string in every column. Sorting by Name ignores case, and a selection change triggers nothing
 * further.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using ObjCRuntime;

public class WordDelegate : NSTableViewDelegate
{
	private const string CellIdentifier = "TableCell";
	private WordSource DataSource;

	public WordDelegate(WordSource datasource)
	{
		this.DataSource = datasource;
	}

    public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
    {
        // This pattern allows you reuse existing views when they are no-longer in use.
        // If the returned view is null, you instance up a new view
        // If a non-null view is returned, you modify it enough to reflect the new data
        NSTextField view = (NSTextField)tableView.MakeView(CellIdentifier, this);
        // A fresh cell gets CellIdentifier so MakeView can return it later in place of a new
        // allocation.
        if (view == null)
        {
            view = new NSTextField();
            view.Identifier = CellIdentifier;
            view.BackgroundColor = NSColor.Clear;
            view.Bordered = false;
            view.Selectable = false;
            view.Editable = false;
        }

		// Rows at or past Wd.Count get the view back untouched, keeping any text from an earlier
		// use.
		if (row < DataSource.Wd.Count)
		{
			var item = DataSource.Wd[(int)row];

			// Name, Suggestion and any other column show the same string.
			switch (tableColumn.Title)
			{
				case "Name":
				case "Suggestion":
					view.StringValue = item;
					break;
				default:
					view.StringValue = item;
					break;
			}
		}
        return view;
    }

    public override void SelectionDidChange(NSNotification notification)
    {
		var outlineView = (NSTableView)notification.Object;
    }

	public override void PerformSelector(Selector selector, NSThread onThread, NSObject withObject, bool waitUntilDone)
	{
		base.PerformSelector(selector, onThread, withObject, waitUntilDone);
	}

    /// <summary>
    /// Lets any column be dragged to any position.
    /// </summary>
    public override bool ShouldReorder(NSTableView tableView, nint columnIndex, nint newColumnIndex)
    {
		return true;
    }
}
public class WordSource : NSTableViewDataSource
{
	internal List<string> Wd = new List<string>();

	/// <summary>
	/// Only the key Name sorts, ordinal and case-insensitive, ascending or negated for descending,
	/// so 'b','A' ascending gives 'A','b'. Any other key leaves Wd unchanged.
	/// </summary>
	public void Sort(string key, bool ascending)
	{
		if (key == "Name")
		{
			if (ascending)
			{
				Wd.Sort((x, y) => String.Compare(x, y, StringComparison.OrdinalIgnoreCase));
			}
			else
			{
				Wd.Sort((x, y) => -1 * String.Compare(x, y, StringComparison.OrdinalIgnoreCase));
			}
		}
	}

    /// <summary>
    /// Rows come straight from Wd's count, so the table needs a reload after Wd changes.
    /// </summary>
    public override nint GetRowCount(NSTableView tableView)
    {
		return Wd.Count;
    }

}
