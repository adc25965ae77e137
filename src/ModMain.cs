/*
 * Loads the application's start-up state and provides modal message helpers for a macOS
 * (Xamarin.Mac) front end. LoadConfiguration drives start-up. It prepares folders and fonts, may
 * run a login window, and picks language-dependent file extensions and screen-dependent sizes. It
 * then calls LoadSettings and reads remedies, authors and publications from the SQLite connection
 * into shared views and lists on ModDeclare. Settings come through GetStringValue from
 * ModDeclare.tIniData, which LoadIniFile must fill first; until then every lookup returns its
 * default. The dialog helpers wrap NSAlert and log through ModMain2.WriteLog when the alert
 * throws, returning a fixed button code instead.
 */
using System;
using Nevron.Nov.Presentation;
using Nevron.Nov.Text;
using AppKit;
using Foundation;
using Mono.Data.Sqlite;
using System.Data;
using System.Drawing;
using CoreGraphics;
using System.IO;
using System.Collections.Generic;
using Nevron.Nov;
using Nevron.Nov.Dom;
using System.Collections;
using System.Security.Cryptography;
using Nevron.Nov.Diagnostics;
using Nevron.Nov.Graphics;
using Nevron.Nov.Host.XamarinMac;
using Nevron.Nov.UI;
using Nevron.Nov.Layout;
using System.Threading;
using System.Runtime.CompilerServices;

namespace GalroVex
{
    internal partial class ModMain
    {
        // Flags
        private static bool loading;
        private static bool BXRef { get; set; }
        // * General wrappers  **********************************************************************
        internal static void ShowMessage(string sValue, string sHeader)
        {
            // sValue becomes the alert's main message and sHeader the smaller informative text
            // shown beneath it.
            try
            {
                NSAlert alert = new NSAlert
                {
                    InformativeText = sHeader,
                    MessageText = sValue
                };

                alert.RunModal();
            }
            catch 
            {
                // If the alert cannot be created or run, the text is written to the log instead,
                // so the caller carries on with nothing shown on screen.
                ModMain2.WriteLog (sValue, sHeader);
            }
        }


        internal static void ShowMessage(string sValue)
        {
            // With no buttons added, NSAlert supplies its own single OK button; the code RunModal
            // returns is discarded here.
            try 
            {
                NSAlert alert = new NSAlert
                {
                    MessageText = sValue,
                };
                alert.RunModal();
            }
            catch 
            {
                // Logged with an empty header, matching the missing informative text.
                ModMain2.WriteLog(sValue, "");
            }
        }


        /// <summary>
        /// Returns RunModal's button code: with OK added first and Cancel second, OK yields the
        /// first-button code 1000 and Cancel 1001.
        /// </summary>
        internal static nint AskMessage(string sValue, string sHeader)
        {
            try
            {
                NSAlert alert = new NSAlert
                {
                    InformativeText = sHeader,
                    MessageText = sValue,
                };
                alert.AddButton(ModLocal.GetLocalString("OK"));
                alert.AddButton(ModLocal.GetLocalString("Cancel"));
                return alert.RunModal();
            }
            catch
            {
                ModMain2.WriteLog(sValue, sHeader);
                // -1 matches neither button code, so callers testing for 1000 or 1001 see a failed
                // alert as neither OK nor Cancel.
                return (nint)(-1);
            }
        }


        /// <summary>
        /// Same two-button layout with Yes first, so Yes returns 1000 and No returns 1001.
        /// </summary>
        internal nint AskMessageYN(string sValue, string sHeader)
        {
            try
            {
                NSAlert alert = new NSAlert
                {
                    InformativeText = sHeader,
                    MessageText = sValue
                };
                alert.AddButton(ModLocal.GetLocalString("Yes"));
                alert.AddButton(ModLocal.GetLocalString("No"));
                return alert.RunModal();
            }
            catch 
            {
                ModMain2.WriteLog(sValue, sHeader);
                // 1001 is the second-button code, so a failure to show the alert reads to the
                // caller as No.
                return (nint)1001;
            }
        }


        /// <summary>
        /// OK/Cancel prompt laid out exactly like AskMessage; only the value returned on failure
        /// differs.
        /// </summary>
        internal static nint AskOKC(string sValue, string sHeader)
        {
            try
            {
                NSAlert alert = new NSAlert
                {
                    InformativeText = sHeader,
                    MessageText = sValue,
                };
                alert.AddButton(ModLocal.GetLocalString("OK"));
                alert.AddButton(ModLocal.GetLocalString("Cancel"));
                return alert.RunModal();
            }
            catch 
            {
                ModMain2.WriteLog(sValue, sHeader);
                // On failure this answers 1001, the Cancel position, where AskMessage answers -1.
                return (nint)1001;
            }
        }


        /// <summary>
        /// sHeader may be omitted, leaving the informative text empty; Yes returns 1000 and No
        /// 1001.
        /// </summary>
        internal static nint AskYN(string sValue, string sHeader = "")
        {
            try
            {
                NSAlert alert = new NSAlert
                {
                    InformativeText = sHeader,
                    MessageText = sValue,
                };
                alert.AddButton(ModLocal.GetLocalString("Yes"));
                alert.AddButton(ModLocal.GetLocalString("No"));
                return alert.RunModal();
            }
            catch 
            {
                ModMain2.WriteLog(sValue, sHeader);
                // A failed alert is reported as No (1001).
                return (nint)1001;
            }
        }


