/*
 * Hosts one clipboard window that lists rubrics in a left pane and a display view with a vertical
 * slider in a right pane, and can copy the highlighted rubrics as plain text to the general
 * pasteboard. On load, AwakeFromNib reads the window frame and the left pane width from the
 * clipboard's settings. Those settings are found through the controller's Index into
 * ModDeclare.gaCBSet. Key handlers toggle selection, open search tools, toggle remedy visibility
 * and close the window. CopyCliptoCB builds one text line per highlighted rubric from the
 * controller's aRubric, looking up remedy abbreviations in the Remedies table. CBWDelegate writes
 * the frame and pane width back to settings when the window closes.
 */
using System;
using System.Text;
using AppKit;
using CoreGraphics;
using System.Data;
using Mono.Data.Sqlite;
using Foundation;

namespace GalroVex
{
    [Register("frmClip")]
    public class frmClip : NSWindow
	{

		/// <summary>
		/// Whether remedies are hidden in the display; the space key flips it and mirrors it into
		/// the clipboard's gaCBSet entry.
		/// </summary>
		internal bool bShowClipNoRem;
        /// <summary>
        /// Created in AwakeFromNib to fill the left pane, with the pane's frame at creation time.
        /// </summary>
        internal ClipBdView cv;
        /// <summary>
        /// Created in AwakeFromNib to fill the right pane minus a 20-point strip kept for the
        /// slider.
        /// </summary>
        internal CBDisplayView cbdv;
		/// <summary>
		/// Vertical slider on the right edge of the right pane, ranging from -100 to 0; any change
		/// forces cbdv to redraw.
		/// </summary>
		internal ClipSlider sl1;
		/// <summary>
		/// Its subview at index 14 is treated as an NSButton whose title shows "Show" or "Hide"
		/// after the space key toggles bShowClipNoRem.
		/// </summary>
		internal CVPanel tb;

