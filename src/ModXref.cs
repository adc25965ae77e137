/*
 * Builds and runs the modal cross-reference window, plus the table data sources and delegates used
 * by several lists in the application. frmXRef lays out its table and button strip in code. Each
 * button records its outcome in the flags of its XRefForm base (bSubstitute, bCombined,
 * nSelected), then stops the modal session and closes the window so the caller can read those
 * flags. The table's selection delegate writes the chosen row into nSelected. AddRubricToClipboard
 * appends a rubric to a numbered clipboard window, fills in its book and chapter from SQLite,
 * attaches any polarity rubric, and refreshes the clipboard, repertory and main windows.
 */
using AppKit;
using Foundation;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO.Compression;
using System.Linq;

namespace GalroVex
{
	// ------------------------------------------------------------
	//	Class	:	TxtDelegate
	//	Includes:	
	//	Purpose	:	Handler for changing searcj text control on search window.
	// ------------------------------------------------------------
	internal class TxtDelegate : NSTextFieldDelegate
	{
		/// <summary>
		/// Runs on every edit of the search field. It may prepend the window's one-character
		/// newtext, then always forwards the change to TV_TextChanged.
		/// </summary>
		public override void Changed(Foundation.NSNotification notification)
		{
			NSTextField txt = (NSTextField)notification.Object;
			FrmSAYT window = ((FrmSAYT)txt.Window);
			// Applies only to the field with tag 0, and only when newtext is exactly one character
			// that the current text does not already begin with, ignoring case. For example,
			// newtext "a" and typed text "b" become "ab", while typed text "Ab" is left as is.
			if (txt.Tag == 0 && window.newtext.Length == 1 && txt.StringValue.Length > 0 && !txt.StringValue.StartsWith(window.newtext, true, CultureInfo.CurrentCulture))
			{
                txt.StringValue = txt.StringValue.Insert(0, window.newtext);
            }
			else if (txt.StringValue.Length == 0)
			{
				// Once the field is emptied, the stored prefix is cleared so it is not prepended
				// to the next typing.
				window.newtext = "";
			}
			// Called after any rewrite, so the handler sees the final text, including a prepended
			// prefix.
			window.TV_TextChanged(txt, new EventArgs());
		}
	}
	// ------------------------------------------------------------
	//	Class	:	frmSAYTController
	//	Includes:	
	//	Purpose	:	Window controller for search window.
	// ------------------------------------------------------------
	[Register("frmSAYTController")]
	public class frmSAYTController : NSWindowController
	{

#region Constructors