        /// <summary>
        /// Three buttons added in the order Yes, No, Cancel give the codes 1000, 1001 and 1002.
        /// </summary>
        internal static nint AskYNC(string sValue, string sHeader)
        {
            try 
            {
                NSAlert alert = new NSAlert
                {
                    InformativeText = sHeader,
                    MessageText = sValue,
                };
                alert.AddButton(ModLocal.GetLocalString("Yes"));
                alert.AddButton(ModLocal.GetLocalString("No"));
                alert.AddButton(ModLocal.GetLocalString("Cancel"));
                return alert.RunModal();
            }
            catch 
            {
                ModMain2.WriteLog(sValue, sHeader);
                // A failed alert is reported as Cancel, the third button's code 1002.
                return (nint)1002;
            }
        }


        /// <summary>
        /// Start-up sequence whose step order matters because later steps read values set by
        /// earlier ones. For example, LoadSettings passes the screen-dependent nRpRxF and nRCSF as
        /// font-size defaults, so the width check must run first. Expects ModDeclare.sDocPath, the
        /// open SQLiteConnection1, the main window controller and the settings in tIniData to be
        /// ready before it is called.
        /// </summary>
        internal static void LoadConfiguration()
        {
            // sDocPath is concatenated directly, so it must already end with a directory separator
            // for the Colour folder to be created inside it.
            ModDeclare.sColPath = ModDeclare.sDocPath + "Colour" + System.IO.Path.DirectorySeparatorChar;
            if (!System.IO.Directory.Exists(ModDeclare.sColPath))
            {
                System.IO.Directory.CreateDirectory(ModDeclare.sColPath);
            }
            // All four fonts start as the default font at 10 points; RepRemFont and the two
            // compare fonts may be replaced from saved settings in LoadSettings.
            ModDeclare.fFont = NSFont.FromFontName(ModDeclare.sDefaultFont, 10);
            ModDeclare.RepRemFont = NSFont.FromFontName(ModDeclare.sDefaultFont, 10);
            ModDeclare.RXCompRubFont = NSFont.FromFontName(ModDeclare.sDefaultFont, 10);
            ModDeclare.RXCompRemFont = NSFont.FromFontName(ModDeclare.sDefaultFont, 10);
            // True when at least one printer name is reported.
            ModDeclare.gbPrinter = NSPrinter.PrinterNames.Length > 0;

            ModLoadSave.LoadChartColours();
            // A non-empty value under this key makes start-up require the login window; an empty
            // value skips the login entirely.
            string sPassword = GetStringValue("Standard font style", "");
            if (sPassword.Length > 0)
            {
                var frmLogin = new frmLoginController();
                // The stored value is decrypted and handed to the login window, which sets boolOK
                // when the user passes.
                frmLogin.Window.pd = ClsEncrypt.DecryptStringOld(sPassword);
                NSApplication.SharedApplication.RunModalForWindow(frmLogin.Window);
                if (!frmLogin.Window.boolOK)
                {
                    // Leaving the login without success ends the process with exit code 1 before
                    // anything else is loaded.
                    Environment.Exit(1);
                }
            }

            // Determine language-based extensions and text
            ModDeclare.sRelExt = (ModDeclare.nLangNum == 2 ? "de.rel" : "rel");
            // Language number 2 selects the "de." extensions, e.g. "de.htm"; any other number uses
            // the plain ones.
            ModDeclare.sKingExt = (ModDeclare.nLangNum == 2 ? "de.htm" : "htm");
            // Localised text is applied to the main window and its menu, so the main window
            // controller must already exist here.
            SetLocalText(ModDeclare.mainWindowController.Window);
            SetLocalText(ModDeclare.mainWindowController.Window.Menu);

            // Load the keynotes in appropriate language
            ModDeclare.nKeyNotes = GetIntValue("Keynotes", ModDeclare.nLangNum);
            // The keynotes setting defaults to the language number. A value of 1 selects "key" and
            // 2 selects "de.key"; any other value leaves sKeyExt as it was.
            if (ModDeclare.nKeyNotes == 1)
            {
                ModDeclare.sKeyExt = "key";
            }
            else if (ModDeclare.nKeyNotes == 2)
            {
                ModDeclare.sKeyExt = "de.key";
            }

            // The words "see" and "compare" are looked up once in the current language and cached
            // for later use.
            ModDeclare.sSee = ModLocal.GetLocalString("see");
            ModDeclare.sCompare = ModLocal.GetLocalString("compare");

            // Determine scaling factor for this monitor
            NSScreen screens = NSScreen.MainScreen;
            // Sizes are chosen by the main screen's frame width in points. Below 1500 gives the
            // smallest set with scaler 1.0, below 2000 the middle set with 1.4, and anything wider
            // the largest set with 2.0. For example, a 1440-wide screen gets nFontSize 16/14/12,
            // nRpRxF 20 and nRCSF 17.
            if (screens.Frame.Width < 1500)
            {
                ModDeclare.nFontSize [0] = 16;
                ModDeclare.nFontSize [1] = 14;
                ModDeclare.nFontSize [2] = 12;
                ModDeclare.nRpSF = 16;
                ModDeclare.nRpRxF = 20;
                ModDeclare.nRCSF = 17;
                ModDeclare.nRCRxF = 18;
                ModDeclare.nScaler = (nfloat)1.0;
            }
            else if (screens.Frame.Width < 2000)
            {
                ModDeclare.nFontSize [0] = 20;
                ModDeclare.nFontSize [1] = 18;
                ModDeclare.nFontSize [2] = 16;
                ModDeclare.nRpSF = 20;
                ModDeclare.nRpRxF = 24;
                ModDeclare.nRCSF = 21;
                ModDeclare.nRCRxF = 22;
                ModDeclare.nScaler = (nfloat)1.4;
            }
            else
            {
                ModDeclare.nFontSize [0] = 22;
                ModDeclare.nFontSize [1] = 20;
                ModDeclare.nFontSize [2] = 18;
                ModDeclare.nRpSF = 24;
                ModDeclare.nRpRxF = 30;
                ModDeclare.nRCSF = 25;
                ModDeclare.nRCRxF = 26;
                ModDeclare.nScaler = (nfloat)2.0;
            }

            // Runs after the size table so that the fonts loaded in LoadSettings fall back to the
            // sizes just chosen.
            LoadSettings();

            // Load active remedies
            ModDeclare.RemedyTable = new System.Collections.ArrayList();
            // Every column of Remedies is read, including the numbered general and family columns
            // scanned below.
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Remedies;", ModDeclare.SQLiteConnection1);

            DataTable dt = new DataTable("Rems");
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);

