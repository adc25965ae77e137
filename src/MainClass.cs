/*
 * Starts the application and prepares everything the user interface needs before it runs. Main
 * creates the documents folder and output file, calls LoadSettings to set the shared ModDeclare
 * paths, database connection, encodings and language number, and then checks the activation state,
 * falling back to a trial window when the copy is not accepted as genuine. LoadSettings must run
 * before the chart and text modules are set up, because the German dictionary path uses sResPath
 * and the choice of language uses nLangNum and culturename from it. Control then passes to the
 * AppKit run loop, and after it returns the user is asked whether to save the open case.
 */
using System;

namespace GalroVex
{
	static class MainClass
	{
        /// <summary>
        /// Set only by the activation checks in Main, and it decides between loading the valid
        /// books and showing the trial window.
        /// </summary>
        static bool isGenuine;

		static void Main(string[] args)
		{
            // Registering the code-page provider makes the non-Unicode code pages available to
            // Encoding.GetEncoding, which later file reading may depend on.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            // LoadSettings sets this same path again, so it holds the same value at both points.
            ModDeclare.sDocPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/Documents/Vision/";
            if (!System.IO.Directory.Exists(ModDeclare.sDocPath))
            {
                System.IO.Directory.CreateDirectory(ModDeclare.sDocPath);
            }

            try
            {
                ModDeclare.fEncU = System.Text.Encoding.Unicode;
            }
            catch (Exception ex)
            {
                ModMain.ShowMessage("Main, fEncU error", ex.Message);
                ModDeclare.fEncU = System.Text.Encoding.Default;
            }

            ModDeclare.args = args;

            try
            {
                // FileMode.Create empties VisionOutput.txt on every launch; if that fails, the
                // user sees a message and startup goes on.
                var testFile = System.IO.File.Open(ModDeclare.sDocPath + "VisionOutput.txt", System.IO.FileMode.Create);
                testFile.Close();
            }
            catch (Exception ex)
            {
                ModMain.ShowMessage("Main, Create output error", ex.Message);
            }

            // AppKit is initialised here so the ReVerifyNow and trial windows created below can
            // run modally before the main run loop starts.
            AppKit.NSApplication.Init();

            ModMain2.WriteLog("Main, fEncU", ModDeclare.fEncU.ToString());
            ModMain2.WriteLog("Main, Line 1", "");
            LoadSettings();
            ModMain2.WriteLog("Main, Line 2", "");

            try
            {
                // The bundled TurboActivate.dat is passed when it exists; otherwise null is passed
                // instead of a file path.
                if (System.IO.File.Exists(Foundation.NSBundle.MainBundle.BundlePath + "/Contents/Resources/TurboActivate.dat"))
                {
                    ModDeclare.ta = new TurboActivate("YOUR_TURBOACTIVATE_VERSION_GUID", Foundation.NSBundle.MainBundle.BundlePath + "/Contents/Resources/TurboActivate.dat");
                }
                else
                {
                    ModDeclare.ta = new TurboActivate("YOUR_TURBOACTIVATE_VERSION_GUID", null);
                }

                // ReVerifyNow below gets the same two numeric values, so both checks use matching
                // settings.
                IsGenuineResult igr = ModDeclare.ta.IsGenuine(14u, 7u, true, false);

                // An internet error counts as genuine, so a copy that cannot reach the activation
                // servers still starts with full access.
                if (igr == IsGenuineResult.Genuine ||
                    igr == IsGenuineResult.GenuineFeaturesChanged ||
                    igr == IsGenuineResult.InternetError)
                {
                    isGenuine = true;
                }
                else if (ModDeclare.ta.IsActivated())
                {
                    // This only runs when the copy is activated but was not accepted as genuine; a
                    // modal window gives the user a chance to verify again.
                    ReVerifyNow revw = new ReVerifyNow(ModDeclare.ta, 14u, 7u);
                    AppKit.NSApplication.SharedApplication.RunModalForWindow(revw);

                    // If noLongerActivated is set, execution falls through with isGenuine false
                    // and the trial window is shown; any other failure ends the process.
                    if (revw.bDialogResult == true)
                    {
                        isGenuine = true;
                    }
                    else if (!revw.noLongerActivated)
                    { // Could not connect to activation servers
                        System.Environment.Exit(1);
                        return;
                    }
                }
            }
            catch (TurboActivateException ex)
            {
                ModMain2.WriteLog("Main, Line 3", ModLocal.GetLocalString("Failed to check if activated:") + " " + ex.Message);
                ModMain.ShowMessage(ModLocal.GetLocalString("Failed to check if activated:") + " " + ex.Message);
                System.Environment.Exit(1);
                return;
            }

            ModMain2.WriteLog("Main, Line 3", "TA checking");

            if (!isGenuine)
            { // Test for trial
                // The trial window runs modally and is stopped, closed and disposed before
                // continuing, so it is gone before the main run loop starts.
                TestTrialController testTrialController = new TestTrialController();
                AppKit.NSApplication.SharedApplication.RunModalForWindow(testTrialController.Window);
                AppKit.NSApplication.SharedApplication.StopModal();
                testTrialController.Close();
                testTrialController.Dispose();
            }
            else
            {
                // The valid books are loaded only on the genuine path; the trial path does not
                // load them here.
                ModMain2.LoadValidBooksLime();
            }

            ModMain2.WriteLog("Main, Line 4", "TA checked");

            // Each Nevron module is installed with its own call, chart first and then text.
            Nevron.Nov.Mac.NNovApplicationInstaller.Install(new Nevron.Nov.NModule[] { Nevron.Nov.Chart.NChartModule.Instance });
            Nevron.Nov.Mac.NNovApplicationInstaller.Install(new Nevron.Nov.NModule[] { Nevron.Nov.Text.NTextModule.Instance });


            // A language number of 2 comes either from the ini file or from the locale check in
            // LoadSettings, such as a locale with country code AT.
            if (ModDeclare.nLangNum == 2)
            {
                //This will set the system to look for German translations if switched.
                culturename = "de-DE";
                Nevron.Nov.NApplication.CurrentUICulture = Nevron.Nov.Globalization.NCultureInfo.GetCultureInfo(culturename);//Sets the interface culture to German

                // Load 'localization dictionary'
                using (System.IO.Stream input = Nevron.Nov.IO.NFile.OpenRead(ModDeclare.sResPath + "NovDictionary_" + culturename + ".tmx"))
                    Nevron.Nov.Globalization.NLocalizationDictionary.Instance.LoadFromStream(input);

            }
            // The licence is set after both modules are installed and before the run loop, which
            // creates the chart and text views.
            var li = new Nevron.Nov.NLicense("YOUR_NEVRON_LICENSE_KEY");
            Nevron.Nov.NLicenseManager.Instance.SetLicense(li);

            ModMain2.WriteLog("Main, Line 5", "Nevron licence");

            try
            {
                // This call blocks until the application shuts down, so the save prompt below only
                // runs at exit.
                AppKit.NSApplication.Main(args);

                // The prompt appears only if a temp file name is set, at least one clip form
                // exists and bSaveCheck is true; otherwise the process exits without asking.
                if (ModDeclare.sTempFile.Length > 0 && ModDeclare.cClipform.Count > 0 && ModDeclare.bSaveCheck)
                {
                    MainWindow w = ModDeclare.mainWindowController.Window;
                    nint sRtn = ModMain.AskYNC(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode86_str), ModLocal.GetLocalString("Save Current Case"));
                    if (sRtn == (int)AppKit.NSAlertButtonReturn.First)
                    { //Yes=1000,No=1001,Cancel=1002
                        // With no saved file name, SaveCase gets an empty name and true as its
                        // last argument; with a name, it gets that name and false.
                        if (ModDeclare.SaveFileName == null)
                        {
                            w.SaveCase(false, "", true, true);
                        }
                        else
                        {
                            w.SaveCase(false, ModDeclare.SaveFileName, true, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {//This catches the errors thrown from the shutdown process
                // The inner exception message is added on a new line so the real cause of a
                // shutdown error is visible.
                string errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage += "\n" + ex.InnerException.Message;
                }
                ModMain.ShowMessage(errorMessage);
            }
        }

        /// <summary>
        /// Works out the resource, library and document paths and moves bundled data into the
        /// library folder. It also opens the SQLite database, reads the ini file, sets the
        /// encodings, loads characters and local strings, and picks the language number. Later
        /// steps use sLibPath, which may be switched to a folder in Documents if the move fails.
        /// </summary>
        static void LoadSettings()
        {
            // Every later read of bundled files, including the German dictionary in Main, builds
            // on this path.
            ModDeclare.sResPath = Foundation.NSBundle.MainBundle.BundlePath + "/Contents/Resources/";

            ModMain2.WriteLog("LoadSettings, Line 1", ModDeclare.sResPath);

            // The first user Library directory is used, so the library folder is
            // Library/Application Support/Vision/ with a trailing separator.
            string sAppSupportDIR = Foundation.NSSearchPath.GetDirectories(Foundation.NSSearchPathDirectory.LibraryDirectory, Foundation.NSSearchPathDomain.User, true)[0]
                                    + System.IO.Path.DirectorySeparatorChar + "Application Support"
                                    + System.IO.Path.DirectorySeparatorChar + "Vision" + System.IO.Path.DirectorySeparatorChar;
            ModDeclare.sLibPath = sAppSupportDIR;

            ModMain2.WriteLog("LoadSettings, Line 2", ModDeclare.sLibPath);

            try
            {
                // The VisionData folder is only in the bundle until MoveFiles moves it out, so
                // this clean-up and move happen only while that folder still exists.
                if (System.IO.Directory.Exists(ModDeclare.sResPath + "VisionData"))
                {
                    try
                    {
                        // Each listed index file is deleted if it exists, so the fresh copies from
                        // VisionData do not mix with them.
                        foreach (string s in new[] {"CR2010DE.1", "CR2010DE.2", "CR2011GerCla.1", "CR2011GerCla.2", "CRClassic.1", "CRClassic.2", "CRClassicsDE.1", "CRClassicsDE.2", "miasmatisches.1", "miasmatisches.2", "miasmrepeng.1", "miasmrepeng.2", "practical.1", "practical.2"})
                        {
                            if (System.IO.File.Exists(ModDeclare.sLibPath + "Index" + System.IO.Path.DirectorySeparatorChar + s))
                            {
                                System.IO.File.Delete(ModDeclare.sLibPath + "Index" + System.IO.Path.DirectorySeparatorChar + s);
                            }
                        }
                        // The lowercase and uppercase initial letters are searched separately for
                        // both 032 and 035 patterns. If the Data folder is missing, GetFiles
                        // throws and the inner catch skips the remaining deletes, but MoveFiles
                        // still runs.
                        foreach (string dFile in System.IO.Directory.GetFiles(ModDeclare.sLibPath + "Data" + System.IO.Path.DirectorySeparatorChar, "s*032*.*"))
                        {
                            if (System.IO.File.Exists(dFile))
                            {
                                System.IO.File.Delete(dFile);
                            }
                        }
                        foreach (string dFile in System.IO.Directory.GetFiles(ModDeclare.sLibPath + "Data" + System.IO.Path.DirectorySeparatorChar, "S*032*.*"))
                        {
                            if (System.IO.File.Exists(dFile))
                            {
                                System.IO.File.Delete(dFile);
                            }
                        }
                        foreach (string dFile in System.IO.Directory.GetFiles(ModDeclare.sLibPath + "Data" + System.IO.Path.DirectorySeparatorChar, "s*035*.*"))
                        {
                            if (System.IO.File.Exists(dFile))
                            {
                                System.IO.File.Delete(dFile);
                            }
                        }
                        foreach (string dFile in System.IO.Directory.GetFiles(ModDeclare.sLibPath + "Data" + System.IO.Path.DirectorySeparatorChar, "S*035*.*"))
                        {
                            if (System.IO.File.Exists(dFile))
                            {
                                System.IO.File.Delete(dFile);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string st = ex.Message;
                    }
                    // Any exception from MoveFiles goes to the outer catch, which retries the move
                    // into a folder under Documents.
                    MoveFiles(ModDeclare.sResPath + "VisionData", ModDeclare.sLibPath);
                }
                // LacsRep.1 and LacsRep.2 are removed from Index32 on every launch when that
                // folder exists.
                if (System.IO.Directory.Exists(ModDeclare.sLibPath + "Index32"))
                {
                    if (System.IO.File.Exists(ModDeclare.sLibPath + "Index32" + System.IO.Path.DirectorySeparatorChar + "LacsRep.1"))
                    {
                        System.IO.File.Delete(ModDeclare.sLibPath + "Index32" + System.IO.Path.DirectorySeparatorChar + "LacsRep.1");
                    }
                    if (System.IO.File.Exists(ModDeclare.sLibPath + "Index32" + System.IO.Path.DirectorySeparatorChar + "LacsRep.2"))
                    {
                        System.IO.File.Delete(ModDeclare.sLibPath + "Index32" + System.IO.Path.DirectorySeparatorChar + "LacsRep.2");
                    }
                }
            }

            catch (Exception ex)
            {
                try
                {
                    // From here on sLibPath points to Documents/VisionResources/, so the database,
                    // Media folder and later code all use this fallback location.
                    ModDeclare.sLibPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/Documents/VisionResources/";
                    if (!System.IO.Directory.Exists(ModDeclare.sLibPath))
                    {
                        System.IO.Directory.CreateDirectory(ModDeclare.sLibPath);
                    }
                    if (System.IO.Directory.Exists(ModDeclare.sResPath + "VisionData"))
                    {
                        MoveFiles(ModDeclare.sResPath + "VisionData", ModDeclare.sLibPath);
                    }

                }
                catch (Exception ex1)
                {
                    // The combined message is built but not shown or logged, so a failure here
                    // leaves startup running silently.
                    string errorMessage = ex.Message + Environment.NewLine + ex1.Message;
                }
            }

            ModMain2.WriteLog("LoadSettings, Line 3", ModDeclare.sLibPath);

            // Main sets this too, but setting it here makes the ini path below valid even if
            // LoadSettings is called elsewhere.
            ModDeclare.sDocPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/Documents/Vision/";
            if (!System.IO.Directory.Exists(ModDeclare.sDocPath))
            {
                System.IO.Directory.CreateDirectory(ModDeclare.sDocPath);
            }

            ModMain2.WriteLog("LoadSettings, Line 4, " + ModDeclare.sResPath, ModDeclare.sLibPath);
            // The bundled database replaces the library copy when none exists or when the bundled
            // file has a newer write time. For example, a bundled file written later than the
            // library copy is moved over it.
            if (System.IO.File.Exists(ModDeclare.sResPath + "dravirio.db"))
            {
                DateTime dtNew;
                DateTime dtOld = new System.DateTime(0);

                dtNew = System.IO.File.GetLastWriteTime(ModDeclare.sResPath + "dravirio.db");
                if (System.IO.File.Exists(ModDeclare.sLibPath + "dravirio.db"))
                {
                    dtOld = System.IO.File.GetLastWriteTime(ModDeclare.sLibPath + "dravirio.db");
                }
                // dtOld stays at tick 0 when no library copy exists, but the first half of the
                // condition already covers that case.
                if (!System.IO.File.Exists(ModDeclare.sLibPath + "dravirio.db") || (dtNew.CompareTo(dtOld) > 0))
                {
                    if (System.IO.File.Exists(ModDeclare.sLibPath + "dravirio.db"))
                    {
                        System.IO.File.Delete(ModDeclare.sLibPath + "dravirio.db");
                    }
                    // File.Move takes the database out of the bundle, so on the next launch the
                    // existence check above fails and the library copy is kept.
                    System.IO.File.Move(ModDeclare.sResPath + "dravirio.db", ModDeclare.sLibPath + "dravirio.db");
                }
            }
            string dbPath = ModDeclare.sLibPath + "dravirio.db";
            if (System.IO.File.Exists(dbPath))
            {
                try
                {
                    // If opening fails, the error is only written to the log; SQLiteConnection1
                    // stays assigned but may be left closed.
                    ModDeclare.SQLiteConnection1 = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + dbPath + ";Version=3;");
                    ModMain2.WriteLog("LoadSettings, Line 4, " + ModDeclare.SQLiteConnection1.ConnectionString, ModDeclare.sLibPath);
                    ModDeclare.SQLiteConnection1.Open();
                }
                catch (Exception ex2)
                {
                    ModMain2.WriteLog("LoadSettings, Line 4, error " + ex2.Message, ModDeclare.sLibPath);
                }
            }
            ModMain2.WriteLog("LoadSettings, Line 5", ModDeclare.sLibPath);

            // The ini file is read only when it exists, so on a first run the settings read below
            // get nothing from it.
            ModDeclare.sIniFile = ModDeclare.sDocPath + "Vision.ini";

            if (System.IO.File.Exists(ModDeclare.sIniFile))
            {
                ModMain.LoadIniFile(ModDeclare.sIniFile);
            }

            ModMain2.WriteLog("LoadSettings, Line 6", ModDeclare.sLibPath);

            // Each of the three encodings has its own try block, so a failure falls back to
            // Encoding.Default for that one alone.
            try
            {
                ModDeclare.fEncA = System.Text.Encoding.UTF7;
            }
            catch
            {
                ModDeclare.fEncA = System.Text.Encoding.Default;
            }
            try
            {
                ModDeclare.fEncU = System.Text.Encoding.Unicode;
            }
            catch
            {
                ModDeclare.fEncU = System.Text.Encoding.Default;
            }
            try
            {
                ModDeclare.fEnc = System.Text.Encoding.UTF7;
            }
            catch
            {
                ModDeclare.fEnc = System.Text.Encoding.Default;
            }


            ModMain2.WriteLog("LoadSettings, Line 7", ModDeclare.sLibPath);

            ModMain2.LoadValidChars();

            ModLocal.LoadLocalString();

            ModMain2.WriteLog("LoadSettings, Line 8", ModDeclare.sLibPath);

            // A value of 0 means no language was chosen, and the current locale then decides.
            ModDeclare.nLangNum = ModMain.GetIntValue("Language", 0);

            if (ModDeclare.nLangNum == 0)
            {
                culturename = Foundation.NSLocale.CurrentLocale.LanguageCode.ToUpper();
                string countryCode = Foundation.NSLocale.CurrentLocale.CountryCode.ToUpper();
                // Only the country code is checked: Switzerland, Austria and Germany give German
                // (2), and every other country gives 1.
                if (countryCode == "CH" || countryCode == "AT" || countryCode == "DE")
                {
                    ModDeclare.nLangNum = 2;
                    culturename = "de-DE";
                }
                else
                {
                    ModDeclare.nLangNum = 1;
                }
                if (ModDeclare.nLangNum == 0)
                {
                    ModDeclare.nLangNum = 1;
                }
                ModMain2.WriteLog("Main, LoadSettings", ModDeclare.nLangNum.ToString());


            }

            if (System.IO.Directory.Exists(ModDeclare.sLibPath + "Media"))
            {//Don't remove these checks because some files are locked.
                try
                {
                    // Only files starting with r066 are checked, and a failure on any one of them
                    // stops the rest of the loop without an error.
                    foreach (string s in System.IO.Directory.GetFiles(ModDeclare.sLibPath + "Media", "r066*"))
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(s);
                        // A file is deleted only if its creation date matches one of two fixed
                        // day, month and year combinations.
                        if (fi.CreationTime.Day == 6)
                        {
                            if ((fi.CreationTime.Year == 2003 && fi.CreationTime.Month == 6) || (fi.CreationTime.Year == 1993 && fi.CreationTime.Month == 10))
                            {
                                System.IO.File.Delete(s);
                            }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Shared by LoadSettings and Main. Main sets it to de-DE whenever the language number is 2
        /// before building the dictionary file name.
        /// </summary>
        static string culturename = "";

        /// <summary>
        /// Moves a folder tree recursively into sDestPath: zip files are extracted there and
        /// deleted, and other files replace any file with the same name. Each source folder is then
        /// removed if it has no files left.
        /// </summary>
        static void MoveFiles(string sPath, string sDestPath)
        {
            if (!System.IO.Directory.Exists(sDestPath))
            {
                System.IO.Directory.CreateDirectory(sDestPath);
            }
            string[] fileArray = System.IO.Directory.GetFiles(sPath);
            string dFile = "";
            foreach (string s in fileArray)
            {
                // Extraction overwrites existing files, and the zip is deleted afterwards, so it
                // is not extracted again on the next call.
                if (System.IO.Path.GetExtension(s) == ".zip")
                {
                    System.IO.Compression.ZipFile.ExtractToDirectory(s, sDestPath, true);
                    System.IO.File.Delete(s);
                }
                else
                {
                    // Destination paths are made by replacing sPath inside the full path, so
                    // ".../VisionData/a.db" becomes sDestPath followed by "/a.db".
                    if (System.IO.File.Exists(s.Replace(sPath, sDestPath)))
                    {
                        System.IO.File.Delete(s.Replace(sPath, sDestPath));
                    }
                    dFile = s.Replace(sPath, sDestPath); ;
                    System.IO.File.Move(s, dFile);
                }
            }
            // Subfolders are handled after the files, and each gets its own destination made the
            // same way, so the tree structure is kept.
            string[] dirArray = System.IO.Directory.GetDirectories(sPath);
            foreach (string s in dirArray)
            {
                MoveFiles(s, s.Replace(sPath, sDestPath));
            }
            // Directory.Delete is not recursive and throws on a folder that still has subfolders,
            // so this only works after the recursive calls have removed the emptied children.
            if (System.IO.Directory.GetFiles(sPath).GetLength(0) == 0)
            {
                System.IO.Directory.Delete(sPath);
            }
        }
    }
}
