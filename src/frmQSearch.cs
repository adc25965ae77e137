/*
 * Quick Search sheet: the user types up to three words, and SearchRubrics turns them into search
 * words with spelling variants and index matches. It combines their index hits with AND or OR,
 * adds rubrics from user files, and lists the hits that fall in the chapters of the book in sBook.
 * Return in the text field runs the search; the window's Return handling and the Open button call
 * OpenRubric, which stores the selected rubric in ModDeclare.qsRubric, while Esc and Close clear
 * it. The search words live in the shared ModDeclare.lRepSearchString list, which each search
 * clears. QSWindowDelegate ends the sheet and stops the modal loop on every close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using AppKit;
using CoreGraphics;
using Foundation;
using Nevron.Nov.Mac;
using Nevron.Nov.Text;
using Nevron.Nov.Text.UI;
using Nevron.Nov.UI;

namespace GalroVex
{
	[Register("frmQSearch")]
	public class frmQSearch : NSWindow
	{
		#region Constructors
		public frmQSearch (IntPtr handle) : base(handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public frmQSearch(NSCoder coder) : base(coder)
		{
		}

		#endregion
		internal NSTableView tv;
		internal NSScrollView svAu1;
		internal string sBook;
		private string sMsg;
		private string sMsg1;
		/// <summary>
		/// Reset to 3 each time a validation message is put in sMsg1.
		/// </summary>
		private int TmrCtr = 3;
		internal CVPanel tb;
		private QSEnterView textView;
		/// <summary>
		/// Hit list shown in tv. It is replaced on each search, and OpenRubric reads it by the
		/// selected row index.
		/// </summary>
		private QSHitDataSource dsQSH;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			 this.Delegate = new QSWindowDelegate();
			Title = ModLocal.GetLocalString("Quick Search");
			// The scroll view starts 10 from the left and 30 from the bottom, and is 60 narrower
			// and 60 lower than the window frame; the table gets the same rectangle and becomes
			// the scroll view's document view.
			var winRect = new CGRect(10, 30, this.Frame.Width - 40 - 20, this.Frame.Height - 60);
			svAu1 = new NSScrollView(winRect)
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				BackgroundColor = NSColor.White,
				HasVerticalScroller = true,
				Hidden = false
			};

			this.tv = new NSTableView(winRect)
			{
				BackgroundColor = NSColor.White
			};

			// Each column carries a sort descriptor keyed on its title, so the table offers header
			// sorting by that key.
			NSTableColumn col1 = new NSTableColumn("1")
			{
				SortDescriptorPrototype = new NSSortDescriptor("Rubric", true),
				Title = "Rubric",
				Width = 400
			};
			this.tv.AddColumn(col1);
			col1 = new NSTableColumn("2")
			{
				SortDescriptorPrototype = new NSSortDescriptor("Chapter", true),
				Title = "Chapter",
				Width = 80
			};
			this.tv.AddColumn(col1);
			
			this.svAu1.DocumentView = this.tv;
			// col1 now holds the Chapter column, so this is the column that gets the table width
			// less 10.
			col1.Width = this.tv.Frame.Width - 10;
			this.ContentView.AddSubview(this.svAu1);
			this.svAu1.Hidden = false;
			this.CreateToolbar();

		}

		/// <summary>
		/// Builds a 30-high strip across the top of the content view. MinYMargin lets the bottom
		/// margin stretch, so the strip stays at the top when the window is resized.
		/// </summary>
		private void CreateToolbar()
		{
			
			tb = new CVPanel(new CGRect(ContentView.Frame.Left, ContentView.Frame.Height - 30, ContentView.Frame.Width, 30)) 
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin
			};
			
			// The search field sits at the strip's left edge, and the buttons start at x 164, just
			// right of its 160 width.
			textView = new QSEnterView(new CGRect(0, 0, 160, 28));
			tb.AddSubview(textView);

			NSButton btn1;
			nfloat xx = 164;
			// i supplies each button's Tag: 0 Search, 1 Open, 2 Close. These match the cases in
			// HandleToolbarClick.
			nint i = 0;
			btn1 = Createbutton("Search", ModDeclare.sResPath + "MoveUp48.png", xx);
			btn1.Tag = i;
			btn1.Activated += this.HandleToolbarClick;
			i++;
			tb.AddSubview(btn1);
			// Each next button starts 4 points after the right edge of the previous one, whose
			// width Createbutton fitted to its title.
			xx += btn1.Frame.Width + 4;

			btn1 = Createbutton("Open", ModDeclare.sResPath + "MoveDn48.png", xx);			
			tb.AddSubview(btn1);
			btn1.Tag = i;
			btn1.Activated += this.HandleToolbarClick;
			i++;
			xx += btn1.Frame.Width + 4;

			btn1 = Createbutton("Close", ModDeclare.sResPath + "Select.48.png", xx);
			btn1.Tag = i;
			btn1.Activated += this.HandleToolbarClick;
			i++;
			tb.AddSubview(btn1);
			xx += btn1.Frame.Width + 4;
			ContentView.AddSubview(tb);
			
		}


		public override void KeyDown(NSEvent theEvent)
		{
			// Base handling runs first, then the key code picks the action; codes not listed do
			// nothing more.
			base.KeyDown(theEvent);

			var key = theEvent.KeyCode;
			switch (key)
			{
				case 36:		//	Return
				// 76 is handled the same as Return.
				case 76:
				{
					OpenRubric();
					break;
				}
				case 53:			//	Esc
				{
					CloseWindow();
					break;
				}
				// This code closes the window only while Command is held.
				case 13:
				{
					if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask))
					{
						CloseWindow();
					}
					break;
				}
			}
		}


		public override void PerformClose(NSObject sender)
		{
			// Base closing runs first, then CloseWindow clears qsRubric and ends the sheet, just
			// as the Close button does.
			base.PerformClose(sender);
			CloseWindow();
		}


		/// <summary>
		/// Sizes a borderless on/off button to its localized title: the width is the title's
		/// measured width in the button font, raised to at least 48, plus 4. A title 30 wide gives
		/// 52, and one 60 wide gives 64; the button is placed at x xx, y 0, 28 high.
		/// </summary>
		private NSButton Createbutton(string title, string filename, nfloat xx)
		{
			NSButton btn1 = new NSButton()
			{
				Bordered = false,
				Title = ModLocal.GetLocalString(title)
			};

			btn1.Frame = new CGRect(xx, 0, 48, 28);
			
			btn1.SetButtonType(NSButtonType.OnOff);
			var strTitle = new NSString(btn1.Title);
			NSStringAttributes attr = new NSStringAttributes() { Font = btn1.Font };
			var width = strTitle.StringSize(attr).Width;
			if (width < 48) { width = 48; }
			btn1.SetFrameSize(new CGSize(width + 4, 28)); 
			return btn1;
		}


		/// <summary>
		/// The tag set in CreateToolbar picks the action. Any other tag is shown in an alert, and a
		/// failure while showing it is written to the log.
		/// </summary>
		private void HandleToolbarClick(object sender, EventArgs e)
		{
			NSButton sender1 = (NSButton)sender;
			var iX = (long)sender1.Tag;
			switch (iX)
			{
				case 0:		//	Search
				{
					SearchRubrics();
					break;
				}
				case 1:		//	Open
				{
					OpenRubric();
					break;
				}
				case 2:		//	Close
				{
					CloseWindow();
					break;
				}
				case 3:		//	Link
				{
					break;
				}
				default:
				{
					try
					{
						var am = new NSAlert
						{
							MessageText = ((NSButton)sender).Tag.ToString()
						};
						am.RunModal();
					}
					catch (Exception ex)
					{
						ModMain2.WriteLog(ex.Message, "Quick Search, HandleToolbarClick");
					}
					break;
				}
			}

		}


		/// <summary>
		/// Checks the word count and length, builds ModDeclare.lRepSearchString with variants,
		/// reads and combines the index hits, and adds user rubrics. It then fills a new
		/// QSHitDataSource with one row per chapter and section found among sBook's chapters.
		/// Failures after the checks are shown together with iCheck, which counts the stages
		/// passed.
		/// </summary>
		internal void SearchRubrics()
		{
			int i, j;
			var found = new ArrayList();
			int iCheck = 0;
			try
			{
				string text = textView.StringValue.Trim();

				// Splitting on single spaces, more than three parts is refused, as "red warm dry
				// cold" has upper bound 3. The message goes to sMsg1 with TmrCtr reset, and
				// nothing is searched.
				if (text.Split(" ").GetUpperBound(0) > 2)
				{
					this.TmrCtr = 3;
					this.sMsg1 = ModLocal.GetLocalString("A maximum of 3 words can be used to search");
					return;
				}

				// Each space-separated part needs at least 3 characters. Two spaces in a row give
				// an empty part, so "heat  cold" is refused too.
				for (i = 0; i <= text.Split(" ").GetUpperBound(0); i++)
				{
					if(text.Split(" ")[i].Length < 3)

					{
						this.TmrCtr = 3;
						this.sMsg1 = ModLocal.GetLocalString("You must type at least 3 characters for each word");
						return;
					}

				}

				var bf = false;
				BookChap[] ChapElement = new BookChap[3];
                try
                {
                    tv.DataSource = null;
                    tv.Delegate = null;
                    dsQSH = new QSHitDataSource();
                    
                    text = text.Trim(' ');
                    // Loads the chapters of this book. The view sorted on Chapter Code lets
                    // dv.Find look up each hit's chapter below.
                    ModDeclare.SQLiteCommand1 =
                        new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Chapters where [Book Name]=@book;",
                            ModDeclare.SQLiteConnection1);
                    ModDeclare.SQLiteCommand1.Parameters.AddWithValue("@book", this.sBook ?? "");
                    ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                    var ds = new DataTable("Chapters");
                    ModDeclare.SQLiteDataAdapter1.Fill(ds);
                    var dv = new DataView(ds) { Sort = "[Chapter Code]" };
                    // The command and adapter are disposed once the table is filled; the data
                    // table and view stay until the end of the search.
                    ModDeclare.SQLiteDataAdapter1?.Dispose();
                    ModDeclare.SQLiteCommand1?.Dispose();
                    
                    var SearchList = new ArrayList();
                    var words = new ArrayList();
                    string[] str0 = null;
                    string[] str2 = null;
                    iCheck += 1;
                    //replace commas
                    j = -1;
                    text = text.Replace(",", " ");
                    text = text.Trim();
                    // Splits on newlines and spaces with empty parts dropped, so each entry of
                    // str0 is one word.
                    str0 = text.Split(new[] { Environment.NewLine, " " }, StringSplitOptions.RemoveEmptyEntries);
                    List<string> Noise = new List<string>();
                    ModMain.LoadNoise(ref Noise);
                    j = 0;
                    for (j = 0; j <= str0.GetUpperBound(0); j++)
                    {
                        str2 = str0[j].Split(' ');

                        for (i = 0; i <= str2.GetUpperBound(0); i++)
                        {
                            // A noise word is cut from the split words, so it leaves an empty entry
                            // that adds no search word below.
                            if (Noise.IndexOf(str2[i]) > -1)
                            {
                                str0[j] = str0[j].Replace(str2[i], "");
                            }
                        }

                    }

                    Noise.Clear();

                    //remove spaces from new lines
                    text = text.Replace(" \r", "\r");

                    if ((text.IndexOf("ss", StringComparison.CurrentCultureIgnoreCase) > -1))
                    {
                        text = text + "\r" + text.Replace("ss", "ß");
                    }

                    //collect distinct search words
                    ModDeclare.lRepSearchString.Clear();
                    string[] str1 = null;
                    // An entry holding a newline loses its first character. Words go into the
                    // shared list only if no entry already holds them, so a repeated word is
                    // searched once.
                    for (i = 0; i <= str0.GetUpperBound(0); i++)
                    {
                        if (str0[i].IndexOf('\n') > -1)
                        {
                            str0[i] = str0[i].Substring(1);
                        }

                        str1 = str0[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        for (j = 0; j <= str1.GetUpperBound(0); j++)
                        {
                            bf = false;
                            foreach (Searchlist sl in ModDeclare.lRepSearchString)
                            {
                                if (sl.Holds(str1[j]))
                                {
                                    bf = true;
                                }
                            }

                            if (!bf)
                            {
                                ModDeclare.lRepSearchString.Add(new Searchlist(str1[j]));
                            }
                        }

                    }

                    iCheck += 1;
                    // Every search word gets a variant with ä, ö and ü turned into a, o and u, and
                    // ß into ss; "kühl" gives "kuhl". Contains stops the same variant from being
                    // added twice.
                    foreach (Searchlist sl in ModDeclare.lRepSearchString)
                    {
                        string tmp = sl.Word.Replace("ä", "a").Replace("ö", "o").Replace("ü", "u").Replace("ß", "ss");
                        if (!sl.Otherwords.Contains(tmp))
                        {
                            sl.Otherwords.Add(tmp);
                        }
                    }

                    // The reverse variant changes every a, o and u in the word, then ss: "fuss"
                    // becomes "füss" and then "füß".
                    if (ModDeclare.nLangNum == 2) //German
                    {
                        foreach (Searchlist sl in ModDeclare.lRepSearchString)
                        {
                            string tmp = sl.Word.Replace("a", "ä").Replace("o", "ö").Replace("u", "ü").Replace("ss", "ß");
                            if (!sl.Otherwords.Contains(tmp))
                            {
                                sl.Otherwords.Add(tmp);
                            }
                        }
                    }
                    int index;

                    foreach (Searchlist sl in ModDeclare.lRepSearchString)
                    {
                        // Only words of 3 or more letters get index expansions. Commas turned into
                        // spaces can leave shorter words, as "ab,cd" passes the length check but
                        // yields "ab" and "cd".
                        if (sl.Word.Length > 2)
                        {
                            string fnd;
                            string fndlwr;
                            fnd = sl.Word;
                            fndlwr = fnd.Replace("ä", "a").Replace("ö", "o").Replace("ü", "u").ToLower();

                            // Finds an index entry matching the word, then walks on while later
                            // entries start with it, adding each one not yet held. The walk
                            // depends on entries with the same prefix lying next to each other
                            // after the found index.
                            index = ModSearch.FindAthPartialarr(ModDeclare.aAthIndex, fnd);

                            if (index > -1)
                            {
                                var atm = ModDeclare.aAthIndex[index];
                                if (!sl.Holds(atm))
                                {
                                    sl.Otherwords.Add(atm);
                                }

                                index = index + 1;
                                while (index < ModDeclare.aAthIndex.Count && ModDeclare.aAthIndex[index].StartsWith(fnd))
                                {
                                    atm = ModDeclare.aAthIndex[index];
                                    if (!sl.Holds(atm))
                                    {
                                        sl.Otherwords.Add(atm);
                                    }

                                    index = index + 1;

                                }
                            }

                            // A second pass uses the folded lowercase form, and the entries it
                            // collects are folded the same way before being added.
                            index = ModSearch.FindAthPartialarr(ModDeclare.aAthIndex, fndlwr);

                            if (index > -1)
                            {
                                var atm = ModDeclare.aAthIndex[index].Replace("ä", "a").Replace("ö", "o").Replace("ü", "u");

                                if (!sl.Holds(atm))
                                {
                                    sl.Otherwords.Add(atm);
                                }

                                index = index + 1;
                                while (index < ModDeclare.aAthIndex.Count && ModDeclare.aAthIndex[index].StartsWith(fndlwr))
                                {
                                    atm = ModDeclare.aAthIndex[index].Replace("ä", "a").Replace("ö", "o").Replace("ü", "u");
                                    if (!sl.Holds(atm))
                                    {
                                        sl.Otherwords.Add(atm);
                                    }

                                    index = index + 1;
                                }
                            }

                        }

                    }

                    j = -1;
                    ClsCompare.SLURepFinder finder = new ClsCompare.SLURepFinder();
                    iCheck += 1;
                    List<SearchValue> SearchRange = null;
                    List<SearchValue> SearchRange1 = null;
                    List<SearchValue> SearchRange2 = null;
                    // With several words, the first word's hits seed SearchRange1 and each later
                    // word is intersected with it. Once an "or" word, English or localized, has
                    // been seen, later words are appended instead, and this stays so for all later
                    // words. "heat cold" keeps hits found for both words, and "heat or cold" keeps
                    // hits for either. SearchRange1 carries the result forward, except after the
                    // last word.
                    if (ModDeclare.lRepSearchString.Count > 1)
                    {
                        var bor = false;
                        SearchRange1 = ModSearch.ReadRepIndex(ModDeclare.lRepSearchString[0], true, false);
                        SearchRange1.Sort();
                        for (int iC = 1; iC < ModDeclare.lRepSearchString.Count; iC++)

                        {
                            if (ModDeclare.lRepSearchString[iC].Word.ToLower() == "or" ||
                                ModDeclare.lRepSearchString[iC].Word.ToLower() == ModLocal.GetLocalString("or").ToLower())
                            {
                                bor = true;
                                SearchRange = SearchRange1;
                            }
                            else
                            {
                                SearchRange2 = ModSearch.ReadRepIndex(ModDeclare.lRepSearchString[iC], true, false);
                                SearchRange2.Sort();
                                if (bor)
                                {
                                    SearchRange = new List<SearchValue>();
                                    SearchRange.AddRange(SearchRange1);
                                    SearchRange.AddRange(SearchRange2);
                                }
                                else
                                {
                                    SearchRange = ModSearch.Repintersect(SearchRange1, SearchRange2);
                                }
                            }

                            if (iC < ModDeclare.lRepSearchString.Count - 1)
                            {
                                SearchRange1 = SearchRange;
                            }
                        }

                        SearchRange.Sort();
                    }
                    else
                    {
                        // With one word, its hits are used as they are. If every word was dropped
                        // as noise, the list is empty, index 0 throws, and the catch below shows
                        // the message.
                        SearchRange = ModSearch.ReadRepIndex(ModDeclare.lRepSearchString[0], true, false);
                        SearchRange.Sort();
                    }

                    // When the USER folder exists, every rubric read from its files is added if
                    // not already present, whatever the typed words were.
                    if (Directory.Exists(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar))
                    {
                        var ff = Directory.GetFiles(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar, "UserSym*.bin");
                        int ii = 0;
                        List<Rubric> ll = new List<Rubric>();
                        foreach (string f1 in ff)
                        {
                            // The file number is the five characters after "UserSym":
                            // "UserSym00012.bin" gives 12, which is formatted back to "00012" to
                            // check that the file exists.
                            ii = Convert.ToInt32(f1.Substring(f1.IndexOf("UserSym") + 7, 5));
                            if (File.Exists(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + ii.ToString("00000") + ".bin"))
                            {
                                ll = new List<Rubric>();
                                ModUser.UserRepReader(ii, ref ll);
                                foreach (var f2 in ll)
                                {
                                    // The three numbers come from lOrdRef by division: 1203000456
                                    // gives 12, 1203 and 456.
                                    var srv = new SearchValue((int)(f2.lOrdRef / 100000000), (int)(f2.lOrdRef / 1000000), (int)(f2.lOrdRef % 10000), "", f2.lOrdRefAdd > 0, f2.lOrdRefAdd);
                                    if (!SearchRange.Contains(srv))
                                    {
                                        SearchRange.Add(srv);
                                    }
                                }
                            }
                        }
                        SearchRange.Sort();
                    }
                    
                    // Only hits whose chapter is found among sBook's chapters are listed. The ID
                    // packs chapter × 1000000 + section, so chapter 12, section 345 gives
                    // 12000345; nn keeps one row per ID, and OpenRubric unpacks it the same way.
                    List<long> nn = new List<long>();
                    foreach (SearchValue sr in SearchRange)
                    {
                        i = dv.Find(sr.NChapter);
                        if (i > -1)
                        {
                            var SearchRef = sr.NChapter * 1000000L + sr.NSection;
                            if (!nn.Contains(SearchRef))
                            {
                                var repp = ModMain.GetRepertory(sr.NSection, sr.NChapter, false);
                                dsQSH.QSHit.Add(new QSearchHit(repp.sRubric, dv[i]["Chapter Name"].ToString(), SearchRef));
                                nn.Add(SearchRef);
                            }
                        }
                    }



                    iCheck += 1;
                    iCheck += 1;
                    iCheck += 1;
                    if (SearchList.Count > 0)
                    {
                        SearchList.Sort();
                        int DSi;
                        for (i = 0; i < SearchList.Count; i++)
                        {
                            DataRowView[] drv = dv.FindRows(SearchList[i]);
                            if (drv.GetLength(0) > 0)
                            {
                                foreach (DataRowView r in drv)
                                {
                                    if (r["Book Name"].ToString()=="Sample Qrep")
                                    { }
                                    else
                                    {
                                        DSi = ModMain.DSFindvalue(ModDeclare.dsSrch, Convert.ToString(r["Book Name"]), "BookName");
                                        if (DSi != -1)
                                        {
                                            if (found.BinarySearch(SearchList[i]) < 0)
                                            {
                                                found.Add(SearchList[i]);
                                                try
                                                {
                                                    ModDeclare.dsSrch.BookChaps[DSi].Forecolour = NSColor.Black;
                                                }
                                                catch (Exception ex)
                                                {
                                                    var dd = ex.Message;// ignored
                                                }

                                                if (ModMain.NulltoBlank(r[ModDeclare.sChapterName]).Length != 0)
                                                {
                                                    ChapElement[1] = new BookChap((string)r[ModDeclare.sChapterName],
                                                        Convert.ToInt32(r["Chapter Code"]),
                                                        ModDeclare.dsSrch.BookChaps[DSi].Name,
                                                        ModDeclare.dsSrch.BookChaps[DSi])
                                                    {
                                                        RD = new RepData(
                                                            ModDeclare.dsSrch.BookChaps[DSi].RD.Bookcode,
                                                            Convert.ToInt32(r["Chapter Code"]),
                                                            ModDeclare.dsSrch.BookChaps[DSi].RD.BSDO)
                                                    };
                                                    ModDeclare.dsSrch.BookChaps[DSi].Chapters.Add(ChapElement[1]);
                                                }

                                            }
                                        }
                                    }


                                }
                            }
                        }
                    }

					// The new hit source, and a delegate built on it, are attached only after the
					// list is complete; both were detached before the list was rebuilt.
					tv.DataSource = this.dsQSH;
					
					tv.Delegate = new QSHitDelegate(this.dsQSH);
					tv.SetNeedsDisplayInRect(tv.Frame);
                    dv?.Dispose();
                    ds?.Dispose();
                }
                catch (Exception Ex)
                {
                    // The message ends with iCheck, the number of stages reached, to show how far
                    // the search got.
                    ModMain.ShowMessage(Ex.Message + Environment.NewLine + iCheck.ToString(), "Search Repertories");
                }
            }
			catch
            {
            }
			
			
		}


        /// <summary>
        /// Clears qsRubric so no rubric is handed back, ends the sheet, then closes the window.
        /// </summary>
        private void CloseWindow()
		{
			ModDeclare.qsRubric = null;
			NSApplication.SharedApplication.EndSheet(this);
			this.Close();
		}

		/// <summary>
		/// With a row selected, stores that hit's rubric in qsRubric by decoding its ID as section
		/// = ID % 1000000 and chapter = ID / 1000000; 12000345 gives section 345, chapter 12. It
		/// then ends the sheet and closes, and without a selection it asks the user to select a
		/// rubric.
		/// </summary>
		private void OpenRubric()
		{
            nint SelectedRow = this.tv.SelectedRow;
            if (SelectedRow > -1)
            {
                var thishit = dsQSH.QSHit[(int)SelectedRow];
                ModDeclare.qsRubric = ModMain.GetRepertory(thishit.ID % 1000000, (int)(thishit.ID / 1000000), false);
                NSApplication.SharedApplication.EndSheet(this);
                this.Close();
            }
            else
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("Select a rubric"));
            }
        }
	}

	/// <summary>
	/// Search field for frmQSearch; it also accepts dragged file names.
	/// </summary>
	public class QSEnterView : NSTextField
	{
		public QSEnterView()
		{}
		
		public QSEnterView(CGRect rect) : base(rect)
		{
			RegisterForDraggedTypes(new string[]{	@"NSFilenamesPboardType" });
		}		
		/// <summary>
		/// Codes 36 and 76, the same pair frmQSearch.KeyDown treats as Return, run the search, and
		/// any other key shows the result scroll view. The field must sit in a frmQSearch, or the
		/// cast throws.
		/// </summary>
		public override void KeyUp(NSEvent theEvent)
		{
			if (theEvent.KeyCode == 36 || theEvent.KeyCode == 76)
			{
				var ww = (frmQSearch)this.Window;
				ww.SearchRubrics();
			}
			else
			{
				var ww = (frmQSearch)this.Window;
				ww.svAu1.Hidden = false;
			}
		}
	}


	/// <summary>
	/// Set as the window delegate in frmQSearch.AwakeFromNib; notification.Object is the closing
	/// frmQSearch.
	/// </summary>
	internal class QSWindowDelegate : NSWindowDelegate
	{
		public override void WillClose(Foundation.NSNotification notification)
		{
			frmQSearch ww = (frmQSearch)notification.Object;
				// The sheet is ended on every close, including the title-bar button, so the parent
				// window is released, and ShowQuickSearch's modal session ends.
				NSApplication.SharedApplication.EndSheet(ww);
				NSApplication.SharedApplication.StopModal();
		}
    }
}