            //Determine max number of Generals & FMs
            int nCntDt;
            // Scans column names for the highest numeric suffix. A name starting with "general" or
            // "family" (any case) and containing an underscore contributes the number after its
            // first underscore, e.g. "General_12" gives 12. The counters only ever rise, so each
            // ends as the maximum of its earlier value and all matching columns.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // IndexOf + 1 == 1 is true only when the text is found at position 0, that is,
                // when the name starts with it.
                if (dt.Columns[i].ColumnName.IndexOf("general", StringComparison.OrdinalIgnoreCase) + 1 == 1)
                {
                    if (dt.Columns[i].ColumnName.IndexOf("_", StringComparison.OrdinalIgnoreCase) + 1 > 0)
                    {
                        // Convert.ToInt32 throws on a non-numeric suffix such as "general_a", and
                        // the exception leaves LoadConfiguration.
                        nCntDt = Convert.ToInt32(dt.Columns[i].ColumnName.Substring(dt.Columns[i].ColumnName.IndexOf("_", StringComparison.OrdinalIgnoreCase) + 1));
                        if (nCntDt > ModDeclare.nCntGenerals)
                        {
                            ModDeclare.nCntGenerals = nCntDt;
                        }
                    }
                }
                else if (dt.Columns[i].ColumnName.IndexOf("family", StringComparison.OrdinalIgnoreCase) + 1 == 1)
                {
                    if (dt.Columns[i].ColumnName.IndexOf("_", StringComparison.OrdinalIgnoreCase) + 1 > 0)
                    {
                        nCntDt = Convert.ToInt32(dt.Columns[i].ColumnName.Substring(dt.Columns[i].ColumnName.IndexOf("_", StringComparison.OrdinalIgnoreCase) + 1));
                        if (nCntDt > ModDeclare.nCntFamilies)
                        {
                            ModDeclare.nCntFamilies = nCntDt;
                        }
                    }
                }
            }
            // Remedies are passed to LoadAllRemedies sorted by Abbreviation.
            DataView dv = new DataView(dt);
            dv.Sort = "Abbreviation";
            ModMain2.LoadAllRemedies(dv);

            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM [Authors & Books];", ModDeclare.SQLiteConnection1);
            dt = new DataTable("Auth");
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            // The author view is kept on ModDeclare for later lookups; the sort column is
            // bracketed because its name contains a space.
            ModDeclare.dvAuth = new DataView(dt);
            ModDeclare.dvAuth.Sort = "[Author Number]";

            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM [Publication];", ModDeclare.SQLiteConnection1);
            dt = new DataTable("Pubs");
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            ModDeclare.dvPub = new DataView(dt);
            // Publications are sorted by their index column.
            ModDeclare.dvPub.Sort = "index";

            dt.Dispose();
            dv.Dispose();

            // Repertory stemming starts switched on; no saved setting is read for it here.
            ModDeclare.bRepStem = true;

            LoadMyNotesFiles();

