/*
 * Fills the book outlines and opens the search dialogs of the main window, working through the
 * shared SQLite command, adapter and connection in ModDeclare and the outline view vwBookView.
 * LoadBooks queries the Books table. For materia medica it also rebuilds ModDeclare.dsSrch6 from
 * the user's matching notes, then from the matching books. ShowChapterFind shows the chapters of
 * the selected book as a grid of 90-point tiles in a modal window, using HeightForStringDrawingV1
 * and SplitandInsert to fit each label into two lines. MMRepRemedySearch reopens a modal search
 * dialog until the user cancels or a search finds hits, then stores the search words with their
 * cross-references and switches the main window to the search outline.
 */
namespace GalroVex;

using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using CoreGraphics;
using Foundation;
using Nevron.Nov.Text;
using Nevron.Nov.Presentation;
using AppKit;
using Mono.Data.Sqlite;

internal class ClsfmDRAVIRIO
{
    internal static string searchHyper = "";
    // Keeps the search-as-you-type window controllers alive while they are open.
    internal static List<NSWindowController> VTYPcontroller = new List<NSWindowController>();

    /// <summary>
    /// Index picks the book set: 1 for repertories and 6 for materia medica. Any other value runs
    /// no query and changes nothing. The first switch fetches the book rows into dv and the second
    /// one uses them. Both cases leave their command and adapter in the shared ModDeclare fields,
    /// replacing whatever those held.
    /// </summary>
    internal static void LoadBooks(int Index, bool bFilter = false)
    {
        DataTable dt = null;
        DataView dv = null;
        switch (Index)
        {
            case 1: // Repertory

                // Fetches every book and narrows to repertories in the DataView rather than in
                // SQL, so the view sets its own sort by display order.
                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM [Books] ORDER BY [Book Screen Display Order]", ModDeclare.SQLiteConnection1);
                dt = new DataTable("BookTable");
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dt);
                dv = new DataView(dt)
                {
                    RowFilter = "[Book Type]='Repertory'",
                    Sort = "[Book Screen Display Order]"
                };
                break;
            case 6: // Find materia medica

                // With bFilter set, only books whose MM Browse entry matches the first remedy in
                // ModDeclare.lngPos are fetched, joined on the book's MatMedFilePrefix. Without
                // it, every book of type Materia Medica is taken.
                if (bFilter)
                {
                    string sAbbrev, sRemName;
                    // An empty lngPos leaves both values empty, so the name clause is left out.
                    if (ModDeclare.lngPos.Count > 0)
                    {
                        sAbbrev = ModDeclare.lngPos[0].sAbb;
                        sRemName = ModDeclare.lngPos[0].sLongName;
                    }
                    else
                    {
                        sAbbrev = "";
                        sRemName = "";
                    }

                    StringBuilder filterStr = new StringBuilder();
                    filterStr.Append("[MM Remedy Abbrev] = @abbrev");
                    // The name clause and its parameter are added under the same test, so the SQL
                    // never names a parameter that was not supplied.
                    if (ModDeclare.lngPos.Count > 0 && sRemName.Length > 0)
                    {
                        filterStr.Append(" OR ");
                        filterStr.Append("[MM Remedy Name]=@remName");
                    }
                    // Only the fixed clause text is concatenated into the SQL; the remedy values
                    // go in as parameters.
                    ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Books JOIN [MM Browse] on [MM Browse].[MM Book] = Books.MatMedFilePrefix WHERE " + filterStr + " ORDER BY [Book Screen Display Order];", ModDeclare.SQLiteConnection1);
                    ModDeclare.SQLiteCommand1.Parameters.AddWithValue("@abbrev", sAbbrev);
                    if (ModDeclare.lngPos.Count > 0 && sRemName.Length > 0)
                        ModDeclare.SQLiteCommand1.Parameters.AddWithValue("@remName", sRemName);
                    dt = new DataTable();
                    ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                    ModDeclare.SQLiteDataAdapter1.Fill(dt);
                    dv = new DataView(dt)
                    {
                        Sort = "[Book Screen Display Order]"
                    };
                }
                else
                {
                    ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Books ORDER BY [Book Screen Display Order]", ModDeclare.SQLiteConnection1);
                    dt = new DataTable();
                    ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                    ModDeclare.SQLiteDataAdapter1.Fill(dt);
                    dv = new DataView(dt)
                    {
                        RowFilter = "[Book Type]='Materia Medica'",
                        Sort = "[Book Screen Display Order]"
                    };
                }
                break;
        }
        switch (Index)
        {
            case 1:
                int nCount1 = dv.Count;
                // Disposes the book query's command and adapter before the shared fields are
                // pointed at the chapter query.
                ModDeclare.SQLiteCommand1.Dispose();
                ModDeclare.SQLiteDataAdapter1.Dispose();
                // Joins each chapter to its book by Book Name, ordered by Chapter Code.
                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters INNER JOIN Books ON " +
                                                              "Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]", ModDeclare.SQLiteConnection1);
                dt = new DataTable("Chapters");
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dt);
                dv = new DataView(dt)
                {
                    Sort = "[Chapter Code]"
                };
                int nCount2 = dv.Count;
                return;
            case 6:
                // A fresh outline source is made on every call, so nodes from an earlier search
                // are not carried over. Notes are handled before any book, so a My Notes node
                // created here comes ahead of the books.
                ModDeclare.dsSrch6 = new BookChapOutlineDataSource();
                string[] files;
                BookChap myNoteBc = null;
                // The localized My Notes title plus a colon; the folder name is appended to it to
                // form the bookchapter key searched in dsMM.
                string sMyNotes = ModLocal.GetLocalString("My Notes") + ":";
                try
                {
                    // A note belongs to the remedy when its file name contains the remedy's
                    // abbreviation, or its common or long name when those are not empty, ignoring
                    // case. An exception anywhere in this pass, an empty lngPos included, ends the
                    // note pass silently, and the book pass below still runs.
                    foreach (ModDeclare.MyNoteBooks sb in ModDeclare.g_asBook)
                    {
                        //PreCondition: Book names are different from chapter names
                        if (
                            sb.sFile.Contains(ModDeclare.lngPos[0].sAbb, StringComparison.CurrentCultureIgnoreCase) ||
                            ModDeclare.lngPos[0].sCommonName.Length > 0 && sb.sFile.Contains(ModDeclare.lngPos[0].sCommonName, StringComparison.CurrentCultureIgnoreCase) ||
                            ModDeclare.lngPos[0].sLongName.Length > 0 && sb.sFile.Contains(ModDeclare.lngPos[0].sLongName, StringComparison.CurrentCultureIgnoreCase)
                           )
                        {
                            // The My Notes node is looked up once per call. An existing node with
                            // the localized name is reused; otherwise one is made with code -1 and
                            // added.
                            if (myNoteBc == null)
                            {
                                foreach(var n in ModDeclare.dsSrch6.BookChaps)
                                {
                                    if(n.Name == ModLocal.GetLocalString("My Notes"))
                                    {
                                        myNoteBc = n;
                                        break;
                                    }
                                }
                                        
                                if (myNoteBc == null)
                                {
                                    myNoteBc = new BookChap(ModLocal.GetLocalString("My Notes"), -1)
                                    {
                                        MD = new MMData(-1, -1, ModLocal.GetLocalString("My Notes"), -1, "", "", 0)
                                    };
                                    ModDeclare.dsSrch6.BookChaps.Add(myNoteBc);
                                }
                            }
                            // A note without a folder sits directly under My Notes. Its path is
                            // the first file in the My Notes folder named after the note with any
                            // extension; when none exists, the path still points at a .rtf of that
                            // name.
                            if (sb.sFolder.Length == 0)
                            {
                                files = Directory.GetFiles(ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar, sb.sFile + ".*");
                                if (files.GetLength(0) > 0)
                                    myNoteBc.Chapters.Add(new BookChap(sb.sFile, -1, files[0], null));
                                else
                                    myNoteBc.Chapters.Add(new BookChap(sb.sFile, -1, ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar + sb.sFile + ".rtf", null));
                            }
                            else
                            {
                                if (sb.sFolder.Length > 0)
                                {
                                    // Looks the folder up in dsMM under the My Notes prefix, with
                                    // directory separators removed. When the folder is absent, a
                                    // folder chapter is added and the lookup runs once more. If it
                                    // is still not found, the note is not added.
                                    int iRow = ModMain.DSFindvalue(ModDeclare.dsMM, sMyNotes + sb.sFolder.Replace(Path.DirectorySeparatorChar.ToString(), ""), "bookchapter");
                                    if (iRow == -1)
                                    {
                                        myNoteBc.Chapters.Add(new BookChap(sb.sFolder, myNoteBc.Chapters.Count, ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar + sb.sFolder + Path.DirectorySeparatorChar, null));
                                        iRow = ModMain.DSFindvalue(ModDeclare.dsMM, sMyNotes + sb.sFolder.Replace(Path.DirectorySeparatorChar.ToString(), ""), "bookchapter");
                                    }
                                    if (iRow != -1)
                                    {
                                        if (myNoteBc.Chapters.Count == 0)
                                            myNoteBc.Chapters.Add(new BookChap(sb.sFolder, myNoteBc.Chapters.Count, ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar + sb.sFolder + Path.DirectorySeparatorChar, null));
                                        // Same first-match rule for the file as for notes without
                                        // a folder, but searched inside the note's own folder.
                                        files = Directory.GetFiles(ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar + sb.sFolder + Path.DirectorySeparatorChar, sb.sFile + ".*");
                                        // nChInd ends at the chapter named after the note's
                                        // folder; when none matches, a folder entry is added
                                        // and the note goes under it.
                                        int nChInd = -1;
                                        bool bFolderFound = false;
                                        foreach(var myChap in myNoteBc.Chapters)
                                        {
                                            ++nChInd;
                                            if (myChap.Name == sb.sFolder)
                                            {
                                                bFolderFound = true;
                                                break;
                                            }
                                        }
                                        if (!bFolderFound)
                                        {
                                            myNoteBc.Chapters.Add(new BookChap(sb.sFolder, myNoteBc.Chapters.Count, ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar + sb.sFolder + Path.DirectorySeparatorChar, null));
                                            nChInd = myNoteBc.Chapters.Count - 1;
                                        }
                                        if (files.GetLength(0) > 0)
                                            myNoteBc.Chapters[nChInd].Chapters.Add(new BookChap(sb.sFile, -1, files[0], null));
                                        else
                                            myNoteBc.Chapters[nChInd].Chapters.Add(new BookChap(sb.sFile, -1, ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar + sb.sFolder + Path.DirectorySeparatorChar + sb.sFile + ".rtf", null));
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                // Book nodes are added only when the query returned rows. Each branch below adds a
                // book at most once, matched by name against the nodes already in dsSrch6. Each
                // added book gets a single placeholder child named Chapter with code -1 and an
                // empty path.
                if (dv.Count > 0)
                {
                    BookChap bk;
                    // When bMMSrchOrder is set or no books are selected for the search, every book
                    // whose MM Book code is in gsMMType is listed in screen display order. The
                    // code is tried both uppercased and as stored.
                    if (ModDeclare.bMMSrchOrder || ModDeclare.asMMSrchBook.Count == 0)
                    {
                        dv.Sort = "Book screen display order";
                        foreach (DataRowView rv in dv) //actually chapter
                        {
                            if (ModDeclare.gsMMType.Contains(rv["MM Book"].ToString().ToUpper()) || ModDeclare.gsMMType.Contains(rv["MM Book"].ToString()))
                            {
                                BookChap bkFound = null;
                                foreach (var b in ModDeclare.dsSrch6.BookChaps)
                                {
                                    if (b.Name == rv["Book Name"].ToString())
                                    {
                                        bkFound = b;
                                        break;
                                    }
                                }

                                if (bkFound == null)
                                {
                                    bk = new BookChap(rv["Book Name"].ToString(), Convert.ToInt32(rv["Book Code"]), rv["Book Name"].ToString(), null)
                                    {
                                        MD = new MMData(Convert.ToInt32(rv["Book Code"]), -1, rv["Book Name"].ToString(), Convert.ToInt32(rv["Book Screen Display Order"]), rv["MatMedFilePrefix"].ToString(), "", 0)
                                    };
                                    bk.Chapters.Add(new BookChap("Chapter", -1, "", null));
                                    ModDeclare.dsSrch6.BookChaps.Add(bk);
                                }
                            }
                        }
                    }
                    else // only selected books should be marked as chapters
                    {
                        // FindRows searches on the view's sort key, so the view is sorted by Book
                        // Name first. The books then come out in asMMSrchBook order rather than
                        // display order.
                        dv.Sort = "[Book Name]";
                        DataRowView[] rvArray = null;
                        for (int nIndex = 0; nIndex < ModDeclare.asMMSrchBook.Count; nIndex++)
                        {
                            rvArray = dv.FindRows(ModDeclare.asMMSrchBook[nIndex]);
                            if (rvArray.GetLength(0) > 0)
                            {
                                foreach (DataRowView rv in rvArray)
                                {
                                    // A selected row is kept only if its uppercased prefix is in
                                    // gsMMType, the prefix is not empty, and the book name is not
                                    // listed in asMMSrchExcl.
                                    if ((ModDeclare.gsMMType.Contains(rv["matmedfileprefix"].ToString().ToUpper())) && !(ModDeclare.asMMSrchExcl.IndexOf(ModDeclare.asMMSrchBook[nIndex]) > -1) && rv["matmedfileprefix"].ToString().Length > 0)
                                    {
                                        BookChap bkFound = null;
                                        foreach (var b in ModDeclare.dsSrch6.BookChaps)
                                        {
                                            if (b.Name == rv["Book Name"].ToString())
                                            {
                                                bkFound = b;
                                                break;
                                            }
                                        }
                                        if (bkFound == null)
                                        {
                                            bk = new BookChap(rv["Book Name"].ToString(), Convert.ToInt32(rv["Book Code"]), rv["Book Name"].ToString(), null)
                                            {
                                                MD = new MMData(Convert.ToInt32(rv["Book Code"]), -1, rv["Book Name"].ToString(), Convert.ToInt32(rv["Book Screen Display Order"]), rv["MatMedFilePrefix"].ToString(), "", 0)
                                            };
                                            bk.Chapters.Add(new BookChap("Chapter", -1, "", null));
                                            ModDeclare.dsSrch6.BookChaps.Add(bk);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return;
        }
    }

    /// <summary>
    /// Shows the chapters of the selected book as tiles in a modal FrmBCFind window; when a chapter
    /// row is selected, its parent book is used. Chapters come from the BookChap tree in its order,
    /// while images and display names come from the Chapters table rows found by name. The call
    /// blocks until the modal session ends.
    /// </summary>
    internal static void ShowChapterFind()
    {
        BookChap bk = null;
        string sChapter = null;
        FrmBCFindController fchap = new FrmBCFindController();
       string sBook = "";
        nfloat yChap = 32;
        // With nothing selected, a message is shown and no window opens.
        if (ModDeclare.mainWindowController.Window.vwBookView.SelectedRows.Count == 0)
        {
            ModMain.ShowMessage(ModLocal.GetLocalString("Select a book or chapter"));
            return;
        }
        bk = (BookChap)  ModDeclare.mainWindowController.Window.vwBookView.ItemAtRow(ModDeclare.mainWindowController.Window.vwBookView.SelectedRow);
        // Only one level is climbed, so the selected item is taken as either a book or a direct
        // chapter of one.
        if (bk.bcParent == null)
            sBook = bk.Name;
        else
        {
            bk = bk.bcParent;
            sBook = bk.Name;
        }
        var sBookname = bk.Name;
        ModDeclare.SQLiteCommand1 = new SqliteCommand("Select * from Chapters Where [Book Name]=@bookName;", ModDeclare.SQLiteConnection1);
        ModDeclare.SQLiteCommand1.Parameters.AddWithValue("@bookName", sBook);
        DataTable dt = new DataTable("Chapters");
        ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
        ModDeclare.SQLiteDataAdapter1.Fill(dt);
        // Sorting by Chapter Name lets dv.Find below look a chapter up by name; Find returns -1
        // when no row matches.
        DataView dv = new DataView(dt)
        {
            Sort = "Chapter Name"
        };
        fchap.nCount = dv.Count;
        fchap.Window.Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode54_str) + " " + sBookname;
        int nX = 0;
        int nY = 0;
        int iRow = 0;
        ImgView imgChap = null;
        NSImage img = null;
        NSStringAttributes attr;
        // Row nY of tiles is placed at y = yChap - (nY + 1) * 90, so with a 400-point-high list
        // the first row sits at 310 and the second at 220.
        yChap = fchap.Window.lstFind.Frame.Height;
        var sampleString = new NSString("W");
        attr = new NSStringAttributes()
        {
            Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12)
        };
        // Height of one line of the default font at 12 points, measured on "W". A label taller
        // than two of these lines gets split.
        var lineHeight = sampleString.StringSize(attr).Height;
        // Starting at -1 makes the first step of the column logic land on column 0.
        nX = -1;
        new NSStringAttributes() { Font = AppKit.NSFont.FromFontName(ModDeclare.sDefaultFont, 10) };
        foreach (var chapter in bk.Chapters)
        {
            sChapter = chapter.Name;
            iRow = (int)dv.Find(sChapter);
            // A chapter found in the table with an Image value gets an image tile; any other
            // chapter takes the text-only branch below.
            if (iRow > -1 && !Convert.IsDBNull(dv[iRow]["Image"]))
            {
                try
                {
                    var imgFile = Convert.ToString(dv[iRow]["Image"]).Split(",".ToCharArray());
                    // The image is ChImage/<chapter name>.png under sResPath, else ChImage/<Image
                    // value>.png. With neither file present, the tile has no image.
                    if (System.IO.File.Exists(ModDeclare.sResPath + "ChImage" + Path.DirectorySeparatorChar + sChapter + ".png"))
                    {
                        img = new NSImage(ModDeclare.sResPath + "ChImage" + Path.DirectorySeparatorChar + sChapter + ".png");
                    }
                    else if (System.IO.File.Exists(ModDeclare.sResPath + "ChImage" + Path.DirectorySeparatorChar + Convert.ToString(dv[iRow]["Image"]) + ".png"))
                    {
                        img = new NSImage(ModDeclare.sResPath + "ChImage" + Path.DirectorySeparatorChar + Convert.ToString(dv[iRow]["Image"]) + ".png");
                    }
                    else
                    {
                        img = null;
                    }

                    // Steps to the next column and wraps to a new row when one more 90-point tile
                    // would pass the list width. With a width of 400, nX goes -1 to 0, 1, 2 and 3;
                    // then (3 + 2) * 90 = 450 > 400 wraps to column 0 of row 1, giving four tiles
                    // per row.
                    if ((nX + 2) * 90 > fchap.Window.lstFind.Frame.Width)
                    {
                        nX = 0;
                        nY += 1;
                    }
                    else
                    {
                        nX += 1;
                    }
                    imgChap = new ImgView
                    {
                        Frame = new CoreGraphics.CGRect(nX * 90, yChap - (nY + 1) * 90, 90, 90),
                        nImgLoc = new int[]{ nX, nY },
                        Image = img,
                        ImageAlignment = NSImageAlignment.Center,
                        Tag = iRow,
                        sValue = dv[iRow]["Chapter Name"].ToString()

                    };
                    // The label covers the whole tile: centered and read-only, with no border or
                    // background.
                    var txtChapter = new NSTextField(new CGRect(0, 0, imgChap.Frame.Width, imgChap.Frame.Height))
                    {
                        Bordered = false,
                        BackgroundColor = NSColor.Clear,
                        Editable = false,
                        Alignment = NSTextAlignment.Center,
                    };
                    var sValue = imgChap.sValue;
                    if (img != null)
                    {
                        // A label that needs more than two lines when laid out 78 points wide is
                        // broken by SplitandInsert.
                        if (HeightForStringDrawingV1(sValue,txtChapter.Font,78) > lineHeight*2)
                        {
                            sValue = SplitandInsert(sValue, txtChapter.Font, 78, lineHeight);
                        }

                    }
                    else
                    {
                        // Without an image, two blank lines push the name lower in the tile.
                        sValue = Environment.NewLine + Environment.NewLine + sValue;
                    }
                    txtChapter.StringValue = sValue;
                    imgChap.AddSubview(txtChapter);
                    fchap.Window.lstFind.AddSubview(imgChap);
                }
                catch
                {
                    // When building the tile fails, a bare 32-point ImgView with the same grid
                    // position and row tag is added through AddView with leading gravity instead.
                    imgChap = new ImgView
                    {
                        Frame = new CoreGraphics.CGRect(0.0f,0.0f,32f,32f),
                        nImgLoc = new int[] { nX, nY },
                        Tag = iRow,
                    };
                    fchap.Window.lstFind.AddView(imgChap,NSStackViewGravity.Leading);

                }

            }
            else
            {
                // Text-only tile, with the same grid stepping and label splitting as above. For a
                // chapter not found in the table iRow is -1, so dv[iRow] throws and the catch
                // leaves the tile out.
                try
                {
                    if ((nX + 2) * 90 > fchap.Window.lstFind.Frame.Width)
                    {
                        nX = 0;
                        nY += 1;
                    }
                    else
                    {
                        nX += 1;
                    }
                    imgChap = new ImgView
                    {
                        Frame = new CoreGraphics.CGRect(nX * 90, yChap - (nY + 1) * 90, 90, 90),
                        nImgLoc = new int[] { nX, nY },
                        Image = null,
                        ImageAlignment = NSImageAlignment.Center,
                        Tag = iRow,
                        sValue = dv[iRow]["Chapter Name"].ToString()

                    };
                    var txtChapter = new NSTextField(new CGRect(0, 0, imgChap.Frame.Width, imgChap.Frame.Height))
                    {
                        Bordered = false,
                        BackgroundColor = NSColor.Clear,
                        Editable = false,
                        Alignment = NSTextAlignment.Center,
                    };

                    var sValue = imgChap.sValue;
                    if (HeightForStringDrawingV1(sValue, txtChapter.Font, 78) > lineHeight * 2)
                    {
                        sValue = SplitandInsert(sValue, txtChapter.Font, 78, lineHeight);
                    }
                    txtChapter.StringValue = sValue;
                    imgChap.AddSubview(txtChapter);
                    fchap.Window.lstFind.AddSubview(imgChap);
                }
                catch
                {
                    iRow = -1;
                }
            }
        }
        // Resets the scroller to the top before the window is shown.
        fchap.Window.sv.VerticalScroller.NIntValue = 0;
        fchap.Window.sv.BeginDocument();
        fchap.Window.lstFind.SetNeedsDisplayInRect(fchap.Window.lstFind.Frame);
        // nMax[1] is lowered to the last row index used here, never raised.
        if (fchap.Window.nMax[1] > nY)
        {
            fchap.Window.nMax[1] = nY;
        }
        // Blocks here until the chapter window ends its modal session.
        AppKit.NSApplication.SharedApplication.RunModalForWindow((AppKit.NSWindow)fchap.Window);
    }

    /// <summary>
    /// Returns the laid-out height of aString in aFont, wrapped at myWidth with no line padding.
    /// The container is 100 points high, so the result is capped at that height. Unless the string
    /// ends with a backslash-n pair, each literal backslash-n sequence is turned into a space and
    /// trailing whitespace is dropped.
    /// </summary>
    private static nfloat HeightForStringDrawingV1(string aString, NSFont aFont, float myWidth)
        {
        if (!aString.EndsWith("\\n", StringComparison.CurrentCulture))
        {
            aString = aString.Replace(@"\n", " ").TrimEnd();
        }
        var textStorage = new NSTextStorage(aString);
        var textContainer = new NSTextContainer(new CGSize(myWidth, 100f));
        var layoutManager = new NSLayoutManager();
        layoutManager.AddTextContainer(textContainer);
        textStorage.AddLayoutManager(layoutManager);

        var rg = new NSRange(0, textStorage.Length);
        textStorage.AddAttribute(NSStringAttributeKey.Font, aFont, rg);

        textContainer.LineFragmentPadding = 0.0f;
        // Asking for the glyph range of the rect makes the layout manager lay the text out, so the
        // used rect read next reflects the text.
        var orange = layoutManager.GlyphRangeForBoundingRect(new CGRect(0, 0, myWidth, 100f), textContainer);

        return layoutManager.GetUsedRectForTextContainer(textContainer).Size.Height;
    }

    /// <summary>
    /// Splits sValue into a first part that fits in two lines at the given width, then three line
    /// breaks, then the trimmed rest. Words are dropped from the end of the first part one at a
    /// time. For example, "Generalities of mind and disposition" is first cut to "Generalities of
    /// mind and", and cutting continues until it measures no more than two line heights. If a cut
    /// finds no space, Substring throws and sValue is returned unchanged.
    /// </summary>
    private static string  SplitandInsert(string sValue,NSFont aFont, float width, nfloat lineheight)
    {
        try
        {
            string sTemp = sValue.Substring(0, sValue.LastIndexOf(" ", StringComparison.CurrentCulture));
            while (HeightForStringDrawingV1(sTemp, aFont,width) > lineheight*2)
            {
                sTemp = sTemp.Substring(0, sTemp.LastIndexOf(" ", StringComparison.CurrentCulture));
            }

            // An empty first part means nothing fitted before a space, so the string is left
            // whole.
            if (sTemp.Length > 0)
                sTemp += Environment.NewLine + Environment.NewLine + Environment.NewLine + sValue.Substring(sTemp.Length).Trim() ;
            else
                sTemp = sValue;
            return sTemp;
        }
        catch
        {
            return sValue;
        }
    }

    /// <summary>
    /// Runs the materia medica search dialog and returns true once a search finds hits, or false if
    /// the user cancels. When sRem is given, its first entry is the abbreviation handed to the
    /// dialog, and all its entries go to SearchMM with the fourth flag set. After each search with
    /// no hits, the same window is shown modally again.
    /// </summary>
    internal static bool MMRepRemedySearch(string sSearch, string[] sRem, int X, int Y)
    {
        int nCol = 0;
        frmMMBooksController mmBooksController = new frmMMBooksController();
        string[] sSearchArr = new string[1];
        int nX = X;

        nCol = Y;
        if (sRem == null)
        {
            mmBooksController.sAbb = "";
        }
        else
        {
            mmBooksController.sAbb = sRem[0];
        }
        mmBooksController.sSearch = sSearch;
        var frmFindCountMM = mmBooksController.Window;
        if (nCol < 0)
            nCol = 0;
        sSearchArr[0] = "";
        // Each pass redraws rdv and runs the dialog modally. It then reads fullsSearch, and stores
        // the synonym checkbox in ModDeclare.bSynMM (1 means checked).
        while (true)
        {
            ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
            AppKit.NSApplication.SharedApplication.RunModalForWindow((AppKit.NSWindow)frmFindCountMM);
            if (frmFindCountMM.bMMCancel) break;
            sSearch = frmFindCountMM.fullsSearch;
            List<string> asRem = new List<string>();
            ModDeclare.bSynMM = frmFindCountMM.ChkSynonym.IntValue == 1;
            if (sRem == null)
            {
                ModSearch.SearchMM(sSearch, false, false, false, asRem, -1, 1, 0, true, new List<string>(), "");
            }
            else
            {
                asRem.AddRange(sRem);
                ModSearch.SearchMM(sSearch, false, false, true, asRem, -1, 1, 0, true, new List<string>(), "");
            }
            // A non-empty srchLookup after SearchMM means hits. The search words then go into
            // sMMSearchString, and with synonyms on each word's aCross list is added as well,
            // lowercased, trimmed and without duplicates. For "burning pain" with an entry
            // "burning,hot", the list becomes burning, pain, hot.
            if (ModDeclare.srchLookup.Count > 0)
            {
                // create list of search terms and synonyms
                ModDeclare.sMMSearchString.Clear();
                List<string> asArray = new List<string>();
                asArray.AddRange(sSearch.Split(' '));
                string[] xRefs;
                foreach (string sWord in sSearch.Split(' '))
                {
                    if (ModDeclare.bSynMM)
                    {
                        int nIndex = ModSearch.FindExactXRef(sWord.ToLower());
                        if (nIndex > -1)
                        {
                            xRefs = ModDeclare.aCross[nIndex].Split(',');
                            for (int n = 0; n <= xRefs.GetUpperBound(0); n++)
                                if (xRefs[n] != sWord)
                                    if (!asArray.Contains(xRefs[n].ToLower().Trim()))
                                        asArray.Add(xRefs[n].ToLower().Trim());
                        }
                    }
                }
                ModDeclare.sMMSearchString = asArray;
                break;
            }
            // With no hits, a message is shown and the loop opens the dialog again.
            if (!frmFindCountMM.bMMCancel)
            {
                ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode94_str));
            }
        }
        // Cancel closes and disposes the dialog window, closes its controller and returns false
        // without changing the result view.
        if (frmFindCountMM.bMMCancel)
        {
            ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
            frmFindCountMM.Close();
            frmFindCountMM.Dispose();
            mmBooksController.Close();
            return false;
        }
        // Sets the shared tab and search indexes before the results are shown.
        ModDeclare.nTabCtlIndex = 5;
        ModDeclare.srchIndex = 2;
        // When dsSrch has books, this selects tab 4. It puts dsSrch into the outline if the shown
        // source has a different book count. It then expands the first expandable row, selects and
        // scrolls to the row right after it (its first child), and stops.
        if (ModDeclare.dsSrch.BookChaps.Count > 0)
        {
            ModDeclare.mainWindowController.Window.TabView1.SelectAt(4);
            if (((BookChapOutlineDataSource)(object)ModDeclare.mainWindowController.Window.vwBookView.DataSource).BookChaps.Count != ModDeclare.dsSrch.BookChaps.Count)
            {
                ModDeclare.mainWindowController.Window.vwBookView.DataSource = ModDeclare.dsSrch;
            }
            for (int iRow = 0; iRow < ModDeclare.mainWindowController.Window.vwBookView.RowCount; iRow++)
            {
                BookChap bk = (BookChap) ModDeclare.mainWindowController.Window.vwBookView.ItemAtRow(iRow);
                if (ModDeclare.mainWindowController.Window.vwBookView.IsExpandable(bk))
                {
                    ModDeclare.mainWindowController.Window.vwBookView.ExpandItem(bk);
                    bk = (BookChap) ModDeclare.mainWindowController.Window.vwBookView.ItemAtRow(iRow + 1);
                    ModDeclare.mainWindowController.Window.vwBookView.SelectRow(ModDeclare.mainWindowController.Window.vwBookView.RowForItem(bk),true);
                    ModDeclare.mainWindowController.Window.vwBookView.ScrollRowToVisible(ModDeclare.mainWindowController.Window.vwBookView.RowForItem(bk));
                    break;
                }
            }
        }

        frmFindCountMM.Close();
        frmFindCountMM.Dispose();
        mmBooksController.Close();
        return true;
    }
}
