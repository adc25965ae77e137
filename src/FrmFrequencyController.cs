/*
 * Shows a window of checkboxes, one for each row of a lookup table, and records which ones the
 * user ticks. The controller's strSource picks the table and column. AwakeFromNib queries that
 * table over the shared SQLite connection, sorts the rows by the column and lays out one switch
 * button per row in a horizontally scrolling collection view. Buttons whose titles appear in the
 * controller's sCurrent list start ticked. Filter rebuilds the matching selection list on the
 * controller from the ticked buttons and closes the window; Cancel only closes it. Either close
 * fires FqDelegate, which stops the application's modal session.
 */
using System;
using Foundation;
using AppKit;
using Mono.Data.Sqlite;
using System.Data;
using GalroVex;

namespace GalroVex
{
	[Register ("frmFrequency")]
	public class FrmFrequency : NSWindow
	{
		/// <summary>
		/// Holds only the checkbox buttons; Command0Click casts every subview to NSButton, so any
		/// other kind of view added here would make that cast throw.
		/// </summary>
		NSCollectionView cv = null;
		/// <summary>
		/// Sorted view kept from AwakeFromNib so Command0Click can map a button title back to its
		/// row with Find.
		/// </summary>
		DataView dv;
		
		public FrmFrequency ()
		{
			// Places the window at (200, 200) with a size of 600 by 400.
			this.SetFrame (new CoreGraphics.CGRect (200, 200, 600, 400), true);                        
			
		}
		