            ModDeclare.anThemeChap.Clear();
            // anThemeChap is rebuilt on each call from a fixed comma list. RemoveEmptyEntries
            // drops blanks, leaving the two strings "66" and "69".
            ModDeclare.anThemeChap.AddRange("66,69".Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries));

            // A stored 0 is raised to 1, so the factor is not zero after this step; negative
            // values are kept as read.
            ModDeclare.nIndentFactor = GetIntValue("Indentation level", 1);
            if (ModDeclare.nIndentFactor == 0)
            {
                ModDeclare.nIndentFactor = 1;
            }

            // Create font list
            ModDeclare.StdFontList = new List<NSAttributedString>();

            // One attributes object is reused, and each pass overwrites its Font before building
            // that font's sample string.
            NSStringAttributes sfont = new NSStringAttributes();

            List<string> FontName = new List<string>()  {
                "AmenaTypewriter",
                "AquaKana",
                "Arial",
                "ArialHebrew",
                "Athelas",
                "Baskerville",
                "Chalkboard",
                "Chalkduster",
                "ComicSans",
                "CorsivaHebrew",
                "Didot",
                "Georgia",
                "GujaratiSangamMN",
                "Helvetica",
                "MalayamMN",
                "NewPeninimMT",
                "OriyaMN",
                "Seravek",
                "Tahoma",
                "Thanburi",
                "TimesNewRomanPS",
                "TrebuchetMS",
                "Verdana"
            };

            // Builds StdFontList from the installed fonts in AvailableFonts order. Names starting
            // with "." or "Al" (any case) are skipped, and each remaining name is rendered in its
            // own font at 12 points. Only the names FontIsInList accepts against FontName are
            // kept.
            foreach (string sFontName in NSFontManager.SharedFontManager.AvailableFonts)
            {
                if (!sFontName.StartsWith(".", StringComparison.OrdinalIgnoreCase) && !sFontName.StartsWith("Al", StringComparison.OrdinalIgnoreCase))
                {
                    sfont.Font = NSFont.FromFontName(sFontName, 12);
                    var test = new NSAttributedString(sFontName, attributes: sfont);
                    if (FontIsInList(sFontName, FontName))
                    {
                        ModDeclare.StdFontList.Add(test);
                    }
                }
            }
            LoadSynonyms();
            LoadAuthEx();
            ModSearch.LoadConnWords();
            // MM word loading runs on a lowest-priority background thread, so start-up does not
            // wait for it and it does not keep the process alive. bLoadMMIndex is set right after
            // Start, not when the loading finishes.
            new System.Threading.Thread(() => ModMain2.LoadMMWords()) { IsBackground = true, Priority = ThreadPriority.Lowest}.Start();
            ModDeclare.bLoadMMIndex = true;
            ModDeclare.lngPos = new List<RxHyperLink>();

            ModDeclare.aCombinedSymp = new List<CBRubric>();
            // Both orders are read with a null argument after all the tables above are loaded.
            ReadRepOrder(null);
            ReadMMOrder(null);

        }

        /// <summary>
        /// Walks the rows of the book outline view and collapses each expanded item together with
        /// its children. The sender and event arguments are only converted to strings and otherwise
        /// unused.
        /// </summary>
        internal static void Collapse(object sender, EventArgs e)
        {
            var x = e.ToString();
            var y = sender.ToString();

            // Get the mainwindow
            MainWindow window = ModDeclare.mainWindowController.Window;

            for (int i = 0; i < (int)window.vwBookView.RowCount; i++)
            {
                if (window.vwBookView.IsItemExpanded(window.vwBookView.ItemAtRow(i)))
                {
                    window.vwBookView.CollapseItem(window.vwBookView.ItemAtRow(i), collapseChildren: true);
                }
            }
        }


        /// <summary>
        /// Reads user preferences from tIniData into ModDeclare fields, with a default for every
        /// missing key. LoadConfiguration calls it after the screen-size table is set, because the
        /// font defaults come from that table.
        /// </summary>
        internal static void LoadSettings()
        {

            // Load fonts
            ModLoadSave.LoadFontSettings("Rep Remedy Font", ModDeclare.nRpRxF, ref ModDeclare.RepRemFont);
            ModLoadSave.LoadFontSettings("Rx Compare Rubric Font", ModDeclare.nRCSF, ref ModDeclare.RXCompRubFont);
            ModLoadSave.LoadFontSettings("Rx Compare Remedy Font", ModDeclare.nRCSF, ref ModDeclare.RXCompRemFont);

            NSStringAttributes fontname = new NSStringAttributes();
            fontname.Font = ModDeclare.RepRemFont;
            // The height of "999" drawn in the remedy font is stored as the line measure for
            // remedy text; it is measured after loading so it matches the saved font.
            ModDeclare.nRepRemSize = AppKit.NSStringDrawing_NSString.StringSize((NSString)"999", fontname).Height;

            fontname.Font = ModDeclare.RXCompRemFont;
            ModDeclare.nRCRemSize = AppKit.NSStringDrawing_NSString.StringSize((NSString)"999", fontname).Height;

            // Load remedy grade colours
            string sColName = "";
            // Each fntCol slot gets a settings key name and a default colour from its index, and
            // LoadColour then returns the saved colour or that default. Slots 0 to 4 are Grade 1
            // to 5, slots 5 to 10 are Rep Grade 0 to 5, and slots 11 to 14 are the totals, values
            // and difference.
            for (int i = 0; i <= ModDeclare.fntCol.GetUpperBound(0); i++)
            {
                switch (i)
                {
                    case 0:
                        sColName = "Grade 1";
                        break;
                    case 1:
                        sColName = "Grade 2";
                        break;
                    case 2:
                        sColName = "Grade 3";
                        break;
                    case 3:
                        sColName = "Grade 4";
                        break;
                    case 4:
                        sColName = "Grade 5";
                        break;
                    case 5:
                        sColName = "Rep Grade 0";
                        break;
                    case 6:
                        sColName = "Rep Grade 1";
                        break;
                    case 7:
                        sColName = "Rep Grade 2";
                        break;
                    case 8:
                        sColName = "Rep Grade 3";
                        break;
                    case 9:
                        sColName = "Rep Grade 4";
                        break;
                    case 10:
                        sColName = "Rep Grade 5";
                        break;
                    case 11:
                        sColName = "Total Count";
                        break;
                    case 12:
                        sColName = "Grade Total";
                        break;
                    case 13:
                        sColName = "Values";
                        break;
                    case 14:
                        sColName = "Difference";
                        break;
                }
                NSColor pColor;
                try
                {
                    switch (i)
                    {
                        case 0:
                            {
                                pColor = NSColor.Black;
                                break;
                            }

                        case 1:
                            {
                                pColor = NSColor.Blue;
                                break;
                            }

                        case 2:
                            {
                                pColor = NSColor.Red;
                                break;
                            }

                        case 3:
                            {
                                pColor = NSColor.FromRgba((nfloat)(0.15), (nfloat)(0.63), (nfloat)(0.04), (nfloat)(1));
                                break;
                            }

                        case 4:
                            {
                                pColor = NSColor.Orange;
                                break;
                            }

                        case 6:
                            {
                                pColor = NSColor.FromRgba((nfloat)(0.6), (nfloat)(0.6), (nfloat)(0.6), (nfloat)(1));
                                break;
                            }

                        case 7:
                            {
                                pColor = NSColor.FromRgba((nfloat)(0), (nfloat)(0.5019608), (nfloat)(1), (nfloat)(1));
                                break;
                            }

                        case 8:
                            {
                                pColor = NSColor.FromRgba((nfloat)(1), (nfloat)(0.4), (nfloat)(0.4), (nfloat)(1));
                                break;
                            }

                        case 9:
                            {
                                pColor = NSColor.FromRgba((nfloat)(0.2509804), (nfloat)(0.5019608), (nfloat)(0), (nfloat)(1));
                                break;
                            }

                        case 10:
                            {
                                pColor = NSColor.FromRgba((nfloat)(1), (nfloat)(0.5019608), (nfloat)(0), (nfloat)(1));
                                break;
                            }

                        case 11:
                            {
                                pColor = NSColor.FromRgba((nfloat)(0.8), (nfloat)(0.4), (nfloat)(1), (nfloat)(1));
                                break;
                            }

                        case 12:
                            {
                                pColor = NSColor.FromRgba((nfloat)(0.5019608), (nfloat)(0.5019608), (nfloat)(0), (nfloat)(1));
                                break;
                            }

                        // Indexes without a case of their own land here: 14 gets dark grey, while
                        // 5 and 13 get white.
                        default:
                            {
                                if ((i == 14))
                                {
                                    pColor = NSColor.DarkGray;
                                }

                                else
                                {
                                    pColor = NSColor.White;
                                }
                                break;
                            }
                    }
                }
                catch 
                {
                    // If building a colour throws, light grey becomes that slot's default.
                    pColor = NSColor.LightGray;
                }
                ModDeclare.fntCol [i] = ModLoadSave.LoadColour(sColName, pColor);
            }

            NSColor defvalue;

            // White is the default for all backgrounds here, while the tree, repertory and MM
            // foregrounds default to black.
            defvalue = NSColor.White;
            ModDeclare.cRepBackCol = ModLoadSave.LoadColour("Background colour", defvalue);
            ModDeclare.cMMBackCol = ModLoadSave.LoadColour("MM heading colour", defvalue);
            ModDeclare.cRemBackCol = ModLoadSave.LoadColour("Rem Background colour", defvalue);
            ModDeclare.cDictBackCol = ModLoadSave.LoadColour("Dict Background colour", defvalue);
            ModDeclare.cTreeBackCol = ModLoadSave.LoadColour("Tree Background colour", defvalue);
            ModDeclare.cTreeForeCol = ModLoadSave.LoadColour("Tree Foreground colour", NSColor.Black);
            ModDeclare.cCBBackCol = ModLoadSave.LoadColour("Clip Background colour", defvalue);
            ModDeclare.cRepForeCol = ModLoadSave.LoadColour("Rep Foreground colour", NSColor.Black);
            ModDeclare.cMMForeCol = ModLoadSave.LoadColour("MM Foreground colour", NSColor.Black);

            string[] A_sValues = default;
            // Ten clipboard sets are loaded, numbered 1 to 10 in settings and 0 to 9 in gaCBSet.
            // Fields come from fixed positions of the returned array: 1 is the name, 3 and 4 the
            // size, 6 and 7 the location, and 9 and 13 flags.
            for (int i = 0; i <= 9; i++)
            {
                ModLoadSave.LoadClipboardSettings(ref A_sValues, i + 1);
                ModDeclare.gaCBSet[i].Username = A_sValues[1];
                ModDeclare.gaCBSet[i].bShowClipNoRem = (A_sValues[9].ToLower() == "true");
                // Size and location must be integer text; otherwise Convert.ToInt32 throws, and
                // there is no catch around this loop.
                ModDeclare.gaCBSet[i].clientsize = new CGSize(Convert.ToInt32(A_sValues[3]), Convert.ToInt32(A_sValues[4]));
                ModDeclare.gaCBSet[i].location = new CGPoint(Convert.ToInt32(A_sValues[6]), Convert.ToInt32(A_sValues[7]));
                if (ModDeclare.gaCBSet[i].Username.Length == 0)
                {
                    // An empty name is replaced by the localised default for its number, e.g. set
                    // index 2 looks up "C3".
                    ModDeclare.gaCBSet[i].Username = ModLocal.GetLocalString("C" + Convert.ToString(i + 1));
                }

                // An array with fewer than 14 entries has no position 13, so the authors flag then
                // defaults to true.
                if (A_sValues.GetUpperBound(0) >= 13)
                {
                    ModDeclare.gaCBSet[i].bShowAuthorsClip = (A_sValues[13].ToLower() == "true");
                }
                else
                {
                    ModDeclare.gaCBSet[i].bShowAuthorsClip = true;
                }
            }

            // Load global Show Hierarchic option
            ModDeclare.bShowHier = GetBoolValue("Show Hierarchic", "false");

            // Load the Save folder
            ModDeclare.SaveDir = ModDeclare.sDocPath + "Cases" + System.IO.Path.DirectorySeparatorChar;
            if (!ModDeclare.SaveDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                ModDeclare.SaveDir += System.IO.Path.DirectorySeparatorChar;
            }

            // The temp folder defaults to the system temp path and is forced to end with "/". A
            // saved "C:" therefore becomes "C:/" and is then replaced by the Cases folder under
            // the documents path.
            ModDeclare.TempSaveDir = GetStringValue("Temp Save folder", System.IO.Path.GetTempPath());
            if (!(ModDeclare.TempSaveDir.EndsWith("/", StringComparison.Ordinal)))
            {
                ModDeclare.TempSaveDir += "/";
            }
            if (string.Compare(ModDeclare.TempSaveDir, "C:/") == 0)
            {
                ModDeclare.TempSaveDir = ModDeclare.sDocPath + "Cases/";
            }

            // Load 'Show Authors on Rubric Search' option
            ModDeclare.bShowAuthors = GetBoolValue("Show authors", "true");

            // Load 'Show search words' option
            ModDeclare.bShowSearchWords = GetBoolValue("Show search words", "true");

            // Load 'Word translate' option
            ModDeclare.bTranslate = GetBoolValue("Translate", "false");

            // Load 'Show Book clipboard' option
            ModDeclare.bShowBkCb = GetBoolValue("Show book clipboard", "false");

            // Load 'Show Chapter clipboard' option
            ModDeclare.bShowChapCb = GetBoolValue("Show chapter clipboard", "false");

            // Load 'Repertory columns' user setting
            ModDeclare.nRepColumns = GetIntValue("Repertory columns", 2);
            // Clamped to the range 1 to 2; for example, a saved 3 becomes 2 and a saved 0 becomes
            // 1.
            if (ModDeclare.nRepColumns < 1)
            {
                ModDeclare.nRepColumns = 1;
            }
            else if (ModDeclare.nRepColumns > 2)
            {
                ModDeclare.nRepColumns = 2;
            }

            // Load 'Display Books in original format' user setting
            ModDeclare.bReformatRTF = GetBoolValue("Display books in original format", "true");

            // Load 'Materia Medica' font name and size settings
            ModDeclare.MMFont.Name = GetStringValue("MM Font", ModDeclare.sDefaultFont);
            ModDeclare.MMFont.Size = (float)GetFloatValue("MM Font Size", 14);
            // An empty saved font name falls back to the default font.
            if (ModDeclare.MMFont.Name.Length == 0)
            {
                ModDeclare.MMFont.Name = ModDeclare.sDefaultFont;
            }
            ModDeclare.MMFont.Size = (float)12;

            // Load 'Repertory use book order by original order index rather than title' user setting
            ModDeclare.bRepOrder = GetBoolValue("Use Repertories Original Book Order", "true");

            // Load 'Materia Medica use book order by original order index rather than title' user setting
            ModDeclare.bMMOrder = GetBoolValue("Use Materia Medica Original Book Order", "true");

            // Load 'Materia Medica Search use book order by original order index rather than title' user setting
            ModDeclare.bMMSrchOrder = GetBoolValue("Use Materia Medica Search Original Book Order", "true");

            // Load 'Materia Medica use synonyms' user setting
            ModDeclare.bSynMM = GetBoolValue("Synonym MM", "false");

            // Load 'Materia Medica use stemming search' user setting
            ModDeclare.bStemMM = GetBoolValue("Stemming MM", "false");

            // Load 'Show remedy count' user setting
            ModDeclare.bShowRemCount = GetBoolValue("Show remedy count", "false");

            // Load 'Materia Medica show MM text search' user setting
            ModDeclare.bMMShow = GetBoolValue("Show All MM Search Text", "false");

            // Load 'Positional search' user setting
            ModDeclare.bPosnSearch = GetBoolValue("Positional search", "false");

            // Load 'ignoring no remedies chapters' user setting
            ModDeclare.bStrSrchNoRem = GetBoolValue("Ignore No Remedies", "true");

            // Load 'Show filters in Grade order' user setting
            ModDeclare.bRemOrder = GetBoolValue("Show Remedies by Grade", "false");

            // Load 'Search Repertory by synonym, stem, and categories' user setting
            ModDeclare.bRepSearchByAll = GetBoolValue("Repertory search by all", "false");

            // Load 'Automatically Repertorise charts' user setting
            ModDeclare.bAutoRepert = GetBoolValue("Automatically repertorise charts", "false");

            // Load 'Number rubrics in Rep chart' user setting
            ModDeclare.bRubNum = GetBoolValue("Number rubrics rep chart", "false");

            // Load 'Show book in Rep chart' option
            ModDeclare.bShowBkRep = GetBoolValue("Show book rep chart", "false");

            // Load 'Show chapter in Rep chart' option
            ModDeclare.bShowChapRep = GetBoolValue("Show chapter rep chart", "false");

            // Load 'Show remedy count in Rep chart' option
            ModDeclare.bShowRemCountRep = GetBoolValue("Show remedy count rep chart", "false");

            // Load 'Show remedy count in clipboard' option
            ModDeclare.bShowRemCountClip = GetBoolValue("Show remedy count Clipboard", "false");

            // Load 'Gridlines in Rep chart' option
            ModDeclare.bShowRubricGridLines = GetBoolValue("Gridlines rep chart", "false");

            // Load 'Show empty boxes' option
            ModDeclare.bShowEmptyBoxes = GetBoolValue("Show empty boxes", "false");

            // Load 'Show grades in Rep chart' option
            ModDeclare.bGradesoff = GetBoolValue("Show grades rep chart", "false");

            // Load 'Repertorisation equalisation' option
            ModDeclare.bEqualisation = GetBoolValue("Repertorisation equalisation", "false");

            // Load 'Remedy cumulative filters' user setting
            ModDeclare.bCumulative = GetBoolValue("Cumulative filters", "true");

            // Load 'show grade totals' option
            ModDeclare.bShowGradeTotals = GetBoolValue("Show grade totals", "true");

            // Load 'show Kingdom colours' option
            ModDeclare.bShowKingCol = GetBoolValue("Show kingdom colours", "true");

            // Load 'Show remedy sources on mouseover' option
            ModDeclare.bShowRxPopUp = GetBoolValue("Show remedy sources on mouseover", "false");

            // Load 'Show book in remedy compare chart' option
            ModDeclare.bShowBkRxComp = GetBoolValue("Show book remedy compare chart", "false");

            // Load 'Show chapter in remedy compare chart' option
            ModDeclare.bShowChapRxComp = GetBoolValue("Show chapter remedy compare chart", "false");

            // Load 'Repertory Style' user setting
            ModDeclare.nCaraBlock = GetIntValue("Repertory Style", 0);

            // Grades are switched on unconditionally; no setting is read for this flag.
            ModDeclare.bShowGrades = true;
            // Load 'Rubrics with no remedies show/hide' user setting
            ModDeclare.bSuppressRubNoRem = GetBoolValue("Suppress rubrics with no remedies", "false");

            // Load 'Show crossreferences on Rep mouseover' user setting
            ModDeclare.bShowXRefonMouseOver = GetBoolValue("Show crossreferences on mouseover", "false");

            // Load 'Suppress cross references' user setting
            ModDeclare.bSuppressForward = GetBoolValue("Suppress forward references display", "false");
            // Load Equalisation background colour settings
            ModDeclare.cBackColorLeft = ModLoadSave.LoadColour("BackgroundColour1", NSColor.FromRgb(230, 230, 230));
            ModDeclare.cBackColorRight = ModLoadSave.LoadColour("BackgroundColour2", NSColor.White);
            ModDeclare.cForeColorLeft = ModLoadSave.LoadColour("ForegroundColour1", NSColor.FromRgb(255, 127, 127));
            ModDeclare.cForeColorRight = ModLoadSave.LoadColour("ForegroundColour2", NSColor.FromRgb(255, 127, 127));

            // Load the Trend Parameters (exponents, weightings and sizes)
            ModDeclare.g_sngExpWt = (float)GetFloatValue("Weighting", 1);
            ModDeclare.g_sngExpSRP = (float)GetFloatValue("SRP", 1);
            ModDeclare.g_sngExpSmall = (float)GetFloatValue("Small Remedies", 3);
            ModDeclare.g_sngExpSig = (float)GetFloatValue("Significance", 2);
            ModDeclare.g_sngExpCaus = (float)GetFloatValue("Causative", 2);
            ModDeclare.g_sngExpElim = (float)GetFloatValue("Eliminative", 1);
            ModDeclare.g_sngFactorWt = (float)GetFloatValue("WeightingDW", 1);
            ModDeclare.g_sngFactorSRP = (float)GetFloatValue("SRPDW", 1);
            ModDeclare.g_sngFactorSRP2 = (float)GetFloatValue("SRPDWDW1", 1);
            ModDeclare.g_sngFactorSmall = (float)GetFloatValue("Small RemediesDW", 1);
            ModDeclare.g_sngFactorSig = (float)GetFloatValue("SignificanceDW", 2);
            ModDeclare.g_sngFactorCaus = (float)GetFloatValue("CausativeDW", 1);
            ModDeclare.g_sngFactorElim = (float)GetFloatValue("EliminativeDW", 1);
            ModDeclare.g_sngSizeFrequent = (float)GetFloatValue("Frequent", 1.5f);
            ModDeclare.g_sngSizeInfrequent = (float)GetFloatValue("Infrequent", 2.5f);
            ModDeclare.g_sngSizePolychrest = (float)GetFloatValue("Polychrest", 0.8f);
            ModDeclare.g_sngSizeSmall = (float)GetFloatValue("Small", 3);
            ModDeclare.g_sngSizeTiny = (float)GetFloatValue("Tiny", 3);

            // Load Show Unclassed Remedies in Generals Filter user setting
            ModDeclare.bShowUnclassed = GetBoolValue("Show Unclassed Remedies in Generals Filter", "false");


            // RTF viewing style
            ModDeclare.nRTFView = GetIntValue("MM Page View", 1);

            // The compare list is rebuilt from the keys RXComp0, RXComp1 and onward, read in order
            // until the first empty or missing value, so entries after a gap are not loaded. For
            // example, if RXComp0 and RXComp1 are set and RXComp2 is missing, the list holds two
            // entries.
            ModDeclare.asRxCompare.Clear();
            int i1 = 0;

            string s = GetStringValue("RXComp" + Convert.ToString(i1), "");
            while (s.Length != 0)
            {
                if (s.Length > 0)
                {
                    ModDeclare.asRxCompare.Add(s);
                }
                i1++;
                s = GetStringValue("RXComp" + Convert.ToString(i1), "");
            }

            // Load Default CB settings
            string []sDefCB = GetStringValue("Default CB", "").Split(":");
            try
            {
                if (sDefCB.GetLength(0) > 0)
                {
                    foreach (string s1 in sDefCB)
                    {
                        if (Simulate.IsNumeric(s1))
                        {
                            ModDeclare.nDefaultCB.Add(int.Parse(s1));
                        }
                    }
                }
                // Every default clipboard number is also appended to aCPHL, with no check for
                // entries already there.
                if (ModDeclare.nDefaultCB.Count > 0)
                {
                    foreach (int i2 in ModDeclare.nDefaultCB)
                    {
                        ModDeclare.aCPHL.Add(i2);
                    }
                }
            }
            catch
            {
                // If parsing throws, nDefaultCB is replaced with an empty list, while numbers
                // already copied to aCPHL stay.
                ModDeclare.nDefaultCB = new List<int>();
            }

        }

        /// <summary>
        /// Writes a numbered line to Isislog.log in the documents folder. The writer is opened on
        /// first use and kept in ModDeclare.swLogFile, and the StreamWriter(path) constructor
        /// overwrites an existing file rather than appending. The counter rises before the write,
        /// so the first line reads "1: …", and it still rises when the write fails.
        /// </summary>
        public static void LogData(string sText)
        {
            try
            {
                ModDeclare.nDeBugCtr++;
                if (ModDeclare.swLogFile == null)
                {
                    ModDeclare.swLogFile = new System.IO.StreamWriter(ModDeclare.sDocPath + "Isislog.log");
                }

                ModDeclare.swLogFile.WriteLine(Convert.ToString(ModDeclare.nDeBugCtr) + ": " + sText);
            }
            catch (Exception e)
            {
                // Any failure is absorbed here and not reported further.
                var x = e.Message;
            }
        }
        /// <summary>
        /// Clears tIniData, then fills it from the Settings section with one key/value tuple per
        /// line in file order. Duplicate keys are all kept, and GetStringValue returns the first of
        /// them.
        /// </summary>
        internal static void LoadIniFile(string sInifile)
        {
            IniFileReader ifr = new IniFileReader(sInifile);
            string key = "";
            string value = "";

            ModDeclare.tIniData.Clear();

            try
            {
                int i;
                foreach (string x in ifr.AllItemsInSection("Settings"))
                {
                    // Splits at the first "=", so "Indentation level=2" gives key "Indentation
                    // level" and value "2", and a value may itself contain "=". A line without "="
                    // becomes a key with an empty value.
                    i = x.IndexOf("=", StringComparison.Ordinal);
                    if (i > -1)
                    {
                        key = x.Substring(0, i);
                        value = x.Substring(i + 1);
                    }
                    else
                    {
                        key = x;
                        value = "";
                    }
                    ModDeclare.tIniData.Add(new Tuple<string, string>(key, value));
                }
            }
            catch
            {
                // If reading fails, VisionDefault.ini in the documents folder is loaded instead;
                // if that file itself fails to read, the settings are left empty.
                if (System.IO.File.Exists(ModDeclare.sDocPath + "VisionDefault.ini") && !string.Equals(sInifile, ModDeclare.sDocPath + "VisionDefault.ini", StringComparison.Ordinal))
                {
                    // The file-name check stops the fallback from calling itself again when
                    // VisionDefault.ini is the file that failed.
                    LoadIniFile(ModDeclare.sDocPath + "VisionDefault.ini");
                }
            }
        }
        /// <summary>
        /// Searches tIniData from the front and returns the first matching value, or sDefault when
        /// nothing matches. The requested name is lowercased and compared with string.Compare,
        /// which is case-sensitive, so it matches only entries whose stored key equals that
        /// lowercased name. An entry with an empty value still counts as found and returns ""
        /// rather than the default.
        /// </summary>
        internal static string GetStringValue(string sKeyName, string sDefault = "")
        {
            string sValue;
            sKeyName = sKeyName.ToLower();
            sValue = null;
            foreach (Tuple<string, string> element in ModDeclare.tIniData)
            {
                if (string.Compare(sKeyName, element.Item1) == 0)
                {
                    sValue = element.Item2;
                    break;
                }
            }

            if (sValue == null)
            {
                sValue = sDefault;
            }
            return sValue;
        }

        /// <summary>
        /// Reads one value straight from the given ini file through a new reader on each call,
        /// without touching tIniData; a null result for a missing key returns sDefault.
        /// </summary>
        internal static string GetStringValue(string sAppName, string sKeyName, string sDefault, string sInifile)
        {
            string strValue;
            IniFileReader ifg = new IniFileReader(sInifile);
            strValue = ifg.GetIniValue(sAppName, sKeyName);

            if (strValue == null)
            {
                strValue = sDefault;
            }
            return strValue;
        }

    }
}
