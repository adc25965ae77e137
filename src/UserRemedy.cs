/*
 * Provides comparers for sorting and searching the user remedy and author arrays, a table delegate
 * and data source for the remedy lists of FrmUserRubric, and two sheet panels that add or edit a
 * user remedy or author. Each sheet checks the typed text against the Remedies or Authors & Books
 * table. It then either appends a new entry numbered from 9000 upward, or changes the entry found
 * by its number, and writes the array out. Finally it rereads the array and rebuilds the parent
 * window's list. The command, adapter and connection in ModDeclare and the arrays in ModUser are
 * shared state that every handler here overwrites or reads.
 */
using System;
using Foundation;
using AppKit;
using Mono.Data.Sqlite;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using ObjCRuntime;
using CoreGraphics;
using System.Security.Cryptography;
using GalroVex;
namespace GalroVex
	{
	/// <summary>
	/// Compares an array element's abbreviation (x) with a string key (y); a binary search with it
	/// is only valid on an array ordered by UserRemedySorter, which folds case the same way.
	/// </summary>
	class UserRemedyFinder : IComparer
		{
		public int Compare(object x, object y)
		{
			// The casts fix the argument order: passing the key as x throws InvalidCastException.
			var cr = String.Compare(((ModUser.UserRemedy)x).sAbb.ToLower(), ((string)y).ToLower(), StringComparison.CurrentCulture);
			return cr;
		}
		}

	class UserRemedySorter : IComparer
		{
		public int Compare(object x, object y)
		{
			return String.Compare(((ModUser.UserRemedy)x).sAbb.ToLower(), ((ModUser.UserRemedy)y).sAbb.ToLower(), StringComparison.CurrentCulture);
			// This method automatically returns an integer
		}
		}

	/// <summary>
	/// Compares by number; Convert.ToInt32 lets the key arrive as a boxed int, as in the edit path
	/// of UserRemedy.BOK_Activated, which sorts with UserRemedySorternum first.
	/// </summary>
	class UserRemedyFindernum : IComparer
		{
		public int Compare(object x, object y)
		{
			return ((ModUser.UserRemedy)x).nRemNo - Convert.ToInt32(y);
			// This method automatically returns an integer
		}
		}

	class UserRemedySorternum : IComparer
		{
		public int Compare(object x, object y)
		{
			// The sign of the difference gives the order, e.g. 9002 against 9005 gives -3, so 9002
			// sorts first.
			return ((ModUser.UserRemedy)x).nRemNo - ((ModUser.UserRemedy)y).nRemNo;
			// This method automatically returns an integer
		}
		}

	class AuthorFinder : IComparer
		{
		public int Compare(object x, object y)
		{
			var cr = String.Compare(((ModUser.UserAuthor)x).sName.ToLower(), y.ToString().ToLower(), StringComparison.CurrentCulture);
			return cr;
		}
		}

	class AuthorSorter : IComparer
		{
		public int Compare(object x, object y)
		{
			return String.Compare(((ModUser.UserAuthor)x).sName.ToLower(), ((ModUser.UserAuthor)y).sName.ToLower(), StringComparison.CurrentCulture);
			// This method automatically returns an integer
		}
		}

	/// <summary>
	/// Matches a Remedy's ICodeSrc against an integer key; pairs with AuthorRxSorter, which orders
	/// by the same field.
	/// </summary>
	class AuthorRxFinder : IComparer
		{
		public int Compare(object x, object y)
		{
			var cr = ((Remedy)x).ICodeSrc.CompareTo(Convert.ToInt32(y));
			return cr;
		}
		}

	class AuthorRxSorter : IComparer
		{
		public int Compare(object x, object y)
		{
			int Test1 = ((Remedy)x).ICodeSrc;
			int Test2 = ((Remedy)y).ICodeSrc;
			return Test1.CompareTo(Test2);
		}
		}

	class AuthorFindernum : IComparer
		{
		public int Compare(object x, object y)
		{
			// Used by the author edit path after the array is sorted with AuthorSorternum.
			return ((ModUser.UserAuthor)x).nAuthNo - Convert.ToInt32(y);
			// This method automatically returns an integer
		}
		}

	class AuthorSorternum : IComparer
		{
		public int Compare(object x, object y)
		{
		  int Test1 = ((ModUser.UserAuthor)x).nAuthNo;
			int Test2 = ((ModUser.UserAuthor)y).nAuthNo;
			return Test1.CompareTo(Test2);
			// This method automatically returns an integer
		}
		}

	/// <summary>
	/// Window delegate that routes closing of a user rubric window through its save prompt and ends
	/// the modal loop once it closes.
	/// </summary>
	class UDelegate : NSWindowDelegate
		{
		// The close button of a changed user rubric window asks to save first; the prompt closes it.
		public override bool WindowShouldClose(Foundation.NSObject sender)
			{
			// Returning false cancels this close; FrmUserRubricClosing then decides whether and
			// how the window goes away.
			if (sender is FrmUserRubric f && f.bChanged)
				{
				f.FrmUserRubricClosing(sender, EventArgs.Empty);
				return false;
				}
			return true;
			}

		public override void WillClose(Foundation.NSNotification notification)
			{

			// Ends the application's modal session so the code that ran this window modally can
			// continue.
			NSApplication.SharedApplication.StopModal();
			}
		}

	/// <summary>
	/// Supplies label cells for tables backed by a UserRemedyDataSource and keeps only one of the
	/// window's three lists selected, showing details of the selected entry in Panel1.
	/// </summary>
	public class UserRemedyDelegate : NSTableViewDelegate
		{
		private const string CellIdentifier = "TableCell";

		private UserRemedyDataSource DataSource;

		public UserRemedyDelegate(UserRemedyDataSource datasource)
			{ 
			DataSource = datasource;
			}
		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
			// MakeView returns a cached cell with this identifier or null; a new read-only,
			// borderless label gets the same identifier so later rows can reuse it.
			NSTextField View = (NSTextField)tableView.MakeView(CellIdentifier, this);
			if (View == null)
				{
				View = new NSTextField();
				View.Identifier = CellIdentifier;
				View.BackgroundColor = NSColor.Clear;
				View.Bordered = false;
				View.Selectable = false;
				View.Editable = false;

				}
				// Rows beyond the list keep the view as it came, so a reused cell may show old
				// text.
				if (row < this.DataSource.Rx.Count)
			{
				var Rx = DataSource.Rx[(int)row];

				if (tableColumn.Title == "Name")
				{
					View.StringValue = Rx.SRem;
				}
				else
				{
					View.StringValue = Rx.SRem;
				}
				try
				{
					// The ten-thousands digit of ICodeRem picks the colour: 32015 / 10000 = 3
					// gives fntCol[2] and upper-case text. A code below 10000 gives index -1,
					// which throws; the catch then sets black and the upper-casing is skipped.
					View.TextColor = ModDeclare.fntCol[(Rx.ICodeRem) / 10000 - 1];
					switch ((Rx.ICodeRem) / 10000)
					{
						case 3:
						case 4:
						case 5:
							View.StringValue = View.StringValue.ToUpper();
							break;
                        default: break;
					}
				}
				catch
				{
					View.TextColor = NSColor.Black;
				}
			}
			return View;
			}

		public override void SelectionDidChange(NSNotification notification)
			{
			var table = (NSTableView)notification.Object;
			// Assumes every table using this delegate sits in a FrmUserRubric.
			var window = (FrmUserRubric)table.Window;
			int row = (int)table.SelectedRow;

			if (row > -1)
				{
				// From what each case clears, tag 0 is LBRemedies, 1 is LBUserRem and 2 is
				// ListView1. If a deselected table posts its own change with row -1, Panel1 is
				// blanked before it is refilled below, so this table's text wins.
				switch ((int)table.Tag)
				{
					case 0:
						window.LBUserRem.DeselectAll(window.LBUserRem);
						window.ListView1.DeselectAll(window.ListView1);
					break;
					case 1:
						window.LBRemedies.DeselectAll(window.LBRemedies);
						window.ListView1.DeselectAll(window.ListView1);
					break;
					case 2:
						window.LBUserRem.DeselectAll(window.LBUserRem);
						window.LBRemedies.DeselectAll(window.LBRemedies);
					break;
					default: break;
				}
				string sRem = ((UserRemedyDataSource)table.DataSource).Rx[row].SRem;
				// Reloads the whole Remedies table on each selection; the view is sorted by
				// Abbreviation because DataView.Find searches the sort column.
				ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From Remedies;", ModDeclare.SQLiteConnection1);
				var rem_dt = new DataTable();
				ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(rem_dt);
				var rem_Dv = new DataView(rem_dt) {Sort = "Abbreviation"};
				// When the abbreviation is not in the table, a linear scan of the user remedies
				// takes the first exact, case-sensitive match; with no match Panel1 keeps its
				// previous text.
				int nrowx = rem_Dv.Find(sRem);
				if (nrowx > -1)
				{
					window.Panel1.StringValue = Convert.ToString(rem_Dv[nrowx]["Abbreviation"]) + Environment.NewLine + ModMain.NulltoBlank(rem_Dv[nrowx]["Long_Name"]) + Environment.NewLine + ModMain.NulltoBlank(rem_Dv[nrowx]["Common Name"]);
				}
				else if (ModUser.aURem != null)
				{
					for (int x = 0; x <= ModUser.aURem.GetUpperBound(0); x++)
					{
						if (ModUser.aURem[x].sAbb.Length > 0 && ModUser.aURem[x].sAbb == sRem)
						{
							window.Panel1.StringValue = ModUser.aURem[x].sAbb + Environment.NewLine + ModUser.aURem[x].sLongName + Environment.NewLine + ModUser.aURem[x].sName;

							break;
						}
					}
				}
			}
			else
			{
				window.Panel1.StringValue = "";
			}
			window.Panel1.SetNeedsDisplayInRect(window.Panel1.Frame);
			}

		public override bool ShouldReorder(NSTableView tableView, nint columnIndex, nint newColumnIndex)
			{
			return true;
			}
		}
	/// <summary>
	/// Holds the rows for a table; only the count is supplied here, cell text comes from
	/// UserRemedyDelegate.
	/// </summary>
	public class UserRemedyDataSource : NSTableViewDataSource
		{
		internal List<Remedy> Rx = new List<Remedy>();

		/// <summary>
		/// Only the "Name" key sorts, case-insensitively; descending negates the comparison. Any
		/// other key leaves the order unchanged.
		/// </summary>
		public void Sort(string key, bool ascending)
		{
			if (key == "Name")
			{
				if (ascending)
				{
					Rx.Sort((x, y) => String.Compare(x.SRem, y.SRem, StringComparison.CurrentCultureIgnoreCase));
				}
				else
				{
					Rx.Sort((x, y) => -1 * String.Compare(x.SRem, y.SRem, StringComparison.CurrentCultureIgnoreCase));
				}
			}
		}
		public override nint GetRowCount(NSTableView tableView)
			{
			return Rx.Count;
			}
		}
		/// <summary>
		/// Sheet for adding or editing one user remedy: bRxAdd selects adding, nRemNo names the
		/// entry to edit, and FParent is the window whose list is rebuilt afterwards.
		/// </summary>
		[Register("UserRemedy")]
	public class UserRemedy : NSPanel
		{
		internal NSTextField TextBox1;

		internal NSTextField TextBox2;

		internal NSTextField TextBox3;

		internal NSTextField lbl1;

		internal NSTextField lbl2;

		internal NSTextField lbl3;



		internal bool bRxAdd = false;


		internal int nRemNo = 0;

		internal FrmUserRubric FParent;

		// link back to calling form

		#region Constructors

		// Called when created from unmanaged code

		public UserRemedy(IntPtr handle) : base(handle)
		{
			Initialize();
		}

        [Export("initWithCoder:")]
		public UserRemedy(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		void Initialize()
		{
		}

		#endregion

		/// <summary>
		/// Builds the buttons and fields in code after the nib loads; AppKit's y axis runs upward,
		/// so the abbreviation field at y 190 is the top one.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            NSButton BOK = new NSButton(new CGRect(100, 20, 100, 24)) { Title = ModLocal.GetLocalString("OK") };
            BOK.Activated += BOK_Activated;
            ContentView.AddSubview(BOK);
			NSButton BCancel = new NSButton(new CGRect(200, 20, 100, 24)) { Title = ModLocal.GetLocalString("Cancel") };
            BCancel.Activated += BCancel_Activated;
            ContentView.AddSubview(BCancel);
            lbl1 = new NSTextField(new CGRect(10, 210, 300, 30)) { Bordered=false, BackgroundColor = NSColor.Clear, Editable = false, StringValue = ModLocal.GetLocalString("Abbreviation") };
            ContentView.AddSubview(lbl1);
            TextBox1 = new NSTextField(new CGRect(10, 190, 300, 30));
            ContentView.AddSubview(TextBox1);
            lbl2 = new NSTextField(new CGRect(10, 150, 300, 30)) { Bordered = false, BackgroundColor = NSColor.Clear, Editable = false, StringValue = ModLocal.GetLocalString("Long name") };
            ContentView.AddSubview(lbl2);
            TextBox2 = new NSTextField(new CGRect(10, 130, 300, 30));
            ContentView.AddSubview(TextBox2);
            lbl3 = new NSTextField(new CGRect(10, 90, 300, 30)) { Bordered = false, BackgroundColor = NSColor.Clear, Editable = false, StringValue = ModLocal.GetLocalString("Common name") };
            ContentView.AddSubview(lbl3);
            TextBox3 = new NSTextField(new CGRect(10, 70, 300, 30));
            ContentView.AddSubview(TextBox3);
            ModMain.SetLocalText(this);
        }

		/// <summary>
		/// FParent must be set before Cancel is used, as LoadListBox2 is called on it without a
		/// check.
		/// </summary>
		void BCancel_Activated(object sender, EventArgs e)
		{
			NSApplication.SharedApplication.EndSheet(this);
			Close();
			FParent.LoadListBox2();
		}

		void BOK_Activated(object sender, EventArgs e)
		{
			// Set up the database connection
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From Remedies;", ModDeclare.SQLiteConnection1);
            var dt1 = new DataTable();
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt1);
            // Check validity with Remedies
            var rem_Dv = new DataView(dt1) { Sort = "Abbreviation" };
            // Without an abbreviation nothing is checked or saved and the sheet stays open.
            if (TextBox1.StringValue.Length != 0) // if there is an abbreviation
			{
				// Duplicate check: the long name is tried only if the abbreviation is not found,
				// and the common name only if the long name is not found either; an empty field
				// stops the chain. DataTable comparisons ignore case by default, so Find does too.
				int RemRow = rem_Dv.Find(TextBox1.StringValue);
				if (RemRow == -1 && TextBox2.StringValue.Length > 0)
				{
					rem_Dv.Sort = "Long_Name";
					RemRow = rem_Dv.Find(TextBox2.StringValue);
					if (RemRow == -1 && TextBox3.StringValue.Length > 0)
					{
						rem_Dv.Sort = "Common Name";
						RemRow = rem_Dv.Find(TextBox3.StringValue);
					}
				}

				if (RemRow > -1)
				{
					ModMain.ShowMessage(ModLocal.GetLocalString("Remedy already exists.") + rem_Dv[RemRow]["Abbreviation"] + "; " + rem_Dv[RemRow]["Long_name"] + ", " + rem_Dv[RemRow]["Common Name"]);
				}
				else if (bRxAdd)
				{
					// The new number is one past the highest: if the highest nRemNo is 9004,
					// nHighest = 9004 - 9000 + 1 = 5 and the entry gets 9005. A null or empty
					// array gives 9000.
					int nHighest = 0;
					if (ModUser.aURem == null)
					{
						ModUser.aURem = new ModUser.UserRemedy[1];
					}
					else if (ModUser.aURem.GetLength(0) == 0)
					{
						ModUser.aURem = new ModUser.UserRemedy[1];
					}
					else
					{
						// Sorting by number puts the highest entry last, which the next line
						// reads.
						Array.Sort(ModUser.aURem, new UserRemedySorternum());
						nHighest = ModUser.aURem[ModUser.aURem.GetUpperBound(0)].nRemNo - 9000 + 1;
						// GetUpperBound + 2 is the old length plus one, so the new last slot is
						// the one filled below.
						Array.Resize(ref ModUser.aURem, ModUser.aURem.GetUpperBound(0) + 2);
					}
					ModUser.aURem[ModUser.aURem.GetUpperBound(0)].sAbb = TextBox1.StringValue;
					ModUser.aURem[ModUser.aURem.GetUpperBound(0)].sLongName = TextBox2.StringValue;
					ModUser.aURem[ModUser.aURem.GetUpperBound(0)].sName = TextBox3.StringValue;
					ModUser.aURem[ModUser.aURem.GetUpperBound(0)].nRemNo = 9000 + nHighest;
					ModUser.WriteUserRemedies();
				}
				else
				{
                    // We are changing an existing one...
                    Array.Sort(ModUser.aURem, new UserRemedySorternum());
					// BinarySearch returns a negative index when nRemNo is absent, which leads to
					// the message.
					RemRow = Array.BinarySearch(ModUser.aURem, nRemNo, new UserRemedyFindernum());
					if (RemRow > -1)
					{
						ModUser.aURem[RemRow].sAbb = TextBox1.StringValue;
						ModUser.aURem[RemRow].sLongName = TextBox2.StringValue;
						ModUser.aURem[RemRow].sName = TextBox3.StringValue;
						ModUser.aURem[RemRow].nRemNo = nRemNo;
						ModUser.WriteUserRemedies();
					}
					else
					{
						ModMain.ShowMessage(ModLocal.GetLocalString("Unable to find remedy") + ": " + TextBox1.StringValue);
					}
				}
				// Rebuilds the in-memory remedy tables from rem_Dv, whose sort may now be
				// Abbreviation, Long_Name or Common Name depending on which lookups ran.
				ModDeclare.RemedyTable.Clear();
				ModDeclare.RefSort.Clear();
                ModMain2.LoadAllRemedies(rem_Dv);
				// Disposed only after LoadAllRemedies has used it.
				rem_Dv.Dispose();
				NSApplication.SharedApplication.EndSheet(this);
				Close();
				if (FParent is not null)
				{
					// Rereads the saved remedies, then detaches the table's data source while the
					// list is cleared and refilled so it is not queried half-built.
					ModUser.ReadUserRemedies();
					FParent.LBUserRem.DataSource = null;
					FParent.lb2.Rx.Clear();
					if (ModUser.aURem != null)
					{
						for (int nCount = 0; nCount <= ModUser.aURem.GetUpperBound(0); nCount++)
						{
							// User remedies appear in the list under their abbreviation, keyed by
							// their number.
							FParent.lb2.Rx.Add(new Remedy(ModUser.aURem[nCount].nRemNo, -1, ModUser.aURem[nCount].sAbb));
						}
					}
					FParent.LBUserRem.DataSource = FParent.lb2;
					FParent.LBUserRem.Delegate = new UserRemedyDelegate(FParent.lb2);
					// Marks the parent changed, so UDelegate will route its close through the save
					// prompt.
					FParent.bChanged = true;
				}
			}
			else
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("You must type an abbreviation for this remedy"));
			}
			// Reached on every path, including refusals and the missing-abbreviation message.
			ModDeclare.bReset = false;
		}
	}

	///<Summary>
	/// Use this controller to manage a "Sheet"-style dialog.
	///</Summary>
	public class UserRemedyController : NSObject
		{
		/// <summary>
		/// The nib connects its panel to this property because LoadNib is given this object as
		/// owner.
		/// </summary>
		[Export("window")]
		public UserRemedy Window { get; set; }

		public UserRemedyController()
		{
			NSBundle.LoadNib("UserRemedy",this); // Load the sheet from the xib file.
		}
		/// <summary>
		/// Window is null until LoadNib has connected it, so the controller must be constructed
		/// first.
		/// </summary>
		public void ShowSheet(NSWindow inWindow)
		{
			NSApplication.SharedApplication.BeginSheet(Window, inWindow); // Show the sheet
		}

		public void CloseSheet()
		{
			NSApplication.SharedApplication.EndSheet(Window); // Close the sheet.
			Window.Close();
		}
	}
	/// <summary>
	/// Sheet for adding or editing one user author: bAdd selects adding, nAuNo names the entry to
	/// edit, and W is the window whose author list is rebuilt.
	/// </summary>
	[Register("UserAuthor")]
	public class UserAuthor : NSPanel
		{
		internal NSTextField TextBox1;

		internal bool bAdd = false;

		internal int nAuNo = 0;

		// Input box to user to add, edit or check an author.

		internal FrmUserRubric W;

		// link back to calling form

		#region Constructors

		// Called when created from unmanaged code

		public UserAuthor(IntPtr handle) : base(handle)
		{
			Initialize();
		}

        [Export("initWithCoder:")]
		public UserAuthor(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		void Initialize()
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            NSButton BOK = new NSButton(new CGRect(100, 20, 100, 24)) { Title = ModLocal.GetLocalString("OK") };
            BOK.Activated += BOK_Activated;
            ContentView.AddSubview(BOK);
			NSButton BCancel = new NSButton(new CGRect(200, 20, 100, 24)) { Title = ModLocal.GetLocalString("Cancel") };
            BCancel.Activated += BCancel_Activated;
            ContentView.AddSubview(BCancel);
			NSTextField lbl1 = new NSTextField(new CGRect(00, 200, 300, 30)) { Bordered=false, BackgroundColor = NSColor.Clear, Editable = false, StringValue = ModLocal.GetLocalString("Author name") };
			ContentView.AddSubview(lbl1);
            TextBox1 = new NSTextField(new CGRect(00, 170, 300, 30));
            ContentView.AddSubview(TextBox1);

        }

		void BCancel_Activated(object sender, EventArgs e)
		{
			NSApplication.SharedApplication.EndSheet(this);
			Close();
		}

		void BOK_Activated(object sender, EventArgs e)
		{
            // Set up the database connection
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From [Authors & Books];", ModDeclare.SQLiteConnection1);
            var dt1 = new DataTable();
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt1);
            var au_dv = new DataView(dt1){Sort = "Author Name"};
            // A name already in Authors & Books blocks both adding and renaming, and the sheet
            // then still closes.
            int AuRow = au_dv.Find(TextBox1.StringValue);
			// If we are adding a new one...
			if (AuRow > -1)
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("Author already exists.") + au_dv[AuRow]["Author Number"] + "; " + au_dv[AuRow]["Author Name"]);
			}
			else if (bAdd)
			{
				int nHighest = 0;
				// A null array gets one slot; otherwise it is sorted by number so the last element
				// holds the highest.
				if (ModUser.aUAuth == null)
				{
					ModUser.aUAuth = new ModUser.UserAuthor[1];
				}
				else
				{
					Array.Sort(ModUser.aUAuth, new AuthorSorternum());
					// An empty array has upper bound -1, so numbering starts at 9000 and the
					// resize gives it length 1. Otherwise, a highest of 9002 gives nHighest 3 and
					// number 9003.
					if (ModUser.aUAuth.GetUpperBound(0) > -1)
					{
						nHighest = ModUser.aUAuth[ModUser.aUAuth.GetUpperBound(0)].nAuthNo - 9000 + 1;
						Array.Resize(ref ModUser.aUAuth, ModUser.aUAuth.GetUpperBound(0) + 2);
					}
					else
					{
						nHighest = 0;
						Array.Resize(ref ModUser.aUAuth, ModUser.aUAuth.GetUpperBound(0) + 2);
					}
				}
				ModUser.aUAuth[ModUser.aUAuth.GetUpperBound(0)].sName = TextBox1.StringValue;
				ModUser.aUAuth[ModUser.aUAuth.GetUpperBound(0)].nAuthNo = 9000 + nHighest;
				ModUser.WriteUserAuthors();
			}
			else
			{
                // We are just changing an existing one...
                Array.Sort(ModUser.aUAuth, new AuthorSorternum());
				// Binary search by number on the just-sorted array; a negative result means nAuNo
				// is not present.
				AuRow = Array.BinarySearch(ModUser.aUAuth, nAuNo, new AuthorFindernum());
				if (AuRow > -1)
				{
					ModUser.aUAuth[AuRow].sName = TextBox1.StringValue;
					ModUser.aUAuth[AuRow].nAuthNo = nAuNo;
					ModUser.WriteUserAuthors();
				}
				else
				{
					ModMain.ShowMessage(ModLocal.GetLocalString("Unable to find author") + ": " + TextBox1.StringValue);
				}
			}
			au_dv.Dispose();
			NSApplication.SharedApplication.EndSheet(this);
			Close();
			if (W is not null)
			{
				// refresh the list of user authors and their books
				ModUser.ReadUserAuthors();
				W.LBUserAuth.DataSource = null;
				W.lb3.Rx.Clear();
				if (ModUser.aUAuth != null)
				{
					for (int nCount = 0; nCount <= ModUser.aUAuth.GetUpperBound(0); nCount++)
					{
						// The author's name goes into SRem so the shared remedy delegate can
						// display it.
						var R = new Remedy(ModUser.aUAuth[nCount].nAuthNo, -1) { SRem = ModUser.aUAuth[nCount].sName };
						W.lb3.Rx.Add(R);
					}
				}
				W.LBUserAuth.DataSource = W.lb3;
                // A fresh delegate bound to lb3 supplies cells and selection handling for the
                // rebuilt list.
                W.LBUserAuth.Delegate = new UserRemedyDelegate(W.lb3);
                W.bChanged = true;
			}
			ModDeclare.bReset = false;
		}
	}

	///<Summary>
	/// Use this controller to manage a "Sheet"-style dialog.
	///</Summary>
	public class UserAuthorController : NSObject
		{
		[Export("window")]
		public UserAuthor Window { get; set; }

		public UserAuthorController()
		{
			// Connects the UserAuthor panel from the nib to Window, which ShowSheet and CloseSheet
			// need.
			NSBundle.LoadNib("UserAuthor",this); // Load the sheet from the xib file.
		}
		public void ShowSheet(NSWindow inWindow)
		{
			NSApplication.SharedApplication.BeginSheet(Window, inWindow); // Show the sheet
		}

		public void CloseSheet()
		{
			NSApplication.SharedApplication.EndSheet(Window); // Close the sheet.
			Window.Close();
		}
	}
    }