		// Called when created from unmanaged code
		public frmSAYTController(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public frmSAYTController(NSCoder coder) : base(coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public frmSAYTController() : base("frmSAYT")
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
#endregion

		//strongly typed window accessor
		public new FrmSAYT Window
		{
			get { return (FrmSAYT)base.Window; }
		}

		[Export ("WindowWillClose:")]
		public void WindowWillClose (Foundation.NSNotification n)
		{
			// Closing the search window ends its modal session so the code that ran it modally can
			// continue.
			NSApplication.SharedApplication.StopModal ();
		}
	}
	// ------------------------------------------------------------
	//	Class	:	frmXRef
	//	Includes:	
	//	Purpose	:	Cross refernce window.
	// ------------------------------------------------------------
	[Register ("frmXRef")]
	public class frmXRef : XRefForm
	{
		/// <summary>
		/// Only its runtime type name is checked in AddRubricToClipboard, to decide whether the
		/// main window is brought to the front.
		/// </summary>
		internal object Caller;
		/// <summary>
		/// Table of cross-references. Rows are styled by XRefTVDelegate, which casts this table's
		/// window back to frmXRef for its font.
		/// </summary>
		internal NSTableView trv;
		internal string Text;
		/// <summary>
		/// Passed unchanged to ModSearch.CopyCombineXRefToClipboard when Combine All is pressed.
		/// </summary>
		internal long lOrdRef;
		/// <summary>
		/// Appended to the rubric column title and passed to the combine call. XRefTVDelegate
		/// relies on the "Rubric: " prefix of that title to pick the rubric name.
		/// </summary>
		internal string sRubric;
		internal NSButton Button0;
		internal NSButton Button1;
		internal NSButton Button2;
		internal NSButton Button3;
		internal NSButton Button4;
		internal ModDeclare.MyFont fntGeneral;

		#region Constructors

		// Called when created from unmanaged code
		public frmXRef(IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public frmXRef(NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Builds the whole window in code. A scroll view holding the table fills the content area
		/// above a 24-point strip at the bottom, and the five buttons sit in that strip. It also
		/// resets the result flags.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib();

			// Delegate

			Delegate = new XRDelegate();

			fntGeneral = default(ModDeclare.MyFont);
			// The loaded primary font sets the table and column fonts below, at two points smaller
			// than its size.
			ModLoadSave.LoadFontSettings("Primary Font", ModDeclare.nFontSize[0], ref fntGeneral);

			//====================================================
			// Scroll view containing the table view
			NSScrollView svXRef = new NSScrollView(new CoreGraphics.CGRect(ContentView.Frame.Left, 24, ContentView.Frame.Width, ContentView.Frame.Height - 24))
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true,
				AutohidesScrollers = false,
				HasVerticalScroller = true,
				ScrollerStyle = NSScrollerStyle.Legacy,
				HasVerticalRuler = true,
				Hidden = false
			};

			// Tableview

			//'Cross Reference SAYT
			trv = new NSTableView()
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true,
				AllowsMultipleSelection = false,
				SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.Regular,
				Font = NSFont.FromFontName(fntGeneral.Name, fntGeneral.Size - 2),
				ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.FirstColumnOnly
			};

			// The table's font and column setup are fixed here, but cell views and row height are
			// set later by XRefTVDelegate from the same font.
			trv.BackgroundColor = NSColor.FromRgb(192, 192, 255);

			//'Cross Reference SAYT
			NSTableColumn rubric = new NSTableColumn("1"){
				Title = ModLocal.GetLocalString("Rubric: ") + sRubric,
				Width = svXRef.Frame.Width - 20
			};
			rubric.HeaderCell.Font = NSFont.FromFontName(fntGeneral.Name, fntGeneral.Size - 2);
			rubric.DataCell.Font = NSFont.FromFontName(fntGeneral.Name, fntGeneral.Size - 2);

			// Hidden column whose title "Number" makes XRefTVDelegate fill it with each row's
			// LOrdRef value. The delegate matches columns by title, not by the identifiers "1" and
			// "2".
			NSTableColumn ind = new NSTableColumn("2"){
				Title = ModLocal.GetLocalString("Number"),
				Hidden = true
			};
			ind.HeaderCell.Font = NSFont.FromFontName(fntGeneral.Name, fntGeneral.Size - 2);
			ind.DataCell.Font = NSFont.FromFontName(fntGeneral.Name, fntGeneral.Size - 2);

			// The rubric column is added first, so it is the one
			// ColumnAutoresizingStyle.FirstColumnOnly resizes with the table.
			trv.AddColumn(rubric);
			trv.AddColumn(ind);
			svXRef.DocumentView = trv;
			ContentView.AddSubview(svXRef);

			//====================================================
			NSView buttons = new NSView(new CoreGraphics.CGRect(new CoreGraphics.CGPoint(ContentView.Frame.Left, 0), new CoreGraphics.CGSize(ContentView.Frame.Width, 24)))
			{
				// Strip of the same width as the content view and 24 points high, anchored at y =
				// 0 below the scroll view.
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};

			//'Cross Reference SAYT
			Button0 = new NSButton(new CoreGraphics.CGRect(0.0F, 0.0F, 100.0F, 24.0F)){
				Title = ModLocal.GetLocalString ("Copy to cb 1"),
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
            };
			Button0.Activated += Button0_Activated;
			buttons.AddSubview (Button0);

			// Buttons 1 to 4 are placed from the right edge at 100-point steps. With a 600-point
			// strip, their x positions are 200, 300, 400 and 500, and Button0 stays at x = 0.
			Button1 = new NSButton(new CoreGraphics.CGRect(buttons.Frame.Width - 400, 0, 100, 24)){
				Title = ModLocal.GetLocalString ("Combine All"),
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};
			// The lambdas pass the button itself as sender, so the handlers receive the same
			// arguments as a direct call would.
			Button1.Activated += (sender, e) => Combineclick(Button1, new EventArgs());
			buttons.AddSubview (Button1);

			//'Cross Reference SAYT
			Button2 = new NSButton(new CoreGraphics.CGRect(buttons.Frame.Width - 300, 0, 100, 24)){
				Title = ModLocal.GetLocalString ("Substitute"),
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};
			Button2.Activated += Substitute;
			buttons.AddSubview (Button2);

			Button3 = new NSButton(new CoreGraphics.CGRect(buttons.Frame.Width - 200, 0, 100, 24)){
				Title = ModLocal.GetLocalString ("Find"),
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};
			Button3.Activated += (sender, e) => Findclick(Button3, new EventArgs());
			buttons.AddSubview (Button3);

			Button4 = new NSButton(new CoreGraphics.CGRect(buttons.Frame.Width - 100, 0, 100, 24)){
				Title = ModLocal.GetLocalString ("Cancel"),
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};
			Button4.Activated += (sender, e) => cancelclick(Button4, new EventArgs());
			buttons.AddSubview (Button4);

			ContentView.AddSubview (buttons);

			Title = ModLocal.GetLocalString ("Cross References");
			// Starts the dialog with no substitution or combination chosen. nSelected keeps the
			// initial value of -1 from XRefForm.
			bSubstitute = false;
			bCombined = false;
			ModMain.SetLocalText (this);
		}

		private void Button0_Activated (object sender, EventArgs e)
		{
			CopyToClipboard ();
		}

		/// <summary>
		/// Marks the result as a substitution. nSelected is left as set by the table selection, so
		/// the caller learns which row to substitute.
		/// </summary>
		private void Substitute(object sender, EventArgs e)
		{
			bSubstitute = true;
			bCombined = false;

			NSApplication.SharedApplication.StopModal ();
			Close ();
		}
		
		/// <summary>
		/// Clears the selection as well as both flags, so the caller sees no choice at all.
		/// </summary>
		private void cancelclick (object sender, EventArgs e)
		{
			nSelected = -1;
			bSubstitute = false;
			bCombined = false;

			NSApplication.SharedApplication.StopModal ();
			Close ();
		}
		
		/// <summary>
		/// Clears both flags but keeps nSelected, so the caller can act on the selected row as a
		/// plain find.
		/// </summary>
		private void Findclick (object sender, EventArgs e)
		{
			bSubstitute = false;
			bCombined = false;

			NSApplication.SharedApplication.StopModal ();
			Close ();
		}

		/// <summary>
		/// Copies the combined cross-references to the clipboard before closing. nSelected is set
		/// to -1 and only bCombined is set.
		/// </summary>
		private void Combineclick (object sender, EventArgs e)
		{
			ModSearch.CopyCombineXRefToClipboard (lOrdRef, sRubric);
			nSelected = -1;
			bSubstitute = false;
			bCombined = true;

			NSApplication.SharedApplication.StopModal ();
			Close ();
		}

        #endregion

        /// <summary>
        /// Copies the selected row's rubric, with its remedies, to clipboard 0. The row is looked
        /// up in the shared ModDeclare.dsXRL list, so its order must match the rows shown in trv.
        /// With no selection, no row matches and nothing is copied.
        /// </summary>
        private void CopyToClipboard()
        {
			try
			{
				List<string> aBook;
				Remedy rem;

				for (int row = 0; row < trv.RowCount; row++)
				{
                    if (trv.SelectedRow == row)
					{
						// LOrdRef packs the chapter code above one million and an offset below it.
						// For example, 12000345 gives GetRepertory(346, 12, false): the remainder
						// plus one, and the quotient.
						Rubric  r = ModMain.GetRepertory(ModDeclare.dsXRL.XRL[row].LOrdRef % 1000000 + 1, (int)(ModDeclare.dsXRL.XRL[row].LOrdRef / 1000000), false);
						aBook = new List<string>();

						// Loads remedies 0 to lCrossRef-1. Remedies with empty names are skipped,
						// and so is any name already collected, so each remedy name is added to
						// oRem once.
						for (int i = 0; i < r.lCrossRef; i++)
						{
							rem = ModMain.GetRemedies(r.iNumRem, i, (int)(r.lOrdRef / 1000000));
							if (rem.SRem.Length > 0 && !aBook.Contains(rem.SRem))
							{
								r.oRem.Add(rem);
								aBook.Add(rem.SRem);
							}
						}

						// Returns once the selected row has been handled, so the remaining rows
						// are not scanned.
						AddRubricToClipboard(r, 0);
						return;
					}
				}
			}
			catch(Exception e)
			{
				// Any exception ends the copy, and only its message is read, so no error reaches
				// the user.
				var x = e.Message;
			}
		}

		/// <summary>
		/// Appends r to the clipboard window for Index, creating and registering that window in
		/// cClipform on first use. Only if NewRubric accepts the rubric does it fill in book,
		/// chapter and polarity, refresh all dependent windows, save the temp file and record the
		/// rubric in anRubrictoClip. bSaveCheck is set either way.
		/// </summary>
		internal void AddRubricToClipboard(Rubric r, int Index)
		{
			FrmClipController tmp_frmClip;

			if (ModDeclare.cClipform.ContainsKey(Index))
			{
				tmp_frmClip = ModDeclare.cClipform[Index];
			}
			else
			{
				tmp_frmClip = new FrmClipController(Index);
				ModDeclare.cClipform.Add(Index, tmp_frmClip);
			}

			// Makes sure the array is not null, so NewRubric and the length arithmetic below
			// always have an array to work on.
			if (tmp_frmClip.aRubric == null)
			{
				tmp_frmClip.aRubric =new CBRubric[0];
			}

			Rubric ru = r;
			Rubric[] arr = tmp_frmClip.aRubric;
			// The CBRubric[] is passed as Rubric[] through array covariance. NewRubric decides
			// whether r is already on this clipboard.
			if (ModMain.NewRubric(ru, arr)) // Check uniqueness
			{
				Array.Resize(ref tmp_frmClip.aRubric, tmp_frmClip.aRubric.GetLength(0) + 1);
				// The new entry is built with the array's new length. Going from 2 to 3 entries
				// passes 3, and it is stored at upper bound 2.
				tmp_frmClip.aRubric[tmp_frmClip.aRubric.GetUpperBound(0)] = new CBRubric(r, tmp_frmClip.aRubric.GetLength(0));

				// Reads every chapter joined to its book. The view below narrows the result to the
				// rubric's own chapter code.
				ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]", ModDeclare.SQLiteConnection1);
				DataTable CodeTable = new DataTable("Chapters");
				ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(CodeTable);

				DataView view = new DataView(CodeTable);
				view.Sort = "[Chapter Code]";
				// Chapter code is the LOrdRef quotient by one million. For example, 12000345
				// filters on [Chapter Code]=12.
				view.RowFilter = "[Chapter Code]=" + (r.lOrdRef / 1000000).ToString();
				// With no matching chapter, Book and Chapter are left as the CBRubric constructor
				// set them.
				if (view.Count > 0)
				{
					tmp_frmClip.aRubric[tmp_frmClip.aRubric.GetUpperBound(0)].Book = view[0]["Book Name"].ToString();
					tmp_frmClip.aRubric[tmp_frmClip.aRubric.GetUpperBound(0)].Chapter = view[0]["Chapter Name"].ToString();
				}

				tmp_frmClip.aRubric[tmp_frmClip.aRubric.GetUpperBound(0)].bHighlight = false;

				// Polarity lookup runs only when gsMMExtra contains this marker.
				if (ModDeclare.gsMMExtra.IndexOf("BGGP") > -1)
				{
					Polarities[] Pols = new Polarities[0];
					// The file name uses the loaded chapter padded to five digits, for example 7
					// gives "SDP00007". Without that file, Pols stays empty.
					if (ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDP" + ModDeclare.nLoadedChapter.ToString("00000")))
					{
						ModMain.PolarityReader(ModDeclare.nLoadedChapter, ref Pols);
						Array.Sort(Pols, new PolSorter());
					}

					// BinarySearch needs Pols ordered the way PolFinder compares, which the
					// PolSorter sort above provides. On an empty array the result is negative, so
					// no polarity is attached.
					int pindex = Array.BinarySearch(Pols, tmp_frmClip.aRubric[tmp_frmClip.aRubric.GetUpperBound(0)].lOrdRef, new PolFinder());
					if (pindex > -1)
					{
						// The polarity target NTo is decoded the same way as LOrdRef. Its remedies
						// are then loaded into oPol one index at a time.
						CBRubric tRubric = new CBRubric(ModMain.GetRepertory(Pols[pindex].NTo % 1000000 + 1, (int)(Pols[pindex].NTo / 1000000), true), tmp_frmClip.aRubric.GetUpperBound(0));
						tmp_frmClip.aRubric[tmp_frmClip.aRubric.GetUpperBound(0)].oPol = tRubric;
						for (int i = 0; i < tRubric.lCrossRef; i++)
						{
							tmp_frmClip.aRubric[tmp_frmClip.aRubric.GetUpperBound(0)].oPol.oRem.Add(ModMain.GetRemedies(tRubric.iNumRem, i, (int)(tRubric.lOrdRef / 1000000)));
						}
					}
				}
				// The slider minimum is the negated upper bound. For example, 3 rubrics give -2,
				// so the slider range follows the current rubric count.
				tmp_frmClip.Window.sl1.MinValue = (double)-tmp_frmClip.aRubric.GetUpperBound(0); //Need to reset the slider - user might delete a rubric 
				// Redraws the main window's canvas at its frame, offset by its superview's origin.
				CoreGraphics.CGRect loc = ModDeclare.mainWindowController.Window.cv.Frame;
				loc.X = loc.X + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Left;
				loc.Y = loc.Y + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Top;
				ModDeclare.mainWindowController.Window.cv.DrawRect(loc); //Refresh with previous topleftrubric

				tmp_frmClip.Window.Title = ModDeclare.gaCBSet[Index].Username;

				ModDeclare.bChangedClipboards = true;
				// Each open clipboard window is redrawn. When bAutoRepert is set, repertory
				// windows with a matching Index are refreshed first.
				foreach (KeyValuePair<int, FrmClipController> kp1 in ModDeclare.cClipform)
				{
					if (ModDeclare.bAutoRepert)
					{
						frmRepChartController tmpRepert = null;
						foreach (KeyValuePair<int, frmRepChartController> kp2 in ModDeclare.cRepertForm)
						{
							tmpRepert = kp2.Value;
							if (kp1.Value.Index == tmpRepert.Index)
							{
								// An empty or null clipboard array does not replace the
								// repertory's rubrics, but the repertory is still recalculated.
								if (kp1.Value.aRubric != null && kp1.Value.aRubric.GetLength(0) > 0)
								{
									tmpRepert.aRubric = kp1.Value.aRubric;
								}

								tmpRepert.Window.PrepareRCRems (true);

							}
						}
					}

					kp1.Value.Window.cv.SetNeedsDisplayInRect(kp1.Value.Window.cv.Frame);
					kp1.Value.Window.cbdv.SetNeedsDisplayInRect(kp1.Value.Window.cbdv.Frame);
				}
				ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);

				// Compares the full type name as a string. Calls from an RCRubricView leave the
				// window order alone. Any other caller, or none, brings the main window forward.
				if((Caller == null) || (Caller.GetType().ToString() != "GalroVex.RCRubricView"))
					ModDeclare.mainWindowController.Window.MakeKeyAndOrderFront(ModDeclare.mainWindowController.Window);

				ModMain2.SaveTempFile();
				ModDeclare.anRubrictoClip.Add(new CBNums (r));
			}

			// Set even when the rubric was a duplicate and nothing was added.
			ModDeclare.bSaveCheck = true;
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}

