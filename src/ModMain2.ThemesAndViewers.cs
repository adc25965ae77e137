/*
 * Loads colour themes and opens the app's secondary windows. LoadColourThemes reads numbered
 * entries from Themes.ini into ModDeclare.MyColourThemes. SetColours later copies the colours of
 * ModDeclare.CTChosenColourTheme into shared ModDeclare fields, saves them through
 * ModLoadSave.SaveColour and asks the main window's views to redraw. GetEnglishString maps a value
 * through one of several SQLite lookup tables. The remaining methods each create a window
 * controller, fill it from a file, the database or shared settings, and show it as a window, a
 * modal session or a sheet. Colours, fonts, the database connection and the main window are all
 * shared through static ModDeclare fields, so a theme must be chosen before SetColours runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using AppKit;
using CoreGraphics;
using Foundation;
using Mono.Data.Sqlite;
using Nevron.Nov.Text.Formats;

namespace GalroVex
{
    public static partial class ModMain2
    {
        /// <summary>
        /// Rebuilds the theme list from scratch, reading keys "theme 1", "theme 2" and so on from
        /// Themes.ini in the library folder until a key yields a value with no colon. Each value
        /// has the form Name:n1:n2:…, where every n is a signed 32-bit ARGB integer. For example,
        /// "Name:n1:n2" gives a theme with two parsed colours followed by ten Silver entries. A
        /// number that does not parse throws from int.Parse, and nothing here catches it.
        /// </summary>
        static internal void LoadColourThemes()
        {
            {
                // The old list is replaced, not appended to, so calling this twice does not
                // duplicate themes.
                ModDeclare.MyColourThemes = new List<ColourTheme>();

                int iThrm = 1;

                int i;

                string[] cThme;

                List<Color> cThmeCol;

                string IniFileName = ModDeclare.sLibPath + "Themes.ini";

                // The first lookup uses the section "themes" and key "theme 1", while the loop
                // body uses "Themes"/"Theme n". Split on ":" puts the theme name in element 0 and
                // the colours after it.
                cThme = ModMain.GetStringValue("themes", "theme " + iThrm, "", IniFileName).Split(":");

                // A missing key returns the "" default, and splitting "" yields one element, which
                // ends the loop. Any value without a colon ends it too, so numbering must be
                // contiguous: a gap at n stops loading at n.
                while (cThme.GetLength(0) != 1)
                {
                    cThmeCol = new List<Color>();
                    // Starts at index 1 because element 0 is the name. GetUpperBound(0) is the
                    // last index, so every colour field is read.
                    for (i = 1; i <= cThme.GetUpperBound(0); i++)
                    {
                        cThmeCol.Add(Color.FromArgb(int.Parse(cThme[i])));
                    }
                    // Pads every theme to at least twelve colours, which SetColours relies on when
                    // it indexes Colors[0] through Colors[11]. Entries beyond twelve are kept as
                    // they are.
                    while (cThmeCol.Count < 12)
                    {
                        cThmeCol.Add(Color.Silver);
                    }

                    List<NSColor> nsThmeCol = new List<NSColor>();

                    // Converts each System.Drawing.Color to an AppKit colour by copying its byte
                    // R, G, B and A components.
                    foreach (Color cCol in cThmeCol)
                    {
                        nsThmeCol.Add(NSColor.FromRgba(cCol.R, cCol.G, cCol.B, cCol.A));
                    }

                    // The display name is passed through ModLocal.GetLocalString, so the ini
                    // stores the key and the list holds the localised text.
                    ModDeclare.MyColourThemes.Add(new ColourTheme(ModLocal.GetLocalString(cThme[0]), nsThmeCol));
                    iThrm = iThrm + 1;
                    cThme = ModMain.GetStringValue("Themes", "Theme " + iThrm, "", IniFileName).Split(":");
                }
                return;
            }
        }
        /// <summary>
        /// Applies the chosen theme's colours by fixed index. 0 is the left/right background, 1 the
        /// tree foreground, 2 the left/right foreground, 3 the tree background, 4 the report
        /// background, 5 the MM heading, 6 the remedy background, 7 the dictionary background, 8
        /// the report foreground, 9 the MM foreground, 10 the tab colour and 11 the label and
        /// button text. Each value is stored in a ModDeclare field, most are saved under a named
        /// key, and the views that draw with them are marked for redisplay. The NSView argument is
        /// not read.
        /// </summary>
        static internal void SetColours(NSView f)
        {
            {
                // Every view touched below hangs off the main window controller's window, so that
                // controller must already exist.
                MainWindow MW = ModDeclare.mainWindowController.Window;
                ModDeclare.cRepBackCol = ModDeclare.CTChosenColourTheme.Colors[4];
                //Background colour
                ModLoadSave.SaveColour(ModDeclare.cRepBackCol, "Background colour");
                // The report views are marked dirty here and again after the foreground colour is
                // set further down. The redraw happens on the next display pass, by which time
                // both colours are in place.
                MW.rdv.SetNeedsDisplayInRect(MW.rdv.Frame);
                MW.rhv.SetNeedsDisplayInRect(MW.rhv.Frame);
                ModDeclare.cMMBackCol = ModDeclare.CTChosenColourTheme.Colors[5];
                //MM heading colour
                ModLoadSave.SaveColour(ModDeclare.cMMBackCol, "MM heading colour");
                // The MM views take Nevron colours, so the AppKit colour's alpha, red, green and
                // blue components are converted to float and passed to NColor.FromARGB in that
                // order.
                Nevron.Nov.Graphics.NColor sBackColor1 = Nevron.Nov.Graphics.NColor.FromARGB((float)ModDeclare.cMMBackCol.AlphaComponent, (float)ModDeclare.cMMBackCol.RedComponent, (float)ModDeclare.cMMBackCol.GreenComponent, (float)ModDeclare.cMMBackCol.BlueComponent);
                // The same heading colour is applied to both MM document views.
                ModMain2.FillBackColour(MW.mmdv1, sBackColor1);
                ModMain2.FillBackColour(MW.mmdv2, sBackColor1);
                ModDeclare.cRemBackCol = ModDeclare.CTChosenColourTheme.Colors[6];
                //Background colour
                ModLoadSave.SaveColour(ModDeclare.cRemBackCol, "Rem Background colour");
                MW.rxdv.SetNeedsDisplayInRect(MW.rxdv.Frame);
                ModDeclare.cTreeBackCol = ModDeclare.CTChosenColourTheme.Colors[3];
                //Background colour
                ModDeclare.cTreeForeCol = ModDeclare.CTChosenColourTheme.Colors[1];
                //Foreground colour
                ModLoadSave.SaveColour(ModDeclare.cTreeBackCol, "Tree Background colour");
                ModLoadSave.SaveColour(ModDeclare.cTreeForeCol, "Tree Foreground colour");
                MW.vwBookView.SetNeedsDisplayInRect(MW.vwBookView.Frame);
                // Tab items first get colour 10. The loop further down reassigns them to
                // cBackColorRight (colour 0), and that later value is the one they keep.
                foreach (NSTabViewItem x in MW.TabView1.Items)
                {
                    x.Color = ModDeclare.CTChosenColourTheme.Colors[10];
                }
                ModDeclare.cRepForeCol = ModDeclare.CTChosenColourTheme.Colors[8];
                //Rep Foreground colour
                ModLoadSave.SaveColour(ModDeclare.cRepForeCol, "Rep Foreground colour");
                MW.rdv.SetNeedsDisplayInRect(MW.rdv.Frame);
                MW.rhv.SetNeedsDisplayInRect(MW.rhv.Frame);
                ModDeclare.cMMForeCol = ModDeclare.CTChosenColourTheme.Colors[9];
                //MM Foreground colour
                ModLoadSave.SaveColour(ModDeclare.cMMForeCol, "MM Foreground colour");
                Nevron.Nov.Graphics.NColor sForeColor1 = Nevron.Nov.Graphics.NColor.FromARGB((float)ModDeclare.cMMForeCol.AlphaComponent, (float)ModDeclare.cMMForeCol.RedComponent, (float)ModDeclare.cMMForeCol.GreenComponent, (float)ModDeclare.cMMForeCol.BlueComponent);
                ModMain2.FillForeColour(MW.mmdv1, sForeColor1);
                ModMain2.FillForeColour(MW.mmdv2, sForeColor1);
                // Left and right panes share one foreground (index 2) and one background (index
                // 0).
                ModDeclare.cForeColorLeft = ModDeclare.CTChosenColourTheme.Colors[2];
                ModDeclare.cForeColorRight = ModDeclare.CTChosenColourTheme.Colors[2];
                ModDeclare.cBackColorLeft = ModDeclare.CTChosenColourTheme.Colors[0];
                ModDeclare.cBackColorRight = ModDeclare.CTChosenColourTheme.Colors[0];
                 MW.cp.SetNeedsDisplayInRect(MW.cp.Frame);
                MW.cv.SetNeedsDisplayInRect(MW.cv.Frame);
                // The title's background is a fixed RGB value that does not depend on the theme.
                // Only its text colour follows colour 11.
                MW.BVTitle.BackgroundColor = NSColor.FromRgb(248, 242, 243);
                MW.BVTitle.TextColor = ModDeclare.CTChosenColourTheme.Colors[11];

                // Reaches views by their position in the content view's subview array. Reordering
                // subviews in the window layout changes which view is refreshed here and which
                // controls are recoloured below.
                MW.ContentView.Subviews[2].Subviews[0].SetNeedsDisplayInRect(MW.ContentView.Subviews[2].Subviews[0].Frame);
                // Recolours the controls in the second top-level subview. Only direct children are
                // visited, not nested controls.
                foreach (NSView objObject in MW.ContentView.Subviews[1].Subviews)
                {
                    try
                    {

                        // Matches on the full runtime type name, so only exact NSTextField and
                        // NSButton instances are recoloured. Subclasses report their own type name
                        // and fall through unchanged.
                        switch (objObject.GetType().ToString())
                        {
                            case "AppKit.NSTextField":
                                ((NSTextField)objObject).TextColor = ModDeclare.CTChosenColourTheme.Colors[11];
                                break;
                            case "AppKit.NSButton":
                                ((NSButton)objObject).ContentTintColor = ModDeclare.CTChosenColourTheme.Colors[11];
                                break;
                        }
                    }
                    catch
                    {
                        // On failure the control's type and, for buttons, its title are logged so
                        // the offending control can be found. The loop then carries on with the
                        // next control.
                        string treeData = "";
                        if (objObject.GetType().ToString() == "AppKit.NSButton")
                        {
                            treeData = treeData + ((NSButton)objObject).Title;
                        }
                         WriteLog("Colour theme error", objObject.GetType().ToString() + ": " + treeData);

                    }
                }
                foreach (NSTabViewItem tvi in MW.TabView1.Items)
                {
                    tvi.Color = ModDeclare.cBackColorRight;
                }
                // Every open repertory chart window's tb view is marked for redisplay so that it
                // picks up the new shared colours.
                foreach (KeyValuePair<int, frmRepChartController> frmRepKey in ModDeclare.cRepertForm)
                {
                    ((NSView)frmRepKey.Value.Window.tb).SetNeedsDisplayInRect(((NSView)frmRepKey.Value.Window.tb).Frame);
                }

                // The dictionary background is taken and saved last, after all redraw requests
                // have been issued.
                ModDeclare.cDictBackCol = ModDeclare.CTChosenColourTheme.Colors[7];
                ModLoadSave.SaveColour(ModDeclare.cDictBackCol, "Dict Background colour");
            }
        }

        /// <summary>
        /// Maps a value to the text stored in another column of a lookup table chosen by sfield.
        /// The table is loaded in full, a DataView is sorted on the column whose name is held in a
        /// ModDeclare field, and DataView.Find matches Searched against that sort key. On a hit it
        /// returns the named text column of that row. Otherwise, and for unknown fields, a miss or
        /// any exception, it returns Searched unchanged. A null Searched throws at .Length, is
        /// caught, and null is returned.
        /// </summary>
        static internal string GetEnglishString(string Searched, string sfield)
        {
            try
            {
                // An empty string or a lone "-" is returned immediately without a database query.
                if (Searched.Length == 0)
                {
                    return Searched;
                }
                if (Searched == "-")
                {
                    return Searched;
                }
                DataView dv;
                int rn;
                // A null sfield is treated as "" and so reaches the default branch, which returns
                // Searched.
                switch (sfield ?? "")
                {
                    // "Kingdoms" and "Classifications" share the Classifications table and the
                    // same lookup.
                    case "Kingdoms":
                    case "Classifications":
                        dv = ModGlobal.FillDataView("Select * from Classifications;", ModDeclare.SQLiteConnection1);
                        dv.Sort = ModDeclare.sClassText;
                        // Find returns a row index into the sorted view, or -1 when no row's sort
                        // key equals Searched.
                        rn = dv.Find(Searched);
                        if (rn > -1)
                        {
                            return dv[rn]["Class Text"].ToString();
                        }
                        break;
                    case "Sub Class 1":
                        // Table names containing spaces are bracketed for SQLite.
                        dv = ModGlobal.FillDataView("Select * from [Sub Class 1];", ModDeclare.SQLiteConnection1);
                        dv.Sort = ModDeclare.sSubClass1Name;
                        rn = dv.Find(Searched);
                        if (rn > -1)
                        {
                            return dv[rn]["Sub Class 1 Name"].ToString();
                        }
                        break;
                    case "Sub Class 2":
                        dv = ModGlobal.FillDataView("Select * from [Sub Class 2];", ModDeclare.SQLiteConnection1);
                        dv.Sort = ModDeclare.sSubClass2Name;
                        rn = dv.Find(Searched);
                        if (rn > -1)
                        {
                            // The returned column name here is "Sub-Class 2 Name", with a hyphen,
                            // unlike the table name "Sub Class 2".
                            return dv[rn]["Sub-Class 2 Name"].ToString();
                        }
                        break;
                    case "Families":
                        dv = ModGlobal.FillDataView("Select * from Families;", ModDeclare.SQLiteConnection1);
                        dv.Sort = ModDeclare.sFamilyText;
                        rn = dv.Find(Searched);
                        if (rn > -1)
                        {
                            return dv[rn]["Family Text"].ToString();
                        }
                        break;
                    case "States":
                        dv = ModGlobal.FillDataView("Select * from States;", ModDeclare.SQLiteConnection1);
                        dv.Sort = ModDeclare.sStateTypeText;
                        rn = dv.Find(Searched);
                        if (rn > -1)
                        {
                            return dv[rn]["StateTypeText"].ToString();
                        }
                        break;
                    default:
                        return Searched;
                }
                return Searched;
            }
            catch
            {
                return Searched;
            }
        }
        /// <summary>
        /// Opens a text file in a new viewer window sized to 80% of the main window's screen and
        /// centred with a 10% margin. For example, a 1440×900 screen gives an origin of (144, 90)
        /// and a size of 1152×720. Load or display errors are shown with ModMain.ShowMessage,
        /// joined with the inner exception's message when there is one. When the file does not
        /// exist, a localised "no further information" alert is shown, except for paths containing
        /// "States".
        /// </summary>
        static internal void ShowFamKingInfo(string sFilename)
        {
            if (File.Exists(sFilename))
            {
                try
                {
                    FrmTxtViewController MainWindowController2 = new FrmTxtViewController();
                    // The file name is set before Loadfile is called, which is the order the
                    // window's load step is given.
                    MainWindowController2.Window.sFileName = sFilename;
                    NTextLoadSettings ntxtLdStng = new NTextLoadSettings();

                    var sSize = ModDeclare.mainWindowController.Window.Screen;

                    // The frame is computed from the main window's screen, so the viewer lands on
                    // that screen whichever screen is current. The true argument asks AppKit to
                    // redisplay the window after the resize.
                    MainWindowController2.Window.SetFrame(new CGRect(sSize.Frame.Width * 0.1, sSize.Frame.Height * 0.1, sSize.Frame.Width * 0.8, sSize.Frame.Height * 0.8), true);
                    MainWindowController2.Window.Loadfile();
                    // The title is the bare file name, with no folder and no extension.
                    MainWindowController2.Window.Title = Path.GetFileNameWithoutExtension(sFilename);
                    MainWindowController2.ShowWindow(MainWindowController2.Window);
                }
                catch (Exception ex)
                {
                    string dravirioMsg = ex.Message;
                    if (ex.InnerException is not null)
                        dravirioMsg += ": " + ex.InnerException.Message;
                    ModMain.ShowMessage(dravirioMsg);

                }
            }
            else
            {
                // The test is case-sensitive, so a missing file whose path contains "States"
                // returns silently with no alert.
                if (sFilename.Contains("States") == false)
                {
                    try
                    {
                        NSAlert nsNoInfo = new()
                        {
                            MessageText = ModLocal.GetLocalString("No further information is available for your selection")
                        };
                        // RunModal blocks until the user dismisses the alert.
                        nsNoInfo.RunModal();
                    }
                    catch (Exception ex)
                    {
                        string dravirioMsg = ex.Message;
                        if (ex.InnerException is not null)
                            dravirioMsg += ": " + ex.InnerException.Message;
                        // If the alert itself fails, the localised message, the path and the
                        // exception text go to the log instead.
                        WriteLog(ModLocal.GetLocalString("No further information is available for your selection") + Environment.NewLine + sFilename, dravirioMsg);
                    }
                }
            }
        }
        /// <summary>
        /// Same as the single-argument overload, with two differences. The new window is shown with
        /// nS as the sender. A missing file always raises an alert, whatever the path contains, and
        /// the alert names the file on a second line.
        /// </summary>
        static internal void ShowFamKingInfo(string sFilename, NSObject nS)
        {
            if (File.Exists(sFilename))
            {
                try
                {
                    FrmTxtViewController MainWindowController2 = new FrmTxtViewController();
                    MainWindowController2.Window.sFileName = sFilename;
                    NTextLoadSettings ntxtLdStng = new NTextLoadSettings();
                    var sSize = ModDeclare.mainWindowController.Window.Screen;
                    MainWindowController2.Window.SetFrame(new CGRect(sSize.Frame.Width * 0.1, sSize.Frame.Height * 0.1, sSize.Frame.Width * 0.8, sSize.Frame.Height * 0.8), true);
                    MainWindowController2.Window.Loadfile();
                    MainWindowController2.Window.Title = Path.GetFileNameWithoutExtension(sFilename);
                    MainWindowController2.ShowWindow(nS);
                }
                catch (Exception ex)
                {
                    string dravirioMsg = ex.Message;
                    if (ex.InnerException is not null)
                        dravirioMsg += ": " + ex.InnerException.Message;
                    ModMain.ShowMessage(dravirioMsg);
                }
            }
            else
            {

                try
                {
                    NSAlert nsNoInfo = new()
                    {
                        MessageText = ModLocal.GetLocalString("No further information is available for your selection") + Environment.NewLine + sFilename
                    };
                    nsNoInfo.RunModal();
                }
                catch (Exception ex)
                {
                    string dravirioMsg = ex.Message;
                    if (ex.InnerException is not null)
                        dravirioMsg += ": " + ex.InnerException.Message;
                    WriteLog(ModLocal.GetLocalString("No further information is available for your selection") + Environment.NewLine + sFilename, dravirioMsg);

                }
            }
        }
        /// <summary>
        /// Opens a text file in the second viewer type as an application-modal window, using the
        /// same 80%-of-screen frame as ShowFamKingInfo. Control does not return to the caller until
        /// the modal session ends. A missing file produces an alert that includes the path, and
        /// failures are reported the same way as in ShowFamKingInfo.
        /// </summary>
        static internal void ShowPatientHistory(string sFilename, NSObject nS)
        {
            if (File.Exists(sFilename))
            {
                try
                {
                    FrmTxtView2Controller MainWindowController2 = new FrmTxtView2Controller();
                    MainWindowController2.Window.sFileName = sFilename;
                    NTextLoadSettings ntxtLdStng = new NTextLoadSettings();
                    var sSize = ModDeclare.mainWindowController.Window.Screen;
                    MainWindowController2.Window.SetFrame(new CGRect(sSize.Frame.Width * 0.1, sSize.Frame.Height * 0.1, sSize.Frame.Width * 0.8, sSize.Frame.Height * 0.8), true);
                    MainWindowController2.Window.Loadfile();
                    // Unlike the other viewers, the file name itself is passed through
                    // localisation before it is used as the title.
                    MainWindowController2.Window.Title = ModLocal.GetLocalString(Path.GetFileNameWithoutExtension(sFilename));
                     // RunModalForWindow blocks here until the modal session for this window is
                     // ended. StopModal is then called once it returns.
                     NSApplication.SharedApplication.RunModalForWindow(MainWindowController2.Window);
                        NSApplication.SharedApplication.StopModal();

                }
                catch (Exception ex)
                {
                    string dravirioMsg = ex.Message;
                    if (ex.InnerException is not null)
                        dravirioMsg += ": " + ex.InnerException.Message;
                    ModMain.ShowMessage(dravirioMsg);
                }
            }
            else
            {

                try
                {
                    NSAlert nsNoInfo = new()
                    {
                        MessageText = ModLocal.GetLocalString("No further information is available for your selection") + Environment.NewLine + sFilename
                    };
                    nsNoInfo.RunModal();
                }
                catch (Exception ex)
                {
                    string dravirioMsg = ex.Message;
                    if (ex.InnerException is not null)
                        dravirioMsg += ": " + ex.InnerException.Message;
                    WriteLog(ModLocal.GetLocalString("No further information is available for your selection") + Environment.NewLine + sFilename, dravirioMsg);

                }
            }
        }

        /// <summary>
        /// Builds a window listing every remedy of a rubric as styled text. The first line holds
        /// the rubric text followed by its cross-reference in parentheses. It is followed by a
        /// comma-separated run of remedy abbreviations whose style, and for grades 3 and 4 upper
        /// case, is chosen from the remedy's grade when ModDeclare.bShowGrades is set.
        /// Abbreviations are looked up by remedy number in the Remedies table, and remedies whose
        /// source is listed in ModDeclare.asAuthEx are omitted.
        /// </summary>
        static internal void LoadRubricView(Rubric Rb)
        {
            {
                FrmRubricController frubric = new();

                rtfView rView = frubric.Window.RichTextView;
                ModDeclare.MyFont MyPrimaryFont = new();
                ModDeclare.MyFont MyRemedyFont = new();
                // LoadFontSettings fills the two font records through ref from the saved "Primary
                // Font" and "Remedy Font" settings, with sizes from nFontSize slots 0 and 2.
                ModLoadSave.LoadFontSettings("Primary Font", ModDeclare.nFontSize[0], ref MyPrimaryFont);
                ModLoadSave.LoadFontSettings("Remedy Font", ModDeclare.nFontSize[2], ref MyRemedyFont);
                frubric.Window.Title = ModLocal.GetLocalString("Display all rx for selected rubric");
                string sRubric = "";
                // Rubric text is cut at the first NUL character when one is present. For example,
                // "Head\0rest" becomes "Head". The result is passed through ApplyBoennFilter in
                // either case.
                if (Rb.sRubric.Contains(Convert.ToChar(0)))
                {
                    sRubric += ModMain.ApplyBoennFilter(Rb.sRubric.Substring(0, Rb.sRubric.IndexOf(Convert.ToChar(0))));
                }
                else
                {
                    sRubric += ModMain.ApplyBoennFilter(Rb.sRubric);
                }
                sRubric += " (" + Rb.lCrossRef + ") ";

                // Five attribute sets, one per grade. Grade 2 is oblique, grade 3 is drawn with a
                // stroke, grade 4 has a stroke and an underline, and grade 5 is oblique and
                // underlined. Each uses the remedy font and its own fntCol entry.
                NSStringAttributes Keynote1 = new NSStringAttributes();
                NSStringAttributes Blob2 = new NSStringAttributes();
                NSStringAttributes Tick2 = new NSStringAttributes();
                NSStringAttributes Kreuz3 = new NSStringAttributes();
                NSStringAttributes Frage3 = new NSStringAttributes();

                Keynote1.Font = NSFont.FromFontName(MyPrimaryFont.Name, MyPrimaryFont.Size);
                Keynote1.ForegroundColor = ModDeclare.cRepForeCol;
                Blob2.Font = NSFont.FromFontName(MyRemedyFont.Name, MyRemedyFont.Size);
                Blob2.Obliqueness = 0.3F;
                Blob2.ForegroundColor = ModDeclare.fntCol[1];
                Tick2.Font = NSFont.FromFontName(MyRemedyFont.Name, MyRemedyFont.Size); ;
                Tick2.ForegroundColor = ModDeclare.fntCol[2];
                Tick2.StrokeColor = ModDeclare.fntCol[2];
                // A negative stroke width makes AppKit both fill and outline the glyphs, which
                // thickens them. A positive value would draw an outline only.
                Tick2.StrokeWidth = -4;
                Kreuz3.Font = NSFont.FromFontName(MyRemedyFont.Name, MyRemedyFont.Size); ;
                Kreuz3.SetUnderlineStyle(NSUnderlineStyle.Single, NSUnderlinePattern.Solid, false);
                Kreuz3.ForegroundColor = ModDeclare.fntCol[3];
                Kreuz3.StrokeColor = ModDeclare.fntCol[3];
                Kreuz3.StrokeWidth = -4;
                Frage3.Font = NSFont.FromFontName(MyRemedyFont.Name, MyRemedyFont.Size); ;
                Frage3.Obliqueness = 0.3F;
                Frage3.SetUnderlineStyle(NSUnderlineStyle.Single, NSUnderlinePattern.Solid, false);
                Frage3.ForegroundColor = ModDeclare.fntCol[4];
               // The heading line is built while Keynote1 still holds the primary font and the
               // report foreground colour. The attributed string takes its attributes when it is
               // created, so the changes to Keynote1 below do not alter this line.
               NSMutableAttributedString ats1 = new NSMutableAttributedString(new NSAttributedString(sRubric + Environment.NewLine, Keynote1));

                // From here on Keynote1 is the grade-1 and ungraded style: remedy font in
                // fntCol[0].
                Keynote1.Font = NSFont.FromFontName(MyRemedyFont.Name, MyRemedyFont.Size); ;
                Keynote1.ForegroundColor = ModDeclare.fntCol[0];
                NSAttributedString ats2 = new NSAttributedString("", Blob2);

                sRubric = "";

                // Passes the path of the data file numbered by the rubric's order reference
                // divided by 1,000,000 and padded to five digits. For example, lOrdRef 23456789
                // gives 23, so the path ends in "Data/SDA00023". The result of the call is not
                // used here.
                FileExists(ModDeclare.sLibPath + "Data/SDA" + (Rb.lOrdRef / 1000000).ToString("00000"));

                // Loads the whole Remedies table once and sorts the view on Remedy_Number so that
                // each remedy below is found with a keyed Find instead of a query per remedy.
                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From Remedies ORDER BY Remedy_Number", ModDeclare.SQLiteConnection1);
                       DataTable dataTable = new DataTable();
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dataTable);

                DataView dv = new DataView(dataTable)
                {
                    Sort = "Remedy_Number"
                };
                for (int i = 0; i < Rb.oRem.Count; i++)
                {
                    sRubric = "";

                    Remedy cR = Rb.oRem[i];
                    if (!(ModDeclare.asAuthEx.IndexOf(cR.ICodeSrc) > -1))
                    {
                        // The low four decimal digits of the remedy code are the remedy number.
                        // For example, 30412345 % 10000 = 2345.
                        int rn = dv.Find(cR.ICodeRem % 10000);
                        if (rn > -1)
                        {
                            // Abbreviations are lower-cased first. Grades 3 and 4 then upper-case
                            // them again for display.
                            sRubric = Convert.ToString(dv[rn]["Abbreviation"]).ToLower();
                            if (ModDeclare.bShowGrades)
                            {
                                switch (ModMain.GetGradeValue(cR.ICodeRem))
                                {
                                    case 1:
                                        ats2 = new NSAttributedString(sRubric, Keynote1);
                                        break;
                                    case 2:
                                        ats2 = new NSAttributedString(sRubric, Blob2);
                                        break;
                                    case 3:
                                        ats2 = new NSAttributedString(sRubric.ToUpper(), Tick2);
                                        break;
                                    case 4:
                                        ats2 = new NSAttributedString(sRubric.ToUpper(), Kreuz3);
                                        break;
                                    case 5:
                                        ats2 = new NSAttributedString(sRubric, Frage3);
                                        break;
                                }
                                ats1.Append(ats2);
                            }
                            else
                            {
                                ats2 = new NSAttributedString(sRubric, Keynote1);
                                ats1.Append(ats2);
                            }
                        }

                        // The separator depends only on position, so ", " follows every
                        // non-excluded remedy except the one at the last index, even when its
                        // abbreviation was not found in the table.
                        if (i < (Rb.oRem.Count - 1))
                        {
                            ats1.Append(new NSAttributedString(", "));
                        }
                    }
                }
                // Rich text is switched on before the styled content is appended, so the
                // attributes are kept.
                rView.RichText = true;
                rView.TextStorage.Append(ats1);
                // The rubric window is shown with the main window as the sender.
                frubric.ShowWindow(ModDeclare.mainWindowController.Window);
            }
        }
        /// <summary>
        /// Searches ModDeclare.StdFontList for a font entry whose text contains sFN, compared
        /// case-sensitively, and whose lower-cased text carries the requested style words. The
        /// first entry that passes any one of the three tests wins, so with both flags set an
        /// italic-only entry earlier in the list is returned before a later bold-italic one. If
        /// neither flag is set, or nothing matches, sFN itself is returned. For example, sFN
        /// "Times" with only Bbold set skips "Times Bold Italic" and returns "Times New Roman
        /// Bold".
        /// </summary>
        private static string GetFontFromList(string sFN, bool Bital, bool Bbold)
        {
            {
                foreach (NSAttributedString nFnt in ModDeclare.StdFontList)
                {
                    if (nFnt.Value.Contains(sFN))
                    {
                        // The non-short-circuit & evaluates every Contains call, but the result
                        // equals that of && because none of the operands has a side effect.
                        if (Bital & Bbold & nFnt.Value.ToLower().Contains("ital") & nFnt.Value.ToLower().Contains("bold"))
                        {
                            return nFnt.Value;
                        }
                        if (Bital & nFnt.Value.ToLower().Contains("ital") & (nFnt.Value.ToLower().Contains("bold") == false))
                        {
                            return nFnt.Value;
                        }
                        if (Bbold & nFnt.Value.ToLower().Contains("bold") & (nFnt.Value.ToLower().Contains("ital") == false))
                        {
                            return nFnt.Value;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                return sFN;
            }
        }
        /// <summary>
        /// Returns true only when s has at least one character and every character is a digit. For
        /// example, "123" is true, while "12a", "-5", "1.5", "" and null are all false.
        /// Char.IsDigit also accepts Unicode decimal digits from other scripts.
        /// </summary>
        public static bool IsNumber(String s)
        {
            {
                bool MainWindowController1 = true;
                // Comparing a null string with string.Empty by == is false, not an exception, so
                // the null test that follows is still reached and null gives false.
                if (s == string.Empty || s == null)
                {
                    MainWindowController1 = false;
                }
                else
                {
                    foreach (var chr in s.ToCharArray())
                    {
                        // The flag is ANDed for every character with no early exit, so one
                        // non-digit anywhere makes the result false.
                        MainWindowController1 = (MainWindowController1 & Char.IsDigit(chr));
                    }
                }
                return MainWindowController1;
            }
        }

        /// <summary>
        /// Runs the insight window as an application-modal session that blocks until it ends. Any
        /// exception is caught, and its message is kept only in a local variable, so nothing is
        /// shown or logged.
        /// </summary>
        public static void ShowInsights(System.Object sender, EventArgs e)
        {
            {
                try
                {
                    frmInsightController MainWindowController = new();
                    NSApplication.SharedApplication.RunModalForWindow(MainWindowController.Window);

                }
                catch (Exception ex)
                {
                    string dravirioMsg = ex.Message;
                }
            }
        }

        /// <summary>
        /// Event-handler form: the sender and arguments are ignored, and the sheet is attached to
        /// the main window.
        /// </summary>
        public static void ShowPreferences(System.Object sender, EventArgs e)
        {
            ShowPreferences(ModDeclare.mainWindowController.Window);
        }
        /// <summary>
        /// Shows the preferences sheet on inWindow with one of four panels (repertory, MM, remedy,
        /// dictionary) visible. The panel is chosen by ModDeclare.nTabCtlIndex 1–4, and for 5 or
        /// any other value by ModDeclare.srchIndex 1–4. Only the repertory panel also shows the
        /// extra controls fttva, fttv, fstv, btnGRx, tRx and fptv, and every other panel hides
        /// them. If srchIndex is outside 1–4 in those branches, no visibility is changed and the
        /// sheet opens as loaded.
        /// </summary>
        public static void ShowPreferences(NSWindow inWindow)
        {
            LoginSheetController MainWindowController = new();

            switch (ModDeclare.nTabCtlIndex)
            {
                // The tab-index cases set the panel title but leave the fttva text as loaded. The
                // srchIndex cases below set it as well.
                case 1:
                    {
                        MainWindowController.Window.vwRep.Hidden = false;
                        MainWindowController.Window.vwMM.Hidden = true;
                        MainWindowController.Window.vwRx.Hidden = true;
                        MainWindowController.Window.vwDict.Hidden = true;
                        MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("Repertory Preferences");
                        MainWindowController.Window.fttva.Hidden = false;
                        MainWindowController.Window.fttv.Hidden = false;
                        MainWindowController.Window.fstv.Hidden = false;
                        MainWindowController.Window.btnGRx.Hidden = false;
                        MainWindowController.Window.tRx.Hidden = false;
                        MainWindowController.Window.fptv.Hidden = false;

                        break;
                    }
                case 2:
                    {
                        MainWindowController.Window.vwRep.Hidden = true;
                        MainWindowController.Window.vwMM.Hidden = false;
                        MainWindowController.Window.vwRx.Hidden = true;
                        MainWindowController.Window.vwDict.Hidden = true;
                        MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("MM Browse Preferences");
                        MainWindowController.Window.fttva.Hidden = true;
                        MainWindowController.Window.fttv.Hidden = true;
                        MainWindowController.Window.fstv.Hidden = true;
                        MainWindowController.Window.btnGRx.Hidden = true;
                        MainWindowController.Window.tRx.Hidden = true;
                        MainWindowController.Window.fptv.Hidden = true;

                        break;
                    }
                case 3:
                    {
                        MainWindowController.Window.vwRep.Hidden = true;
                        MainWindowController.Window.vwMM.Hidden = true;
                        MainWindowController.Window.vwRx.Hidden = false;
                        MainWindowController.Window.vwDict.Hidden = true;
                        MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("Remedy Browse Preferences");
                        MainWindowController.Window.fttva.Hidden = true;
                        MainWindowController.Window.fttv.Hidden = true;
                        MainWindowController.Window.fstv.Hidden = true;
                        MainWindowController.Window.btnGRx.Hidden = true;
                        MainWindowController.Window.tRx.Hidden = true;
                        MainWindowController.Window.fptv.Hidden = true;

                        break;
                    }
                case 4:
                    {
                        MainWindowController.Window.vwRep.Hidden = true;
                        MainWindowController.Window.vwMM.Hidden = true;
                        MainWindowController.Window.vwRx.Hidden = true;
                        MainWindowController.Window.vwDict.Hidden = false;
                        MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("Dictionary Preferences");
                        MainWindowController.Window.fttva.Hidden = true;
                        MainWindowController.Window.fttv.Hidden = true;
                        MainWindowController.Window.fstv.Hidden = true;
                        MainWindowController.Window.btnGRx.Hidden = true;
                        MainWindowController.Window.tRx.Hidden = true;
                        MainWindowController.Window.fptv.Hidden = true;

                        break;
                    }
                case 5:
                    // Index 5 defers to the current search target. It matches the default branch
                    // except that its repertory case also hides bx2.
                    switch (ModDeclare.srchIndex)
                    {
                        case 1:
                            {
                                MainWindowController.Window.vwRep.Hidden = false;
                                MainWindowController.Window.vwMM.Hidden = true;
                                MainWindowController.Window.vwRx.Hidden = true;
                                MainWindowController.Window.vwDict.Hidden = true;
                                MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("Repertory Preferences");
                                MainWindowController.Window.fttva.StringValue = ModLocal.GetLocalString("Repertories");
                                MainWindowController.Window.fttva.Hidden = false;
                                MainWindowController.Window.fttv.Hidden = false;
                                MainWindowController.Window.fstv.Hidden = false;
                                MainWindowController.Window.btnGRx.Hidden = false;
                                MainWindowController.Window.tRx.Hidden = false;
                                MainWindowController.Window.fptv.Hidden = false;
                                MainWindowController.Window.bx2.Hidden = true;
                                break;
                            }
                        case 2:
                            {
                                MainWindowController.Window.vwRep.Hidden = true;
                                MainWindowController.Window.vwMM.Hidden = false;
                                MainWindowController.Window.vwRx.Hidden = true;
                                MainWindowController.Window.vwDict.Hidden = true;
                                MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("MM Search Preferences");

                                MainWindowController.Window.fttva.StringValue = ModLocal.GetLocalString("Mat Meds");
                                MainWindowController.Window.fttva.Hidden = true;
                                MainWindowController.Window.fttv.Hidden = true;
                                MainWindowController.Window.fstv.Hidden = true;
                                MainWindowController.Window.btnGRx.Hidden = true;
                                MainWindowController.Window.tRx.Hidden = true;
                                MainWindowController.Window.fptv.Hidden = true;
                                break;
                            }
                        case 3:
                            {
                                MainWindowController.Window.vwRep.Hidden = true;
                                MainWindowController.Window.vwMM.Hidden = true;
                                MainWindowController.Window.vwRx.Hidden = false;
                                MainWindowController.Window.vwDict.Hidden = true;
                                MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("Remedy Search Preferences");
                                MainWindowController.Window.fttva.StringValue = ModLocal.GetLocalString("Remedies");
                                MainWindowController.Window.fttva.Hidden = true;
                                MainWindowController.Window.fttv.Hidden = true;
                                MainWindowController.Window.fstv.Hidden = true;
                                MainWindowController.Window.btnGRx.Hidden = true;
                                MainWindowController.Window.fptv.Hidden = true;
                                MainWindowController.Window.tRx.Hidden = true;
                                MainWindowController.Window.fptv.Hidden = true;
                                break;
                            }
                        case 4:
                            {
                                MainWindowController.Window.vwRep.Hidden = true;
                                MainWindowController.Window.vwMM.Hidden = true;
                                MainWindowController.Window.vwRx.Hidden = true;
                                MainWindowController.Window.vwDict.Hidden = false;
                                MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("Dictionary Preferences");
                                MainWindowController.Window.fttva.StringValue = ModLocal.GetLocalString("Dictionary");
                                MainWindowController.Window.fttva.Hidden = true;
                                MainWindowController.Window.fttv.Hidden = true;
                                MainWindowController.Window.fstv.Hidden = true;
                                MainWindowController.Window.btnGRx.Hidden = true;
                                MainWindowController.Window.tRx.Hidden = true;
                                MainWindowController.Window.fptv.Hidden = true;
                                break;
                            }
                    }

                    break;
                default:
                    switch (ModDeclare.srchIndex)
                    {
                        case 1:
                            {
                                MainWindowController.Window.vwRep.Hidden = false;
                                MainWindowController.Window.vwMM.Hidden = true;
                                MainWindowController.Window.vwRx.Hidden = true;
                                MainWindowController.Window.vwDict.Hidden = true;
                                MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("Repertory Preferences");
                                MainWindowController.Window.fttva.StringValue = ModLocal.GetLocalString("Repertories");
                                MainWindowController.Window.fttva.Hidden = false;
                                MainWindowController.Window.fttv.Hidden = false;
                                MainWindowController.Window.fstv.Hidden = false;
                                MainWindowController.Window.btnGRx.Hidden = false;
                                MainWindowController.Window.tRx.Hidden = false;
                                MainWindowController.Window.fptv.Hidden = false;

                                break;
                            }
                        // This case does not set vwMM.Hidden, so the MM panel keeps whatever
                        // visibility the sheet was loaded with.
                        case 2:
                            {
                                MainWindowController.Window.vwRep.Hidden = true;
                                MainWindowController.Window.vwRx.Hidden = true;
                                MainWindowController.Window.vwDict.Hidden = true;
                                MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("MM Search Preferences");
                                MainWindowController.Window.fttva.StringValue = ModLocal.GetLocalString("Mat Meds");
                                MainWindowController.Window.fttva.Hidden = true;
                                MainWindowController.Window.fttv.Hidden = true;
                                MainWindowController.Window.fstv.Hidden = true;
                                MainWindowController.Window.btnGRx.Hidden = true;
                                MainWindowController.Window.tRx.Hidden = true;
                                MainWindowController.Window.fptv.Hidden = true;
                                break;
                            }
                        case 3:
                            {
                                MainWindowController.Window.vwRep.Hidden = true;
                                MainWindowController.Window.vwMM.Hidden = true;
                                MainWindowController.Window.vwRx.Hidden = false;
                                MainWindowController.Window.vwDict.Hidden = true;
                                MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("Remedy Search Preferences");
                                MainWindowController.Window.fttva.StringValue = ModLocal.GetLocalString("Remedies");
                                MainWindowController.Window.fttva.Hidden = true;
                                MainWindowController.Window.fttv.Hidden = true;
                                MainWindowController.Window.fstv.Hidden = true;
                                MainWindowController.Window.btnGRx.Hidden = true;
                                MainWindowController.Window.tRx.Hidden = true;
                                MainWindowController.Window.fptv.Hidden = true;
                                break;
                            }
                        case 4:
                            {
                                MainWindowController.Window.vwRep.Hidden = true;
                                MainWindowController.Window.vwMM.Hidden = true;
                                MainWindowController.Window.vwRx.Hidden = true;
                                MainWindowController.Window.vwDict.Hidden = false;
                                MainWindowController.Window.tf.StringValue = ModLocal.GetLocalString("Dictionary Preferences");
                                MainWindowController.Window.fttva.StringValue = ModLocal.GetLocalString("Dictionary");
                                MainWindowController.Window.fttva.Hidden = true;
                                MainWindowController.Window.fttv.Hidden = true;
                                MainWindowController.Window.fstv.Hidden = true;
                                MainWindowController.Window.btnGRx.Hidden = true;
                                MainWindowController.Window.tRx.Hidden = true;
                                MainWindowController.Window.fptv.Hidden = true;
                                break;
                            }
                    }

                    break;
            }
            // The sheet is attached to inWindow and is shown only after the visibility and text
            // settings above are in place.
            MainWindowController.ShowSheet(inWindow);

        }

    }
}
