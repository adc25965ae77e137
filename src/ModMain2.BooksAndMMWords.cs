/*
 * Loads and maintains the word index files kept in the documents folder, decides which books are
 * enabled from feature values and the Books table, and provides menu handlers, window layout,
 * rubric note editing and rubric info display for the main window. Nearly all state lives in
 * static members of ModDeclare, so these methods work together by filling and reading its lists.
 * LoadMMWords fills lsMMIndex and then starts CheckMMWords and LoadPlainWords on background
 * threads that read it and may rewrite the index files through WriteMMWords and WriteMMList.
 * LoadValidChars must have filled ValidChars before LoadPlainWords runs, or no plain words are
 * extracted. LoadValidBooksLime falls back to LoadDefaultBooks when it hits an error it does not
 * handle itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using CoreGraphics;
using AppKit;
using Foundation;

namespace GalroVex
{
    public static partial class ModMain2
    {
        /// <summary>
        /// Returns the child list at depth dd.nNode by following dd.nHier from the root list aHD,
        /// one index per level. Depth 0 is aHD itself; for example nNode 2 with nHier {3, 1} yields
        /// aHD[3].aSubNode[1].aSubNode. Only depths 0 to 5 are handled, and any other depth returns
        /// null. If walking the path throws, for example because an index is past the end of a
        /// list, a depth above 0 falls back to the root list.
        /// </summary>
        public static List<HierData> GetHierNodeList(DrillDown dd)
        {
            try
            {
                switch (dd.nNode)
                {
                    case 0:
                        return ModDeclare.aHD;
                    case 1:
                        return ModDeclare.aHD[dd.nHier[0]].aSubNode;
                    case 2:
                        return ModDeclare.aHD[dd.nHier[0]].aSubNode[dd.nHier[1]].aSubNode;
                    case 3:
                        return ModDeclare.aHD[dd.nHier[0]].aSubNode[dd.nHier[1]].aSubNode[dd.nHier[2]].aSubNode;
                    case 4:
                        return ModDeclare.aHD[dd.nHier[0]].aSubNode[dd.nHier[1]].aSubNode[dd.nHier[2]].aSubNode[dd.nHier[3]].aSubNode;
                    case 5:
                        return ModDeclare.aHD[dd.nHier[0]].aSubNode[dd.nHier[1]].aSubNode[dd.nHier[2]].aSubNode[dd.nHier[3]].aSubNode[dd.nHier[4]].aSubNode;
                }
            }
            catch (Exception)
            {
                if (dd.nNode > 0)
                    return ModDeclare.aHD;
            }
            return null;
        }
        /// <summary>
        /// Captures the on-screen area of the chart window fR and writes it to the Patients folder
        /// under the documents path. It returns the full path written, or an empty string when no
        /// image could be captured. The name is sFilename, a space, today's date as day.month.year
        /// with dots, and " RepChart.jpg". Trim drops the leading space when sFilename is empty.
        /// </summary>
        public static string SaveRepCHImage(string sFilename, FrmRepChart fR)
        {

            String sNewFileName = (sFilename + " " + DateTime.Today.ToString("dd.MM.yyyy") + " RepChart.jpg").Trim();
            string patientDir = ModDeclare.sDocPath + "Patients" + Path.DirectorySeparatorChar.ToString();
            if (!patientDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.CurrentCulture))
            {
                patientDir += System.IO.Path.DirectorySeparatorChar;
            }
            // The window is ordered to the front before capturing, so the captured area of that
            // window number shows it.
            fR.MakeKeyAndOrderFront( ModDeclare.mainWindowController.Window );
            CGRect b = fR.Frame;
            nint windowNumber = fR.WindowNumber;
            var image = CoreGraphics.CGImage.ScreenImage((int)windowNumber, b);
            // A null capture, or one whose pixel size differs from the frame, triggers a redisplay
            // request and one more capture. The second result is used whatever its size, and only
            // a null result makes the method return an empty string.
            if (image == null || image.Height != b.Height || image.Width != b.Width)
            {
                fR.ContentView.SetNeedsDisplayInRect(fR.ContentView.Frame);
                image = CoreGraphics.CGImage.ScreenImage((int)windowNumber, b);
            }
            if (image != null)
            {
                NSData imageData = new NSImage(image, b.Size).AsTiff();

                // WriteAllBytes overwrites an existing file, so a second chart saved on the same
                // day under the same name replaces the first.
                System.IO.File.WriteAllBytes(patientDir + sNewFileName, imageData.ToArray());

                return patientDir + sNewFileName;
            }
            return "";
        }
        /// <summary>
        /// Makes MMWords.dta in the documents folder the working index. It loads that file into
        /// lsMMIndex and starts the background checks, or it creates the file when neither the
        /// documents folder nor the resource folder has one.
        /// </summary>
        public static void LoadMMWords()
        {
            //First move the Working file to the Docs location 
            if (File.Exists(ModDeclare.sResPath + "MMWords.dta"))
            {
                // An older copy in the documents folder is deleted first because the two-argument
                // File.Move throws when the destination exists. This way the resource copy always
                // replaces it.
                if (File.Exists(ModDeclare.sDocPath + "MMWords.dta"))
                {
                    File.Delete(ModDeclare.sDocPath + "MMWords.dta");
                }
                File.Move(ModDeclare.sResPath + "MMWords.dta", ModDeclare.sDocPath + "MMWords.dta");
            }
            if (File.Exists(ModDeclare.sDocPath + "MMWords.dta"))
            {
                // The file is a sequence of length-prefixed strings as written by
                // BinaryWriter.Write(string) in WriteMMWords. The strings are read back in order
                // until the end of the stream, using the same encoding fEncU on both sides.
                using (var fs = new FileStream(ModDeclare.sDocPath + "MMWords.dta", FileMode.Open))
                {
                    using (var br = new BinaryReader(fs, ModDeclare.fEncU))
                    {
                        long nLen = br.BaseStream.Length;
                        try
                        {
                            // Clearing first means a repeat call, including the retry in the catch
                            // below, does not append to an old list.
                            ModDeclare.lsMMIndex.Clear();

                            while (br.BaseStream.Position < nLen)
                            {
                                ModDeclare.lsMMIndex.Add(br.ReadString());
                            }
                            // CheckMMWords is started only after lsMMIndex is fully read, because
                            // it searches that list. It runs on a lowest-priority background
                            // thread, so it does not hold up the caller and does not keep the
                            // process alive on exit.
                            System.Threading.Thread T = new System.Threading.Thread(CheckMMWords);
                            T.IsBackground = true;
                            T.Priority = System.Threading.ThreadPriority.Lowest;
                            T.Start();
                        }
                        catch (Exception ex)
                        {
                            // A read failure, such as a truncated length prefix, is treated as a
                            // damaged file: the file is deleted and the method calls itself. The
                            // resource copy was already moved, so with no documents copy left, the
                            // second call takes the branch that writes the file anew.
                            string smsg = ex.Message;
                            File.Delete(ModDeclare.sDocPath + "MMWords.dta");
                            LoadMMWords();
                        }
                    }
                }

                //read the MMList File to get the plain words 
                System.Threading.Thread T1 = new System.Threading.Thread(LoadPlainWords);
                // LoadPlainWords also runs on a lowest-priority background thread, started after
                // lsMMIndex has been read, and it runs at the same time as CheckMMWords.
                T1.IsBackground = true;
                T1.Priority = System.Threading.ThreadPriority.Lowest;
                T1.Start();

            }
            
            else
            {
                // With no index file anywhere, lmMMList is loaded directly and WriteMMWords writes
                // whatever lsMMIndex currently holds, so the next start finds a documents copy.
                ModDeclare.lmMMList = LoadPrimaryMMInd();
                WriteMMWords();
            }
        }

        /// <summary>
        /// Loads MMList.dta into a fresh LPlainMMWords, then derives plain words from lsMMIndex
        /// again. When the derived count differs from the loaded one, it replaces the list and
        /// rewrites the file. A read error keeps the strings read before it.
        /// </summary>
        private static void LoadPlainWords()
        {
            ModDeclare.LPlainMMWords = new List<string>();
            if (File.Exists(ModDeclare.sDocPath + "MMList.dta"))
            {
                using (var fs = new FileStream(ModDeclare.sDocPath + "MMList.dta", FileMode.Open))
                {
                    using (var br = new BinaryReader(fs, ModDeclare.fEncU))
                    {
                        long nLen = br.BaseStream.Length;
                        try
                        {
                            ModDeclare.LPlainMMWords.Clear();
                            while (br.BaseStream.Position < nLen)
                            {
                                ModDeclare.LPlainMMWords.Add(br.ReadString());
                            }
                        }
                        catch (Exception ex)
                        {
                            string smsg = ex.Message;
                        }
                    }
                }
            }
            // The derived words are collected in l1 and compared with the loaded list only by
            // count, so a change that keeps the count the same leaves MMList.dta as it is.
            List<string> l1 = new List<string>();
            string sTemp;
            int k;
            List<string> LResult = new List<string>();
            // LResult holds the ten digit characters. A digit ends a word even though ValidChars
            // also contains digits.
            LResult.AddRange("0,1,2,3,4,5,6,7,8,9".Split(","));
            foreach (string aWord in ModDeclare.lsMMIndex)
            {
                try
                {
                    // Each word is cut at its first character that is not in ValidChars or is a
                    // digit, and the prefix is kept. For example "Abrot3" gives "Abrot", and a
                    // word starting with a digit gives "" and is skipped. A hyphen is kept because
                    // ValidChars contains "-". An empty word makes Substring throw, and the catch
                    // turns that into a skip.
                    k = 0;
                    sTemp = "";
                    //Remove any tokens in the words 
                    while (ModDeclare.ValidChars.Contains(aWord.Substring(k, 1)) && !LResult.Contains(aWord.Substring(k, 1)))
                    {
                        sTemp += aWord.Substring(k, 1);
                        k++;
                        // The break stops the scan at the end of the word, so a word made only of
                        // valid characters is kept whole.
                        if (k == aWord.Length)
                        {
                            break;
                        }
                    }
                    if (sTemp.Length > 0 && l1.BinarySearch(sTemp) < 0)
                    {
                        l1.Add(sTemp);
                    }
                }
                catch (Exception ex1)
                {
                    string smssg = ex1.Message;
                }
            }
            if ( ModDeclare.LPlainMMWords.Count != l1.Count)
            {
                ModDeclare.LPlainMMWords.Clear();
                ModDeclare.LPlainMMWords.AddRange(l1);
                WriteMMList();   //rewrite - in case new words have been added
            }
        }

        /// <summary>
        /// Loads the primary index into lmMMList and collects every non-empty wordname that is
        /// missing from lsMMIndex. BinarySearch gives a correct answer only while lsMMIndex is
        /// sorted in default string order. The collected words change anything only when the first
        /// command-line argument is exactly "/Debug"; otherwise the method just refreshes lmMMList.
        /// Any exception is written to the log under "CheckMMWords".
        /// </summary>
        public static void CheckMMWords()
        {
            try
            {
                List<string> l1 = new List<string>();
                int n;
                ModDeclare.lmMMList = LoadPrimaryMMInd();
                foreach (MMList aML in ModDeclare.lmMMList)
                {
                    if (aML.alData != null)
                    {
                        for (n = 0; n < aML.alData.Count; n++)
                        {
                            if (aML.alData[n].wordname.Length > 0 && ModDeclare.lsMMIndex.BinarySearch(aML.alData[n].wordname) < 0)
                            {

                                l1.Add(aML.alData[n].wordname);
                            }
                        }
                    }
                }

                if (ModDeclare.args != null && ModDeclare.args.GetLength(0) > 0 && ModDeclare.args[0] == "/Debug")
                {
                    // In debug mode, missing words are appended and the whole index is resorted,
                    // so later binary searches stay valid. The file is then rewritten.
                    if (l1.Count > 0)
                    {
                        l1.Sort();
                        ModDeclare.lsMMIndex.AddRange(l1);
                        ModDeclare.lsMMIndex.Sort();
                        WriteMMWords();
                    }
                    else
                    {
                        //we just want to check the file has no duplicatives  
                        bool bDups = false;
                        // Sorting puts equal strings side by side, so comparing each entry with
                        // the one before finds every duplicate. Copies after the first are blanked
                        // rather than removed, so the indices stay stable during the loop.
                        ModDeclare.lsMMIndex.Sort();
                        for (n = 1; n < ModDeclare.lsMMIndex.Count; n++)
                        {
                            if (ModDeclare.lsMMIndex[n] == ModDeclare.lsMMIndex[n - 1])
                            {
                                bDups = true;
                                ModDeclare.lsMMIndex[n] = "";
                            }
                        }
                        if (bDups)
                        {
                            // A second sort moves the blanks to the front. nPos starts at the last
                            // blank and steps forward to the first non-empty entry, which equals
                            // the number of leading blanks. For example ["a","a","b"] becomes
                            // ["a","","b"], sorts to ["","a","b"], nPos ends at 1, and one entry
                            // is removed. Empty strings already in the index are dropped along
                            // with the blanked duplicates.
                            ModDeclare.lsMMIndex.Sort();
                            int nPos = 0;
                            nPos = ModDeclare.lsMMIndex.LastIndexOf("");
                            while (string.IsNullOrEmpty(ModDeclare.lsMMIndex[nPos]))
                            {
                                nPos++;   //start from the end of the empty strings 
                            }
                            ModDeclare.lsMMIndex.RemoveRange(0, nPos);
                            WriteMMWords();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message , "CheckMMWords");
            }
        }
        /// <summary>
        /// Writes lsMMIndex to MMWords1.dta as length-prefixed strings, then replaces MMWords.dta
        /// with that file. Every exception is caught and ignored, so callers get no sign of
        /// failure.
        /// </summary>
        public static void WriteMMWords()
        {
            try
            {
                using (var fs = new FileStream(ModDeclare.sDocPath + "MMWords1.dta", FileMode.Create))
                {
                    using (var bw = new BinaryWriter(fs, ModDeclare.fEncU))
                    {
                        List<string> l = new List<string>();
                        foreach (string aStr in ModDeclare.lsMMIndex)
                        {
                            // The Contains check on l keeps the first copy of each string and
                            // preserves the order of lsMMIndex.
                            if (!l.Contains(aStr))
                            {
                                bw.Write(aStr);
                                l.Add(aStr);
                            }
                        }
                    }
                }
                //writing has to be done to a temporary file to protect
                //in case of network failures
                try
                {
                    // The target is deleted before the copy, and the temporary file is removed
                    // only after the copy succeeds.
                    if (File.Exists(ModDeclare.sDocPath + "MMWords.dta"))
                    {
                        File.Delete(ModDeclare.sDocPath + "MMWords.dta");
                    }
                    File.Copy(ModDeclare.sDocPath + "MMWords1.dta", ModDeclare.sDocPath + "MMWords.dta", true);
                    File.Delete(ModDeclare.sDocPath + "MMWords1.dta");
                }
                catch (Exception ex1)
                {
                    string smsg = ex1.Message;
                }
            }
            catch (Exception ex)
            {
                string smsg = ex.Message;
            }
        }
        /// <summary>
        /// Writes LPlainMMWords to MMList1.dta in list order without removing duplicates, then
        /// swaps it in as MMList.dta the same way WriteMMWords does. All errors are swallowed.
        /// </summary>
        public static void WriteMMList()
        {
            try
            {
                using (var fs = new FileStream(ModDeclare.sDocPath + "MMList1.dta", FileMode.Create))
                {
                    using (var bw = new BinaryWriter(fs, ModDeclare.fEncU))
                    {
                        foreach (string aStr in ModDeclare.LPlainMMWords)
                        {
                            bw.Write(aStr);
                        }
                    }
                }
                //writing has to be done to a temporary file to protect
                //in case of network failures
                try
                {
                    if (File.Exists(ModDeclare.sDocPath + "MMList.dta"))
                    {
                        File.Delete(ModDeclare.sDocPath + "MMList.dta");
                    }
                    File.Copy(ModDeclare.sDocPath + "MMList1.dta", ModDeclare.sDocPath + "MMList.dta", true);
                    File.Delete(ModDeclare.sDocPath + "MMList1.dta");
                }
                catch (Exception ex1)
                {
                    string smsg = ex1.Message;
                }
            }
            catch (Exception ex)
            {
                string smsg = ex.Message;
            }
        }
        /// <summary>
        /// Joins name and extension with a dot, except when the name is "con" in any letter case,
        /// where a dash is used. ("CON", "txt") gives "CON-txt", while ("Rx1", "txt") gives
        /// "Rx1.txt". CON is a reserved device name on Windows, and this keeps names of the form
        /// CON.ext out.
        /// </summary>
        public static string BuildFilename( string sRx , string sExt )
        {
            if (string.Compare(sRx, "con", true) != 0)
            {
                return sRx + "." + sExt;
            }
            else
            {
                return sRx + "-" + sExt;
            }
        }
        /// <summary>
        /// Appends lowercase and uppercase letters, the umlauts, the digits and the hyphen to
        /// ValidChars without clearing it first, so each call adds another copy of every character.
        /// The list is then sorted with the LetterSort comparer.
        /// </summary>
        public static void LoadValidChars()
        {
            ModDeclare.ValidChars.AddRange("a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z,A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,P,Q,R,S,T,U,V,W,X,Y,Z,ü,Ü,ä,Ä,ö,Ö,1,2,3,4,5,6,7,8,9,0,-".Split(','));
            ModDeclare.ValidChars.Sort(new ClsCompare.LetterSort());
        }
        /// <summary>
        /// Adds each row's Abbreviation to RefSort, and an entry holding the abbreviation and
        /// Remedy_Number to RemedyTable. It then sorts RemedyTable with RLSorter and RefSort in
        /// default order. Both lists are appended to, not cleared. A row whose values fail to
        /// convert shows a message and is left out of RemedyTable, though its abbreviation is
        /// already in RefSort. An empty view changes nothing and skips both sorts.
        /// </summary>
        public static void LoadAllRemedies( DataView dv)
        {
            ModDeclare.RemedyList TempRl = new ModDeclare.RemedyList();
            int n = 0;
            if (dv.Count > 0)
            {
                for (n = 0; n < dv.Count; n++)
                {
                    ModDeclare.RefSort.Add(Convert.ToString(dv[n]["Abbreviation"]));
                    try
                    {
                        TempRl.sRem = Convert.ToString(dv[n]["Abbreviation"]);
                        TempRl.ID = Convert.ToInt32(dv[n]["Remedy_Number"]);
                        ModDeclare.RemedyTable.Add(TempRl);
                    }
                    catch (Exception ex)
                    {
                        ModMain.ShowMessage(ex.Message, "LoadConfiguration 1");
                    }
                }
                ModDeclare.RemedyTable.Sort(new ClsCompare.RLSorter());
                ModDeclare.RefSort.Sort();
            }
        }
        /// <summary>
        /// True when sfilename with either the .bnu or the .bin extension exists; sfilename is
        /// passed without an extension.
        /// </summary>
        public static bool FileExists ( string sfilename)
        {
            if ( File.Exists(sfilename + ".bnu") || File.Exists(sfilename + ".bin"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// .enm is checked before .enc, so when both exist sExt is set to ".enm". When neither
        /// exists, the method returns false and leaves sExt unchanged.
        /// </summary>
        public static bool MMFileExists(string sfilename , ref string sExt)
        {
            if (File.Exists(sfilename + ".enm"))
            {
                sExt = ".enm";
                return true;
            }
            if (File.Exists(sfilename + ".enc")) //Original book format
            {
                sExt = ".enc";
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decides which books are enabled. A feature value counts as set only when it is "true",
        /// "1" or "-1". If the first read is unset, the method calls Activate and IsGenuine and
        /// reads it again; if it is still unset, it shows a message and ends the process with exit
        /// code 1. It then sets bExpired, reads the Books table, and fills gsRepType, starting with
        /// "My Repertory", and gsMMType from enabled rows. Any error not handled inside shows a
        /// message and falls back to LoadDefaultBooks.
        /// </summary>
        internal static void LoadValidBooksLime( )
        {
            //Check first time install license
            try
            {
                string s;
                try
                {
                    s = ModDeclare.ta.GetFeatureValue("..Vision v2");
                    // The comparison is case sensitive, so "True" counts as not set, and a read
                    // that throws also counts as not set.
                    ModDeclare.bFull = (s == "true" || s == "1" || s == "-1");
                }
                catch
                {
                    ModDeclare.bFull = false;
                }

                if (!ModDeclare.bFull)
                {
                    ModDeclare.ta.Activate(Environment.UserName);
                    ModDeclare.ta.IsGenuine(0, 0, true, false);
                    try
                    {
                        s = ModDeclare.ta.GetFeatureValue("..Vision v2");
                        ModDeclare.bFull = (s == "true" || s == "1" || s == "-1");
                    }
                    catch 
                    {
                        ModDeclare.bFull = false;
                    }
                }
                if (!ModDeclare.bFull)
                {
                    string sMsg = "";
                    // A second feature value picks the message: exactly "0" selects one text, and
                    // anything else selects the other.
                    if (ModDeclare.ta.GetFeatureValue("..DRAVIRIO Vision") == "0")
                    {
                        sMsg = ModLocal.GetLocalString("Your product key is not configured for Vision version 2");
                    }
                    else
                    {
                        sMsg = ModLocal.GetLocalString("Your product key is configured for Vision version 1 - you must purchase an upgrade to version 2");
                    }

                    ModMain.ShowMessage(sMsg);
                    // Environment.Exit ends the process here, so nothing below runs when the
                    // feature is not set.
                    Environment.Exit(1);
                }
                try
                {
                    // bExpired is false when the expiry value passes IsDateValid. Otherwise a
                    // later date on the second read also counts as not expired. Only when it is
                    // not later is bExpired set to true and the trial window run modally. Any
                    // exception here, such as a date string that DateTime.Parse rejects under the
                    // current culture, leaves bExpired false.
                    if (ModDeclare.ta.IsDateValid(ModDeclare.ta.GetFeatureValue(".Expiry Date"), TA_DateCheckFlags.TA_HAS_NOT_EXPIRED))
                    {
                        ModDeclare.bExpired = false;
                    }
                    else
                    {
                        //The Lime License object treats expiry dates as greater than current date and fails
                        //We shall read the date ourselves and compare with the current date
                        // if not expired we shall force the ModDeclare.ta to read the date again.
                        DateTime expDate = DateTime.Parse(ModDeclare.ta.GetFeatureValue(".Expiry Date"));
                        ModDeclare.ta.IsGenuine(0, 0, true, false);
                        if (DateTime.Compare(DateTime.Parse(ModDeclare.ta.GetFeatureValue(".Expiry Date")), expDate) > 0)
                        {
                            ModDeclare.bExpired = false;
                        }
                        else
                        {
                            ModDeclare.bExpired = true;
                            TestTrial2Controller frmTest = new TestTrial2Controller();
                            NSApplication.SharedApplication.RunModalForWindow(frmTest.Window);
                            NSApplication.SharedApplication.StopModal();
                            frmTest.Close();
                            frmTest.Dispose();
                        }
                    }
                }
                catch
                {
                    ModDeclare.bExpired = false;
                }
                DataView dv;
                DataTable tb = new DataTable();
                Mono.Data.Sqlite.SqliteCommand oCmd = null;
                Mono.Data.Sqlite.SqliteDataAdapter oDl = null;

                // The connection is opened only if it is not already open, but finally always
                // closes it. A failed query shows its message plus any inner message and leaves tb
                // empty; the column scan below then finds nothing, so only "My Repertory" is
                // listed.
                try
                {
                    if (ModDeclare.SQLiteConnection1.State != System.Data.ConnectionState.Open)
                        ModDeclare.SQLiteConnection1.Open();

                    oCmd = new Mono.Data.Sqlite.SqliteCommand("select * from Books;", ModDeclare.SQLiteConnection1);
                    oDl = new Mono.Data.Sqlite.SqliteDataAdapter(oCmd);
                    oDl.Fill(tb);
                }

                catch (Exception ex)
                {
                    string sErr = ex.Message;
                    if (ex.InnerException != null)
                    {
                        sErr = sErr + Environment.NewLine + ex.InnerException.Message;
                    }
                    ModMain.ShowMessage(sErr, "Filling Dataview");
                }
                finally
                {
                    ModDeclare.SQLiteConnection1.Close();
                    if (oCmd != null)
                    {
                        oCmd.Dispose();
                    }
                    if (oDl != null)
                    {
                        oDl.Dispose();
                    }
                }
                dv = new DataView(tb);
                int n = 0;
                bool b = false;
                // gsMMExtra is not cleared here, so repeated calls can add "BGGP" more than once.
                ModDeclare.gsMMType.Clear(); //MMs for each rep
                ModDeclare.gsRepType.Clear(); //Rubrics for each rep
                ModDeclare.gsRepType.Add("My Repertory");
                //find the first of the Boolean columns
                for (n = 23; n < tb.Columns.Count; n++)
                {
                    // Only columns from index 23 onward are scanned, and of those only the Boolean
                    // ones. Each such column name is also read as a feature name. When that
                    // feature is set, every row whose value in that column is true contributes its
                    // book.
                    if (tb.Columns[n].DataType.FullName == "System.Boolean")
                    {
                        try
                        {
                            s = ModDeclare.ta.GetFeatureValue(tb.Columns[n].ColumnName);
                            b = (s == "true" || s == "1" || s == "-1");
                        }
                        catch
                        {
                            b = false;
                        }
                        if (b)
                        {
                            //this is a workaround, so that books appear as active that are 
                            //parts of other books
                            if (string.Compare(tb.Columns[n].ColumnName, "German BgHausen Pack") == 0)
                            {
                                ModDeclare.gsMMExtra.Add("BGGP");
                            }
                            else if (string.Compare(tb.Columns[n].ColumnName, "Practical Repertory") == 0)
                            {
                                ModDeclare.gsMMExtra.Add("BGGP");
                            }

                            foreach (DataRowView aRow in dv)
                            {
                                    // A DBNull value gives an empty string here and is skipped,
                                    // because Convert.ToBoolean would throw on it.
                                    if (aRow[tb.Columns[n].ColumnName].ToString().Length != 0)
                                {
                                    if (Convert.ToBoolean(aRow[tb.Columns[n].ColumnName]) || aRow[tb.Columns[n].ColumnName].ToString() == "true")
                                    {
                                        // Repertory rows add their Book Name to gsRepType, and
                                        // Materia Medica rows add their MatMedFilePrefix to
                                        // gsMMType, each only once. Other book types are ignored.
                                        switch (aRow["Book Type"].ToString())
                                        {
                                            case "Repertory":
                                                if (!ModDeclare.gsRepType.Contains(aRow["Book Name"].ToString()))
                                                {
                                                    ModDeclare.gsRepType.Add(aRow["Book Name"].ToString());
                                                }
                                                break;
                                            case "Materia Medica":
                                                if (!ModDeclare.gsMMType.Contains(aRow["MatMedFilePrefix"].ToString()))
                                                {
                                                    ModDeclare.gsMMType.Add(aRow["MatMedFilePrefix"].ToString());
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Only gsMMType is sorted; gsRepType keeps its insertion order with "My Repertory"
                // first.
                ModDeclare.gsMMType.Sort();
                //If the user has no rubrics he will not get any valid 
                //Materia Medica books
            }
            catch ( Exception ex)
            {
                // Any error not handled above ends up here, including one from the feature read
                // that chooses the message, and the book lists are replaced with the defaults.
                ModMain.ShowMessage("Error:" + Environment.NewLine + ex.Message + Environment.NewLine + "in hardware access module");
                LoadDefaultBooks();
            }
            
        }
        /// <summary>
        /// Sets bFull to false and replaces gsRepType with a fixed list of book names. It adds to
        /// gsMMType the MatMedFilePrefix of every Books row the filter selects, then sorts gsMMType
        /// and adds "BGGP" to gsMMExtra. gsMMType is not cleared first.
        /// </summary>
        internal static void LoadDefaultBooks()
        {
            ModDeclare.bFull= false;
            ModDeclare.gsRepType.Clear();
            ModDeclare.gsRepType.Add("Combined");
            ModDeclare.gsRepType.Add("Clarke");
            ModDeclare.gsRepType.Add("Boericke");
            ModDeclare.gsRepType.Add("Boenninghausen");
            ModDeclare.gsRepType.Add("Boger GA");
            ModDeclare.gsRepType.Add("Phatak");
            ModDeclare.gsRepType.Add("Sherr Qrep");
            ModDeclare.gsRepType.Add("Complete 2020");
            ModDeclare.gsRepType.Add("Practical");
            ModDeclare.gsRepType.Add("Stöteler Miasma Rep Eng");
            ModDeclare.gsRepType.Add("Lacs");
            ModDeclare.gsRepType.Add("Murphy3");
            ModDeclare.gsRepType.Add("Meditative");

            DataTable tb = new DataTable("Books");
            Mono.Data.Sqlite.SqliteCommand oCmd = null;
            Mono.Data.Sqlite.SqliteDataAdapter oDl = null;

            try
            {
                if (ModDeclare.SQLiteConnection1.State != System.Data.ConnectionState.Open)
                    ModDeclare.SQLiteConnection1.Open();
                oCmd = new Mono.Data.Sqlite.SqliteCommand("select * from Books;", ModDeclare.SQLiteConnection1);
                oDl = new Mono.Data.Sqlite.SqliteDataAdapter(oCmd);
                oDl.Fill(tb);
            }

            catch (Exception ex)
            {
                string sErr = ex.Message;
                if (ex.InnerException != null)
                {
                    sErr = sErr + Environment.NewLine + ex.InnerException.Message;
                }
                ModMain.ShowMessage(sErr, "Filling Dataview");
            }
            finally
            {
                ModDeclare.SQLiteConnection1.Close();
                if (oCmd != null)
                {
                    oCmd.Dispose();
                }
                if (oDl != null)
                {
                    oDl.Dispose();
                }
            }
            DataView dv = new DataView(tb);
            // The filter keeps rows whose MMOpts is "Mmed" or whose bracketed flag columns are
            // nonzero. The brackets are needed because those column names contain spaces.
            dv.RowFilter = "MMOpts = 'Mmed' OR [Murphy Lotus MM]<>0 OR [MM Rhodium Library]<>0";
            foreach (DataRowView adrv in dv)
            {
                ModDeclare.gsMMType.Add(adrv["MatMedFilePrefix"].ToString());
            }
            ModDeclare.gsMMType.Sort();
            ModDeclare.gsMMExtra.Add("BGGP");
        }
        /// <summary>
        /// Each menu handler here calls ToString on e and sender, which throws if either is null.
        /// In these four browse handlers nTabCtlIndex runs from 1 to 4, while SelectAt addresses
        /// the tabs as 0 to 3, so the stored index is one above the tab position.
        /// </summary>
        internal static void OpenBrowseRep(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.nTabCtlIndex = 1;
            ModDeclare.mainWindowController.Window.TabView1.SelectAt(0);
        }
        internal static void OpenBrowseMM(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.nTabCtlIndex = 2;
            ModDeclare.mainWindowController.Window.TabView1.SelectAt(1);
        }
        internal static void OpenBrowseRx(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.nTabCtlIndex = 3;
            ModDeclare.mainWindowController.Window.TabView1.SelectAt(2);
        }
        internal static void OpenBrowseDict(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.nTabCtlIndex = 4;
            ModDeclare.mainWindowController.Window.TabView1.SelectAt(3);
        }
        /// <summary>
        /// nTabCtlIndex is set with the same 1 to 4 numbering as the browse handlers before
        /// OpenSearch is called, so it is in place when the search opens. The tab selection itself
        /// is not changed.
        /// </summary>
        internal static void OpenSearchRep(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.nTabCtlIndex = 1;
            ModDeclare.mainWindowController.Window.OpenSearch();
        }
        internal static void OpenSearchMM(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.nTabCtlIndex = 2;
            ModDeclare.mainWindowController.Window.OpenSearch();

        }
        internal static void OpenSearchRx(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.nTabCtlIndex = 3;
            ModDeclare.mainWindowController.Window.OpenSearch();
        }
        internal static void OpenSearchDict(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.nTabCtlIndex = 4;
            ModDeclare.mainWindowController.Window.OpenSearch();
        }
        internal static void OpenRxComp(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.mainWindowController.Window.OpenRxComp();
        }
        internal static void OpenPV(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.mainWindowController.Window.OpenPatients();
        }
        /// <summary>
        /// Splits the width of the content view's first subview among its first four children, left
        /// to right, each at full height. The tree pane takes GetIntValue for "TreeWidth", with a
        /// quarter of the screen width as the default. The next two take "CBWidth" and "MainWidth",
        /// or computed defaults when those return zero, and the fourth takes what is left. For
        /// example, a 1400 by 800 area on a 1600-wide screen with zeros for the last two gives 400,
        /// 50, 800 and 150.
        /// </summary>
        internal static void ResizeWindow()
        {
            try
            {
                CGSize sz = ModDeclare.mainWindowController.Window.ContentView.Subviews[0].Frame.Size;
                NSScreen nsSc;
                nsSc = ModDeclare.mainWindowController.Window.Screen;
                //Tree
                int nTemp = ModMain.GetIntValue("TreeWidth", (int)nsSc.Frame.Width / 4);
                sz.Width -= nTemp;
                ModDeclare.mainWindowController.Window.ContentView.Subviews[0].Subviews[0].SetFrameSize( new CGSize( nTemp, sz.Height));

                //CB
                nTemp = ModMain.GetIntValue("CBWidth", 0);
                // Zero selects the computed width: a tenth of the height below 500 points, for
                // example 40 at a height of 400, and otherwise 50.
                if ( nTemp == 0)
                {
                    nTemp = (sz.Height < 500) ? (int)(sz.Height / 10 ) : 50;
                }
                sz.Width -= nTemp;
                ModDeclare.mainWindowController.Window.ContentView.Subviews[0].Subviews[1].SetFrameSize(new CGSize(nTemp, sz.Height));
                //Rubric
                nTemp = ModMain.GetIntValue("MainWidth", 0);
                // Only a height of exactly 400 gives seven tenths of it, 280; every other height
                // gives 800.
                if (nTemp == 0)
                {
                    nTemp = (sz.Height == 400) ? (int)(sz.Height * 7 / 10) : 800;
                }
                sz.Width -= nTemp;
                ModDeclare.mainWindowController.Window.ContentView.Subviews[0].Subviews[2].SetFrameSize(new CGSize(nTemp, sz.Height));

                ModDeclare.mainWindowController.Window.ContentView.Subviews[0].Subviews[3].SetFrameSize(sz);
                WriteLog("Resize Window", "Resize");
            }
            catch ( Exception ex)
            {

                string s = ex.Message;
                if (ex.InnerException != null)
                {
                    s = s + " " + ex.InnerException.Message;
                }
                // On failure the log entry carries the exception message, with any inner message
                // appended after a space.
                WriteLog("Resize Window", s);
            }
        }
        /// <summary>
        /// Saves the current case to the temporary save file only when a temp file name is set,
        /// cClipform has entries and bSaveCheck is on. Any exception is ignored.
        /// </summary>
        internal static void SaveTempFile()
        {
            try
            {
                if (ModDeclare.sTempFile.Length > 0 && ModDeclare.cClipform.Count > 0 && ModDeclare.bSaveCheck)
                {
                    // If the root of TempSaveDir does not exist, for example a volume that is no
                    // longer mounted, the folder falls back to Cases under the documents path. The
                    // folder is then created if it is absent.
                    if (!Directory.Exists(Path.GetPathRoot(ModDeclare.TempSaveDir)))
                    {
                        ModDeclare.TempSaveDir = ModDeclare.sDocPath + "Cases" + Path.DirectorySeparatorChar.ToString();
                    }
                    if (!Directory.Exists(ModDeclare.TempSaveDir))
                    {
                        Directory.CreateDirectory(ModDeclare.TempSaveDir);
                    }
                    ModDeclare.mainWindowController.Window.SaveCase(true, ModDeclare.TempSaveDir + ModDeclare.sTempFile, false, true);
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }
        }
        internal static void Delete(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            ModDeclare.mainWindowController.Window.Newcase(false, false);
        }
        internal static void AddEditDelete(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            AddEditDelete(ModDeclare.mainWindowController.Window.lRubric);
        }
        /// <summary>
        /// Counts the highlighted rubrics and stops with a message as soon as a second one is seen,
        /// so at most one rubric reaches the editor. With exactly one, the notes window runs
        /// modally for it and both rubric views are marked for redraw. With none, nothing happens,
        /// and a null array returns at once.
        /// </summary>
        internal static void AddEditDelete(Rubric[] rb)
        {
            if (rb == null)
                return;
            int n = 0;
            int nSel = 0;
            int nLast = 0;
            for (n = 0; n < rb.GetLength(0); n++)
            {
                if (rb[n].bHighlight)
                {
                    nSel++;
                    nLast = n;
                }
                if (nSel > 1)
                {
                    ModMain.ShowMessage(ModLocal.GetLocalString("You have selected more than one rubric.  Please select just one rubric to edit"));
                    return;
                }
            }
            if (nSel == 1)
            {
                var frmNote = new frmRepNotesController();
                frmNote.lSymp = rb[nLast];
                // RunModalForWindow blocks until the modal session ends, so the redraw requests
                // below run after the notes window is finished.
                NSApplication.SharedApplication.RunModalForWindow(frmNote.Window);
                ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
                ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect( ModDeclare.mainWindowController.Window.rhv.Frame);
            }
        }
        /// <summary>
        /// Opens the notes editor for the given rubric without any selection check, then marks the
        /// two rubric views for redraw once the modal session ends.
        /// </summary>
        internal static void AddEditDelete( Rubric rb)
        {
           
                var frmNote = new frmRepNotesController();
                frmNote.lSymp = rb;
                NSApplication.SharedApplication.RunModalForWindow(frmNote.Window);

                ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
                ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
        }

        /// <summary>
        /// Finds the info record for a rubric in aNRDList, writes its fields into a temporary .htm
        /// file, shows the file in a browser window and then deletes it. The lookup first tries a
        /// binary search on the rubric text with ";" turned into ",", which relies on aNRDList
        /// being sorted for the NRDFind comparer. It then tries a linear scan comparing sTextDe
        /// both as stored and with ";" turned into ",".
        /// </summary>
        internal static void ShowInfo(Rubric rb)
        {
            ModDeclare.NewRepData TempNRD;
            TempNRD = new ModDeclare.NewRepData();
            int nClarke = ModDeclare.aNRDList.BinarySearch(rb.sRubric.Replace(";", ","), new ClsCompare.NRDFind());
            if (nClarke < 0)
            {
                ModDeclare.NewRepData ndt;
                ndt = new ModDeclare.NewRepData();
                for (int nk = 0; nk < ModDeclare.aNRDList.Count; nk++)
                {
                    ndt = ((ModDeclare.NewRepData)ModDeclare.aNRDList[nk]);
                    if (string.Compare(ndt.sTextDe, rb.sRubric.Replace(";", ",")) == 0)
                    {
                        //we have to find the real meaning for the ; instead of a , in the rubric text 
                        nClarke = nk;
                        break;
                    }
                    if (string.Compare(ndt.sTextDe.Replace(";", ","), rb.sRubric.Replace(";", ",")) == 0)
                    {
                        //if the rubric originaly has ";" do the same as above operation 
                        nClarke = nk;
                        break;
                    }

                }
            }
            //if a rubric has not been found 
            if (nClarke < 0)
            {
                // As a last resort the low four digits of lOrdRef are used as a list index. For
                // example, 1230045 gives 45. An index outside aNRDList shows nothing.
                nClarke = (int)(rb.lOrdRef % 10000);
            }
            // A negative lOrdRef gives a negative remainder, so this range check rejects it as
            // well.
            if (nClarke < 0 || nClarke >= ModDeclare.aNRDList.Count)
            {
                return;
            }
            // GetTempFileName creates an empty file. It is renamed with an .htm extension and the
            // new path is kept, so the view is given a file ending in .htm.
            string sFile = System.IO.Path.GetTempFileName();
            System.IO.File.Move(sFile, sFile.Replace(System.IO.Path.GetExtension(sFile),".htm"));
            sFile = sFile.Replace(System.IO.Path.GetExtension(sFile),".htm");
            using (FileStream f1 = new FileStream(sFile, FileMode.OpenOrCreate))
            {
                StreamWriter sw = new StreamWriter(f1, ModDeclare.fEncU);
                TempNRD = (ModDeclare.NewRepData)ModDeclare.aNRDList[nClarke];
                // The fields are written in a fixed order inside one font tag: the two texts in
                // bold, then sSy, sUDe and sUUk, sBI in italics, and sP, each in its own
                // paragraph.
                sw.Write("<font face=\"Georgia, Arial, Garamond\">");

                sw.Write("<p><b>" + TempNRD.sTextDe + "</b></p>");
                sw.Write("<p><b>" + TempNRD.sTextUk + "</b></p>");

                sw.Write("<p>" + TempNRD.sSy + "</p>");
                sw.Write("<p>" + TempNRD.sUDe + "</p>");
                sw.Write("<p>" + TempNRD.sUUk + "</p>");
                sw.Write("<p><i>" + TempNRD.sBI + "</i></p>");
                sw.Write("<p>" + TempNRD.sP + "</p>");

                sw.Write("</font>");
                // Closing the writer flushes the text and closes the stream before the view reads
                // the file.
                sw.Close();
            }
            //open the "show info" form 
            frmWebBrowserController f2 = new frmWebBrowserController();
            f2.Window.WebBrowser1.FromRtfdFile(sFile);
            f2.ShowWindow(ModDeclare.mainWindowController.Window);
            // The file is deleted right after the window is shown. If deletion throws, its path is
            // added to aTempList.
            try
            {
                if (File.Exists(sFile))
                {
                    File.Delete(sFile);
                }
            }
            catch
            {
                ModDeclare.aTempList.Add(sFile);
            }
        }
        /// <summary>
        /// True when an entry in anRubrictoClip matches the rubric on both lOrdRef and lOrdRefAdd.
        /// The list is scanned in order and the scan stops at the first match.
        /// </summary>
        internal static bool RubricOnClipboard(Rubric rb)
        {
            foreach ( CBNums cbn in ModDeclare.anRubrictoClip )
            {
                if (rb.lOrdRef == cbn.lOrdRef && rb.lOrdRefAdd == cbn.lOrdRefAdd )
                {
                    return true;
                }
            }
            return false;
        }

    }
}
