/*
 * Lets the user choose authors to exclude, using two tables built in AwakeFromNib. The left table
 * lists every row of the author query, and the right table lists the authors whose numbers are in
 * ModDeclare.asAuthEx. Exclude appends the selected left entry to the right list, and Include
 * removes the selected right row. On close, AuthWindowDelegate ends the modal session and looks up
 * each excluded name in the table. It then rebuilds asAuthEx and rewrites AuthorExcl.dta.
 * AuthorDelegate fills the cells of both tables from their AuthorDataSource lists.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using System.Data;
using Mono.Data.Sqlite;
using System.IO;
using GalroVex;

namespace GalroVex
{
	[Register("frmAuthor")]
	public class frmAuthor : NSWindow
	{
		internal NSScrollView svAu1;
		internal NSScrollView svAu2;
		private NSTableView tvAuth1;
		private NSTableView tvAuth2;
		internal AuthorDataSource dsAu;
		internal AuthorDataSource dsAuEx;

		// Called when created from unmanaged code
		public frmAuthor (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public frmAuthor (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			Delegate = (AuthWindowDelegate)(new AuthWindowDelegate ());

			// Each table is (W - 40) / 2 - 20 wide. For a 600-point window that is 260, which puts
			// the left table at x 10, the right one at x 340, and both buttons at x 275 between
			// them.
			CGRect r = new CGRect (10, 10, (Frame.Width - 40) / 2-20, Frame.Height - 50);
			svAu1 = new NSScrollView (r) { AutoresizingMask = NSViewResizingMask.WidthSizable|NSViewResizingMask.HeightSizable, HasVerticalScroller = true,Hidden = false};
			tvAuth1 = new NSTableView (r);
			NSTableColumn c = new NSTableColumn ("1") {SortDescriptorPrototype =(new NSSortDescriptor ("Number", true)), Title = "Number", Width = 80 };
			tvAuth1.AddColumn (c);
			c = new NSTableColumn ("2") {SortDescriptorPrototype =(new NSSortDescriptor ("Author", true)), Title = "Author"};
			tvAuth1.AddColumn (c);
			tvAuth1.SortDescriptors = new NSSortDescriptor [] {(new NSSortDescriptor ("Author", true)), new NSSortDescriptor ("Number", true)};
			svAu1.DocumentView = tvAuth1;
			// The Author column takes the table width less 85, leaving room for the 80-point
			// Number column.
			c.Width = tvAuth1.Frame.Width - 85;
			ContentView.AddSubview (svAu1);

			r = new CGRect (60 + (Frame.Width - 40) / 2, 10, (Frame.Width - 40) / 2 - 20, Frame.Height - 50);
			svAu2 = new NSScrollView (r) { AutoresizingMask = NSViewResizingMask.WidthSizable|NSViewResizingMask.HeightSizable, HasVerticalScroller = true,Hidden = false};
			tvAuth2 = new NSTableView (r);
			c = new NSTableColumn ("1") {SortDescriptorPrototype =(new NSSortDescriptor ("Number", true)), Title = "Number", Width = 80 };
			tvAuth2.AddColumn (c);
			c = new NSTableColumn ("2") {SortDescriptorPrototype =(new NSSortDescriptor ("Author", true)), Title = "Author"};
			tvAuth2.AddColumn (c);
			tvAuth2.SortDescriptors = new NSSortDescriptor [] {(new NSSortDescriptor ("Author", true)), new NSSortDescriptor ("Number", true)};
			svAu2.DocumentView = tvAuth2;
			c.Width = tvAuth2.Frame.Width - 85;
			ContentView.AddSubview (svAu2);

			r = new CGRect ((Frame.Width - 20) / 2 - 15, 200, 30, 24);
			NSButton bExc = new NSButton (r) { BezelStyle = NSBezelStyle.RecessedDisclosure, Title = ModLocal.GetLocalString ("Exclude")};
			bExc.Activated += (BExc_Activated);
			ContentView.AddSubview (bExc);
			r = new CGRect ((Frame.Width - 20) / 2 - 15, 170, 30, 24);
			NSButton bInc = new NSButton (r) { BezelStyle = NSBezelStyle.RecessedDisclosure, Title = ModLocal.GetLocalString ("Include") };
			bInc.Activated += (BInc_Activated);
			ContentView.AddSubview (bInc);

			ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand ("select [Author Number], [Author Name] from [Authors & Books] order by [Author Name]", ModDeclare.SQLiteConnection1);
			var MyData = new DataTable ();
			ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter (ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill (MyData);
			var ds = new DataView (MyData);
			tvAuth1.DataSource = null;
			tvAuth1.Delegate = null;
			dsAu = new AuthorDataSource ();
			XRefList X;
			int i, j;
			// With no rows, the left table keeps a null data source and delegate. Otherwise, each
			// row becomes one entry holding the name, with the author number in NIndex.
			if (ds.Count > 0) {
				for (i = 0; i < ds.Count; i++) {
					X = new XRefList ();
					X.SName = ds [i] ["Author Name"].ToString ();
					X.NCount = 1;
					X.LOrdRef = 0;
					X.NIndex = Convert.ToInt32 (ds [i] ["Author Number"]);
					dsAu.XRL.Add (X);
				}
				dsAu.Sort ("Author", true);
				tvAuth1.DataSource = dsAu;
				tvAuth1.Delegate = new AuthorDelegate (dsAu);
				tvAuth1.SetNeedsDisplayInRect (tvAuth1.Frame);
			}
			// DataView.Find searches on the sort key, so sorting by number allows each stored
			// number to be looked up. Find returns -1 for a number missing from the table, and
			// that number is skipped.
			ds.Sort = "Author Number";
			tvAuth2.DataSource = null;
			tvAuth2.Delegate = null;
			dsAuEx = new AuthorDataSource ();
			foreach (int n in ModDeclare.asAuthEx) {
				j = ds.Find (n);
				if (j > -1) {
					X = new XRefList ();
					X.SName = ds [j] ["Author Name"].ToString ();
					X.NCount = 1;
					X.LOrdRef = 0;
					X.NIndex = Convert.ToInt32 (ds [j] ["Author Number"]);
					dsAuEx.XRL.Add (X);
				}
			}
			// The right table is attached even when its list is empty.
			dsAuEx.Sort ("Author", true);
			tvAuth2.DataSource = dsAuEx;
			tvAuth2.Delegate = new AuthorDelegate (dsAuEx);
			tvAuth2.SetNeedsDisplayInRect (tvAuth2.Frame);

			ModMain.SetLocalText (this);
		}

		/// <summary>
		/// The selected row number is used directly as the index into dsAuEx.XRL. With no
		/// selection, SelectedRow is -1 and nothing happens.
		/// </summary>
		void BInc_Activated (object sender, EventArgs e)
		{
			if (tvAuth2.SelectedRow > -1) {
				dsAuEx.XRL.RemoveAt ((int)tvAuth2.SelectedRow);
				tvAuth2.ReloadData ();
				tvAuth2.SetNeedsDisplayInRect (tvAuth2.Frame);
			}
		}

		/// <summary>
		/// The left list is left unchanged, and the appended entry is not re-sorted into the right
		/// list.
		/// </summary>
		void BExc_Activated (object sender, EventArgs e)
		{
			if (tvAuth1.SelectedRow > -1) {
				XRefList P = dsAu.XRL [(int)tvAuth1.SelectedRow];
				dsAuEx.XRL.Add (P);
				tvAuth2.ReloadData ();
				tvAuth2.SetNeedsDisplayInRect (tvAuth2.Frame);
			}
		}
	}

	class AuthWindowDelegate : NSWindowDelegate
	{
		public override void WillClose (NSNotification notification)
		{
			// Ends the modal session for this window before the exclusion list is saved.
			NSApplication.SharedApplication.StopModal ();
			frmAuthor f = (frmAuthor)notification.Object;
			DataTable MyData = null;
			DataView ds = null;
			try {
				ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand ("SELECT [Author Number], [Author Name] From [Authors & Books];", ModDeclare.SQLiteConnection1);
				MyData = new DataTable ();
				ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter (ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill (MyData);
				ds = new DataView (MyData);
				// Sorting by name lets Find match each excluded entry by SName. A name missing
				// from the table is left out of both asAuthEx and the file.
				ds.Sort = "Author Name";
				ModDeclare.asAuthEx.Clear ();
				if (File.Exists (ModDeclare.sDocPath + "AuthorExcl.dta")) {
					File.Delete (ModDeclare.sDocPath + "AuthorExcl.dta");
				}
				int n;
				// FileMode.Create also truncates an existing file. BinaryWriter.Write(string)
				// stores each name length-prefixed in the fEncU encoding.
				using (BinaryWriter brAuthEx = new BinaryWriter (new FileStream (ModDeclare.sDocPath + "AuthorExcl.dta", FileMode.Create), ModDeclare.fEncU)) {
					foreach (XRefList X in f.dsAuEx.XRL) {
						n = ds.Find (X.SName);
						if (n > -1) {
							ModDeclare.asAuthEx.Add (Convert.ToInt32 (ds [n] ["Author Number"]));
							brAuthEx.Write (X.SName);
						}
					}
				}
				// The finally block still runs after this return and disposes the view, table,
				// adapter and command.
				return;
			} catch (Exception e) {
				// On failure, the message is shown, and asAuthEx holds only the authors added
				// before the error.
				ModMain.ShowMessage (e.Message, "LoadAuthorEx");
			} finally {
				if (ds != null) {
					ds.Dispose ();
				}
				if (MyData != null) {
					MyData.Dispose ();
				}
				if (ModDeclare.SQLiteDataAdapter1 != null) {
					ModDeclare.SQLiteDataAdapter1.Dispose ();
				}
				if (ModDeclare.SQLiteCommand1 != null) {
					ModDeclare.SQLiteCommand1.Dispose ();
				}
			}
		}
	}

	public class AuthorDelegate : NSTableViewDelegate
	{
		private const string CellIdentifier = "TableCell";

		private AuthorDataSource DataSource;

		public AuthorDelegate (AuthorDataSource datasource)
		{
			DataSource = datasource;
		}

		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			NSTextField view;

			// MakeView returns a reused text field with this identifier when one is available.
			// Only otherwise is a new borderless, read-only field created.
			view = (NSTextField)tableView.MakeView (CellIdentifier, this);
			if (view == null) {
				view = new NSTextField ();
				view.Identifier = CellIdentifier;
				view.BackgroundColor = NSColor.Clear;
				view.Bordered = false;
				view.Selectable = false;
				view.Editable = false;
			}
			XRefList D;
			// For a row beyond the list, the view is returned with its text unchanged.
			if (row < DataSource.XRL.Count) {
				D = DataSource.XRL [(int)row];
				// The column is matched on its displayed title in either of two languages. A
				// column with any other title gets no text.
				switch (tableColumn.Title) {
				case "Author":
				case "Book":
				case "Autor":
				case "Buch":
					view.StringValue = D.SName;
					break;
				case "Number":
					view.StringValue = D.NIndex.ToString ();
					break;
				}
			}
			return view;
		}

		public override void SelectionDidChange (Foundation.NSNotification notification)
		{
		}

		/// <summary>
		/// Returning true lets the user drag the columns into a new order.
		/// </summary>
		public override bool ShouldReorder (NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}
}