	/// <summary>
	/// Base window that holds the dialog result flags read by the caller after the modal session
	/// ends, and handles keyboard dismissal.
	/// </summary>
	public class XRefForm : NSWindow
	{
		internal bool bSubstitute;
		internal bool bCombined;
		/// <summary>
		/// Selected table row, written by XRefTVDelegate.SelectionDidChange. A value of -1 means no
		/// row, and cancel paths restore it.
		/// </summary>
		internal int nSelected = -1;

		// Called when created from unmanaged code
		public XRefForm(IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		public XRefForm(NSCoder coder) : base (coder)
		{
		}

        /// <summary>
        /// Only the keys tested here react. Any other key is ignored without passing the event on.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
		{
			// Close form when user presses Esc or Cmd+W
			if (theEvent.KeyCode == 53 || (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask) && theEvent.KeyCode == 13))
			{
				nSelected = -1;
				bSubstitute = false;
				bCombined = false;
				NSApplication.SharedApplication.StopModal();
				Close();
			}
			//'Cross Reference SAYT
			else if (theEvent.KeyCode == 36)
			{
				// This key closes like Find: both flags are cleared but nSelected is kept, so the
				// selected row remains the result.
				bSubstitute = false;
				bCombined = false;
				NSApplication.SharedApplication.StopModal();
				Close();
			}
		}
    }