        public frmClip (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
        public frmClip (NSCoder coder) : base (coder)
		{
		}

        public frmClip() : base()
		{
		}

		/// <summary>
		/// Returning true lets the window take key focus so KeyDown and KeyUp below receive
		/// keystrokes.
		/// </summary>
		public override bool AcceptsFirstResponder()
		{
			return true;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            // The delegate saves the frame and pane width when the window closes; AwakeFromNib
            // restores them from the same settings entry.
            Delegate = new CBWDelegate();
            // Location and size come from this clipboard's gaCBSet entry, chosen by the
            // controller's Index.
            CGRect frmRecAll = new CGRect(ModDeclare.gaCBSet[((FrmClipController)this.WindowController).Index].location, ModDeclare.gaCBSet[((FrmClipController)this.WindowController).Index].clientsize);
            // Left pane width is stored under "Clipboard N Panel 1", where N is the Index, with 69
            // as the default when nothing is stored.
            int lidw = ModMain.GetIntValue("Clipboard " + ((FrmClipController)this.WindowController).Index.ToString() + " Panel 1", 69);
            // Stored widths below 69 are raised to 69, so the list pane never opens narrower than
            // that.
            if (lidw < 69)
            {
				lidw = 69;
            }
            SetFrame(frmRecAll, true);
            // Width is applied before cv is created, so cv takes the restored width from this
            // frame.
            ContentView.Subviews[0].Subviews[0].SetFrameSize(new CGSize(lidw, ContentView.Subviews[0].Subviews[0].Frame.Height));
            if (ContentView.Subviews.GetLength(0) > 0 && ContentView.Subviews[0].Subviews.GetLength(0) > 0)
            {
                cv = new ClipBdView(ContentView.Subviews[0].Subviews[0].Frame) { AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable };
                ContentView.Subviews[0].Subviews[0].AddSubview(cv);
            }
            if (ContentView.Subviews.GetLength(0) > 0 && ContentView.Subviews[0].Subviews.GetLength(0) > 0)
            {
                // cbdv leaves the rightmost 20 points free; for a pane 500 wide, cbdv spans 0 to
                // 480 and the slider spans 480 to 500.
                cbdv = new CBDisplayView(new CGRect(0, 0, ContentView.Subviews[0].Subviews[1].Frame.Width - 20, ContentView.Subviews[0].Subviews[1].Frame.Height)) { AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable, AutoresizesSubviews = true };
                ContentView.Subviews[0].Subviews[1].AddSubview(cbdv);
                // MinXMargin keeps the slider pinned to the right edge as the pane widens or
                // narrows, while its height follows the pane.
                sl1 = new ClipSlider(new CGRect(ContentView.Subviews[0].Subviews[1].Frame.Width - 20, 0, 20, ContentView.Subviews[0].Subviews[1].Frame.Height)) { AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.MinXMargin };
                sl1.SliderType = NSSliderType.Linear;
                sl1.MaxValue = 0;
                sl1.MinValue = -100;
                // Any slider action routes through sliderchanged, which only asks cbdv to repaint.
                sl1.Activated += (object a, EventArgs b) =>
                {
                    sliderchanged(sl1, new EventArgs());
                };
                ContentView.Subviews[0].Subviews[1].AddSubview(sl1);
            }
            // Localizes the nib title first; a user-given name in the settings then replaces it.
            Title = ModLocal.GetLocalString(Title);
            FrmClipController lictwcwindowController = (FrmClipController)WindowController;
            if (!string.IsNullOrEmpty(ModDeclare.gaCBSet[lictwcwindowController.Index].Username))
            {
                Title = ModDeclare.gaCBSet[lictwcwindowController.Index].Username;
            }
            ModMain.SetLocalText(this);
            // Called last, once cbdv exists and its slider is in place.
            cbdv.RefreshAttr();
        }

		public override bool InLiveResize
		{
			// Each time the property is read, the layout is recomputed: subview 1 becomes a
			// 50-point strip at the top, and subview 0 fills the rest. With a content height of
			// 600, the strip sits at y 550 and subview 0 is 550 high.
			get {

                if (ContentView != null)
                {
                    ContentView.Subviews[1].SetFrameOrigin(new CGPoint(0, ContentView.Frame.Height - 50));
                    ContentView.Subviews[1].SetFrameSize(new CGSize(ContentView.Frame.Width, 50));
                    ContentView.Subviews[0].SetFrameSize(new CGSize(ContentView.Frame.Width, ContentView.Frame.Height - ContentView.Subviews[1].Frame.Height));
                }
                return base.InLiveResize;
			}
		}

		public override void KeyDown(NSEvent theEvent)
		{

			FrmClipController cw = (FrmClipController)WindowController;
            // Control plus key code 0, the A key position, toggles between selecting all rubrics
            // and selecting none.
            if ((theEvent.ModifierFlags & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask && theEvent.KeyCode == 0)
			{
				bool hilighted = false;
                // If any rubric is highlighted, the keystroke clears the selection. Only when none
                // is highlighted does it select all.
                for (int i = 0; i <= cw.aRubric.GetUpperBound(0); i++)
                {
                    if (cw.aRubric[i].bHighlight)
                    {
                        hilighted = true;
                        break;
                    }
                }
                if (hilighted)
                {
                    cw.SelectNone();
                }
                else
                {
                    cw.SelectAll();
                }
            }
			else if ((theEvent.ModifierFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask && ModMain.IsShiftKeyDown(theEvent) && theEvent.KeyCode == 3)
			{
                // CodeSearch
                ModMain2.OpenSearchRep(new object(), new EventArgs());
            }
			else if ((theEvent.ModifierFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask && theEvent.KeyCode == 8)
			{
                // Rex Comp
                ModMain2.OpenRxComp(new object(), new EventArgs());
            }
				
        }

		public override void KeyUp (NSEvent theEvent)
        {
			// Key code 53 is Escape, and 13 with Command is Cmd-W. The first press hides cbdv's
			// rpuv view if it is showing, and a later press closes the window.
			if (theEvent.KeyCode == 53 || ((theEvent.ModifierFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask && theEvent.KeyCode == 13))
			{
				// escape/cmd-w
				if (cbdv.rpuv.Hidden)
				{
					Close();
				}
				else
				{
					cbdv.rpuv.Hidden = true;
                }
			}
			else if (theEvent.KeyCode == 49)
			{
                bShowClipNoRem = !bShowClipNoRem;
                FrmClipController cw = (FrmClipController)WindowController;
                // Stored into the settings entry so the choice belongs to this clipboard's saved
                // settings.
                ModDeclare.gaCBSet[cw.Index].bShowClipNoRem = bShowClipNoRem;
                if (bShowClipNoRem)
                {
                    ((NSButton)tb.Subviews[14]).Title = ModLocal.GetLocalString("Show");
                }
                else
                {
                    ((NSButton)tb.Subviews[14]).Title = ModLocal.GetLocalString("Hide");
                }
				// Repaints cbdv so the change in remedy visibility shows at once.
				cbdv.SetNeedsDisplayInRect(cbdv.Frame);
            }
		}

		internal void sliderchanged(NSSlider sender, EventArgs e)
		{
            cbdv.SetNeedsDisplayInRect(cbdv.Frame);
		}

		/// <summary>
		/// Builds "Book, Chapter, rubric (crossref) remedies" for each highlighted rubric and
		/// places the result on the general pasteboard, replacing its contents. Remedies are listed
		/// only while ModDeclare.bShowNoRem is false. Grade and author detail follow bShowGrades
		/// and bShowAuthors.
		/// </summary>
		internal void CopyCliptoCB()
		{
            FrmClipController cw = (FrmClipController)WindowController;
            // With no rubric array there is nothing to copy, and the pasteboard is left untouched.
            if (cw.aRubric == null)
            {
                return;
            }
			bool bSdaExists = false;
			bool flag;
			string arr;
			string arr2;
			Remedy oRem;
			int i;
			int igrade;
            int IIdx = 0;
			int k;

			StringBuilder linesb = new StringBuilder();
            arr = "";
            // Replaces the shared ModDeclare command and adapter, and reloads the whole Remedies
            // table on every call.
            ModDeclare.SQLiteCommand1 = new SqliteCommand();
            ModDeclare.SQLiteCommand1.CommandText = "SELECT * From Remedies ORDER BY Remedy_Number";
            ModDeclare.SQLiteCommand1.Connection = ModDeclare.SQLiteConnection1;
            DataTable lidctable = new DataTable();
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(lidctable);
            DataView remDV = new DataView(lidctable);
            // Sorting by Remedy_Number lets remDV.Find below look a row up by that number,
            // returning -1 when it is absent.
            remDV.Sort = "Remedy_Number";

            foreach (CBRubric cbr in cw.aRubric)
            {
                if (cbr.bHighlight)
                {
                    linesb.Append(cbr.Book + ", " + cbr.Chapter + ", ");
                    // Rubric text is cut at its first NUL character, if it has one, before the
                    // filter is applied.
                    if (cbr.sRubric.IndexOf('\0') + 1 > 0)
                    {
                        linesb.Append((string)(NSString)ModMain.ApplyBoennFilter(cbr.sRubric.Substring(0, cbr.sRubric.IndexOf('\0'))));
                    }
                    else
                    {
                        linesb.Append((string)(NSString)ModMain.ApplyBoennFilter(cbr.sRubric));
                    }
                    linesb.Append((string)(NSString)(" (" + cbr.lCrossRef.ToString() + ") "));
					// loop through remedies if showing them

					arr2 = "";
                    if (!ModDeclare.bShowNoRem)
					{
                        // check whether an sda file exists for the citation
                        bSdaExists = ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDA" + Math.Truncate((double)(cbr.lOrdRef / 1000000)).ToString("00000"));
						for (i = 0; i < cbr.oRem.Count; i++)
						{
							oRem = (Remedy)cbr.oRem[i];
                            // source code in the authors to exclude list is skipped
                            bool bflag2 = ModDeclare.asAuthEx.IndexOf(oRem.ICodeSrc) > -1;
                            if (!bflag2)
							{
                                // Only the low four digits of ICodeRem pick the remedy row; an
                                // ICodeRem of 30123 looks up remedy number 123. Remedies with no
                                // matching row are skipped.
                                IIdx = remDV.Find(oRem.ICodeRem % 10000);
								if (IIdx > -1)
								{
                                    NSString abr = new NSString(Convert.ToString(remDV[IIdx]["Abbreviation"]).ToLower());
                                    if (ModDeclare.bShowGrades)
                                    {
										// show grade markers
                                        igrade = ModMain.GetGradeValue(oRem.ICodeRem);
                                        // Grades 3 and 4 turn the abbreviation to upper case.
                                        // Grades 1, 2, 5 and any other value keep it in lower
                                        // case.
                                        switch (igrade)
										{
											case 1:
                                                abr = new NSString(Convert.ToString(remDV[IIdx]["Abbreviation"]).ToLower());
												break;
											case 2:
                                                abr = new NSString(Convert.ToString(remDV[IIdx]["Abbreviation"]).ToLower());
												break;
											case 3:
                                                abr = new NSString(Convert.ToString(remDV[IIdx]["Abbreviation"]).ToUpper());
												break;
											case 4:
                                                abr = new NSString(Convert.ToString(remDV[IIdx]["Abbreviation"]).ToUpper());
												break;
											case 5:
                                                abr = new NSString(Convert.ToString(remDV[IIdx]["Abbreviation"]).ToLower());
                                                break;
											
										}
                                    }
                                    linesb.Append((string)abr);
                                    string authcode = "";
                                    flag = true;
									// author code detail
                                    if (ModDeclare.bShowAuthors)
                                    {
                                        if (bSdaExists)
                                        {
											// $P or $PP type author
                                            if (oRem.IAuNum == -1)
                                            {
                                                // no author
                                                authcode = "";
                                                flag = false;
                                            }
                                            else if (oRem.IAuCt < 2)
                                            {
                                                // P
                                                if (ModDeclare.nLoadedBook == 26)
                                                {
                                                    IIdx = oRem.IAuNum;
                                                    flag = ModDeclare.asAuthEx.IndexOf(IIdx) > -1;
                                                    // An author code is written only when the author is
                                                    // not excluded and is a valid index.
                                                    if (!flag && IIdx > -1)
                                                    {
                                                        authcode = IIdx.ToString();
                                                    }
                                                }
                                                else
                                                {
                                                    IIdx = ModMain2.GetAuthor(oRem.IAuNum);
                                                    flag = ModDeclare.asAuthEx.IndexOf(IIdx) > -1;
                                                    if (!flag && IIdx > -1)
                                                    {
                                                        authcode = IIdx.ToString();
                                                    }
                                                }
                                            }
                                            else if (oRem.IAuCt > 1)
                                            {
                                                // PP
                                                flag = true;
                                                int lcc = 0;
                                                // Authors sit at consecutive numbers from IAuNum,
                                                // IAuCt of them. lcc counts authors that are valid
                                                // and not excluded, and authcode keeps the last such
                                                // one.
                                                for (k = 0; k < oRem.IAuCt; k++)
                                                {
                                                    IIdx = ModMain2.GetAuthor(oRem.IAuNum + k);
                                                    if (IIdx > -1)
                                                    {
                                                        if (ModDeclare.asAuthEx.IndexOf(IIdx) < 0)
                                                            lcc += 1;
                                                        flag = flag && ModDeclare.asAuthEx.IndexOf(IIdx) > -1;
                                                        if (ModDeclare.asAuthEx.IndexOf(IIdx) < 0)
                                                        {
                                                            authcode = IIdx.ToString();
                                                        }
                                                    }
                                                }
                                                // With two or more valid authors not excluded, the
                                                // localized "Multiple" replaces the single code. If
                                                // none qualify, authcode stays empty.
                                                if (lcc > 1) // multiple authors not excluded
                                                {
                                                    authcode = ModLocal.GetLocalString("Multiple");
                                                }
                                            }
                                        }
										// no SDA file
                                        else if (oRem.ICodeSrc != -1)
                                        {
                                            // Without an SDA file, the source code itself serves
                                            // as the author code unless it is excluded.
                                            flag = ModDeclare.asAuthEx.IndexOf(oRem.ICodeSrc) > -1;
                                            if (!flag)
                                            {
                                                authcode = oRem.ICodeSrc.ToString();
                                            }
                                        }
                                    }
                                    else if (bSdaExists)
                                    {
                                        if (oRem.IAuCt < 2)
                                        {
                                            if (ModDeclare.nLoadedBook == 26)
                                            {
                                                IIdx = oRem.IAuNum;
                                                flag = ModDeclare.asAuthEx.IndexOf(IIdx) > -1;
                                                if (!flag && IIdx > -1)
                                                {
                                                    authcode = IIdx.ToString();
                                                }
                                            }
                                            else
                                            {
                                                IIdx = ModMain2.GetAuthor(oRem.IAuNum);
                                                flag = ModDeclare.asAuthEx.IndexOf(IIdx) > -1;
                                            }
                                        }
                                        else if (oRem.IAuCt > 1)
                                        {
                                            flag = true;
                                            for (k = 0; k < oRem.IAuCt; k++)
                                            {
                                                IIdx = ModMain2.GetAuthor(oRem.IAuNum + k);
                                                flag = flag && ModDeclare.asAuthEx.IndexOf(IIdx) > -1;
                                            }
                                        }
                                    }
                                    else if (oRem.ICodeSrc != -1)
                                    {
                                        flag = ModDeclare.asAuthEx.IndexOf(oRem.ICodeSrc) > -1;
                                    }

                                    // author code after remedy
                                    if (ModDeclare.bShowAuthors)
                                    {
                                        // Appended with a leading space whenever author display is
                                        // on, even if authcode is empty.
                                        NSString sauthcode = new NSString(" " + authcode);
                                        linesb.Append((string)sauthcode);
                                    }
                                    // add , between remedies
                                    if (i < cbr.oRem.Count - 1)
                                    {
                                        linesb.Append((string)(NSString)", ");
                                    }
                                }
							}
						}
					}
					arr = arr + arr2 + Environment.NewLine;
					// add line breaks to templinetext
					linesb.AppendLine();
				}
			}
            // Clearing first is required before WriteObjects. The whole text goes out as a single
            // string object.
            NSPasteboard clippy = NSPasteboard.GeneralPasteboard;
            clippy.ClearContents();
            NSString[] cliparray = new NSString[1];
            cliparray[0] = (NSString)linesb.ToString();
			
			clippy.WriteObjects(cliparray);
		}
	}

    /// <summary>
    /// On close, writes the window's position, size and left pane width back to the settings that
    /// frmClip.AwakeFromNib reads.
    /// </summary>
    class CBWDelegate: NSWindowDelegate
    {

        public override void WillClose(Foundation.NSNotification notification)
        {
            // Any exception while saving is swallowed, so closing the window still goes ahead.
            try
            {
                frmClip cbwin = (frmClip)notification.Object;
                // The ref local writes straight into the gaCBSet array slot rather than into a
                // separate copy.
                ref ModDeclare.ClipBoardSettings lidtset = ref ModDeclare.gaCBSet[((FrmClipController)cbwin.WindowController).Index];
                lidtset.location = cbwin.Frame.Location;
                ref ModDeclare.ClipBoardSettings lidtset2 = ref ModDeclare.gaCBSet[((FrmClipController)cbwin.WindowController).Index];
                lidtset2.clientsize = cbwin.Frame.Size;
                // Runs after location and clientsize are stored, so the save includes the final
                // frame.
                ModLoadSave.SaveClipboardSettings((FrmClipController)cbwin.WindowController);
                // Stored as the pane width minus 5. A 200-point pane is saved as 195 and reopens
                // at 195, since only values below 69 are raised on load.
                ModMain.SetIntValue("Settings", "Clipboard " + ((FrmClipController)cbwin.WindowController).Index.ToString() + " Panel 1", (int)cbwin.ContentView.Subviews[0].Subviews[0].Frame.Width - 5, ModDeclare.sIniFile);
            }
            catch
            {
            }
        }
    }
}
