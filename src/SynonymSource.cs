/*
 * Shows a plain list of strings in a table view: SynonymSource holds the list and reports its
 * length as the row count, and SynonymDelegate builds or reuses a text cell for each row and shows
 * that row's string. A selection change asks the XrefSheet window that hosts the table to reload
 * its synonyms. Synonym pairs a word with a list and orders instances by that word.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using ObjCRuntime;

public class SynonymDelegate : NSTableViewDelegate
{
	private const string CellIdentifier = "TableCell";
	private SynonymSource DataSource;

	public SynonymDelegate(SynonymSource datasource)
	{
		this.DataSource = datasource;
	}

    public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
    {
        // This pattern allows you reuse existing views when they are no-longer in use.
        // If the returned view is null, you instance up a new view
        // If a non-null view is returned, you modify it enough to reflect the new data
        NSTextField view = (NSTextField)tableView.MakeView(CellIdentifier, this);
        // A new cell is tagged with CellIdentifier so later MakeView calls can return it, and it
        // is transparent, borderless and read-only.
        if (view == null)
        {
            view = new NSTextField();
            view.Identifier = CellIdentifier;
            view.BackgroundColor = NSColor.Clear;
            view.Bordered = false;
            view.Selectable = false;
            view.Editable = false;
        }

		// A row at or past Wd.Count gets the view back without new text, so a reused cell keeps
		// the string it showed before.
		if (row < DataSource.Wd.Count)
		{
			var item = DataSource.Wd[(int)row];

			// Every column title, listed or not, shows the same row string.
			switch (tableColumn.Title)
			{
				case "Name":
				case "Synonyms":
				case "Synonyme":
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
		// The table's window is cast to XrefSheet, so a table hosted in any other window throws
		// InvalidCastException here.
		var outlineView = (NSTableView)notification.Object;

		GalroVex.XrefSheet Form = ((GalroVex.XrefSheet)outlineView.Window);

		Form.ReloadSynonyms();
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
public class SynonymSource : NSTableViewDataSource
{
	internal List<string> Wd = new List<string>();

	/// <summary>
	/// Only the key Name sorts, and any other key leaves Wd as it is. The comparison is ordinal and
	/// ignores case: 'Banana','apple' ascending becomes 'apple','Banana', and descending negates
	/// the result. List.Sort is not stable, so strings that are equal when case is ignored may
	/// swap.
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
    /// The row count comes straight from Wd, so the table needs a reload after Wd changes.
    /// </summary>
    public override nint GetRowCount(NSTableView tableView)
    {
		return Wd.Count;
    }

}
public class Synonym : IComparable
{
	private string _sWord;
	private List<string> _lSyn;

	public string sWord
	{
		get { return _sWord; }
		set { _sWord = value; }
	}

	public List<string> lSyn
	{
		get { return _lSyn; }
		set { _lSyn = new List<string>(); }
	}

	/// <summary>
	/// Orders by sWord with culture-sensitive string.CompareTo. obj must be a non-null Synonym and
	/// sWord must be non-null, or the cast or the comparison throws.
	/// </summary>
	public int CompareTo(object obj)
	{
		Synonym b = (Synonym)obj;

		if (sWord == b.sWord)
		{
			return sWord.CompareTo(b.sWord);
		}
		else
		{
			return sWord.CompareTo(b.sWord);
		}
	}
	/// <summary>
	/// Gives the same ordering as CompareTo, with a signature that fits a Comparison&lt;Synonym&gt;
	/// for List.Sort.
	/// </summary>
	internal int Compare(Synonym x, Synonym y)
    {
        Synonym xx = x;
		Synonym yy = y;

		return xx.sWord.CompareTo(yy.sWord);
    }
}
