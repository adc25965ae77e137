/*
 * Saves and loads three exclusion string lists as binary files in the document folder. It also
 * finds the language-specific column names in SQLite lookup tables, lays out QRep tiles in a grid,
 * and reads single rubric and remedy records from chapter data files. Each writer saves every
 * string with BinaryWriter and deletes the file when its list is empty; the matching reader clears
 * its list and reads strings until the stream ends. LoadDisplay loads a chapter into the main
 * window and, for chapter 1701, builds one QRep per rubric before calling ReCalculateQRep to place
 * them. GetRepertory and GetRemedies both check for a chapter 38 file in the document path first,
 * then a Unicode .bnu file, then an ANSI .bin file in the library path. GetRepertory sets the
 * shared ModDeclare.nRecordLength whenever it opens a file; GetRemedies sets it only for the
 * chapter 38 file.
 */
using System;
using Mono.Data.Sqlite;
using CoreGraphics;
using Foundation;
using AppKit;
using System.IO;
using System.Data;
using System.Collections.Generic;
using ObjCRuntime;
using System.IO.Compression;
using System.Linq;

namespace GalroVex
{
    partial class ModMain
    {
        /// <summary>
        /// Rebuilds ModDeclare.asRepExcl from RepExcl.dta. The list is cleared first, so a missing
        /// file leaves it empty. Strings are read with the same fEncU encoding that WriteRepExcl
        /// uses. If the last string is cut short, the read throws and ShowMessage reports it, and
        /// the entries read before that stay in the list.
        /// </summary>
        public static void ReadRepExcl()
        {
            try
            {
                ModDeclare.asRepExcl.Clear();
                if (File.Exists(ModDeclare.sDocPath + "RepExcl.dta"))
                {
                    FileStream fs = new FileStream(ModDeclare.sDocPath + "RepExcl.dta", FileMode.Open);
                    BinaryReader br = new BinaryReader((Stream)fs, ModDeclare.fEncU);
                    // Reads until the position reaches the stream length, so an empty file gives
                    // an empty list without an error.
                    while (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        ModDeclare.asRepExcl.Add(br.ReadString());
                    }
                    br.Close();
                    fs.Close();
                }
            }
            catch (Exception ee)
            {
                ShowMessage(ee.Message, "ReadRepExcl");
            }
        }
        /// <summary>
        /// Works like ReadRepExcl, but for ModDeclare.asMMExcl and MMExcl.dta, and reports errors
        /// under its own name.
        /// </summary>
        public static void ReadMMExcl()
        {
            try
            {
                ModDeclare.asMMExcl.Clear();
                if (File.Exists(ModDeclare.sDocPath + "MMExcl.dta"))
                {
                    FileStream fs = new FileStream(ModDeclare.sDocPath + "MMExcl.dta", FileMode.Open);
                    BinaryReader br = new BinaryReader((Stream)fs, ModDeclare.fEncU);
                    while (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        ModDeclare.asMMExcl.Add(br.ReadString());
                    }
                    br.Close();
                    fs.Close();
                }
            }
            catch (Exception ee)
            {
                ShowMessage(ee.Message, "ReadMMExcl");
            }
        }
        /// <summary>
        /// An empty list deletes RepExcl.dta instead of writing a zero-length file, so the next
        /// ReadRepExcl still ends with an empty list. Otherwise FileMode.Create truncates any
        /// existing file, so entries that were removed do not survive.
        /// </summary>
        public static void WriteRepExcl()
        {
            int xy = 0;
            try
            {
                if (ModDeclare.asRepExcl.Count == 0)
                {
                    if (File.Exists(ModDeclare.sDocPath + "RepExcl.dta"))
                    {
                        File.Delete(ModDeclare.sDocPath + "RepExcl.dta");
                    }
                }
                else
                {
                    FileStream fs = new FileStream(ModDeclare.sDocPath + "RepExcl.dta", FileMode.Create);
                    BinaryWriter bw = new BinaryWriter((Stream)fs, ModDeclare.fEncU);
                    for (xy = 0; xy < ModDeclare.asRepExcl.Count; xy++)
                    {
                        // BinaryWriter.Write(string) writes a length prefix before the text, and
                        // BinaryReader.ReadString in ReadRepExcl reads that prefix, so no
                        // separators are needed between entries.
                        bw.Write(ModDeclare.asRepExcl[xy]);
                    }
                    bw.Close();
                    fs.Close();
                }
            }
            catch (Exception ee)
            {
                ShowMessage(ee.Message, "WriteRepExcl");
            }
        }
        /// <summary>
        /// Same pattern as WriteRepExcl for ModDeclare.asMMExcl and MMExcl.dta: an empty list
        /// deletes the file, and a non-empty list rewrites it.
        /// </summary>
        public static void WriteMMExcl()
        {
            int xy = 0;
            try
            {
                if (ModDeclare.asMMExcl.Count == 0)
                {
                    if (File.Exists(ModDeclare.sDocPath + "MMExcl.dta"))
                    {
                        File.Delete(ModDeclare.sDocPath + "MMExcl.dta");
                    }
                }
                else
                {
                    FileStream fs = new FileStream(ModDeclare.sDocPath + "MMExcl.dta", FileMode.Create);
                    BinaryWriter bw = new BinaryWriter((Stream)fs, ModDeclare.fEncU);
                    for (xy = 0; xy < ModDeclare.asMMExcl.Count; xy++)
                    {
                        // Writes the string form of each element, which ReadMMExcl later reads
                        // back as a plain string.
                        bw.Write(ModDeclare.asMMExcl[xy].ToString());
                    }
                    bw.Close();
                    fs.Close();
                }
            }
            catch (Exception ee)
            {
                ShowMessage(ee.Message, "WriteMMExcl");
            }
        }
        /// <summary>
        /// Rebuilds ModDeclare.asMMSrchExcl from MMSrchExcl.dta. It clears the list first, reads
        /// length-prefixed strings until end of stream, and reports any failure through
        /// ShowMessage.
        /// </summary>
        public static void ReadMMSrchExcl()
        {
            try
            {
                ModDeclare.asMMSrchExcl.Clear();
                if (File.Exists(ModDeclare.sDocPath + "MMSrchExcl.dta"))
                {
                    FileStream fs = new FileStream(ModDeclare.sDocPath + "MMSrchExcl.dta", FileMode.Open);
                    BinaryReader br = new BinaryReader((Stream)fs, ModDeclare.fEncU);
                    while (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        ModDeclare.asMMSrchExcl.Add(br.ReadString());
                    }
                    br.Close();
                    fs.Close();
                }
            }
            catch (Exception ee)
            {
                ShowMessage(ee.Message, "ReadMMSrchExcl");
            }
        }
        /// <summary>
        /// Saves ModDeclare.asMMSrchExcl with the same rules as the other writers. An empty list
        /// removes MMSrchExcl.dta, and otherwise each element's string form is written in list
        /// order.
        /// </summary>
        public static void WriteMMSrchExcl()
        {
            int xy = 0;
            try
            {
                if (ModDeclare.asMMSrchExcl.Count == 0)
                {
                    if (File.Exists(ModDeclare.sDocPath + "MMSrchExcl.dta"))
                    {
                        File.Delete(ModDeclare.sDocPath + "MMSrchExcl.dta");
                    }
                }
                else
                {
                    FileStream fs = new FileStream(ModDeclare.sDocPath + "MMSrchExcl.dta", FileMode.Create);
                    BinaryWriter bw = new BinaryWriter((Stream)fs, ModDeclare.fEncU);
                    for (xy = 0; xy < ModDeclare.asMMSrchExcl.Count; xy++)
                    {
                        bw.Write(ModDeclare.asMMSrchExcl[xy].ToString());
                    }
                    bw.Close();
                    fs.Close();
                }
            }
            catch (Exception ee)
            {
                ShowMessage(ee.Message, "WriteMMSrchExcl");
            }
        }
        /// <summary>
        /// For each lookup table, selects all rows only to read the column list, then stores the
        /// name of the column that holds the current language's text (ModDeclare.nLangNum) in a
        /// ModDeclare field. When the computed index is beyond the last column, it falls back to a
        /// fixed low column. Tables lay out their language columns differently: one per language,
        /// two per language in States, or five per language in FamilyThemes. There is no try block
        /// here, so SQLite errors pass to the caller.
        /// </summary>
        public static void LoadInternationalStr()
        {
            DataTable dt = null;
            dt = new DataTable("Class");
            // Each step replaces the shared ModDeclare.SQLiteCommand1 and SQLiteDataAdapter1, so
            // after this method they hold the Sub Class 2 query.
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Classifications;", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            // One text column per language, indexed directly by nLangNum. For example, nLangNum 2
            // picks column 2 when the table has at least three columns; otherwise column 1 is
            // used.
            if (ModDeclare.nLangNum < dt.Columns.Count)
            {
                ModDeclare.sClassText = dt.Columns[ModDeclare.nLangNum].ColumnName;
            }
            else
            {
                ModDeclare.sClassText = dt.Columns[1].ColumnName;
            }
            dt.Dispose();
            dt = new DataTable("Chap");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters;", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            // Chapters always uses column 3, whatever the language.
            ModDeclare.sChapterName = dt.Columns[3].ColumnName;
            dt.Dispose();
            dt = new DataTable("States");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM States;", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            // States has two columns per language starting at column 1: language n uses 2n-1 for
            // the type text and 2n for the description. For example, nLangNum 3 picks columns 5
            // and 6, and falls back to 1 and 2 if they do not exist.
            if (ModDeclare.nLangNum * 2 - 1 < dt.Columns.Count)
            {
                ModDeclare.sStateTypeText = dt.Columns[ModDeclare.nLangNum * 2 - 1].ColumnName;
            }
            else
            {
                ModDeclare.sStateTypeText = dt.Columns[1].ColumnName;
            }
            if (ModDeclare.nLangNum * 2 < dt.Columns.Count)
            {
                ModDeclare.sDescription = dt.Columns[ModDeclare.nLangNum * 2].ColumnName;
            }
            else
            {
                ModDeclare.sDescription = dt.Columns[2].ColumnName;
            }
            dt.Dispose();
            dt = new DataTable("Fam");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Families;", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            if (ModDeclare.nLangNum < dt.Columns.Count)
            {
                ModDeclare.sFamilyText = dt.Columns[ModDeclare.nLangNum].ColumnName;
            }
            else
            {
                ModDeclare.sFamilyText = dt.Columns[1].ColumnName;
            }
            dt.Dispose();
            dt = new DataTable("FT");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM FamilyThemes;", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            // FamilyThemes has five columns per language starting at column 1, and only the first
            // two of each group are read here. For example, nLangNum 1 picks columns 1 and 2, and
            // nLangNum 3 picks 11 and 12.
            if ((ModDeclare.nLangNum - 1) * 5 + 1 < dt.Columns.Count)
            {
                ModDeclare.sFamilyName = dt.Columns[(ModDeclare.nLangNum - 1) * 5 + 1].ColumnName;
            }
            else
            {
                ModDeclare.sFamilyName = dt.Columns[1].ColumnName;
            }
            if ((ModDeclare.nLangNum - 1) * 5 + 2 < dt.Columns.Count)
            {
                ModDeclare.sSensation = dt.Columns[(ModDeclare.nLangNum - 1) * 5 + 2].ColumnName;
            }
            else
            {
                ModDeclare.sSensation = dt.Columns[2].ColumnName;
            }
            dt.Dispose();
            dt = new DataTable("Gen");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Generals;", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            if (ModDeclare.nLangNum < dt.Columns.Count)
            {
                ModDeclare.sGeneralsText = dt.Columns[ModDeclare.nLangNum].ColumnName;
            }
            else
            {
                ModDeclare.sGeneralsText = dt.Columns[1].ColumnName;
            }
            dt.Dispose();
            dt = new DataTable("Miasm");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM [Miasm Types];", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            if (ModDeclare.nLangNum < dt.Columns.Count)
            {
                ModDeclare.sMiasmTypeText = dt.Columns[ModDeclare.nLangNum].ColumnName;
            }
            else
            {
                ModDeclare.sMiasmTypeText = dt.Columns[1].ColumnName;
            }
            dt.Dispose();
            dt = new DataTable("Per");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Period;", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            // The Period layout depends on whether there is a "Family Code" column. With it, the
            // two columns per language start at column 2, so language 2 uses column 4. Without it,
            // they start at column 1, so language 2 uses column 3. Both cases fall back to column
            // 1.
            if (dt.Columns.IndexOf("Family Code") > -1)
            {
                if ((ModDeclare.nLangNum - 1) * 2 + 2 < dt.Columns.Count)
                {
                    ModDeclare.sPeriodDesc = dt.Columns[(ModDeclare.nLangNum - 1) * 2 + 2].ColumnName;
                }
                else
                {
                    ModDeclare.sPeriodDesc = dt.Columns[1].ColumnName;
                }
            }
            else
            {
                if ((ModDeclare.nLangNum - 1) * 2 + 1 < dt.Columns.Count)
                {
                    ModDeclare.sPeriodDesc = dt.Columns[(ModDeclare.nLangNum - 1) * 2 + 1].ColumnName;
                }
                else
                {
                    ModDeclare.sPeriodDesc = dt.Columns[1].ColumnName;
                }
            }
            dt.Dispose();
            dt = new DataTable("Size");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Sizes;", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            if (ModDeclare.nLangNum < dt.Columns.Count)
            {
                ModDeclare.sSizeTypeText = dt.Columns[ModDeclare.nLangNum].ColumnName;
            }
            else
            {
                ModDeclare.sSizeTypeText = dt.Columns[1].ColumnName;
            }
            dt.Dispose();
            dt = new DataTable("SC1");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM [Sub Class 1];", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            // The Sub Class tables have one extra leading column, so language n is read from
            // column n+1. For example, nLangNum 1 uses column 2.
            if (ModDeclare.nLangNum + 1 < dt.Columns.Count)
            {
                ModDeclare.sSubClass1Name = dt.Columns[ModDeclare.nLangNum + 1].ColumnName;
            }
            else
            {
                ModDeclare.sSubClass1Name = dt.Columns[1].ColumnName;
            }
            dt.Dispose();
            dt = new DataTable("SC2");
            ModDeclare.SQLiteDataAdapter1.Dispose();
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM [Sub Class 2];", ModDeclare.SQLiteConnection1);
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            if (ModDeclare.nLangNum + 1 < dt.Columns.Count)
            {
                ModDeclare.sSubClass2Name = dt.Columns[ModDeclare.nLangNum + 1].ColumnName;
            }
            else
            {
                ModDeclare.sSubClass2Name = dt.Columns[1].ColumnName;
            }
            if (dt != null)
            {
                dt.Dispose();
            }
        }
        /// <summary>
        /// Places the tiles in ModDeclare.qItem in row-major order over pnlQRep. Up to 35 tiles use
        /// a 6-by-6 grid, and larger arrays use 5 columns by 8 rows. Rows count down from the top
        /// because AppKit's y axis points up. Each tile is inset 2 points on every side. Example: a
        /// 600x480 panel with 30 tiles gives 100x80 cells; tile 7 (column 1, row 1) gets origin
        /// (102, 318) and size 96x76.
        /// </summary>
        internal static void ReCalculateQRep()
        {
            nfloat qHeight = 0, qwidth = 0, shiftx = 0, shifty = 0;

            int rX, rY;
            // An empty qItem has upper bound -1, so it takes the 6-by-6 branch and the loop below
            // does nothing.
            if (ModDeclare.qItem.GetUpperBound(0) < 35)
            {
                rX = 6;
                rY = 6;
            }
            else
            {
                rX = 5;
                rY = 8;
            }

            qwidth = (ModDeclare.mainWindowController.Window.pnlQRep.Frame.Width * 1) / rX;
            qHeight = (ModDeclare.mainWindowController.Window.pnlQRep.Frame.Height * 1) / rY;
            // Multiplying by 0 makes both shifts zero, so the grid starts flush with the panel's
            // left and top edges.
            shiftx = (ModDeclare.mainWindowController.Window.pnlQRep.Frame.Width * 0) / 46;
            shifty = (ModDeclare.mainWindowController.Window.pnlQRep.Frame.Height * 0) / 46;

            int x, y, n;
            for (n = 0; n <= ModDeclare.qItem.GetUpperBound(0); n++)
            {
                x = n % rX;
                y = n / rX;
                ModDeclare.qItem[n].SetFrame(new CGRect(shiftx + x * qwidth + 2, ModDeclare.mainWindowController.Window.pnlQRep.Frame.Height - (shifty + (y + 1) * qHeight + 2), qwidth - 4, qHeight - 4));
            }
        }
        /// <summary>
        /// A code of -1 resets the window to one initialized rubric and a one-element aAuth array,
        /// and returns without touching the loading flag or the slider. Any other code clears the
        /// hyperlink list, loads the data through mw.LoadData, builds QRep tiles only for chapter
        /// 1701 (other chapters get an empty qItem), and then sets the slider from
        /// ModDeclare.intFirst.
        /// </summary>
        internal static void LoadDisplay(int lngCode, MainWindow mw)
        {
            int i = 0;
            if (lngCode == -1)
            {
                mw.lRubric = new Rubric[1];
                mw.lRubric[0].Initialize();
                ModDeclare.aAuth = new int[1];
                return;
            }
            ModDeclare.arrHyp.Clear();
            loading = true;
            // Saves intFirst before LoadData runs, so it can be restored below if loading moves it
            // further down.
            i = ModDeclare.intFirst;
            mw.LoadData(lngCode);

            if (lngCode == 1701)
            {
                // These first frames use a 6-column grid on rdv with a 3/46 margin on each side;
                // 0.8695652 is 40/46, the width left after both margins. ReCalculateQRep replaces
                // every frame right after, using pnlQRep.
                nfloat qHeight = 0, qwidth = 0, shiftx = 0, shifty = 0;
                qwidth = mw.rdv.Frame.Width * 0.8695652f / 6f;
                qHeight = mw.rdv.Frame.Height * 0.8695652f / 5;
                shiftx = mw.rdv.Frame.Width * 3 / 46f;
                shifty = mw.rdv.Frame.Height * 3 / 46f;
                // Creates one tile per rubric in the same order, so qItem[q] belongs to
                // lRubric[q]. The highlight loop below depends on this when it uses a rubric's
                // position number as a tile index.
                ModDeclare.qItem = new QRep[mw.lRubric.GetUpperBound(0) + 1];
                for (int q = 0; q <= mw.lRubric.GetUpperBound(0); q++)
                {
                    nfloat x, y;
                    x = q % 6;
                    y = q / 6;
                    ModDeclare.qItem[q] = new QRep(new CGRect(shiftx + x * qwidth + 2, mw.rdv.Frame.Height - (shifty + (y + 1) * qHeight + 2), qwidth - 4, qHeight - 4));
                    ModDeclare.qItem[q].Rub = mw.lRubric[q];
                }
                ReCalculateQRep();
                // For every open clip form, each clipped rubric from chapter 1701 highlights its
                // tile. The chapter is lOrdRef / 1000000 and the tile index is the lower six
                // digits. For example, lOrdRef 1701000012 highlights qItem[12].
                foreach (KeyValuePair<int, FrmClipController> frm in ModDeclare.cClipform)
                {
                    FrmClipController f1 = frm.Value;
                    for (int j = 0; j <= f1.aRubric.GetUpperBound(0); j++)
                    {
                        if (f1.aRubric[j].lOrdRef / 1000000L == 1701)
                        {
                            ModDeclare.qItem[f1.aRubric[j].lOrdRef % 1000000L].Rub.bHighlight = true;
                        }
                    }
                }
            }
            else
            {
                ModDeclare.qItem = new QRep[0];
            }


            // Keeps intFirst non-negative after loading. If the value saved before LoadData was
            // smaller and not negative, that value is put back. For example, 5 before and 12 after
            // gives 5.
            if (ModDeclare.intFirst < 0)
            {
                ModDeclare.intFirst = 0;
            }

            if (i < ModDeclare.intFirst && i >= 0)
            {
                ModDeclare.intFirst = i;
            }

            i--;

            // The slider range is the rubric count plus 10. The slider is moved only when intFirst
            // falls inside that range.
            mw.sl1.MaxValue = mw.lRubric.GetLength(0) + 10;
            if (ModDeclare.intFirst <= mw.sl1.MaxValue)
            {
                mw.sl1.IntValue = ModDeclare.intFirst;
                mw.sl1.ChangeSlider();
            }
            loading = false;
            if (!loading)
            {
                // Redraws all of rdv once loading has finished.
                mw.rdv.SetNeedsDisplayInRect(mw.rdv.Frame);
            }
        }
        /// <summary>
        /// Gets the repertory.
        /// </summary>
        /// <param name="Index">Index</param>
        /// <param name="nchCode">Chapter code</param>
        /// <param name="bFilter">B filter.</param>
        public static Rubric GetRepertory(Int64 Index, int nchCode, bool bFilter)
        {
            // Opens the chapter's record file in this order: the chapter 38 file in the document
            // path, then the library .bnu file (Unicode, 486-byte records), then the library .bin
            // file (ANSI, 286-byte records). Returns null when no file exists. A read failure
            // returns an empty Rubric instead, so callers can tell a missing file from bad data.
            Rubric pRepertory = new Rubric();
            pRepertory = new Rubric();
            FileStream fs = null;
            BinaryReader br = null;
            // For the chapter 38 file in the document path, Index is raised by one, so a given
            // Index reads the next 286-byte record compared with the library files.
            if (nchCode == 38 && File.Exists(ModDeclare.sDocPath + @"Data/SYM00038.bin"))
            {
                fs = new FileStream(ModDeclare.sDocPath + @"Data/SYM" + nchCode.ToString("00000") + @".bin", FileMode.OpenOrCreate);
                br = new BinaryReader(fs, ModDeclare.fEncA);
                ModDeclare.nRecordLength = 286;
                Index++;
            }
            else if (File.Exists(ModDeclare.sLibPath + @"Data/SYM" + nchCode.ToString("00000") + @".bnu"))
            {
                fs = new FileStream(ModDeclare.sLibPath + @"Data/SYM" + nchCode.ToString("00000") + @".bnu", FileMode.OpenOrCreate);
                br = new BinaryReader(fs, ModDeclare.fEncU);
                ModDeclare.nRecordLength = 486;
            }
            else
            {
                if (File.Exists(ModDeclare.sLibPath + @"Data/SYM" + nchCode.ToString("00000") + @".bin"))
                {
                    fs = new FileStream(ModDeclare.sLibPath + @"Data/SYM" + nchCode.ToString("00000") + @".bin", FileMode.Open);
                }
                else
                {
                    return null;
                }
                br = new BinaryReader(fs, ModDeclare.fEncA);
                ModDeclare.nRecordLength = 286;
            }

            int ct = 0;
            int l = 0;
            int pcom = 0;
            int h;

            string rubric_Renamed = null;
            try
            {
                // Records are fixed width and Index counts from 1. Index 1 starts at byte 0; Index
                // 3 in a .bnu file starts at 2 * 486 = 972.
                br.BaseStream.Position = (Index - 1) * ModDeclare.nRecordLength;
                br.BaseStream.Seek(0, SeekOrigin.Current);
                pRepertory.Initialize();
                // The first field is an unsigned 32-bit order reference. Dividing by 1,000,000
                // gives the chapter code, and the remainder gives the position within the chapter,
                // as the checks below use it.
                pRepertory.lOrdRef = Convert.ToInt64(br.ReadUInt32());

                // With bFilter set, steps back one record while the stored position is greater
                // than Index-1, then forward while it is smaller. The stream then sits just after
                // the matching record's order reference, so the rest of the fields come from that
                // record. If no position matches exactly, it stops on the first larger one. Going
                // before byte 0 or past the end throws, and the catch returns an empty Rubric.
                if (bFilter)
                {
                    int offSetRx;
                    offSetRx = Convert.ToInt32(Index - 1L);
                    //Proceeds to the first record of the chapter for the current index
                    while (pRepertory.lOrdRef % 1000000L > Index - 1)
                    {
                        offSetRx = offSetRx - 1;
                        //' Point to the offset, one position less
                        br.BaseStream.Position = offSetRx * ModDeclare.nRecordLength;
                        br.BaseStream.Seek(0, SeekOrigin.Current);
                        //' Read the order reference of the record
                        pRepertory.lOrdRef = Convert.ToInt64(br.ReadUInt32());
                    }
                    while (pRepertory.lOrdRef % 1000000L < Index - 1L)
                    {
                        offSetRx = offSetRx + 1;
                        br.BaseStream.Position = offSetRx * ModDeclare.nRecordLength;
                        br.BaseStream.Seek(0, SeekOrigin.Current);
                        pRepertory.lOrdRef = Convert.ToInt64(br.ReadUInt32());
                    }
                }

                // If the stored chapter code differs from nchCode, it is replaced and the
                // six-digit position is kept. For example, nchCode 5 with lOrdRef 3000042 becomes
                // 5000042.
                if (pRepertory.lOrdRef / 1000000L != nchCode)
                {
                    //Assigns the chapters' code 
                    pRepertory.lOrdRef = Convert.ToInt64(nchCode) * 1000000L + pRepertory.lOrdRef % 1000000L;
                }
                // The rubric text is a length-prefixed string in the encoding chosen above (fEncU
                // for .bnu, fEncA for .bin).
                rubric_Renamed = br.ReadString();
                //International version remove and remplace Allgemeine arzneien
                if (rubric_Renamed.ToLower().IndexOf("allgemeine arzneien", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    if (rubric_Renamed.IndexOf("allgemeine arzneien", StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        rubric_Renamed = rubric_Renamed.Replace("allgemeine arzneien", "");
                    }
                    else if (rubric_Renamed.IndexOf("Allgemeine Arzneien", StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        rubric_Renamed = rubric_Renamed.Replace("Allgemeine Arzneien", "");
                    }
                    else if (rubric_Renamed.IndexOf("allgemeine Arzneien;", StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        rubric_Renamed = rubric_Renamed.Replace("allgemeine Arzneien;", "");
                    }
                    else if (rubric_Renamed.IndexOf("allgemeine Arzneien", StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        rubric_Renamed = rubric_Renamed.Replace("allgemeine Arzneien", "");
                    }
                }

                // Checks to see if you want to suppress (see ...) references
                if (ModDeclare.bSuppressForward && nchCode >= 900)
                {
                    pcom = rubric_Renamed.ToLower().IndexOf("(see ", StringComparison.OrdinalIgnoreCase);
                    if (pcom > -1)
                    {
                        h = rubric_Renamed.IndexOf(@")", pcom, StringComparison.OrdinalIgnoreCase);
                        if (h == -1)
                        {
                            rubric_Renamed = rubric_Renamed.Substring(0, pcom).Trim();
                        }
                        else if (rubric_Renamed.IndexOf("(", pcom + 1, StringComparison.OrdinalIgnoreCase) > -1 && rubric_Renamed.IndexOf("(", pcom + 1, StringComparison.OrdinalIgnoreCase) < h)
                        {
                            if (rubric_Renamed.IndexOf(@")", h + 1, StringComparison.OrdinalIgnoreCase) > -1)
                            {
                                rubric_Renamed = rubric_Renamed.Substring(0, pcom).Trim() + rubric_Renamed.Substring(rubric_Renamed.IndexOf(")", h + 1, StringComparison.OrdinalIgnoreCase) + 1).Trim();

                            }
                            else
                            {
                                rubric_Renamed = rubric_Renamed.Substring(0, pcom).Trim();
                            }
                        }
                        else if (h < rubric_Renamed.Length)
                        {
                            rubric_Renamed = rubric_Renamed.Substring(0, pcom).Trim() + rubric_Renamed.Substring(h + 1).Trim();
                        }
                        else
                        {
                            rubric_Renamed = rubric_Renamed.Substring(0, pcom).Trim() + rubric_Renamed.Substring(h).Trim();
                        }
                    }
                }

                //' == Cuts the rubric at the first null character
                l = rubric_Renamed.IndexOf("\0", StringComparison.Ordinal) + 1;
                if (l > 0)
                {
                    pRepertory.sRubric = rubric_Renamed.Substring(0, l - 1);
                }
                else
                {
                    pRepertory.sRubric = rubric_Renamed.Trim();
                }

                // ct is still 0 here. The loop below reuses it as its counter.
                pRepertory.sNode = BreakRubric(pRepertory.sRubric, ct, nchCode);

                // The remaining fields are 32-bit integers in this fixed order: iBkPt, iBkSrc,
                // lRemAdd, iNumRem, lCrossRef, eleven lthemes entries (ct 0 through 10), lAudRef,
                // lBmpRef, lVidRef and isrch. lthemes must have at least 11 slots, or the catch
                // returns an empty Rubric.
                pRepertory.iBkPt = br.ReadInt32();
                pRepertory.iBkSrc = br.ReadInt32();
                pRepertory.lRemAdd = br.ReadInt32();
                pRepertory.iNumRem = br.ReadInt32();
                pRepertory.lCrossRef = br.ReadInt32();
                for (ct = 0; ct <= 10; ct++)
                {
                    pRepertory.lthemes[ct] = br.ReadInt32();
                }
                pRepertory.lAudRef = br.ReadInt32();
                pRepertory.lBmpRef = br.ReadInt32();
                pRepertory.lVidRef = br.ReadInt32();
                pRepertory.isrch = br.ReadInt32();
                return pRepertory;
            }
            catch
            {
                // Returns a new Rubric that has not been through Initialize, not null; null is
                // reserved for the case where no file exists.
                return new Rubric();
            }
            finally
            {
                // Runs on every path once a file has been opened, including the successful return,
                // so the reader and stream are always closed.
                br.Close();
                fs.Close();
            }

        }
        /// <summary>
        /// Gets the remedies.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="nNext">Next code.</param>
        /// <param name="nchCode">Nch code.</param>
        public static Remedy GetRemedies(int index, int nNext, int nchCode)
        {
            // b starts false, so only the file checks in the other overload can set it, and this
            // caller never sees the result.
            bool b = false;
            return GetRemedies(index, nNext, nchCode, ref b);
        }
        /// <summary>
        /// Gets the remedies.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="nNext">Next code.</param>
        /// <param name="nchCode">Nch code.</param>
        /// <param name="bV2">If set to <c>true</c> bool v2.</param>
        public static Remedy GetRemedies(int index, int nNext, int nchCode, ref bool bV2)
        {
            // Reads one entry from the chapter's SDL remedy list. Entries are 8 bytes (next, rNum)
            // or 20 bytes (next, rNum, grade, AS, eru). The 20-byte form is chosen when an SDA
            // file exists, when a .bnu chapter is 2600, or when ModDeclare.nLoadedChapter is 2600.
            // The chapter 38 file in the document path keeps the 8-byte length unless the caller
            // passes bV2 as true. A missing file returns null.
            Remedy pRemedy = new Remedy(-1, -1, -1, -1, -1, -1);
            FileStream fs = null;
            BinaryReader br = null;
            int length = 8;
            if (nchCode == 38 && File.Exists(ModDeclare.sDocPath + @"Data/SDL00038.bin"))
            {
                fs = new FileStream(ModDeclare.sDocPath + @"Data/SDL00038.bin", FileMode.OpenOrCreate);
                br = new BinaryReader(fs, ModDeclare.fEncA);
                ModDeclare.nRecordLength = 286;
            }
            else if (File.Exists(ModDeclare.sLibPath + @"Data/SDL" + nchCode.ToString("00000") + @".bnu"))
            {
                fs = new FileStream(ModDeclare.sLibPath + @"Data/SDL" + nchCode.ToString("00000") + @".bnu", FileMode.Open);
                br = new BinaryReader(fs, ModDeclare.fEncU);
                if (File.Exists(ModDeclare.sLibPath + @"Data/SDA" + nchCode.ToString("00000") + @".bnu") || nchCode == 2600)
                {
                    bV2 = true;
                    length = 20;
                }
            }
            else
            {
                if (File.Exists(ModDeclare.sLibPath + @"Data/SDL" + nchCode.ToString("00000") + @".bin"))
                {
                    fs = new FileStream(ModDeclare.sLibPath + @"Data/SDL" + nchCode.ToString("00000") + @".bin", FileMode.Open);
                }
                else
                {
                    return null;
                }
                br = new BinaryReader(fs, ModDeclare.fEncA);
                if (File.Exists(ModDeclare.sLibPath + @"Data/SDA" + nchCode.ToString("00000") + @".bin"))
                {
                    bV2 = true;
                    length = 20;
                }
            }

            if (ModDeclare.nLoadedChapter == 2600)
            {
                length = 20;
            }

            try
            {
                // A 20-byte file must start with the Int32 values -1 and 2. If that header is
                // missing, bV2 is cleared and entries are read as 8 bytes. The header is always
                // read from the start of the file.
                if (bV2)
                {
                    int nNextA = 0, nNextB = 0;
                    nNextA = br.ReadInt32();
                    nNextB = br.ReadInt32();
                    bV2 = (nNextA == -1) && (nNextB == 2);
                    if (!bV2)
                    {
                        length = 8;
                    }
                }
                // index is a byte offset and nNext is an entry number. For example, index 100,
                // nNext 3 and length 20 give byte 160.
                br.BaseStream.Position = index + nNext * length;
                br.BaseStream.Seek(0, SeekOrigin.Current);
                // The break means at most one entry is read. A position at or past the end of the
                // file leaves pRemedy as the default with all fields -1.
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    if (bV2)
                    {
                        // nNext is overwritten with the value just read, and that value is the
                        // first argument to the Remedy.
                        nNext = br.ReadInt32();
                        int rNum = br.ReadInt32();
                        int grade = br.ReadInt32();
                        int AS = br.ReadInt32();
                        int eru = br.ReadInt32();
                        pRemedy = new Remedy(nNext, -1, rNum, grade, AS, eru);
                        break;
                    }
                    else
                    {
                        nNext = br.ReadInt32();
                        int rNum = br.ReadInt32();
                        pRemedy = new Remedy(nNext, rNum);
                        break;
                    }
                }
                // ICodeRem values from 0 to 9999 are raised by 10000, so 42 becomes 10042. The -1
                // default is left alone.
                if (pRemedy.ICodeRem < 10000 && pRemedy.ICodeRem > -1)
                {
                    pRemedy.ICodeRem += 10000;
                }
            }
            catch (Exception ee)
            {
                // After a read error, the message is shown and whatever pRemedy held is returned,
                // which is usually the all -1 default.
                ModMain.ShowMessage(ee.Message, "Get RemReader");
            }
            finally
            {
                br.Close();
                fs.Close();
            }
            return pRemedy;
        }
        /// <summary>
        /// Fills a hyperlink record for a remedy.
        /// </summary>
        /// <param name="strText">String text.</param>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="h">The height.</param>
        /// <param name="w">The width.</param>
        /// <param name="dDru">Remedy object.</param>
        /// <param name="nctr">Nctr.</param>
        public static void SetRemLink(string strText, nfloat x, nfloat y, nfloat h, nfloat w, Remedy dDru, int nctr)
        {
            // Fills a new Hyper: x and y give the rectangle's origin and h and w its size, strText
            // is the link text, AuthorCode comes from dDru.ICodeSrc, nMkr from nctr, and the
            // remedy itself is kept in dRem.
            ModDeclare.Hyper hyp;
            hyp = (new ModDeclare.Hyper());
            hyp.Rect.X = x;
            hyp.Rect.Y = y;
            hyp.Rect.Height = h;
            hyp.Rect.Width = w;
            hyp.hypertext = strText;
            hyp.AuthorCode = dDru.ICodeSrc;
            hyp.nMkr = nctr;
            hyp.dRem = dDru;
        }
    }
}