	/// <summary>
	/// Assigned as frmXRef's window delegate, so closing the window by any route, including the
	/// title bar, ends the modal session.
	/// </summary>
	internal class XRDelegate : NSWindowDelegate
	{
		public override void WillClose(Foundation.NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal();
		}
	}

	/// <summary>
	/// Window controller.
	/// </summary>
	[Register ("frmXRefController")]
	public class frmXRefController : NSWindowController
	{

		#region Constructors

		// Called when created from unmanaged code
		public frmXRefController(IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public frmXRefController(NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public frmXRefController() : base ("frmXRef")
		{
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib();
		}
		#endregion
		
		//strongly typed window accessor
		/// <summary>
		/// Gets the window.
		/// </summary>
		/// <value>The window.</value>
		public new frmXRef Window {
			get {
				return (frmXRef)base.Window;
			}
		}

		[Export ("WindowWillClose:")]
		public void WindowWillClose(Foundation.NSNotification n)
		{
			// Ends the modal session whenever this window closes, so the caller's modal run
			// returns.
			NSApplication.SharedApplication.StopModal();
		}
	}
	
	/// <summary>
	/// Cross reference table view data source.
	/// </summary>
	public class XRefTableViewDataSource : NSTableViewDataSource
	{
		/// <summary>
		/// Rows of the cross-reference table, read by index in XRefTVDelegate.
		/// </summary>
		internal List<XRefList> XRL = new List<XRefList>();

		/// <summary>
		/// Sort the table view by the given column and order.
		/// </summary>
		/// <param name="key">the column to sort.</param>
		/// <param name="ascending">If set to <c>true</c> sort ascending, else, sort descending</param>
		public void Sort (string key, bool ascending)
		{
			// Only the "Name" key sorts, by SName ignoring case. Descending order negates the
			// comparison, and any other key leaves the order unchanged.
			if (key == "Name")
			{
				if(ascending)
					XRL.Sort((x, y) => string.Compare(x.SName, y.SName, StringComparison.CurrentCultureIgnoreCase));
				else
					XRL.Sort((x, y) => -1 * string.Compare(x.SName, y.SName, StringComparison.CurrentCultureIgnoreCase));
			}
		}

		/// <summary>
		/// The row count comes straight from the list, so callers must reload the table after
		/// changing XRL.
		/// </summary>
		public override nint GetRowCount (NSTableView tableView)
		{
			return XRL.Count;
		}
	}

	/// <summary>
	/// TReemdy file data source
	/// </summary>
	public class RemDataSource : NSTableViewDataSource
	{
		internal List<Remedy> XRL = new List<Remedy>();
		
		public void Sort (string key, bool ascending)
		{
			if (key == "Name")
			{
				if(ascending)
					XRL.Sort((x, y) => string.Compare(x.SRem, y.SRem, StringComparison.CurrentCultureIgnoreCase));
				else
					XRL.Sort((x, y) => -1 * string.Compare(x.SRem, y.SRem, StringComparison.CurrentCultureIgnoreCase));
			}
		}
		
		public override nint GetRowCount (NSTableView tableView)
		{
			return XRL.Count;
		}
	}

	/// <summary>
	/// Book data source.
	/// </summary>
	public class BookDataSource : NSTableViewDataSource
	{
		internal List<string> Book = new List<string>();
		
		public void Sort (string key, bool ascending)
		{
			if (key == "Name")
			{
				if(ascending)
					Book.Sort((x, y) => string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase));
				else
					Book.Sort((x, y) => -1 * string.Compare(x, y, StringComparison.CurrentCultureIgnoreCase));
			}
		}

		public override nint GetRowCount (NSTableView tableView)
		{
			return Book.Count;
		}
	}

