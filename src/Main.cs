/*
 * Provides small AppKit views, a window delegate and a nib-backed window controller, plus static
 * helpers for searching the two-level list of books and their chapters held by a
 * BookChapOutlineDataSource. Every search walks books in order and checks each book before its
 * chapters, so the first match in that order wins; a miss gives null or -1. Name matches ignore
 * case, and a "Book:Chapter" value is split on the colon. MyRepAddBookChap looks up a rubric's
 * chapter in the SQLite Chapters table and wraps the text with the chapter name and a short book
 * tag.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Data;
using System.Drawing;
using System.Resources;

namespace GalroVex
{
	public class URLButton : NSButton
	{
		public URLButton(CoreGraphics.CGRect rect) : base(rect)
		{
		}
		/// <summary>
		/// Paints over whatever the base class drew with white across dirtyRect, then draws only
		/// the Title at the origin in the button's font, blue and with a single solid underline.
		/// </summary>
		public override void DrawRect (CGRect dirtyRect)
		{
			base.DrawRect (dirtyRect);
			NSColor.White.DrawSwatchInRect(dirtyRect);
			NSStringAttributes atts = new NSStringAttributes ();
			atts.UnderlineColor = NSColor.Blue;
			atts.Font = Font;
			atts.StrokeColor = NSColor.Blue;
			atts.ForegroundColor = NSColor.Blue;
			atts.SetUnderlineStyle (NSUnderlineStyle.Single, NSUnderlinePattern.Solid, false);
			NSString ns = new NSString(Title);
			ns.DrawAtPoint (new CGPoint (0, 0), atts);
		}

	};

	public class WhiteView : NSView
	{
		public WhiteView( CGRect rect) : base(rect)
		{
		}
		
		/// <summary>
		/// Fills the dirty region with white after the base drawing, so the view always shows a
		/// white background.
		/// </summary>
		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect (dirtyRect);
			NSColor.White.DrawSwatchInRect(dirtyRect);
		}
	};

	class TTDelegate: NSWindowDelegate
	{
		/// <summary>
		/// Ends the running modal session when the window closes, so a modal run started for this
		/// window returns control to its caller.
		/// </summary>
		public override void WillClose (Foundation.NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal ();
		}
	}

    
    internal partial class ModMain
    {
		// function to find a reference in the Outline object TV and return its location
		// TV is the id treeview object nValue is a number that relates to 
		// the reference we are seeking and sField is the database field we are seeking
		internal static BookChap TVFindvalue(BookChapOutlineDataSource tv, int nValue, string sField)
		{
			// The "bookcode" and "chaptercode" values run the same search: both compare ChapCode
			// at book and chapter level, and a book whose code matches is returned before any of
			// its chapters are checked. Any other field returns null. A null sField throws here.
			switch (sField.ToLower()) {
			case "bookcode":
			case "chaptercode":
				for (int nBook = 0; nBook < tv.BookChaps.Count; nBook++) {
					if (tv.BookChaps [nBook].ChapCode == nValue) {
						return tv.BookChaps [nBook];
					}
					for (int nChap = 0; nChap < tv.BookChaps[nBook].Chapters.Count; nChap++) {
						if (tv.BookChaps [nBook].Chapters [nChap].ChapCode == nValue) {
							return tv.BookChaps [nBook].Chapters [nChap];
						}
					}
				}
				break;
			}
			return null;
		}


        internal static BookChap DSFindBC(BookChapOutlineDataSource ds, string sValue, string sField)
        {
			
			// function to find a reference in the Data object DS and return its location
            // DS is the data source object sValue is text we want to find and sField is the database
            // book or chapter search only.
            if (sField.ToLower() == "mynotes")
            {
                for (int nBook = 0; nBook < ds.BookChaps.Count; nBook++)
                {
					if (string.Compare(ds.BookChaps [nBook].Name, sValue, true) == 0)
                    {
						return ds.BookChaps [nBook];
                    }
					for (int nChap = 0; nChap < ds.BookChaps[nBook].Chapters.Count; nChap++)
                    {
						if (string.Compare(ds.BookChaps [nBook].Chapters[nChap].Name, sValue, true) == 0)
                        {
							return ds.BookChaps [nBook].Chapters [nChap];
                        }
                    }
                }
            }
            return null;
        }

        // function to find a reference in the DataSource object ds and return its location
        // ds is the DataSource object sValue is text we want to find and sField is the database field we are seeking
        public static int DSFindvalue(BookChapOutlineDataSource ds, string sValue, string sField)
        {
            // Returns a book index for "abbrev" and "bookname", which both compare book Name.
            // Returns a flat chapter index for "bookchapter". Every other case, including no
            // match, falls through to -1.
            switch (sField.ToLower())
            {
                case "abbrev":
                    {
					for (int n = 0; n < ds.BookChaps.Count; n++) {
							if (String.Compare (ds.BookChaps[n].Name, sValue, true) == 0) {
								return n;
							}
						}
                        break;
                    }

                case "mmbook":
                    {
						string sBNMM = ModLocal.LocGetStr (ModLocal.ELocGuruStringID.Hardcode80_str);
                        break;
                    }

                case "bookname":
                    {
					for (int n = 0; n < ds.BookChaps.Count; n++) {
							if (String.Compare (ds.BookChaps[n].Name, sValue, true) == 0) {
								return n;
							}
                        }

                        break;
                    }

                case "bookchapter":
                    {
						int nIncrementer, n;
                        // sTemp[1] is read only when the split produced more than one part,
                        // because the length check follows the name match. A value without a colon
                        // therefore never matches.
                        string[] sTemp = sValue.Split(':');
						nIncrementer = 0;
						for (n = 0; n < ds.BookChaps.Count; n++) {
							if (String.Compare(ds.BookChaps[n].Name, sTemp[0], true) == 0 && sTemp.GetLength(0) != 1) {
                            // this is definitely not super efficient as we have to search each of the chapters in a book to find the correct one, need to do it this way so that the index numbers remain a sequential list
                            // this is so we can do a quick lookup by index in the DS and in the database
								for (int nChapNum = 0; nChapNum < ds.BookChaps[n].Chapters.Count; nChapNum++) {
									if (String.Compare(ds.BookChaps[n].Chapters[nChapNum].Name, sTemp[1], true) == 0) {
										return nIncrementer + nChapNum;
                                }
                            }
                        }
						// nIncrementer counts the chapters of every book before the current one,
						// so the returned value is a position in one sequential list of all
						// chapters. Example: with books of 3 and 5 chapters, the second chapter of
						// the second book gives 3 + 1 = 4.
						nIncrementer += ds.BookChaps[n].Chapters.Count;
                    }
                        break;
                    }

                case "key":
                    {

                        break;
                    }
            }
            return -1;
		}
		/// <summary>
		/// Runs the same "Book:Chapter" match as DSFindvalue, but returns the pair {book index,
		/// chapter index within that book}, e.g. {1, 1}. Returns null for any other field or when
		/// nothing matches.
		/// </summary>
		public static int[] DSFindvalueArr(BookChapOutlineDataSource ds, string nValue, string sField)
		{
			 
			// function to find a reference in the DataSource object ds and return its location
			// ds is the DataSource object nValue is text we want to find and sField is the database field we are seeking
			if (sField.ToLower() == "bookchapter")
			{
				string[] sTemp = nValue.Split(':');
				for (int n = 0; n < ds.BookChaps.Count; n++)
				{
					if (String.Compare(ds.BookChaps[n].Name, sTemp[0], true) == 0 && sTemp.GetLength(0) != 1)
					{
						// this is definitely not super efficient as we have to search each of the chapters in a book to find the correct one, need to do it this way so that the index numbers remain a sequential list
						// this is so we can do a quick lookup by index in the DS and in the database
						for (int nChapNum = 0; nChapNum < ds.BookChaps[n].Chapters.Count; nChapNum++)
						{
							if (String.Compare(ds.BookChaps[n].Chapters[nChapNum].Name, sTemp[1], true) == 0)
							{										
								return  new int[]{n,nChapNum};
							}
						}
					}
				}
			}
			return null;
		}
		// same as TVFindvalue except we are searching by name from a given location in a given direction.
		// this routine is used when searching a Search history button.
		internal static BookChap TVFindNode(BookChapOutlineDataSource tv, string sValue, int nParent, int nNode, int nDir)
		{
			// nDir 1 searches forward and -1 searches backward. Any other value returns null. The
			// start book nParent and the start chapter nNode are included in the search.
			if (nDir != -1)
			{
				if (nDir == 1)
				{
					for (int nBook = nParent; nBook < tv.BookChaps.Count; nBook++)
					{
						if (string.Compare(tv.BookChaps[nBook].Name,sValue,true) == 0)
						{
							return tv.BookChaps[nBook];
						}
						// Only the starting book resumes at nNode; every later book is scanned
						// from its first chapter.
						if (nBook > nParent)
						{
							nNode = 0;
						}
						for (int nChap = nNode; nChap < tv.BookChaps[nBook].Chapters.Count; nChap++)
						{
							if (string.Compare(tv.BookChaps[nBook].Chapters[nChap].Name,sValue,true) == 0)
							{
								return tv.BookChaps[nBook].Chapters[nChap];
							}
						}
					}
				}
			}
			else
			{
				// nParent must be a valid book index, because the loop reads BookChaps[nParent]
				// straight away.
				for (int nBook = nParent; nBook >= 0; nBook--)
				{
					if (string.Compare(tv.BookChaps[nBook].Name,sValue,true) == 0)
					{
						return tv.BookChaps[nBook];
					}
					// Earlier books are scanned from their last chapter. An empty book gives -1
					// here, so its chapter loop does not run.
					if (nBook < nParent)
					{
						nNode = tv.BookChaps[nBook].Chapters.Count - 1;
					}
					for (int nChap = nNode; nChap >= 0; nChap--)
					{
						if (string.Compare(tv.BookChaps[nBook].Chapters[nChap].Name,sValue,true) == 0)
						{
							return tv.BookChaps[nBook].Chapters[nChap];
						}
					}
				}
			}
			return null;
		}
   

        public static string ApplyBoennFilter(string sText)
        {
            // 18 is Boenninghausen
            if (ModDeclare.nLoadedChapter / 100 == 18)
            {
                return sText.Replace(";", "");
            }
            else
            {
                return sText;
            }
        }

        internal static string MyRepAddBookChap(string sText, Rubric sRubric)
		{
			DataView myView;
			DataTable myTable;
			// Reloads the whole Chapters table on each call through the shared ModDeclare command
			// and adapter fields, replacing whatever they held before.
			ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Chapters;", ModDeclare.SQLiteConnection1);
			myTable = new DataTable();
			ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(myTable);
			myView = new DataView(myTable);
			// Find on the view needs this sort, because it searches the sort column, Chapter Code.
			myView.Sort = "[Chapter Code]";

			// The quotient of lOrdRef by 1000000 is the chapter code searched for. Find returns -1
			// when no row has that code.
			int nRow = (int) myView.Find(sRubric.lOrdRef / 1000000);
			if (nRow == -1) {
				// A missing row with lOrdRef of zero gets the localized "Combination" prefix; any
				// other missing row leaves the text unchanged.
				if (sRubric.lOrdRef == 0) {
					return ModLocal.GetLocalString ("Combination")+ " " + sText;
				} else {
					return sText;
				}
			}

			// Exact book names are tested first, then substring tests in a fixed order. A name
			// containing both "Complete" and "Combined" therefore gets " Cp", not " Co".
			switch (Convert.ToString(myView[nRow]["Book Name"])) {
			case "Phatak":
				return Convert.ToString (myView [nRow][ModDeclare.sChapterName]).ToUpper () + " " + sText + " Ph";
			case "Murphy":
				return Convert.ToString (myView [nRow][ModDeclare.sChapterName]).ToUpper () + " " + sText + " Mu";
			case "Boenninghausen":
				return Convert.ToString (myView [nRow][ModDeclare.sChapterName]).ToUpper () + " " + sText + " Bg";
			case "Clarke":
				return Convert.ToString(myView[nRow][ModDeclare.sChapterName]).ToUpper() + " " + sText + " Cl";
			}

			if (Convert.ToString(myView[nRow]["Book Name"]).IndexOf("Complete",StringComparison.OrdinalIgnoreCase) > -1 || Convert.ToString(myView[nRow]["Book Name"]).IndexOf("CRBasic",StringComparison.OrdinalIgnoreCase) > -1) {
				return Convert.ToString(myView[nRow][ModDeclare.sChapterName]).ToUpper() + " " + sText + " Cp";
			}
		
			if (Convert.ToString(myView[nRow]["Book Name"]).IndexOf("Combined",StringComparison.OrdinalIgnoreCase) > -1) {
				return Convert.ToString(myView[nRow][ModDeclare.sChapterName]).ToUpper() + " " + sText + " Co";
			}

			if (Convert.ToString(myView[nRow]["Book Name"]).IndexOf("Boericke",StringComparison.OrdinalIgnoreCase) > -1) {
				return Convert.ToString(myView[nRow][ModDeclare.sChapterName]).ToUpper() + " " + sText + " Bo";
			}

			// IndexOf equal to 0 means the book name must start with "RU", ignoring case, rather
			// than merely contain it.
			if (Convert.ToString(myView[nRow]["Book Name"]).IndexOf("RU",StringComparison.OrdinalIgnoreCase) == 0) {
				return Convert.ToString(myView[nRow][ModDeclare.sChapterName]).ToUpper() + " " + sText + " RU";
			}
			// Books that match none of the tests give back the text with no chapter name or tag.
			return sText;
		}
    }
}

namespace GalroVex
{
	/// <summary>
	/// Exposes the class to the Objective-C runtime under this name, so the nib can instantiate it.
	/// </summary>
	[Register("ReVerifyNowController")]
	public class ReVerifyNowController : NSWindowController
	{
		public ReVerifyNowController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public ReVerifyNowController (NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// Loads the window from the nib named "ReVerifyNow".
		/// </summary>
		public ReVerifyNowController () : base ("ReVerifyNow")
		{
		}
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		
		/// <summary>
		/// Hides the base Window with a typed view of it. The cast throws if the loaded window is
		/// not a ReVerifyNow.
		/// </summary>
		public new ReVerifyNow Window {
			get { return (ReVerifyNow)base.Window; }
		}
	}
}