		public FrmFrequency (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public FrmFrequency (NSCoder coder) : base (coder)
		{
		}

        public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
			// Set first so that any later close of the window ends the modal session.
			this.Delegate = new FqDelegate ();
			
			// create a NSScrollview
            NSScrollView sv = new NSScrollView(new CoreGraphics.CGRect(0, 0, 1000, this.Frame.Height - 40))
            {
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                AutoresizesSubviews = true
            };
            // show horizontal scrollbar
            sv.HasHorizontalScroller = true;
			// Only horizontal scrolling is offered because extra rows wrap into new columns to the
			// right rather than growing downward.
			sv.HasHorizontalRuler = true;
			sv.HasVerticalScroller = false;
						
			this.ContentView.AddSubview (sv);
			cv = new NSCollectionView (new CoreGraphics.CGRect (0, 0, 1000, sv.Frame.Height)) { MaxNumberOfRows = 8 };
			sv.DocumentView = cv;
			
			int i = 0;
			string sQuery = "";
			string sTable = "";
			ModMain.SetLocalText (this);
			
			// The window controller must be a frmFrequencyController, or this cast throws; its
			// strSource and sCurrent are read below.
			frmFrequencyController ws = ((frmFrequencyController)this.WindowController);
			
			// Each localized label selects a column name from ModDeclare and the table that holds
			// it.
			if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode35_str)) {
				sQuery = ModDeclare.sSizeTypeText;
				sTable = "Sizes";
			} else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode82_str)) {
				sQuery = ModDeclare.sMiasmTypeText;
				sTable = "Miasm Types";
			} else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature20_str)) {
				sQuery = ModDeclare.sFamilyText;
				sTable = "Families";
			} else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature25_str)) {
				sQuery = ModDeclare.sGeneralsText;
				sTable = "Generals";
			} else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature24_str)) {
				sQuery = ModDeclare.sStateTypeText;
				sTable = "States";
			}
			
			// Selects every row of the chosen table whose chosen column is not null, with both
			// names placed inside square brackets. The command and adapter are stored in
			// ModDeclare's shared fields, replacing whatever they held before.
			ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM [" + sTable + "] WHERE [" + sQuery + "] Notnull;", ModDeclare.SQLiteConnection1);
			DataTable dt = new DataTable();
			
			ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(dt);
			dv = new DataView(dt);
			// Sorting on the column is what lets dv.Find in Command0Click search by that column's
			// value.
			dv.Sort = "[" + sQuery + "]";
			
			// Splits the collection view into seven columns; at a width of 1000 each column is
			// about 142.9 points wide.
			float nWidth = (float)cv.Frame.Width / 7;
			
            if (dv.Count > 0)
            {
                // Starts at -20 so the first increment places the first button at y = 0.
                float y = -20;
                float x = 0;
                for (i = 0; i < dv.Count; i++)
                {
                    // Rows whose second column reads "Not Assigned", in any letter case, get no
                    // button.
                    if (string.Compare(dv[i][1].ToString(), "Not Assigned", true) != 0)
                    {
                        y = y + 20;
                        // Wraps to a new column when the next button would pass the bottom. With a
                        // height of 360, the button at y = 340 still fits because 360 is not
                        // greater than 360. The next button, at y = 360, makes the test 380 > 360
                        // true, so it moves to y = 0 in the next column.
                        if (y + 20 > cv.Frame.Height)
                        {
                            y = 0;
                            x = x + nWidth;
                        }

                        // The title is the sorted column's value, which Command0Click later passes
                        // to dv.Find.
                        NSButton item = new NSButton(new CoreGraphics.CGRect(x, y, nWidth, 20))
                        {
                            Title = dv[i][sQuery].ToString()
                        };

                        item.SetButtonType(NSButtonType.Switch);
                        cv.AddSubview(item);

                        // Every branch makes the same test: the box starts ticked when sCurrent
                        // holds an element exactly equal to the title.
                        if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode35_str))
                        {
                            if (ws.sCurrent.Contains(dv[i][sQuery].ToString()))
                            {
                                item.IntValue = 1;
                            }
                        }
                        else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode82_str))
                        {
                            if (ws.sCurrent.Contains(dv[i][sQuery].ToString()))
                            {
                                item.IntValue = 1;
                            }
                        }
                        else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature20_str))
                        {
                            if (ws.sCurrent.Contains(dv[i][sQuery].ToString()))
                            {
                                item.IntValue = 1;
                            }
                        }
                        else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature25_str))
                        {
                            if (ws.sCurrent.Contains(dv[i][sQuery].ToString()))
                            {
                                item.IntValue = 1;
                            }
                        }
                        else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature24_str))
                        {
                            if (ws.sCurrent.Contains(dv[i][sQuery].ToString()))
                            {
                                item.IntValue = 1;
                            }
                        }
                    }
                }
            }

            // Placed at x = 1005, just right of the 1000-wide scroll view. Its flexible left and
            // bottom margins keep it at a fixed distance from the right and top edges when the
            // window resizes.
            NSButton cmdFilter = new NSButton(new CoreGraphics.CGRect(new CoreGraphics.CGPoint(1005, 245), new CoreGraphics.CGSize(72, 40)));
            cmdFilter.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MinYMargin;
            cmdFilter.AutoresizesSubviews = true;
            cmdFilter.Title = ModLocal.GetLocalString("Filter");
            NSButton cmdCommand0 = cmdFilter;
            cmdCommand0.Activated += Command0Click;
			this.ContentView.AddSubview(cmdCommand0);
			
			NSButton cmdCancel = new NSButton (new CoreGraphics.CGRect (new CoreGraphics.CGPoint (1005, 315), new CoreGraphics.CGSize (72, 40))) {
				Title = ModLocal.GetLocalString("Cancel")
			};
			cmdCancel.Activated += Command3Click;
			this.ContentView.AddSubview (cmdCancel);
			
			// Matches strSource against literal table names; when none match, the window keeps its
			// existing title.
			switch (ws.strSource) {
			case "Sizes":
				this.Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature22_str);
                break;
			case "Miasmatic":
				this.Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature23_str);
                break;
			case "Families":
				this.Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature20_str);
                break;
			case "Generals":
				this.Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature25_str);
                break;
			case "States":
				this.Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature24_str);
                break;
			}
			// Runs again after the title and the buttons have been set.
			ModMain.SetLocalText (this);
		}
		
		/// <summary>
		/// Replaces only the selection list that belongs to the current strSource, so nothing
		/// ticked yields an empty list, not null. For each ticked button it finds the row whose
		/// sorted column equals the title and adds a value from that row. It then closes the
		/// window, which ends the modal session through FqDelegate.
		/// </summary>
		internal void Command0Click (object sender, EventArgs e) {
			int i = 0;
			int nFilterCnt = Convert.ToInt32(((NSButton)sender).Tag);
			int numChecked = 0;
			int nDvIndex = 0;
			
			numChecked = 0;
			frmFrequencyController ws = ((frmFrequencyController)this.WindowController);
			
			if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode35_str)) {
				ws.asFreq = new System.Collections.Generic.List<string>();
				
				// GetUpperBound(0) is Length - 1, so the loop visits every subview.
				for (i = 0; i <= cv.Subviews.GetUpperBound(0); i++) {
                    NSButton button = (NSButton)cv.Subviews[i];

                    if(button.IntValue == 1) {
						numChecked = numChecked + 1;
                        // Find returns -1 when no row has this key, and such a button adds nothing
                        // to the list.
                        nDvIndex = dv.Find(button.Title);

                        if (nDvIndex > -1) {
                            ws.asFreq.Add(dv[nDvIndex][ModDeclare.sSizeTypeText].ToString());
                        }
                        
                    }
                }		
			} else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode82_str)) {
				ws.asMiasm = new System.Collections.Generic.List<string>();
				
				for (i = 0; i <= cv.Subviews.GetUpperBound(0); i++) {
                    NSButton button = (NSButton)cv.Subviews[i];

                    if (button.IntValue == 1) {
						numChecked = numChecked + 1;
                        nDvIndex = dv.Find(button.Title);

                        if (nDvIndex > -1) {
                            // This branch stores the row's second column (index 1) rather than
                            // looking the column up by name.
                            ws.asMiasm.Add(dv[nDvIndex][1].ToString());
                        }
                        
                    }
                }		
			} else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature20_str)) {
				ws.asFamily = new System.Collections.Generic.List<string>();
				
				for (i = 0; i <= cv.Subviews.GetUpperBound(0); i++) {
                    NSButton button = (NSButton)cv.Subviews[i];

                    if(button.IntValue == 1) {
						numChecked = numChecked + 1;
                        nDvIndex = dv.Find(button.Title);

                        if (nDvIndex > -1) {
                            ws.asFamily.Add(dv[nDvIndex][ModDeclare.sFamilyText].ToString());
                        }
                    }
                }		
			} else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature25_str)) {
				ws.asGeneral = new System.Collections.Generic.List<string>();
				
				for (i = 0; i <= cv.Subviews.GetUpperBound(0); i++) {
                    NSButton button = (NSButton)cv.Subviews[i];

                    if (button.IntValue == 1) {
						numChecked = numChecked + 1;
                        nDvIndex = dv.Find(button.Title);

                        if (nDvIndex > -1) {
                            ws.asGeneral.Add(dv[nDvIndex][ModDeclare.sGeneralsText].ToString());
                        }
                    }
                }		
			} else if (ws.strSource == ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature24_str)) {
				ws.asState = new System.Collections.Generic.List<string>();
				
				for (i = 0; i <= cv.Subviews.GetUpperBound(0); i++) {
                    NSButton button = (NSButton)cv.Subviews[i];

                    if (button.IntValue == 1) {
						numChecked = numChecked + 1;
                        nDvIndex = dv.Find(button.Title);

                        if (nDvIndex > -1) {
                            ws.asState.Add(dv[nDvIndex][ModDeclare.sStateTypeText].ToString());
                        }
                    }
                }		
			}

			this.Close();
			
		}
		
		/// <summary>
		/// Closes without touching any selection list, so the controller keeps its earlier values.
		/// </summary>
		internal void Command3Click (object sender, EventArgs e) {
			this.Close();			
		}
	}
	
	/// <summary>
	/// Ends the application's modal session whenever the window closes, whichever button closed it.
	/// </summary>
	internal class FqDelegate : NSWindowDelegate {
		public override void WillClose (Foundation.NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal();
		}
	}
	
	[Register ("frmFrequencyController")]
	public class frmFrequencyController : NSWindowController
	{
		internal FrmRepChart fRep;
		/// <summary>
		/// The label compared against LocGetStr results in FrmFrequency, and against literal table
		/// names when the title is chosen.
		/// </summary>
		internal string strSource;
		internal int clipindex;
		/// <summary>
		/// Values whose checkboxes start ticked, matched exactly against button titles.
		/// </summary>
		internal System.Collections.Generic.List<string> sCurrent;
		/// <summary>
		/// This and the four lists below are the results, each replaced by Command0Click only when
		/// strSource selects its table.
		/// </summary>
		internal  System.Collections.Generic.List<string> asFreq;
		internal System.Collections.Generic.List<string> asMiasm;
		internal System.Collections.Generic.List<string> asFamily;
		internal System.Collections.Generic.List<string> asGeneral;
		internal System.Collections.Generic.List<string> asState;
		
		public frmFrequencyController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public frmFrequencyController (NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// Loads the window from the nib named "frmFrequency".
		/// </summary>
		public frmFrequencyController () : base ("frmFrequency")
		{
		}

        public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
		}
		
		/// <summary>
		/// Throws if the loaded window is not a FrmFrequency, because of the explicit cast.
		/// </summary>
		public new FrmFrequency Window {
			get { return (FrmFrequency)base.Window; }
		}
	}
}