	public class BookDelegate : NSTableViewDelegate
	{
		private const string CellIdentifier = "TableCell";
		private BookDataSource DataSource;
		
		public BookDelegate (BookDataSource datasource)
		{
			this.DataSource = datasource;
		}
		
		/// <summary>
		/// Reuses a cell by identifier, or creates a read-only borderless text field. Every column
		/// shows the book name of its row.
		/// </summary>
		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			var view = (NSTextField)tableView.MakeView(CellIdentifier, this);
            if (view == null)
			{
				view = new NSTextField ();
				view.Identifier = CellIdentifier;
				view.BackgroundColor = NSColor.Clear;
				view.Bordered = false;
				view.Selectable = false;
				view.Editable = false;
			}
			
			// Cleared first so a reused cell never keeps the text of an earlier row.
			view.StringValue = "";
			// Rows past the end of the list get a blank cell.
			if (row < DataSource.Book.Count)
			{
				string t = DataSource.Book[(int)row];
				string s = tableColumn.Title;
				view.StringValue = t;
			}
			
			return view;
		}

		public override bool ShouldReorder (NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
		
	}

	/// <summary>
	/// Q search hit data source.
	/// </summary>
	public class QSHitDataSource : NSTableViewDataSource
	{
		internal List<QSearchHit> QSHit = new List<QSearchHit>();

