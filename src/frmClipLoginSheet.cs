/*
 * Presents book and chapter items in outline views, saves the kept selection of a search window
 * when it closes, and builds and runs a clipboard preferences sheet in code. The outline delegate
 * moves items between the window's two selection lists, using the view's Tag to pick the list. The
 * sheet's controller loads the nib and sets the owning clipboard window on the sheet before
 * showing it. The sheet's checkbox handlers change global settings as soon as they are clicked. OK
 * then sets those globals again from the checkbox states, copies font settings to the clipboard's
 * controller, saves them and triggers a redraw, and Cancel only closes the sheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;
using System.Diagnostics;

namespace GalroVex
{
    /// <summary>
    /// Supplies cells, expansion, selection and type-select behaviour for outline views of BookChap
    /// items. SelectionDidChange treats Tag 0 as the list to pick from and Tag 1 as the list of
    /// chosen items.
    /// </summary>
    public class RxCompOutlineDelegate : NSOutlineViewDelegate
	{
		private const string CellIdentifier = "BookChapCell";
		/// <summary>
		/// The list searched by GetNextTypeSelectMatch; other callbacks read items from the outline
		/// view itself.
		/// </summary>
		private BookChapOutlineDataSource DataSource;

        public RxCompOutlineDelegate(BookChapOutlineDataSource dsource)
		{
			DataSource = dsource;
		}

		/// <summary>
		/// Reuses a cell whose identifier is the column title, or creates a borderless, clear,
		/// read-only text field with that identifier so later MakeView calls can find it. Every
		/// column branch shows the item's Name.
		/// </summary>
		public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
            BookChap itm = item as BookChap;
            NSTextField view = (NSTextField)outlineView.MakeView(tableColumn.Title, this);
            if (view == null)
			{
				view = new NSTextField();

				view.Identifier = tableColumn.Title;
				view.BackgroundColor = NSColor.Clear;
				view.Bordered = false;
				view.Selectable = false;
				view.Editable = false;
			}
            // The row index is kept in Tag so the EditingEnded handler can find the item when
            // editing ends; RowForItem gives -1 when the item is not in the view.
            view.Tag = outlineView.RowForItem(item);
            // Writes the edited text back to the item's Name; both branches assign Name, so the
            // column identifier does not change the target.
            view.EditingEnded += delegate 
			{
                BookChap itmz = (BookChap)outlineView.ItemAtRow(view.Tag);
                string sid = view.Identifier;
                switch (sid) 
				{
					case "Book":
                    case "Buch":
                        itmz.Name = view.StringValue;
                        break;
					default:
                        itmz.Name = view.StringValue;
                        break;
                }
            };
			// Setup view based on the column selected
            switch (tableColumn.Title.ToLower())
			{
				case "book":
				case "buch":
                    view.StringValue = itm.Name;
					break;
				case "selected chapters":
				case "chapter":
				case "ausgewählte kapitel":
				case "kapitel":
                    view.StringValue = itm.Name;
					break;
				default:
                    view.StringValue = itm.Name;
					break;
			}
			return view;
		}
        /// <summary>
        /// When an item holds exactly one chapter entry, has MD set, and the tab index is 2 or 6,
        /// its chapters are cleared and read again from the .nma file named by MD.MMFP. Example:
        /// sLibPath "/lib/" and MMFP "abc" give "/lib/Books/abc.nma", so sLibPath must end with a
        /// separator. Expansion is always allowed.
        /// </summary>
        public override bool ShouldExpandItem (NSOutlineView outlineView, NSObject item)
        {
            BookChap itm = (BookChap)item;
            if (itm.Chapters.Count == 1 && itm.MD != null && ModDeclare.nTabCtlIndex == 2)
            {
                // The single existing entry is discarded before the file is read.
                itm.Chapters.Clear();
                ModMain.ReadChapters(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar + itm.MD.MMFP + ".nma", itm, false);
            }
            else if (itm.Chapters.Count == 1 && itm.MD != null && ModDeclare.nTabCtlIndex == 6)
            {
                itm.Chapters.Clear();
                ModMain.ReadChapters(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar + itm.MD.MMFP + ".nma", itm, false);
            }
            return true;
        }
        /// <summary>
        /// Product group rows cannot be selected; the cast throws InvalidCastException for any item
        /// that is not a BookChap.
        /// </summary>
        public override bool ShouldSelectItem(NSOutlineView outlineView, NSObject item)
        {
            return !((BookChap)item).IsProductGroup;
        }
        /// <summary>
        /// The outline's window must be an FrmRxSearch, or the cast throws.
        /// </summary>
        public override void SelectionDidChange(NSNotification notification)
        {
            NSOutlineView dat = (NSOutlineView)notification.Object;
            FrmRxSearch wn = (FrmRxSearch)dat.Window;
            // Clearing and then setting DataSource makes treChSel reload its rows. A new delegate
            // is built each time so its DataSource points at dsChSel.
            if (dat.Tag == 0) {
                wn.treChSel.DataSource = null; 
                // SelectedRow is -1 when the selection is cleared, and then nothing is added.
                if (dat.SelectedRow > -1)
                    wn.dsChSel.BookChaps.Add((BookChap)dat.ItemAtRow(dat.SelectedRow));
                wn.treChSel.DataSource = wn.dsChSel;
                wn.treChSel.Delegate = new RxCompOutlineDelegate(wn.dsChSel);
            } else if (dat.Tag == 1) {
                // Remove the selected row from the DataSource List
                // and the outlineView control
                wn.dsChSel.BookChaps.Remove((BookChap)dat.ItemAtRow(dat.SelectedRow));
                wn.treChSel.DataSource = null;
                wn.treChSel.DataSource = wn.dsChSel;
                wn.treChSel.Delegate = new RxCompOutlineDelegate(wn.dsChSel);
            }
        }
        /// <summary>
        /// Returns the first item in DataSource.BookChaps whose Name contains the typed text, using
        /// a case-sensitive match, or null when none matches. The start and end items are ignored,
        /// so the search always runs from the top of the list. Example: names "Book" and "Chapter
        /// 1" with "Ch" typed return "Chapter 1".
        /// </summary>
        public override NSObject GetNextTypeSelectMatch(NSOutlineView outlineView, NSObject startItem, NSObject endItem, string searchString)
        {
            foreach (BookChap chp in this.DataSource.BookChaps)
			{
                if (chp.Name.Contains(searchString))
					return chp;
			}
            return null;
        }
        /// <summary>
        /// Columns may always be reordered.
        /// </summary>
        public override bool ShouldReorder (NSOutlineView outlineView, nint columnIndex, nint newColumnIndex)
        {
            return true;
        }
    }


    /// <summary>
    /// On close, joins the names of the window's dsRemSel items with ";" and saves them, then
    /// stores the sort checkbox state under "Settings" in the INI file.
    /// </summary>
    class RsSrchDelegate : NSWindowDelegate
	{
        public override void WillClose(NSNotification notification)
        {
            FrmRxSearch mW = (FrmRxSearch)notification.Object;
            string sKpSel;
            sKpSel = "";
            foreach (BookChap itm in mW.dsRemSel.BookChaps)
            {
                // Empty names are skipped. Example: names "A", "" and "B" give "A;B".
                if (itm.Name.Length > 0)
                {
                    // The separator comes only before the second and later names, so the result
                    // has no leading or trailing ";".
                    if (sKpSel.Length > 0)
                        sKpSel += ";";
                    sKpSel += itm.Name;
                }
            }
            ModSearch.SaveRxCompare(ref sKpSel);
            ModMain.SetIntValue("Settings", "Sort RxCompare Results", mW.chkSort.IntValue, ModDeclare.sIniFile);
        }
    }


	/// <summary>
	/// Register maps the Objective-C class name used by the XIB to this controller.
	/// </summary>
	[Register("frmRxSearchController")]
    public class frmRxSearchController : NSWindowController
    {
        #region Constructors

        // Called when created from unmanaged code
        public frmRxSearchController(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public frmRxSearchController(NSCoder coder) : base(coder)
        {
        }
        
        // Call to load from the XIB/NIB file
        public frmRxSearchController() : base("frmRxSearch")
        {
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        //strongly typed window accessor
        public new FrmRxSearch Window
        {
            // Throws InvalidCastException if the loaded window is not an FrmRxSearch.
            get { return (FrmRxSearch)base.Window; }
        }
    }

    /// <summary>
    /// Panel shown as a sheet over a frmClip window. Its preference controls are built in code in
    /// AwakeFromNib, not taken from the nib's outlets.
    /// </summary>
    [Register ("ClipLoginSheet")]
    public class ClipLoginSheet : NSPanel
    {
        #region Constructors

        // Called when created from unmanaged code
        public ClipLoginSheet (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ClipLoginSheet (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        // Shared initialization code
        void Initialize ()
        {
        }

        #endregion
		/// <summary>
		/// tf is the read-only heading, and tName is the editable field whose text becomes the
		/// clipboard's title on OK.
		/// </summary>
		internal NSTextField tf, tName;
        /// <summary>
        /// Holds the colour, font and checkbox controls; it gets the content view's frame and is
        /// added to the content view once filled.
        /// </summary>
        internal NSView vwRep;
        internal NSColorWell btnBck;
        /// <summary>
        /// Rows 1, 2 and 3 are the primary, secondary and remedy fonts. For each row, fp is the
        /// font name, fs the size stepper and ft the size text field.
        /// </summary>
        internal NSComboBox fp1, fp2, fp3;
        internal NSStepper fs1, fs2, fs3;
        internal NSTextField ft1, ft2, ft3;
        internal NSButton chb1, chb2, chb4, chb5, chb6, chbDef;
        /// <summary>
        /// Owning clipboard window. ShowSheet sets it, and the OK, default-clipboard and
        /// hide-remedies handlers rely on it.
        /// </summary>
        internal frmClip MW;
        /// <summary>
        /// Y positions are offsets from Frame.Height, so controls are placed down from the top
        /// edge. Example: with a height of 400 the heading sits at y 376. Checkbox states start
        /// from the globals, except chbDef and chb4, which start unchecked.
        /// </summary>
        public override void AwakeFromNib()
        {
            NSStringAttributes attributes;
            base.AwakeFromNib();


            tf = new NSTextField(new CGRect(0, Frame.Height - 24, Frame.Width, 24))
            {
                Editable = false
            };
            tf.StringValue = ModLocal.GetLocalString("Clipboard Preferences");
            this.ContentView.AddSubview(tf);
            tName = new NSTextField(new CGRect(80, Frame.Height - 48, Frame.Width - 160, 24))
            {
                Editable = true
            };
            tName.StringValue = "";
            this.ContentView.AddSubview(tName);
            
			vwRep = new NSView(ContentView.Frame);

            #region "Colours and fonts"
            NSTextField lb1;
            lb1 = new NSTextField(new CGRect(130, Frame.Height - 190, 100, 24))
            {
                StringValue = ModLocal.GetLocalString("Background"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false,
            };
            vwRep.AddSubview(lb1);
            btnBck = new NSColorWell(new CGRect(210, Frame.Height - 187, 100, 24))
            {
                Color = ModDeclare.cCBBackCol
            };
            vwRep.AddSubview(btnBck);
            attributes = new NSStringAttributes();

            NSTextField lb2;
            lb2 = new NSTextField(new CGRect(130, Frame.Height - 73, 90, 20))
            {
                StringValue = ModLocal.GetLocalString("Primary"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false,
            };
            vwRep.AddSubview(lb2);
            NSTextField lb3;
            lb3 = new NSTextField(new CGRect(130, Frame.Height - 105, 90, 20))
            {
                StringValue = ModLocal.GetLocalString("Secondary"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false,
            };
            vwRep.AddSubview(lb3);
            NSTextField lb4;
            lb4 = new NSTextField(new CGRect(130, Frame.Height - 137, 90, 20))
            {
                StringValue = ModLocal.GetLocalString("Remedy"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false,
            };
            vwRep.AddSubview(lb4);

            ft1 = new NSTextField(new CGRect(430, Frame.Height - 76, 50, 24))
            {
                StringValue = ""
            };
            vwRep.AddSubview(ft1);

            ft2 = new NSTextField(new CGRect(430, Frame.Height - 106, 50, 24))
            {
                StringValue = ""
            };
            vwRep.AddSubview(ft2);

            ft3 = new NSTextField(new CGRect(430, Frame.Height - 136, 50, 24))
            {
                StringValue = ""
            };
            vwRep.AddSubview(ft3);

            // Steppers are limited to 8 through 48. Tags 1 to 3 let the single Fs1_Activated
            // handler update the matching size field. Each field's Changed handler pushes typed
            // values back, keeping each pair in step both ways.
            fs1 = new NSStepper(new CGRect(470, Frame.Height - 78, 50, 24))
            {
                MinValue = 8,
                MaxValue = 48
            };
            fs1.Tag = 1;
            fs1.Activated += Fs1_Activated;
            ft1.Changed += ft1_Changed;
            vwRep.AddSubview(fs1);

            fs2 = new NSStepper(new CGRect(470, Frame.Height - 108, 50, 24))
            {
                MinValue = 8,
                MaxValue = 48
            }; 
			fs2.Tag = 2;
			fs2.Activated += Fs1_Activated;
			ft2.Changed += ft2_Changed;
            vwRep.AddSubview(fs2);

            fs3 = new NSStepper(new CGRect(470, Frame.Height - 138, 50, 24))
            {
                MinValue = 8,
                MaxValue = 48
            };
            fs3.Tag = 3;
			fs3.Activated += Fs1_Activated;
			ft3.Changed += ft3_Changed;
            vwRep.AddSubview(fs3);

            // Only fp1 is made non-editable and only fp1 has a selection handler; fp2 and fp3
            // follow it there.
            fp1 = new NSComboBox(new CGRect(230, Frame.Height - 80, 200, 30))
            {
                Editable = false,
                VisibleItems = 10
            };
            vwRep.AddSubview(fp1);
            fp2 = new NSComboBox(new CGRect(230, Frame.Height - 110, 200, 30))
            {
                VisibleItems = 10
            };
            vwRep.AddSubview(fp2);
            fp3 = new NSComboBox(new CGRect(230, Frame.Height - 140, 200, 30))
            {
                VisibleItems = 10
            };
            vwRep.AddSubview(fp3);
            fp1.SelectionChanged += Fp1_SelectionChanged;
            #endregion

            // Each checkbox handler flips its global at once instead of reading the box. This
            // stays in step only because the box starts from that global.
            chb1 = new NSButton(new CGRect(130, Frame.Height - 211, 250, 24))
            {
                Title = ModLocal.GetLocalString("Show book in clipboard charts")
            };
            chb1.SetButtonType(NSButtonType.Switch);
            chb1.Activated += Chb1_Activated;
            if (ModDeclare.bShowBkCb)
                chb1.IntValue = 1;
            else
                chb1.IntValue = 0;
            vwRep.AddSubview(chb1);

            chb2 = new NSButton(new CGRect(130, Frame.Height - 235, 300, 24))
            {
                Title = ModLocal.GetLocalString("Show chapter in clipboard charts")
            };
            chb2.SetButtonType(NSButtonType.Switch);
            chb2.Activated += Chb2_Activated;
            if (ModDeclare.bShowChapCb)
                chb2.IntValue = 1;
            else
                chb2.IntValue = 0;
            vwRep.AddSubview(chb2);

            chbDef = new NSButton(new CGRect(130, Frame.Height - 259, 250, 24))
            {
                Title = ModLocal.GetLocalString("Make this clipboard the default")
            };
            chbDef.SetButtonType(NSButtonType.Switch);
            chbDef.Activated += chbDef_Activated;
            vwRep.AddSubview(chbDef);

			chb4 = new NSButton(new CGRect(130, Frame.Height - 283, 250, 24))
            {
                Title = ModLocal.GetLocalString("Hide remedies")
            };
            chb4.SetButtonType(NSButtonType.Switch);
            chb4.Activated += Chb4_Activated;
            vwRep.AddSubview(chb4);

            chb5 = new NSButton(new CGRect(130, Frame.Height - 307, 500, 24))
            {
                Title = ModLocal.GetLocalString("Show remedy count on clipboards/repertorisation charts")
            };
            chb5.SetButtonType(NSButtonType.Switch);
            chb5.Activated += Chb5_Activated;
            if (ModDeclare.bShowRemCountClip)
                chb5.IntValue = 1;
            else
                chb5.IntValue = 0;
            vwRep.AddSubview(chb5);

            chb6 = new NSButton(new CGRect(130, Frame.Height - 331, 250, 24))
            {
                Title = ModLocal.GetLocalString("Apply weighting to all clipboards")
            };
            chb6.SetButtonType(NSButtonType.Switch);
            chb6.Activated += Chb6_Activated;
            if (ModDeclare.g_bWeighting)
                chb6.IntValue = 1;
            else
                chb6.IntValue = 0;
            vwRep.AddSubview(chb6);

			this.ContentView.AddSubview(vwRep);

            // OK and Cancel use fixed bottom-edge positions, unlike the controls above, which are
            // placed from the top.
            NSButton cmdOK;
            cmdOK = new NSButton(new CGRect(524, 13, 94, 24))
            {
                BezelStyle = NSBezelStyle.Rounded,
                Title = ModLocal.GetLocalString("OK")
            };
            cmdOK.Activated += LoginOK;
            this.ContentView.AddSubview(cmdOK);
            NSButton cmdCancel;
            cmdCancel = new NSButton(new CGRect(624, 13, 94, 24))
            {
                BezelStyle = NSBezelStyle.Rounded,
                Title = ModLocal.GetLocalString("Cancel")
            };
            cmdCancel.Activated += LoginCancel;
            this.ContentView.AddSubview(cmdCancel);
            // Do any additional setup after loading the view.
            ModMain.SetLocalText(this);
        }

        /// <summary>
        /// Shared by all three steppers; the Tag decides which size field receives the stepper's
        /// value.
        /// </summary>
        void Fs1_Activated(object sender, EventArgs e)
        {
            NSStepper spin = (NSStepper)sender;
            if (spin.Tag == 1)
            {
                ft1.IntValue = spin.IntValue;
            }
            else if (spin.Tag == 2)
            {
                ft2.IntValue = spin.IntValue;
            }
            else if (spin.Tag == 3)
            {
                ft3.IntValue = spin.IntValue;
            }
        }

        /// <summary>
        /// Runs on each edit of the field; text that is not numeric gives an IntValue of 0.
        /// </summary>
        void ft1_Changed(object sender, EventArgs e)
        {
            fs1.IntValue = ft1.IntValue;
        }
        void ft2_Changed(object sender, EventArgs e)
        {
            fs2.IntValue = ft2.IntValue;
        }
        void ft3_Changed(object sender, EventArgs e)
        {
            fs3.IntValue = ft3.IntValue;
        }

        void Chb1_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowBkCb = !ModDeclare.bShowBkCb;
        }
        void Chb2_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowChapCb = !ModDeclare.bShowChapCb;
        }
        /// <summary>
        /// Applies at once, not on OK. Checking adds this clipboard's index to nDefaultCB and
        /// aCPHL, and unchecking removes it. The Contains checks keep each index in a list at most
        /// once. The main window's cv is then redrawn.
        /// </summary>
        void chbDef_Activated(object sender, EventArgs e)
        {
            int nClipIndex;
			nClipIndex = ((FrmClipController)MW.WindowController).Index;
            if (chbDef.IntValue == 1)
            {
                if (!ModDeclare.nDefaultCB.Contains(nClipIndex))
                    ModDeclare.nDefaultCB.Add(nClipIndex);
                if (!ModDeclare.aCPHL.Contains(nClipIndex))
                    ModDeclare.aCPHL.Add(nClipIndex);
            }
            else
            {
                if (ModDeclare.nDefaultCB.Contains(nClipIndex))
                    ModDeclare.nDefaultCB.Remove(nClipIndex);
                if (ModDeclare.aCPHL.Contains(nClipIndex))
                    ModDeclare.aCPHL.Remove(nClipIndex);
            }
            // Invalidates the whole of cv, from the origin to its frame size.
            ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), ModDeclare.mainWindowController.Window.cv.Frame.Size));
        }
        /// <summary>
        /// Flips the per-window flag on MW rather than a global.
        /// </summary>
        void Chb4_Activated(object sender, EventArgs e)
        {
            MW.bShowClipNoRem = !MW.bShowClipNoRem;
        }
        void Chb5_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowRemCountClip = !ModDeclare.bShowRemCountClip;
        }
        void Chb6_Activated(object sender, EventArgs e)
        {
            ModDeclare.g_bWeighting = !ModDeclare.g_bWeighting;
        }
        /// <summary>
        /// Finds the chosen primary font in StdFontList and selects the same index in fp2 and fp3,
        /// so their item order must match StdFontList. A "-bold" suffix in three casings is
        /// stripped first. Example: "Helvetica-Bold" becomes "Helvetica", and if that is entry 5,
        /// fp2 and fp3 select 5. A casing like "-bOLD" passes the lower-case test but is not
        /// stripped, so the full-name lookup is used.
        /// </summary>
        void Fp1_SelectionChanged(object sender, EventArgs e)
        {
            nint intIndex2;
            intIndex2 = fp1.SelectedIndex;
            bool blConv = false;
            // The selected value is cast to NSAttributedString, so fp1 items must be attributed
            // strings.
            if (((NSAttributedString)fp1.SelectedValue).Value.ToLower().Contains("-bold"))
            {
                string strName;
                strName = ((NSAttributedString)fp1.SelectedValue).Value.Replace("-bold", "").Replace("-BOLD", "").Replace("-Bold", "");
                int intFlag;
                intFlag = -1;
                for (intFlag = 0; intFlag < ModDeclare.StdFontList.Count; intFlag++)
                {
                    if (ModDeclare.StdFontList[intFlag].Value == strName)
                    {
                        intIndex2 = intFlag;
                        blConv = true;
                        break;
                    }
                }
            }
            // Falls back to an exact match on the full name when there is no bold suffix or the
            // stripped name is not found.
            if (!blConv)
            {
                string strTemp = ((NSAttributedString)fp1.SelectedValue).Value;
                int intFlag;
                intFlag = -1;
                for (intFlag = 0; intFlag < ModDeclare.StdFontList.Count; intFlag++)
                {
                    if (ModDeclare.StdFontList[intFlag].Value == strTemp)
                    {
                        intIndex2 = intFlag;
                        blConv = true;
                        break;
                    }
                }
            }
            // Without a match blConv stays false, so the starting index from fp1 is never applied.
            if (intIndex2 > -1 & blConv)
            {
                fp2.SelectItem(intIndex2);
                fp2.ScrollItemAtIndexToTop(intIndex2);
                fp3.SelectItem(intIndex2);
                fp3.ScrollItemAtIndexToTop(intIndex2);
            }
        }
        /// <summary>
        /// Changes already made by the checkbox handlers stay in effect after Cancel.
        /// </summary>
        void LoginCancel(object sender, EventArgs e)
        {
            NSApplication.SharedApplication.EndSheet(this);
            this.Close();
        }
        /// <summary>
        /// Copies the background colour, font names and sizes, title and flags into the clipboard
        /// controller, the globals and gaCBSet. It saves fonts and the INI file and requests
        /// redraws. If an exception occurs, its message, with any inner message, is shown, and
        /// updates made before it remain.
        /// </summary>
        void LoginOK(object sender, EventArgs e)
        {
            FrmClipController cc = (FrmClipController)MW.WindowController;
            try
            {
                int nClipIndex;
				nClipIndex = cc.Index;
                ModDeclare.cCBBackCol = btnBck.Color;
                // Sizes come from the steppers, not the size fields, so a typed size counts only
                // after the field's Changed handler copies it to the stepper.
                cc.fntClipStd[0].Name = fp1.StringValue;
                cc.fntClipStd[0].Size = (float)fs1.DoubleValue;
                cc.fntClipStd[1].Name = fp2.StringValue;
                cc.fntClipStd[2].Name = fp3.StringValue;
                cc.fntClipStd[1].Size = (float)fs2.DoubleValue;
                cc.fntClipStd[2].Size = (float)fs3.DoubleValue;
                // Keys are numbered from 1. Example: clipboard index 0 saves as "Font Clipboard 1
                // Primary".
                ModLoadSave.SaveFontSettings("Font Clipboard " + (nClipIndex + 1).ToString() + " Primary", cc.fntClipStd[0]);
                ModLoadSave.SaveFontSettings("Font Clipboard " + (nClipIndex + 1).ToString() + " Secondary", cc.fntClipStd[1]);
                ModLoadSave.SaveFontSettings("Font Clipboard " + (nClipIndex + 1).ToString() + " Remedy", cc.fntClipStd[2]);
                MW.Title = tName.StringValue;
                // Sets each flag from its checkbox, replacing the toggles made by the click
                // handlers.
                ModDeclare.bShowBkCb = chb1.IntValue == 1;
                ModDeclare.bShowChapCb = chb2.IntValue == 1;
                MW.bShowClipNoRem = chb4.IntValue == 1;
                ModDeclare.bShowRemCountClip = chb5.IntValue == 1;
                ModDeclare.g_bWeighting = chb6.IntValue == 1;
                // An index outside gaCBSet throws here and is handled by the catch below.
                ModDeclare.gaCBSet[nClipIndex].Username = tName.StringValue;
                ModDeclare.gaCBSet[nClipIndex].bShowClipNoRem = MW.bShowClipNoRem;
                // Called before the redraw requests on this window's views and the main window's
                // cv.
                MW.cbdv.RefreshAttr();
                MW.cbdv.SetNeedsDisplayInRect(MW.cbdv.Frame);
                MW.cv.SetNeedsDisplayInRect(MW.cv.Frame);
                ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
                // Runs after all settings above have been assigned.
                ModLoadSave.RunSaveINIFile();
            }
            catch (Exception ex)
            {
                string strMes;
                strMes = ex.Message;
                if (ex.InnerException != null) strMes = strMes + Environment.NewLine + ex.InnerException.Message;
                ModMain.ShowMessage(strMes);
            }
            // Placed after the try, so the sheet ends whether or not saving succeeded.
            NSApplication.SharedApplication.EndSheet(this);
            this.Close();
        }

        [Outlet]
        NSComboBox cbChapter { get; set; }

        [Outlet]
        NSButton chkIgnoreNoRem { get; set; }

        [Outlet]
        NSTextField loginPassword { get; set; }

        [Outlet]
        NSTextField loginUser { get; set; }

        [Outlet]
        NSButtonCell rbFirst { get; set; }

        [Outlet]
        NSButtonCell rbPosn { get; set; }

        [Outlet]
        NSTextField Text1 { get; set; }

        [Outlet]
        NSTextField Text2 { get; set; }

        [Outlet]
        NSTextField Text3 { get; set; }

        [Outlet]
        NSTextField Text4 { get; set; }

        [Outlet]
        ClipLoginSheet window { get; set; }

        /// <summary>
        /// Disposes each nib outlet and sets it to null, so a second call skips the ones already
        /// released.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (loginPassword != null) {
                loginPassword.Dispose ();
                loginPassword = null;
            }

            if (loginUser != null) {
                loginUser.Dispose ();
                loginUser = null;
            }

            if (window != null) {
                window.Dispose ();
                window = null;
            }

            if (cbChapter != null) {
                cbChapter.Dispose ();
                cbChapter = null;
            }

            if (Text1 != null) {
                Text1.Dispose ();
                Text1 = null;
            }

            if (Text2 != null) {
                Text2.Dispose ();
                Text2 = null;
            }

            if (Text3 != null) {
                Text3.Dispose ();
                Text3 = null;
            }

            if (Text4 != null) {
                Text4.Dispose ();
                Text4 = null;
            }

            if (rbFirst != null) {
                rbFirst.Dispose ();
                rbFirst = null;
            }

            if (rbPosn != null) {
                rbPosn.Dispose ();
                rbPosn = null;
            }

            if (chkIgnoreNoRem != null) {
                chkIgnoreNoRem.Dispose ();
                chkIgnoreNoRem = null;
            }
        }
    }


	/// <summary>
	/// Loads the ClipLoginSheet nib with itself as owner, which fills Window through the "window"
	/// export. ShowSheet then attaches the sheet to a clipboard window.
	/// </summary>
	public class ClipLoginSheetController : NSObject
    {
        [Export("window")]
        public ClipLoginSheet Window { get; set; }

        public bool Canceled { get; set; }
		internal frmClip MW;
        public ClipLoginSheetController()
        {
            NSBundle.LoadNib("ClipLoginSheet", this);
        }
        
        public void ShowSheet(NSWindow inWindow)
        {
            // MW must be set before BeginSheet because the sheet's OK and checkbox handlers use
            // it; the cast throws if inWindow is not a frmClip.
            Window.MW = (frmClip)inWindow;
            NSApplication.SharedApplication.BeginSheet(Window, inWindow);
        }
    }
}
