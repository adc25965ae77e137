/*
 * Static handlers for menu and toolbar commands, sharing state through the ModDeclare statics and
 * the main window controller held there. Several handlers open a URL read from an ini file under
 * sResPath, passing a fixed URL as the default argument. Others open modal dialogs, act on the
 * first highlighted rubric, or route edit commands by the key window's runtime type name.
 * GetFileList downloads a list file into a new random temp folder and fills ModDeclare.lFiles with
 * entries that are new or dated later than the local copy under sLibPath, logging each decision.
 * RefreshLicence reactivates through ModDeclare.ta, syncs both book lists with the type sets, then
 * reloads the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using AppKit;
using CoreGraphics;
using Foundation;
using Nevron.Nov.Text;
namespace GalroVex
{
    public static partial class ModMain2
    {
        /// <summary>
        /// Opens the purchase page: the Buylink value from the Settings section is turned into an
        /// NSUrl and handed to NSWorkspace, which opens it with the system's default handler.
        /// </summary>
        internal static void BuyWebsite(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            // The ini path is built by plain concatenation, so sResPath must already end with a
            // directory separator.
            String IniFile = ModDeclare.sResPath + "VisionWeb.ini";
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(ModMain.GetStringValue("Settings", "Buylink", "http://www.draleza.com", IniFile)));
        }
        internal static void OpenWebsite(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            String IniFile = ModDeclare.sResPath + "VisionWeb.ini";
            // Same pattern as BuyWebsite, but reads the Support key.
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(ModMain.GetStringValue("Settings", "Support", "http://www.draleza.com", IniFile)));
        }
        internal static void OpenKeyShortcuts(object sender, EventArgs e)
        {
            // Unlike the other URL handlers, the address here is fixed and no ini lookup takes
            // place.
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl("https://www.draleza.com/macshortcuts.html"));
        }
        internal static void RegisterWebsite(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            String IniFile = ModDeclare.sResPath + "VisionWeb.ini";
            // Same pattern as BuyWebsite, but reads the RegistrationURL key.
            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(ModMain.GetStringValue("Settings", "RegistrationURL", "https://www.draleza.com", IniFile)));
        }
        internal static void ReadLatest(object sender, EventArgs e)
        {
            // Declared outside the try so the catch can name the URL that failed; if the ini
            // lookup itself throws, the message shows an empty name.
            String sLatestURL = "";
            try
            {
                e.ToString();
                sender.ToString();

                String IniFile = ModDeclare.sResPath + "VisionWeb.ini";
                sLatestURL = ModMain.GetStringValue("Settings", "ReadLatest", "http://www.draleza.com/version2upgrades.html", IniFile);
                // Any exception from the lookup, the NSUrl constructor or the open call is caught
                // below and shown as a message instead of propagating.
                NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(sLatestURL));
            }
            catch
            {

                ModMain.ShowMessage("Unable to find " + sLatestURL);
            }
        }
        internal static void NewCase(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            // Delegates entirely to the main window's Newcase, passing true for both of its flags.
            ModDeclare.mainWindowController.Window.Newcase(true, true);
        }
        internal static void AddUserRubric(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            FrmUserRubricController UserRubricController = new FrmUserRubricController();
            // When the loaded chapter is 38, no dialog opens and only the instruction message is
            // shown.
            if (ModDeclare.nLoadedChapter == 38)
            {
                ModMain.ShowMessage("To add a rubric to My Repertory, go to another repertory and select the rubric to add then press Cmd-click and select My Repertory");
            }
            else
            {
                // Scans lRubric in index order and skips null slots. Only the first highlighted
                // rubric matters: the loop breaks after it whether the user confirms or declines.
                for (Int32 i = 0; i < ModDeclare.mainWindowController.Window.lRubric.GetLength(0); i++)
                {
                    if (ModDeclare.mainWindowController.Window.lRubric[i] != null)
                    {
                        if (ModDeclare.mainWindowController.Window.lRubric[i].bHighlight == true)
                        {
                            // Only the first alert button counts as yes. The prompt places the
                            // highlighted rubric's text between two localized lines.
                            if (ModMain.AskYN(ModLocal.GetLocalString("You are about to insert a new rubric after the one currently selected, which is") + Environment.NewLine + ModDeclare.mainWindowController.Window.lRubric[i].sRubric + Environment.NewLine + ModLocal.GetLocalString("Is this correct? Do you wish to continue?"), ModLocal.GetLocalString("Add rubric")) == (int)NSAlertButtonReturn.First)
                            {
                                // The anchor index and add flag are set before FrmUserRubricLoad
                                // runs, so the load already sees add mode and the position after
                                // rubric i.
                                UserRubricController.Window.nRubNum = i;
                                UserRubricController.Window.bRuAdd = true;
                                UserRubricController.Window.FrmUserRubricLoad();
                                // RunModalForWindow blocks until the dialog ends the modal
                                // session, so LoadOVData refreshes from the book view only after
                                // editing has finished.
                                NSApplication.SharedApplication.RunModalForWindow(UserRubricController.Window);
                                ModDeclare.mainWindowController.Window.LoadOVData(ModDeclare.mainWindowController.Window.vwBookView);
                            }
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Requires the sender to be the MainWindow itself; any other sender type throws
        /// InvalidCastException at the cast.
        /// </summary>
        internal static void Close(object sender, EventArgs e)
        {
            ((MainWindow)sender).PerformClose((NSObject)sender);
        }
        /// <summary>
        /// Opens the same user rubric dialog as AddUserRubric, but with bRuAdd false and no
        /// confirmation prompt.
        /// </summary>
        internal static void EditUserRubric(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            FrmUserRubricController UserRubricController = new FrmUserRubricController();
            // In hierarchy view, candidates come from GetHierNodeList over the hierarchy view's
            // ddTag. Each node's nStart indexes into lRubric, and the first node whose starting
            // rubric is highlighted is opened.
            if (ModDeclare.bShowHier == true)
            {
                List<HierData> lhd = new List<HierData>();
                lhd = GetHierNodeList(ModDeclare.mainWindowController.Window.rhv.ddTag);
                for (Int32 i = 0; i < lhd.Count; i++)
                {
                    // This branch has no null check, so every nStart must point at a filled
                    // lRubric slot.
                    if (ModDeclare.mainWindowController.Window.lRubric[lhd[i].nStart].bHighlight == true)
                    {
                        UserRubricController.Window.nRubNum = lhd[i].nStart;
                        UserRubricController.Window.bRuAdd = false;
                        UserRubricController.Window.FrmUserRubricLoad();
                        NSApplication.SharedApplication.RunModalForWindow(UserRubricController.Window);
                        ModDeclare.mainWindowController.Window.LoadOVData(ModDeclare.mainWindowController.Window.vwBookView);
                        break;
                    }
                }
            }
            else
            {
                // Flat view: the same first-highlighted scan as in AddUserRubric, with null slots
                // skipped.
                for (Int32 i = 0; i < ModDeclare.mainWindowController.Window.lRubric.GetLength(0); i++)
                {
                    if (ModDeclare.mainWindowController.Window.lRubric[i] != null)
                    {
                        if (ModDeclare.mainWindowController.Window.lRubric[i].bHighlight == true)
                        {
                            UserRubricController.Window.nRubNum = i;
                            UserRubricController.Window.bRuAdd = false;
                            UserRubricController.Window.FrmUserRubricLoad();
                            NSApplication.SharedApplication.RunModalForWindow(UserRubricController.Window);
                            ModDeclare.mainWindowController.Window.LoadOVData(ModDeclare.mainWindowController.Window.vwBookView);
                            break;
                        }
                    }
                }
            }
        }
        internal static void Find(object sender, EventArgs e)
        {
            // Only tab indexes 1 and 2 are handled; any other value makes Find do nothing.
            switch (ModDeclare.nTabCtlIndex)
            {
                case 1:
                    BookListView blv = ModDeclare.mainWindowController.Window.vwBookView;
                    String sStart;
                    // A chapter row carries its parent book name in SParent, and a book row has
                    // none. Quick search therefore always starts from the book. Nothing happens
                    // when no row is selected.
                    if (blv.SelectedRow < 0)
                    {
                        break;
                    }
                    if (((BookChap)blv.ItemAtRow(blv.SelectedRow)).SParent != null)
                    {
                        sStart = ((BookChap)blv.ItemAtRow(blv.SelectedRow)).SParent;
                    }
                    else
                    {
                        sStart = ((BookChap)blv.ItemAtRow(blv.SelectedRow)).Name;
                    }
                    ShowQuickSearch(new NSObject(), sStart);
                    break;
                case 2:
                    // Show MM Search popup
                    MainWindow window = ModDeclare.mainWindowController.Window;
                    // MW is set in the initializer, so the controller holds its parent window
                    // before ShowSheet attaches the sheet to it.
                    MMPopupController MMsearchDlg = new MMPopupController() { MW = window };
                    // The search sheet targets whichever text view is in use: mmdv1 while nhMyNote
                    // is visible, otherwise mmdv2.
                    if (window.nhMyNote.Hidden == false)
                    {
                        MMsearchDlg.Window.rtv = window.mmdv1;
                    }
                    else
                    {
                        MMsearchDlg.Window.rtv = window.mmdv2;
                    }
                    MMsearchDlg.ShowSheet(window);
                    break;
            }
        }
        /// <summary>
        /// Builds ModDeclare.lFiles, the list of server entries that are missing locally or dated
        /// later than the local file, and writes a log of each decision to sDocPath.
        /// </summary>
        internal static void GetFileList()
        {
            WebClient webClient = new WebClient();
            // Later downloads append sListFile directly to sURL, so the stored value must end with
            // a path separator.
            ModDeclare.sURL = ModMain.GetStringValue("VisionUpdater", ModDeclare.sURL);

            // Each run starts with a fresh log file.
            if (File.Exists(ModDeclare.sDocPath + "VisionUpdater1.log"))
            {
                File.Delete(ModDeclare.sDocPath + "VisionUpdater1.log");
            }
            StreamWriter writer = new StreamWriter(ModDeclare.sDocPath + "VisionUpdater1.log");
            DataView Chap = null;
            try
            {
                // A random folder name keeps this download apart from earlier ones. sTmpDir itself
                // is reassigned to the subfolder, so a later call creates its folder inside this
                // one.
                string sFol = Path.GetRandomFileName();
                if (!Directory.Exists(ModDeclare.sTmpDir + sFol))
                {
                    Directory.CreateDirectory(ModDeclare.sTmpDir + sFol);
                }
                ModDeclare.sTmpDir = ModDeclare.sTmpDir + sFol + Path.DirectorySeparatorChar;
                writer.WriteLine("Temp folder: " + ModDeclare.sTmpDir);

                writer.WriteLine("Downloaded file: " + ModDeclare.sURL + ModDeclare.sListFile);
                webClient.DownloadFile(ModDeclare.sURL + ModDeclare.sListFile, ModDeclare.sTmpDir + ModDeclare.sListFile);
                String ss = File.ReadAllText(ModDeclare.sTmpDir + ModDeclare.sListFile);
                writer.WriteLine("File contents : " + ss);
                // Entries are separated by newline. An empty trailing element from a final newline
                // is skipped below by the length check.
                String[] s1 = ss.Split('\n');
                // GetUpperBound is one less than the element count. For example, "a\nb\n" splits
                // into three elements, so the log shows 2, the number of real lines.
                writer.WriteLine("File count: " + s1.GetUpperBound(0).ToString());
                ModDeclare.lFiles = new List<string>();
                System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
                try
                {
                    // The Chapters table is loaded into a view sorted by Chapter Code and is used
                    // to map book names to codes. If loading fails, a message is shown and Chap
                    // stays null, which makes the Data/ branch fall back to the bare file name.
                    ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Chapters", ModDeclare.SQLiteConnection1);
                    DataTable dtChap = new DataTable("Chapters");
                    ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                    ModDeclare.SQLiteDataAdapter1.Fill(dtChap);
                    Chap = new DataView(dtChap);
                    // The view is rebuilt with the sort set, replacing the unsorted view from the
                    // line above.
                    Chap = new DataView(dtChap) { Sort = "[Chapter Code]" };
                }
                catch (Exception ex)
                {
                    String ErrMsg = ex.Message;
                    if (ex.InnerException != null)
                    {
                        ErrMsg = ErrMsg + Environment.NewLine + ex.InnerException.Message;
                    }
                    ModMain.ShowMessage(ErrMsg);
                }

                foreach (String files in s1)
                {
                    if (files.Length > 0)
                    {
                        // Each entry has the form path:yyyyMMdd. The part before the colon is
                        // split on slashes into folder and file name.
                        String[] s2 = files.Split(':');
                        String[] s3 = s2[0].Split('/');

                        String sFileName;
                        String sFolder;
                        // Examples: "Book.zip" gives folder "" and file "Book.zip";
                        // "Data/Book.zip" gives folder "Data" with no separator; "x/Data/Book.zip"
                        // gives "Data" plus separator, dropping the first segment and anything
                        // after the third.
                        if (s3.GetUpperBound(0) == 0)
                        {
                            sFolder = "";
                            sFileName = s3[0];
                        }
                        else if (s3.GetUpperBound(0) == 1)
                        {
                            sFolder = s3[0];
                            sFileName = s3[1];
                        }
                        else
                        {
                            sFolder = s3[1] + Path.DirectorySeparatorChar;
                            sFileName = s3[2];
                        }
                        // An entry without a colon has no date and is queued unchanged in the else
                        // branch below.
                        if (s2.GetUpperBound(0) > 0)
                        {
                            // A date not in yyyyMMdd format throws FormatException. That exception
                            // is not the WebException caught at the end of the method, so it
                            // propagates to the caller.
                            DateTimeOffset dt1 = DateTime.ParseExact(s2[1], "yyyyMMdd", provider);
                            // The library folder is created first so that the GetFiles calls below
                            // do not fail on a missing directory.
                            if (!Directory.Exists(ModDeclare.sLibPath + sFolder))
                            {
                                Directory.CreateDirectory(ModDeclare.sLibPath + sFolder);
                            }
                            // Only the three-segment form appends a separator, so only entries
                            // like "x/Data/name.zip" reach this branch.
                            if (sFolder == "Data/")
                            {
                                String sBook = "";
                                if (Chap != null)
                                {
                                    // The book name is the file name without ".zip", with single
                                    // quotes doubled so it stays a valid RowFilter string literal.
                                    // The first matching row's Chapter Code is used.
                                    Chap.RowFilter = "[Book Name]='" + sFileName.Replace(".zip", "").Replace("'", "''") + "'";
                                    if (Chap.Count > 0)
                                    {
                                        sBook = Chap[0]["Chapter Code"].ToString();
                                    }
                                    // Codes shorter than four characters are left-padded with
                                    // zeros, so 12 becomes 0012. An unmatched name leaves sBook
                                    // empty, which pads to 0000.
                                    char[] chPad = "0".ToCharArray();
                                    if (sBook.Length < 4)
                                    {
                                        sBook = sBook.PadLeft(4, chPad[0]);
                                    }
                                }
                                else
                                {
                                    sBook = sFileName.Replace(".zip", "");
                                }
                                // Local files are matched with the wildcard *code.*, and only the
                                // first file returned is compared.
                                String[] s4 = Directory.GetFiles(ModDeclare.sLibPath + sFolder, "*" + sBook + ".*");

                                if (s4.GetLength(0) > 0)
                                {
                                    DateTime dt2 = File.GetLastWriteTime(s4[0]);
                                    // The listed date parses to midnight of that day. A local file
                                    // written during the listed day therefore counts as current,
                                    // and the entry is queued only if the local write time is
                                    // before that midnight.
                                    if (dt1.CompareTo(dt2) > 0)
                                    {
                                        ModDeclare.lFiles.Add(s2[0]);
                                        writer.WriteLine("Overwrite: " + s2[0] + "-" + dt1.ToString() + " replacing " + s4[0] + "-" + dt2.ToString());
                                    }
                                }
                                else
                                {
                                    ModDeclare.lFiles.Add(s2[0]);
                                    writer.WriteLine("New Data: " + s2[0]);
                                }
                            }
                            else
                            {
                                // Other folders match on the file name with ".zip" replaced by
                                // ".*", so "Help.zip" finds "Help" under any extension.
                                String[] s4 = Directory.GetFiles(ModDeclare.sLibPath + sFolder, sFileName.Replace(".zip", ".*"));

                                if (s4.GetLength(0) > 0)
                                {
                                    DateTime dt2 = File.GetLastWriteTime(s4[0]);
                                    if (dt1.CompareTo(dt2) > 0)
                                    {
                                        ModDeclare.lFiles.Add(s2[0]);
                                        writer.WriteLine("Overwrite: " + s2[0] + "-" + dt1.ToString() + " replacing " + s4[0] + "-" + dt2.ToString());
                                    }
                                }
                                else
                                {
                                    ModDeclare.lFiles.Add(s2[0]);
                                    writer.WriteLine("New " + sFolder + ": " + s2[0]);
                                }
                            }
                        }
                        else
                        {
                            // An undated line is queued and logged exactly as read.
                            ModDeclare.lFiles.Add(files);
                            writer.WriteLine("Other: " + files);
                        }
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                String sErr = ex.Message;
            }
            writer.Close();
        }
        internal static void RefreshLicence(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            // The refresh goes ahead only when ta reports an activation. Otherwise a message
            // explains that no product key is active.
            if (ModDeclare.ta.IsActivated())
            {
                try
                {
                    // If the key is invalid, or the validity check itself throws, the TestTrial
                    // dialog runs modally. Once it returns, the modal session is stopped and the
                    // controller is closed and disposed before the code continues.
                    if (!ModDeclare.ta.IsProductKeyValid())
                    {
                        TestTrialController ttController = new TestTrialController();
                        NSApplication.SharedApplication.RunModalForWindow(ttController.Window);
                        NSApplication.SharedApplication.StopModal();
                        ttController.Close();
                        ttController.Dispose();
                    }
                }
                catch
                {
                    TestTrialController ttController = new TestTrialController();
                    NSApplication.SharedApplication.RunModalForWindow(ttController.Window);
                    NSApplication.SharedApplication.StopModal();
                    ttController.Close();
                    ttController.Dispose();
                }
                try
                {
                    // The user name's UTF-8 bytes are reinterpreted as UTF-16 little-endian, so
                    // each pair of ASCII bytes becomes one UTF-16 unit. If Activate fails, a
                    // no-internet message is shown and the method returns before either book list
                    // changes.
                    String sUserName = (String)NSString.FromData(((NSString)Environment.UserName).Encode(NSStringEncoding.UTF8), NSStringEncoding.UTF16LittleEndian);
                    ModDeclare.ta.Activate(sUserName);
                }
                catch
                {
                    ModMain.ShowMessage(ModLocal.GetLocalString("Internet connection is not available"));
                    return;
                }
                // LoadValidBooksLime runs before both book lists are synced with gsRepType and
                // gsMMType.
                LoadValidBooksLime();
                ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Books;", ModDeclare.SQLiteConnection1);
                DataTable dt = new DataTable();
                ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dt);
                // Repertory books, in display order: a book missing from asRepBook is added if its
                // name is in gsRepType, and a book already present is removed if its name is not.
                DataView view = new DataView(dt) { RowFilter = "[Book Type] = 'Repertory'", Sort = "[Book Screen Display Order]" };
                Int32 i = 0;
                if (view.Count > 0)
                {
                    for (i = 0; i < view.Count; i++)
                    {
                        if (ModDeclare.asRepBook.IndexOf(view[i]["Book Name"].ToString()) == -1)
                        {
                            if (ModDeclare.gsRepType.Contains(view[i]["Book Name"].ToString()))
                            {
                                ModDeclare.asRepBook.Add(view[i]["Book Name"].ToString());
                            }
                        }
                        else
                        {
                            if (!ModDeclare.gsRepType.Contains(view[i]["Book Name"].ToString()))
                            {
                                ModDeclare.asRepBook.Remove(view[i]["Book Name"].ToString());
                            }
                        }
                    }
                    // The repertory order is written back only when the filtered view has rows.
                    ModMain.WriteRepOrder();
                }
                ModDeclare.SQLiteCommand1 =
                    new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Books;", ModDeclare.SQLiteConnection1);
                dt = new DataTable();
                ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dt);
                // Materia medica books follow the same add/remove rule, but gsMMType is tested
                // against MatMedFilePrefix while asMMBook stores the Book Name value as an object.
                view = new DataView(dt) { RowFilter = "[Book Type] = 'Materia Medica'", Sort = "[Book Screen Display Order]" };
                if (view.Count > 0)
                {
                    for (i = 0; i < view.Count; i++)
                    {
                        if (ModDeclare.asMMBook.IndexOf(view[i]["Book Name"]) == -1)
                        {
                            if (ModDeclare.gsMMType.Contains(view[i]["MatMedFilePrefix"].ToString()))
                            {
                                ModDeclare.asMMBook.Add(view[i]["Book Name"]);
                            }
                        }
                        else
                        {
                            if (!ModDeclare.gsMMType.Contains(view[i]["MatMedFilePrefix"].ToString()))
                            {
                                ModDeclare.asMMBook.Remove(view[i]["Book Name"]);
                            }
                        }
                    }
                    ModMain.WriteMMOrder(true);
                }
                // The database is reloaded last so that it reflects both updated book lists.
                ModDeclare.mainWindowController.Window.LoadDatabase();
            }
            else
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("DRAVIRIO has not been activated on this computer by a software product key and therefore the license cannot be refreshed."));
            }
        }
        internal static void Deactivate(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            try
            {
                // Deactivation runs only when ta reports an activation; otherwise nothing is
                // shown.
                if (ModDeclare.ta.IsActivated())
                {
                    ModDeclare.ta.Deactivate(false);
                    ModMain.ShowMessage(ModLocal.GetLocalString("The Vision licence has been deactivated"));
                }
            }
            catch (Exception ex)
            {
                // Every exception is reported with the no-internet text, followed by the exception
                // message and any inner message.
                String sMsg = ModLocal.GetLocalString("Internet connection is not available");
                sMsg = sMsg + Environment.NewLine + ex.Message;
                if (ex.InnerException != null)
                {
                    sMsg = sMsg + Environment.NewLine + ex.InnerException.Message;
                }
                ModMain.ShowMessage(sMsg);
            }
        }
        internal static void Password(object sender, EventArgs e)
        {
            frmPasswordController PasswordController = new frmPasswordController();
            // The call blocks until the password dialog ends its modal session.
            NSApplication.SharedApplication.RunModalForWindow(PasswordController.Window);
        }
        internal static void OpenAbout(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            frmAboutController AboutController = new frmAboutController();
            NSApplication.SharedApplication.RunModalForWindow(AboutController.Window);
        }
        internal static void ShowRepOrder(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            frmBookOrderController boController;

            // The three order handlers differ only in the nTab value set here: 0 for this one, 1
            // in ShowMMOrder and 2 in ShowMMSrchOrder.
            boController = new frmBookOrderController
            {
                nTab = 0
            };
            NSApplication.SharedApplication.RunModalForWindow(boController.Window);
        }
        internal static void ShowMMOrder(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            frmBookOrderController boController;

            boController = new frmBookOrderController
            {
                nTab = 1
            };
            NSApplication.SharedApplication.RunModalForWindow(boController.Window);
        }
        internal static void ShowMMSrchOrder(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            frmBookOrderController boController;

            boController = new frmBookOrderController
            {
                nTab = 2
            };
            NSApplication.SharedApplication.RunModalForWindow(boController.Window);
        }
        internal static void ShowAuthor(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            frmAuthorController auController;
            auController = new frmAuthorController();
            // After the modal author dialog closes, the active rubric view is marked for redraw:
            // rhv in hierarchy mode, rdv otherwise.
            NSApplication.SharedApplication.RunModalForWindow(auController.Window);
            if (ModDeclare.bShowHier == true)
            {
                ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
            }
            else
            {
                ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
            }
        }
        internal static void ShowRemedies(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();

            Boolean bNoRubric = false;
            // The initial Rubric is replaced before use, because the dialog opens only after a
            // highlighted rubric has been assigned.
            Rubric r = new Rubric();

            NSWindow window = NSApplication.SharedApplication.KeyWindow;
            // Windows are matched by their full type name string, so renaming a class or the
            // namespace stops the match. Any other key window type opens nothing.
            if (window.GetType().ToString() == "GalroVex.MainWindow")
            {
                foreach (Rubric rr in ModDeclare.mainWindowController.Window.lRubric)
                {
                    if (rr != null && rr.bHighlight == true)
                    {
                        bNoRubric = true;
                        r = rr;
                        break;
                    }
                }
            }
            else if (window.GetType().ToString() == "GalroVex.FrmRepChart")
            {
                // Rep chart rubrics come from the window controller's aRubric, and prescription
                // comparison rubrics from the window's l_aRSSymp. Neither loop checks for null, so
                // their entries must be non-null.
                foreach (Rubric rr in ((frmRepChartController)window.WindowController).aRubric)
                {
                    if (rr.bHighlight == true)
                    {
                        bNoRubric = true;
                        r = rr;
                        break;
                    }
                }
            }
            else if (window.GetType().ToString() == "GalroVex.FrmRxComp")
            {
                foreach (Rubric rr in ((FrmRxComp)window).l_aRSSymp)
                {
                    if (rr.bHighlight == true)
                    {
                        bNoRubric = true;
                        r = rr;
                        break;
                    }
                }
            }
            // bNoRubric becomes true only once a highlighted rubric has been found, and only then
            // is the remedies dialog opened for it.
            if (bNoRubric == true)
            {
                frmRemediesController RemController = new frmRemediesController() { r = r };
                NSApplication.SharedApplication.RunModalForWindow(RemController.Window);
            }
        }
        internal static void Undo(object sender, EventArgs e)
        {
            NSWindow window = NSApplication.SharedApplication.KeyWindow;
            // The main window handles its own undo, and the clip window hands it to its
            // controller's UndoAction. Other windows do nothing.
            if (window.GetType().ToString() == "GalroVex.MainWindow")
            {
                ModDeclare.mainWindowController.Window.Undo(sender, e);
            }
            else if (window.GetType().ToString() == "GalroVex.frmClip")
            {
                ((FrmClipController)window.WindowController).UndoAction();
            }
        }
        internal static void Copy(object sender, EventArgs e)
        {
            NSWindow window = NSApplication.SharedApplication.KeyWindow;
            // Copy has four targets, chosen by key window type: rep chart, main window, clip
            // window and consultation window. Any other window does nothing.
            if (window.GetType().ToString() == "GalroVex.FrmRepChart")
            {
                ((FrmRepChart)window).CopyRCToCB();
            }
            else if (window.GetType().ToString() == "GalroVex.MainWindow")
            {
                ModDeclare.mainWindowController.Window.CopyToOSCB(sender, e);
            }
            else if (window.GetType().ToString() == "GalroVex.frmClip")
            {
                CopyToWClipboard((FrmClipController)window.WindowController);
            }
            else if (window.GetType().ToString() == "GalroVex.frmCVConsultation")
            {
                ((frmCVConsultation)window).BtnCopy_Activated(sender, e);
            }
        }

        internal static void Cut(object sender, EventArgs e)
        {
            // Cut applies only to the main window while tab index 2 is active.
            if (NSApplication.SharedApplication.KeyWindow.GetType().ToString()=="GalroVex.MainWindow" && ModDeclare.nTabCtlIndex == 2)
            {
                // The copy comes before the delete so the selected text is on the clipboard before
                // it is removed from the document.
                ModDeclare.mainWindowController.Window.mmdv1.Document.Content.Selection.Copy();
                ModDeclare.mainWindowController.Window.mmdv1.Document.Content.Selection.Delete();
            }
        }
    }
}
