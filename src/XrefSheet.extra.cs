/*
 * Lets the user view and change a list of words and their synonyms in a sheet panel. AwakeFromNib
 * builds the two tables and all buttons in code, then parses ModDeclare.aCross into aData, where
 * each entry is a comma-separated word followed by its synonyms. The edit handlers change aData,
 * rebuild the table sources through ReloadWordsList or ReloadSynonyms, and set bEdited.
 * BtnApply_Activated writes aData to XRef.dta under ModDeclare.sDocPath and clears that flag, and
 * BtnClose_Activated offers to save when the flag is set before it ends the sheet.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.IO;


namespace GalroVex
{
	/// <summary>
	/// Exposes the class to the Objective-C runtime under this name so the nib can create it.
	/// </summary>
	[Register("XrefSheet")]
	public class XrefSheet : NSPanel
	{
		/// <summary>
		/// Container sized to the content view that holds both table scroll views; it is added to
		/// the content view after the buttons.
		/// </summary>
		internal NSView vwRep;
		internal NSTableView LstWords;
		internal NSTableView LstSyn;
		/// <summary>
		/// Row source for LstWords; its Wd list is filled in aData order on each rebuild, so a
		/// selected row index is also a Wd index.
		/// </summary>
		internal SynonymSource lb1;
		/// <summary>
		/// Row source for LstSyn, holding the synonyms of the word selected in LstWords.
		/// </summary>
		internal WordSource lb2;
		/// <summary>
		/// Working copy of the words and synonyms; changes stay here until Save writes them to
		/// disk.
		/// </summary>
		internal List<Synonym> aData;
		/// <summary>
		/// True while aData holds changes that Save has not written; Close reads it to decide
		/// whether to offer saving.
		/// </summary>
		private bool bEdited=false;



		#region Constructors

		// Called when loaded from nib
		public XrefSheet(IntPtr handle) : base (handle)
		{
			Initialize();
		}

		// Called when loaded from nib
		[Export ("initWithCoder:")]
		public XrefSheet(NSCoder coder) : base (coder)
		{
			Initialize();
		}

		void Initialize()
		{
		}

		#endregion

		//strongly typed window accessor
		[Outlet]
		private XrefSheet window { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
			int p;

            vwRep = new NSView(ContentView.Frame);


            // The left table fills about half the width above a 55-point band kept for buttons;
            // for a 640 by 640 content view it is 299 wide and 584 tall.
            var ns1 = new NSScrollView(new CGRect(1, 55, vwRep.Frame.Width / 2 -21 , vwRep.Frame.Height - 56)) {
				AutoresizingMask=NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable,
				AutoresizesSubviews=true,HasVerticalScroller = true, HasVerticalRuler = false, AutohidesScrollers=false};

            LstWords = new NSTableView(new CoreGraphics.CGRect(0, 0, ns1.Frame.Width, ns1.Frame.Height))
            {
                AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable,
                AutoresizesSubviews = true
            };

            var b1 = new NSTableColumn("Word")
			{
				Editable=false,
			    Title=ModLocal.GetLocalString("Word"),MinWidth=1200
			};
			LstWords.AddColumn(b1);
			LstWords.HeaderView.Hidden = false;
			ns1.DocumentView = LstWords;

			vwRep.AddSubview(ns1);

            // The right table starts past the middle; for a 640-point width it begins at x 340 and
            // is 340 wide.
            var ns2 = new NSScrollView(new CGRect(vwRep.Frame.Width/2 +20, 55, vwRep.Frame.Width / 2 + 20, vwRep.Frame.Height - 56))
            {
                AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable,
                AutoresizesSubviews = true,
                HasVerticalScroller = true,
                HasVerticalRuler = false,
                AutohidesScrollers = false
            };

            LstSyn = new NSTableView(new CoreGraphics.CGRect(0, 0, ns2.Frame.Width, ns2.Frame.Height))
            {
                AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable,
                AutoresizesSubviews = true
            };
            var b2 = new NSTableColumn("Word")
            {
                Editable = false,
                Title = ModLocal.GetLocalString("Synonyms"),
                MinWidth = 1200
            };
			LstSyn.AddColumn(b2);
			LstSyn.HeaderView.Hidden = false;
            ns2.DocumentView = LstSyn;

            vwRep.AddSubview(ns2);


			// The bottom row buttons are 120 wide and sit edge to edge from Clear at 146 to Close
			// ending at 626.
			var btnOk = new NSButton(new CGRect(506, 0, 120, 32))
			{
                BezelStyle = NSBezelStyle.RoundRect,
                Title = ModLocal.GetLocalString("Close")
			};
			btnOk.Activated += BtnClose_Activated;
            ContentView.AddSubview(btnOk);

            var btnApply = new NSButton(new CGRect(386, 0, 120, 32))
            {
                BezelStyle = NSBezelStyle.RoundRect,
                Title = ModLocal.GetLocalString("Save")
            };
            btnApply.Activated += BtnApply_Activated;
            ContentView.AddSubview(btnApply);

            // Buttons at x 40 to 200 act on the LstWords selection; those at 360 to 520 act on the
            // LstSyn selection.
            var btnNewWord = new NSButton(new CGRect(40, 20, 80, 32))
			{
				BezelStyle = NSBezelStyle.RoundRect,
				Title=ModLocal.GetLocalString("Add")
			};
            btnNewWord.Activated += BtnAddWord_Activated;
			ContentView.AddSubview (btnNewWord);

			var btnEditWord = new NSButton(new CGRect(120, 20, 80, 32))
			{
				BezelStyle = NSBezelStyle.RoundRect,
				Title=ModLocal.GetLocalString("Edit")
			};
            btnEditWord.Activated += BtnEditWord_Activated;
			ContentView.AddSubview (btnEditWord);

			var btnDelWord = new NSButton(new CGRect(200, 20, 80, 32))
			{
				BezelStyle = NSBezelStyle.RoundRect,
                Title = ModLocal.GetLocalString("Delete")
			};
            btnDelWord.Activated += BtnDelWord_Activated;
			ContentView.AddSubview (btnDelWord);

			var btnNewSyn = new NSButton(new CGRect(360, 20, 80, 32))
			{
				BezelStyle = NSBezelStyle.RoundRect,
                Title = ModLocal.GetLocalString("Add")
			};
            btnNewSyn.Activated += BtnAddSyn_Activated;
			ContentView.AddSubview (btnNewSyn);

			var btnEditSyn = new NSButton(new CGRect(440, 20, 80, 32))
			{
				BezelStyle = NSBezelStyle.RoundRect,
                Title = ModLocal.GetLocalString("Edit")
			};
            btnEditSyn.Activated += BtnEditSyn_Activated;
			ContentView.AddSubview (btnEditSyn);

			var btnDelSyn = new NSButton(new CGRect(520, 20, 80, 32))
			{
				BezelStyle = NSBezelStyle.RoundRect,
                Title = ModLocal.GetLocalString("Delete")
			};
            btnDelSyn.Activated += BtnDelSyn_Activated;
			ContentView.AddSubview (btnDelSyn);

            var btnRestore = new NSButton(new CGRect(266, 0, 120, 32))
            {
                BezelStyle = NSBezelStyle.RoundRect,
                Title = ModLocal.GetLocalString("Restore")
            };
            btnRestore.Activated += BtnRestore_Activated;
            ContentView.AddSubview(btnRestore);

            var btnClear = new NSButton(new CGRect(146, 0, 120, 32))
            {
                BezelStyle = NSBezelStyle.RoundRect,
                Title = ModLocal.GetLocalString("Clear")
            };
            btnClear.Activated += BtnClear_Activated;
            ContentView.AddSubview(btnClear);

            ContentView.AddSubview(vwRep);

            ModMain.SetLocalText(this);

			lb1 = new SynonymSource();
            lb2 = new WordSource();
            aData = new List<Synonym>();
            string[] s;
            Synonym z;
            try
            {
                // Each entry splits on commas into a word and its synonyms, so "BIG,LARGE,HUGE"
                // gives sWord "BIG" and lSyn LARGE and HUGE; an entry with no comma gives a word
                // with an empty synonym list.
                for (p = 0; p <= ModDeclare.aCross.Count - 1; p++)
                {
                    s = ModDeclare.aCross[p].Split(new char[] { ',' });
                    z = new Synonym();
                    z.sWord = s[0];
                    z.lSyn = new List<string>();
                    for (int q = 1; q <= s.GetUpperBound(0); q++)
                    {
                        z.lSyn.Add(s[q]);
                    }
                    aData.Add(z);
                }
		        
		        // Words are copied in aData order so table rows line up with aData positions.
		        for (p = 0; p <= aData.Count - 1; p++)
				{
				    lb1.Wd.Add(aData[p].sWord);
                    
				}
		        LstWords.DataSource = lb1 as INSTableViewDataSource;
		        LstWords.Delegate = new SynonymDelegate(lb1);
            }
            catch { }
		}

        private void BtnClear_Activated(object sender, EventArgs e)
        {
            // Only the first alert button proceeds; any other answer leaves the data as it was.
            if (ModMain.AskYN(ModLocal.GetLocalString("Are you sure you want to remove all words and synonyms?"), ModLocal.GetLocalString("Remove all word and synonyms")) != (int)NSAlertButtonReturn.First) return;

            aData = new List<Synonym>();

            ReloadWordsList();

            bEdited = true;
        }

		/// <summary>
		/// Linear search of aData by word, ignoring case; returns the index of the first match or
		/// -1. Because Add and Edit store words in upper case, typed lower-case text still matches.
		/// </summary>
		private int Wordindex(string sWord)
		{
		    for (int p = 0; p <= aData.Count - 1; p++)
				if (string.Compare(sWord,aData[p].sWord,true)==0)
					return p;
			return -1;
		}

		/// <summary>
		/// Searches the synonyms of entry w, ignoring case, and returns the first match's index; a
		/// w of -1 returns -1 without touching aData.
		/// </summary>
		private int Synonymindex(string sSyn, int w)
		{
			if (w>-1)
			{
                for (int p = 0; p <= aData[w].lSyn.Count - 1; p++)
					if (string.Compare(sSyn,aData[w].lSyn[p],true)==0)
						return p;
			}
			return -1;
		}

		/// <summary>
		/// Builds a fresh source from aData and rebinds LstWords so the table shows the current
		/// words; the synonym table is left as it is.
		/// </summary>
		private void ReloadWordsList()
		{
			lb1 = new SynonymSource();
            for (int p = 0; p <= aData.Count - 1; p++)
            {
                lb1.Wd.Add(aData[p].sWord);
            }
		    LstWords.DataSource = lb1 as INSTableViewDataSource;
		    LstWords.Delegate = new SynonymDelegate(lb1);
		}

        /// <summary>
        /// Fills a new lb2 from the aData entry whose word equals the selected row's text and binds
        /// it to LstSyn. Any exception, such as from a row index of -1, is swallowed.
        /// </summary>
        internal void ReloadSynonyms()
        {
		    lb2 = new WordSource();
            try
            {
                for (int p = 0; p <= aData.Count - 1; p++)
                {
                    // The equality test is case-sensitive; it matches because Wd was copied from
                    // the aData words.
                    if (lb1.Wd[(int) LstWords.SelectedRow] == aData[p].sWord)
                    {
                        lb2.Wd.AddRange(aData[p].lSyn);
                        break;
                    }
                }
		        LstSyn.DataSource = lb2 as INSTableViewDataSource;
		        LstSyn.Delegate = new WordDelegate(lb2);
            }
            catch
            { }
        }

		private void BtnRestore_Activated(object sender, EventArgs e)
		{
			if (ModMain.AskYN(ModLocal.GetLocalString("Are you sure you want to restore the original synonyms?"),ModLocal.GetLocalString("Restore word and synonyms"))!=(int)NSAlertButtonReturn.First) return;

			// The saved file is deleted before ModMain.LoadSynonyms refills ModDeclare.aCross,
			// which is then parsed the same way as in AwakeFromNib.
			if (File.Exists(ModDeclare.sDocPath + "XRef.dta"))
			    File.Delete (ModDeclare.sDocPath + "XRef.dta");
			ModMain.LoadSynonyms ();
            aData = new List<Synonym>();
            string[] s;
            Synonym z;
            for (int p = 0; p <= ModDeclare.aCross.Count - 1; p++)
			{
				s = ModDeclare.aCross[p].Split(new char[] {','});
                z = new Synonym();
                z.sWord=s[0];
                z.lSyn = new List<string>();
                for (int q = 1; q <= s.GetUpperBound(0); q++)
                {
                    z.lSyn.Add(s[q]);
                }
                aData.Add(z);
			}
			ReloadWordsList();
			// Binds LstSyn to an empty source so no synonyms show after the word list is rebuilt.
			lb2 = new WordSource();
            LstSyn.DataSource = lb2 as INSTableViewDataSource;
		    LstSyn.Delegate = new WordDelegate(lb2);
		}

		/// <summary>
		/// Cancelling the dialog adds nothing. A word equal to an existing one is added as a second
		/// entry, and Wordindex then finds only the first of them.
		/// </summary>
		private void BtnAddWord_Activated(object sender, EventArgs e)
		{
		    string sWord = "";
		    if (!ModMain2.ShowInputDialog(ModLocal.GetLocalString("Input new word"), ref sWord)) return;

		    sWord = sWord.ToUpper();
		    Synonym z = new Synonym();
		    z.sWord=sWord;
		    z.lSyn=new List<string>();
		    aData.Add(z);
		    // Re-sorting with Synonym's default comparison keeps aData, and so the rebuilt word
		    // rows, in that order.
		    aData.Sort();
		    ReloadWordsList();
		    bEdited = true;
		}

		/// <summary>
		/// The dialog is prefilled with the selected word; the new text replaces it in upper case
		/// and the list is re-sorted.
		/// </summary>
		private void BtnEditWord_Activated(object sender, EventArgs e)
		{
            if (LstWords.SelectedRow == -1) { return; }
            string sWord = lb1.Wd[(int)LstWords.SelectedRow];
		    if (!ModMain2.ShowInputDialog (ModLocal.GetLocalString("Edit word"),ref sWord)) return;
		    int p = Wordindex(lb1.Wd[(int)LstWords.SelectedRow]);
		    if (p <= -1) return;
		    aData[p].sWord=sWord.ToUpper();
		    aData.Sort();
		    ReloadWordsList();
		    bEdited = true;
		}

		/// <summary>
		/// The prompt names the selected word; on confirmation its entry and all of its synonyms
		/// are removed from aData.
		/// </summary>
		private void BtnDelWord_Activated(object sender, EventArgs e)
		{
			if (LstWords.SelectedRow==-1) return;
			try
			{
				if (ModMain.AskYN(ModLocal.GetLocalString("Are you sure you want to remove ") + lb1.Wd[(int) LstWords.SelectedRow] + ModLocal.GetLocalString(" and all synonyms?"), ModLocal.GetLocalString("Delete word and synonyms")) != (int)NSAlertButtonReturn.First) return;

				int p = Wordindex (lb1.Wd[(int) LstWords.SelectedRow]);
                if (p <= -1) return;
                aData.RemoveAt(p);
			    ReloadWordsList();
			    bEdited = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// The new synonym goes to the selected word in upper case, that word's list is re-sorted,
		/// and ReloadSynonyms shows the result.
		/// </summary>
		private void BtnAddSyn_Activated(object sender, EventArgs e)
		{
			if (LstWords.SelectedRow==-1) return;
			string sSyn="";
            if (!ModMain2.ShowInputDialog (ModLocal.GetLocalString("Input new synonym"), ref sSyn)) { return; }

		    int p = Wordindex(lb1.Wd[(int) LstWords.SelectedRow]);
		    if (p <= -1) return;
		    aData[p].lSyn.Add(sSyn.ToUpper());
		    aData[p].lSyn.Sort();
		    ReloadSynonyms();
		    bEdited = true;
		}

		private void BtnEditSyn_Activated(object sender, EventArgs e)
		{
            // The selected row must fall within lb2.Wd before the lookups index into it.
            if (LstSyn.SelectedRow == -1 || LstSyn.SelectedRow >= lb2.Wd.Count) { return; }
            string sSyn = lb2.Wd[(int)LstSyn.SelectedRow];
            if (!ModMain2.ShowInputDialog(ModLocal.GetLocalString("Edit synonym"), ref sSyn)) { return; }
		    int p = Wordindex(lb1.Wd[(int)LstWords.SelectedRow]);
		    if (p <= -1) return;
		    int w = Synonymindex(lb2.Wd[(int)LstSyn.SelectedRow], p);
		    if (w <= -1) return;
		    // Replaces the synonym in place without re-sorting, so it keeps its position in the
		    // list.
		    aData[p].lSyn[w]=sSyn.ToUpper();
		    ReloadSynonyms();
		    bEdited = true;
		}

		/// <summary>
		/// After confirmation, the matching synonym is found by text in the selected word's list
		/// and removed.
		/// </summary>
		private void BtnDelSyn_Activated(object sender, EventArgs e)
		{
			if (LstSyn.SelectedRow==-1 || LstSyn.SelectedRow >= lb2.Wd.Count) return;
            string sSyn = lb2.Wd[(int)LstSyn.SelectedRow];
			if (ModMain.AskYN(ModLocal.GetLocalString("Are you sure you want to remove ") + lb2.Wd[(int) LstSyn.SelectedRow] + ModLocal.GetLocalString(" from the synonyms?"), ModLocal.GetLocalString("Delete synonym")) != (int)NSAlertButtonReturn.First) return;

			int p = Wordindex (lb1.Wd[(int) LstWords.SelectedRow]);
            if (p <= -1) return;
            int w = Synonymindex(lb2.Wd[(int)LstSyn.SelectedRow], p);
            if (w <= -1) return;
            aData[p].lSyn.RemoveAt(w);
		    ReloadSynonyms();

            bEdited = true;
		}

		/// <summary>
		/// Writes each entry as one string "WORD,SYN1,SYN2", the same comma form parsed from
		/// aCross. BinaryWriter.Write(string) prefixes each string with its byte length in the
		/// ModDeclare.fEncU encoding, and FileMode.Create replaces any existing file. Synonyms are
		/// upper-cased here, while the word is written as stored.
		/// </summary>
		private void BtnApply_Activated(object sender, EventArgs e)
		{
		    FileStream outStream = new FileStream (ModDeclare.sDocPath + "XRef.dta",FileMode.Create);
		    BinaryWriter writer = new BinaryWriter (outStream,ModDeclare.fEncU);
		    foreach (Synonym s in aData)
		    {
                var sLine = s.sWord;
                for (int w = 0; w <= s.lSyn.Count - 1; w++)
		       {
		           sLine += ",";
                    sLine += s.lSyn[w].ToUpper();
               }
		       writer.Write(sLine);
		    }
		    writer.Close();
		    outStream.Close();
            bEdited=false;
		}

		private void BtnClose_Activated(object sender, EventArgs e)
		{
            // Saving is offered only when bEdited is set, and only the first alert button saves.
            if (bEdited && ModMain.AskOKC(ModLocal.GetLocalString("Save"), ModLocal.GetLocalString("Click OK to save the changes you made or Cancel to discard")) == (int)NSAlertButtonReturn.First)
            {
                BtnApply_Activated(sender, e);
            }

            // Synonyms are reloaded through ModMain on every close, after any save, and then the
            // sheet is ended before the panel closes.
            ModMain.LoadSynonyms();
		    NSApplication.SharedApplication.EndSheet(this);
            this.Close();
		}
	}
}