		public void Sort (string key, bool ascending)
		{
		}
		
		public override nint GetRowCount(NSTableView tableView)
		{
			return QSHit.Count;
		}
	}
	
	public class QSHitDelegate : NSTableViewDelegate
	{
		private const string CellIdentifier = "TableCell";
		private QSHitDataSource DataSource;
		
		public QSHitDelegate (QSHitDataSource datasource)
		{
			this.DataSource = datasource;
		}
		
		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			var view = (NSTextField)tableView.MakeView(CellIdentifier, this);
			if (view == null)
			{
				view = new NSTextField ();
				view.Identifier = CellIdentifier;
				view.BackgroundColor = NSColor.Clear;
				view.Bordered = false;
				view.Selectable = false;
				view.Editable = false;
			}
			
			// Rows past the end of the list keep whatever text the cell already had.
			if (row < DataSource.QSHit.Count)
			{
				QSearchHit t = DataSource.QSHit[(int)row];
				string s = tableColumn.Title;
				// A column titled "Rubric" or "Rubrik" shows the hit's rubric. Every other title
				// shows its chapter.
				switch(s)
				{
					case "Rubric":
					case "Rubrik":
						view.StringValue = t.Rubric;
						break;
					default:
						view.StringValue = t.Chapter;
						break;
				}
			}
			
			return view;
		}

		public override bool ShouldReorder (NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}

	/// <summary>
	/// Data source for Author.
	/// </summary>
	public class AuthorDataSource : NSTableViewDataSource
	{
		internal List<XRefList> XRL = new List<XRefList>();
		
		public void Sort (string key, bool ascending)
		{
			// "Name" and "Author" both sort by SName, and "Number" sorts by NIndex. Descending
			// order negates the comparison.
			if (key == "Name" || key == "Author")
			{
				if(ascending)
					XRL.Sort((x, y) => string.Compare(x.SName, y.SName, StringComparison.CurrentCultureIgnoreCase));
				else
					XRL.Sort((x, y) => -1 * string.Compare(x.SName, y.SName, StringComparison.CurrentCultureIgnoreCase));
			}
			else if (key == "Number")
			{
				if(ascending)
					XRL.Sort((x, y) => x.NIndex.CompareTo(y.NIndex));
				else
					XRL.Sort((x, y) => -1 * x.NIndex.CompareTo(y.NIndex));
			}
		}
		
		public override nint GetRowCount(NSTableView tableView)
		{
			return XRL.Count;
		}

		/// <summary>
		/// Sorts by the first descriptor only, then reloads even when there is no descriptor.
		/// </summary>
		public override void SortDescriptorsChanged(NSTableView tableView, NSSortDescriptor[] oldDescriptors)
		{
			NSSortDescriptor[] newDescriptors = tableView.SortDescriptors;
			if (newDescriptors != null && newDescriptors.Length > 0)
				this.Sort(newDescriptors[0].Key, newDescriptors[0].Ascending);
			tableView.ReloadData();
		}
	}
	/// <summary>
	/// Data source for the patient table view.
	/// </summary>
	public class PatientDataSource : NSTableViewDataSource
	{
		public override nint GetRowCount(NSTableView tableView)
		{
			return Patients.Count;
		}

		/// <summary>
		/// Supports the "LastName" and "FirstName" keys only, both ignoring case. Other keys leave
		/// the list as is.
		/// </summary>
		public void Sort (string key, bool ascending)
		{
			if (key == "LastName")
			{
				if(ascending)
					Patients.Sort((x, y) => string.Compare(x.LastName, y.LastName, StringComparison.CurrentCultureIgnoreCase));
				else
					Patients.Sort((x, y) => -1 * string.Compare(x.LastName, y.LastName, StringComparison.CurrentCultureIgnoreCase));
			}
			else if (key == "FirstName")
			{
				if(ascending)
					Patients.Sort((x, y) => string.Compare(x.FirstName, y.FirstName, StringComparison.CurrentCultureIgnoreCase));
				else
					Patients.Sort((x, y) => -1 * string.Compare(x.FirstName, y.FirstName, StringComparison.CurrentCultureIgnoreCase));
			}
		}

		internal List<Patient> Patients = new List<Patient>();
	}

	/// <summary>
	/// Data source for the consultation table view.
	/// </summary>
	public class ConsultDataSource : NSTableViewDataSource
	{
		public override nint GetRowCount(NSTableView tableView)
		{
			return Consults.Count;
		}

		public void Sort(string key, bool ascending) 
		{
			if (key == "Remedy")
			{
				if(ascending)
					Consults.Sort((x, y) => string.Compare(x.Remedy, y.Remedy, StringComparison.CurrentCultureIgnoreCase));
				else
					Consults.Sort((x, y) => -1 * string.Compare(x.Remedy, y.Remedy, StringComparison.CurrentCultureIgnoreCase));
			}
			else if(key=="Potency")
			{
				if(ascending)
					Consults.Sort((x, y) => string.Compare(x.Potency, y.Potency, StringComparison.CurrentCultureIgnoreCase));
				else
					Consults.Sort((x, y) => -1 * string.Compare(x.Potency, y.Potency, StringComparison.CurrentCultureIgnoreCase));
			}
			else if(key=="AppDate")
			{
				// The cast requires every consultation to have an AppDate value when sorting by
				// date.
				if(ascending)
					Consults.Sort((x, y) => DateTime.Compare((DateTime)x.AppDate, (DateTime)y.AppDate));
				else
					Consults.Sort((x, y) => -1 * DateTime.Compare((DateTime)x.AppDate, (DateTime)y.AppDate));
			}
		}

		internal List<Consultation> Consults = new List<Consultation>();
	}

	/// <summary>
	/// Cross ref table view delegate.
	/// </summary>
	public class XRefTVDelegate : NSTableViewDelegate
	{
		private const string CellIdentifier = "TableCell";
		private XRefTableViewDataSource DataSource;
		
		public XRefTVDelegate (XRefTableViewDataSource datasource)
		{
			this.DataSource = datasource;
		}
		
		/// <summary>
		/// Builds editable cells in the owning frmXRef's font, four points smaller. When a new cell
		/// is created, it also resets the column's header and data fonts and the table's row
		/// height.
		/// </summary>
		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			var view = (NSTextField)tableView.MakeView(CellIdentifier, this);
            if (view == null)
			{
				view = new NSTextField ();
				view.Identifier = CellIdentifier;
				view.BackgroundColor = NSColor.Clear;
				view.Bordered = false;
				view.Selectable = false;
				view.Editable = true;

				//'Cross Reference SAYT
				view.Font = NSFont.FromFontName (((frmXRef)tableView.Window).fntGeneral.Name, ((frmXRef)tableView.Window).fntGeneral.Size - 4);
				tableColumn.HeaderCell.Font = NSFont.FromFontName(view.Font.FontName, view.Font.PointSize);
				tableColumn.DataCell.Font = NSFont.FromFontName(view.Font.FontName, view.Font.PointSize);
				// Row height is 1.6 times the cell font. A 12-point general font gives an 8-point
				// cell and 12.8-point rows.
				tableView.RowHeight = view.Font.PointSize * 1.6F;
			}
			
			// Indexes XRL directly, so the table must not report more rows than XRL holds.
			XRefList t = DataSource.XRL[(int)row];
			string s = tableColumn.Title.Trim();
			// The title is trimmed, so an empty sRubric ("Rubric: ") matches the "Rubric:" case.
			switch(s)
			{
				case "Rubric":
				case "Rubric:":
				case "Rubrik:":
					view.StringValue = t.SName;
					break;
				case "Number":
					view.StringValue = t.LOrdRef.ToString();
					break;
				// Titles with a rubric name appended, such as "Rubric: Head", are caught here by
				// their prefix.
				default:
					if (tableColumn.Title.Contains("Rubric: ") || tableColumn.Title.Contains("Rubrik: "))
						view.StringValue = t.SName;
					break;
			}
			
			return view;
		}

		/// <summary>
		/// Stores the new selection in the window's nSelected, which becomes -1 when no row is
		/// selected.
		/// </summary>
		public override void SelectionDidChange(Foundation.NSNotification notification)
		{
			var tv = (NSTableView)notification.Object;
			((frmXRef)tv.Window).nSelected = (int)tv.SelectedRow;
		}

		/// <summary>
		/// Returning true lets the user drag any column to a new position.
		/// </summary>
		public override bool ShouldReorder (NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}
}
