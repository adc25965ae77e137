/*
 * Reads and writes the user's own data under sDocPath: authors in Author.dat, remedies in
 * Remedies.dat, and per-chapter user rubrics in USER/UserSym#####.bin. Files use BinaryWriter and
 * BinaryReader with fEncU, so strings are length-prefixed and each reader must mirror its writer
 * field for field. UserRepReader is the entry point for rubrics. When an older UserSDL file for
 * the chapter sits beside the UserSym file, it first calls LoadWindowsUserFiles, which merges both
 * old files, moves them to UserWin and rewrites UserSym in the current layout through
 * UserRepWriter. GetUserRepertory finds one rubric by section and addition.
 */
using AppKit;
using System;
using System.Collections.Generic;
using System.IO;
using static GalroVex.ModDeclare;
using static GalroVex.ModLoadSave;
    using static GalroVex.ModLocal;
using static GalroVex.ModMain;

namespace GalroVex
{
	/// <summary> Module ModUser - User defined data handling and file IO
	/// </summary>
	internal static  class ModUser
	{
		#region User Drug Functions & Types

        /// <summary>
        /// One remedy entry of the old UserSDL file: nOrdRef is the rubric it belongs to and nOldOR
        /// the ordinal matched against rubrics when merging; FromDrug and ToDrug copy only the six
        /// codes.
        /// </summary>
        public struct UserDrug
        {
            public long nOrdRef;
            public long nOldOR;
            public int iCodeRem, iCodeSrc, iAuNum, iAuCt, iLibNum, iLibCt;
            public void FromDrug(Remedy d)
            {
                iCodeRem = d.ICodeRem;
                iCodeSrc = d.ICodeSrc;
                iAuNum = d.IAuNum;
                iAuCt = d.IAuCt;
                iLibNum = d.ILibNum;
                iLibCt = d.ILibCt;
            }

            public Remedy ToDrug()
            {
                return new Remedy(iCodeRem, iCodeSrc, iAuNum, iAuCt, iLibNum, iLibCt);
            }
        }

        public struct UserAuthor
        {
            public string sName;
            public int nAuthNo;
        }

        public struct UserRemedy
        {
            public string sAbb;
            public string sName;
            public string sLongName;
            public int nRemNo;
            public string sData;
        }
        /// <summary>
        /// Replaced wholesale by ReadUserAuthors; left as it was, possibly null, when Author.dat is
        /// missing.
        /// </summary>
        internal static UserAuthor[] aUAuth;
        /// <summary>
        /// Replaced wholesale by ReadUserRemedies; left as it was when Remedies.dat is missing.
        /// </summary>
        internal static UserRemedy[] aURem;

        internal static void ReadUserAuthors()
        {

            if (File.Exists(sDocPath + "Author.dat"))
            {
                aUAuth = null;
                FileStream aFile = new FileStream(sDocPath + "Author.dat", FileMode.Open);
                BinaryReader sr = new BinaryReader(aFile, fEncU);
                List<UserAuthor> tauth = new List<UserAuthor>();
                UserAuthor nu;
                // nu is a struct, so each Add stores a copy and reusing it across records is
                // harmless.
                nu = new UserAuthor();


                // Reads name/number pairs until the end; a trailing partial record throws out of
                // this method.
                while (sr.BaseStream.Position < sr.BaseStream.Length)
                {
                    nu.sName = sr.ReadString();
                    nu.nAuthNo = sr.ReadInt32();
                    tauth.Add(nu);
                }

                sr.Close();
                aFile.Close();

                int i = 0;
                aUAuth = new UserAuthor[tauth.Count];
                for (i = 0; i < tauth.Count; i++)
                {
                    aUAuth[i] = tauth[i];
                }
            }
        }

        internal static void WriteUserAuthors()
        {
            FileStream aFile = new FileStream(sDocPath + "Author.dat", FileMode.Create);
            BinaryWriter swr = new BinaryWriter(aFile, fEncU);

            // aUAuth must not be null. Entries with a null name are left out, so the file holds
            // only named authors.
            for (int i = 0; i <= aUAuth.GetUpperBound(0); i++)
            {
                if (aUAuth[i].sName != null)
                {
                    swr.Write(aUAuth[i].sName);
                    swr.Write(aUAuth[i].nAuthNo);
                }
            }
            swr.Close();
            aFile.Close();
        }

        internal static void ReadUserRemedies()
        {

            if (File.Exists(sDocPath + "Remedies.dat"))
            {
                aURem = null;
                FileStream aFile = new FileStream(sDocPath + "Remedies.dat", FileMode.Open);
                BinaryReader sr = new BinaryReader(aFile, fEncU);
                List<UserRemedy> trem = new List<UserRemedy>();

                UserRemedy nu;
                nu = new UserRemedy();

                // Current layout: five fields per record, ending with sData.
                try
                {
                while (sr.BaseStream.Position < sr.BaseStream.Length)
                {
                    nu.sAbb = sr.ReadString();
                    nu.sName = sr.ReadString();
                    nu.sLongName = sr.ReadString();
                    nu.nRemNo = sr.ReadInt32();
                    nu.sData = sr.ReadString();
                    trem.Add(nu);
                }
            }
            catch { trem = new List<UserRemedy>();
                    // Any read error discards what was read and restarts from byte 0 with the
                    // older four-field layout that lacks sData.
                    sr.BaseStream.Position = 0;
                    while (sr.BaseStream.Position < sr.BaseStream.Length)
                    {
                        nu.sAbb = sr.ReadString();
                        nu.sName = sr.ReadString();
                        nu.sLongName = sr.ReadString();
                        nu.nRemNo = sr.ReadInt32();
                        trem.Add(nu);
                    }
                }
            
            sr.Close();
                aFile.Close();

                int j = 0;
                aURem = new UserRemedy[trem.Count];
                for (j = 0; j < trem.Count; j++)
                    aURem[j] = trem[j];
            }
        }

        internal static void WriteUserRemedies()
        {
            FileStream aFile = new FileStream(sDocPath + "Remedies.dat", FileMode.Create);
            BinaryWriter swr = new BinaryWriter(aFile, fEncU);

            for (int i = 0; i <= aURem.GetUpperBound(0); i++)
            {
                // Entries with a null or empty abbreviation are skipped.
                if (aURem[i].sAbb != null && aURem[i].sAbb.Length > 0)
                {
                    swr.Write(aURem[i].sAbb);
                    swr.Write(aURem[i].sName);
                    swr.Write(aURem[i].sLongName);
                    swr.Write(aURem[i].nRemNo);

                    // A null sData is written as an empty string, so every record keeps the
                    // five-field layout that ReadUserRemedies tries first.
                    if (aURem[i].sData != null)
                        swr.Write(aURem[i].sData);
                    else
                        swr.Write("");
                }
            }
            swr.Close();
            aFile.Close();
        }


        #endregion // User Drug Functions & Types

        #region User Value Functions

        public static int WriteAuth(int aAu, BinaryWriter bw)
        {

            try
            {
                bw.Write(Convert.ToInt32(aAu));
            }
            catch
            {
                ShowMessage("WRITE EXCEPTION: " + "\r" + "The information you want to write cannot be written in the format requested.");
            }
            // Returns the stream position in 4-byte units, e.g. 1 after writing the first value
            // into an empty stream; it is returned even when the write failed.
            return (int)(bw.BaseStream.Position / 4);
        }

        private static readonly char[] sP = new char[16];

        #endregion // User Value Functions

        #region User File IO

        internal static void UserRepWriter(int nBk, ref Rubric[] LRC)
        {

            // FileMode.Create empties any existing chapter file, so the whole array is written
            // anew.
            FileStream aFile = new FileStream(sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + nBk.ToString("00000") + ".bin", FileMode.Create);
            BinaryWriter swr = new BinaryWriter(aFile, fEncU);

            int i = 0;
            int j = 0;
            swr.BaseStream.Seek(0, SeekOrigin.End);
            try
            {
                long lOrdRef = -1;
                int lOrdRefAdd = -1;

                // The sort runs on the caller's array, so its new order and any changed lOrdRefAdd
                // values remain after the call.
                Array.Sort(LRC, new OrdRefSorter());
                //sort to update the nOrdRefAdds before writing out
                for (i = 0; i < LRC.GetLength(0); i++)
                {
                    // Within a run of equal lOrdRef values, an lOrdRefAdd equal to the previous
                    // one is raised by one; e.g. additions 1, 1, 2 become 1, 2, 3. Only duplicates
                    // that the sort places next to each other are caught.
                    if (lOrdRef != LRC[i].lOrdRef)
                    {
                        lOrdRef = LRC[i].lOrdRef;
                        lOrdRefAdd = LRC[i].lOrdRefAdd;
                    }
                    else if (LRC[i].lOrdRefAdd == lOrdRefAdd)
                    {
                        LRC[i].lOrdRefAdd = lOrdRefAdd + 1;
                        lOrdRefAdd = LRC[i].lOrdRefAdd;
                    }
                    else
                    {
                        lOrdRefAdd = LRC[i].lOrdRefAdd;
                    }

                }

                // Records are then written in SymptomSorter order.
                Array.Sort(LRC, new SymptomSorter());
                for (i = 0; i < LRC.GetLength(0); i++)
                {
                    // Layout per record, read back by UserRepReader in the same order: Int64
                    // lOrdRef, string, five ints, eleven themes (0 to 10), four ints, lOrdRefAdd,
                    // remedy count, then six ints per remedy.
                    swr.Write(LRC[i].lOrdRef);
                    swr.Write(Convert.ToString(LRC[i].sRubric));
                    // Convert.ToInt32 throws for values outside Int32 range; the catch below then
                    // shows a message, and the file keeps only what was written before.
                    swr.Write(Convert.ToInt32(LRC[i].iBkPt));
                    swr.Write(Convert.ToInt32(LRC[i].iBkSrc));
                    swr.Write(Convert.ToInt32(LRC[i].lRemAdd));
                    swr.Write(Convert.ToInt32(LRC[i].iNumRem));
                    swr.Write(Convert.ToInt32(LRC[i].lCrossRef));
                    for (j = 0; j <= 10; j++)
                    { swr.Write(Convert.ToInt32(LRC[i].lthemes[j])); }
                    swr.Write(Convert.ToInt32(LRC[i].lAudRef));
                    swr.Write(Convert.ToInt32(LRC[i].lBmpRef));
                    swr.Write(Convert.ToInt32(LRC[i].lVidRef));
                    swr.Write(Convert.ToInt32(LRC[i].isrch));
                    swr.Write(LRC[i].lOrdRefAdd);
                    swr.Write(LRC[i].oRem.Count); // this is actually a count not an index
                    for (int k = 0; k < LRC[i].oRem.Count; k++)
                    {
                        swr.Write(Convert.ToInt32(LRC[i].oRem[k].ICodeRem));
                        swr.Write(Convert.ToInt32(LRC[i].oRem[k].ICodeSrc));
                        swr.Write(Convert.ToInt32(LRC[i].oRem[k].IAuNum));
                        swr.Write(Convert.ToInt32(LRC[i].oRem[k].IAuCt));
                        swr.Write(Convert.ToInt32(LRC[i].oRem[k].ILibNum));
                        swr.Write(Convert.ToInt32(LRC[i].oRem[k].ILibCt));
                    }

                }
            }
            catch
            {
                ShowMessage("Write Exception in User Repertory Writer: " + "\r" + "The information you want to write cannot be written in the format requested.");
            }

            swr.Close();
            aFile.Close();
        }



        internal static void UserRepReader(int nChCode, ref List<Rubric> LoadSymptom)
        {
            // Without the current chapter file nothing is read, even if an old UserSDL file
            // exists.
            if (!File.Exists(sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + nChCode.ToString("00000") + ".bin"))
            {
                return;
            }
            //check to see if we need to convert old UserSDL to new format
            if (File.Exists(sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSDL" + nChCode.ToString("00000") + ".bin"))
            {
                // Converts the old pair and rewrites UserSym before it is opened below.
                LoadWindowsUserFiles(nChCode);
            }

            FileStream aFile = new FileStream(sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + nChCode.ToString("00000") + ".bin", FileMode.OpenOrCreate);


            BinaryReader sr = new BinaryReader(aFile, fEncU);

            int i = 0;
            string sRub = null;

            try
            {
                sr.BaseStream.Seek(0, SeekOrigin.Begin);
                while (sr.BaseStream.Position < sr.BaseStream.Length)
                {
                    Rubric nRubric = new Rubric();
                    nRubric.Initialize();
                    nRubric.lOrdRef = sr.ReadInt64();
                    sRub = sr.ReadString();
                    // Text is cut at the first NUL character if there is one, otherwise only
                    // trimmed.
                    i = sRub.IndexOf('\0');
                    sRub = i >= 0 ? sRub.Substring(0, i) : sRub.Trim();
                    nRubric.sRubric = sRub;
                    nRubric.sNode = ModMain.BreakRubric(sRub, 0, nChCode);

                    nRubric.iBkPt = sr.ReadInt32();
                    nRubric.iBkSrc = sr.ReadInt32();
                    nRubric.lRemAdd = sr.ReadInt32();
                    nRubric.iNumRem = sr.ReadInt32();
                    nRubric.lCrossRef = sr.ReadInt32();
                    for (i = 0; i <= 10; i++)
                    { nRubric.lthemes[i] = sr.ReadInt32(); }
                    nRubric.lAudRef = sr.ReadInt32();
                    nRubric.lBmpRef = sr.ReadInt32();
                    nRubric.lVidRef = sr.ReadInt32();
                    nRubric.isrch = sr.ReadInt32();
                    nRubric.lOrdRefAdd = sr.ReadInt32();
                    int nRemCode, nSrcCode, nA, nAc, nLN, nLc, nNum;
                    nNum = sr.ReadInt32();
                    for (int p = 0; p < nNum; p++)
                    {
                        nRemCode = sr.ReadInt32();
                        nSrcCode = sr.ReadInt32();
                        nA = sr.ReadInt32();
                        nAc = sr.ReadInt32();
                        nLN = sr.ReadInt32();
                        nLc = sr.ReadInt32();
                        nRubric.oRem.Add(new Remedy(nRemCode, nSrcCode, nA, nAc, nLN, nLc));
                    }
                    // lCrossRef ends up holding the remedy count, replacing the value read from
                    // the file above.
                    nRubric.lCrossRef = nNum;
                    // Rubrics are appended; the list is not cleared first.
                    LoadSymptom.Add(nRubric);
                }




            }
            catch (Exception ex)
            {
                // On a read error a message names the file; rubrics read before the error stay in
                // the list.
                ShowMessage(ex.Message + "\r" + aFile.Name, "Repertory Reader");
            }
            finally
            {
                sr.Close();
                aFile.Close();
            }
        }

        internal static void LoadWindowsUserFiles(int nChCode)
        {

            List<Rubric> LoadSymptom = new List<Rubric>();
            FileStream aFile = new FileStream(sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + nChCode.ToString("00000") + ".bin", FileMode.OpenOrCreate);

            BinaryReader sr = new BinaryReader(aFile, fEncU);

            int i = 0;
            string sRub = null;

            try
            {
                sr.BaseStream.Seek(0, SeekOrigin.Begin);
                while (sr.BaseStream.Position < sr.BaseStream.Length)
                {
                    Rubric nRubric = new Rubric();
                    nRubric.Initialize();
                    // The old layout stores lOrdRef as an unsigned 32-bit value, widened here to
                    // Int64.
                    nRubric.lOrdRef = Convert.ToInt64(sr.ReadUInt32());
                    sRub = sr.ReadString();
                    i = sRub.IndexOf('\0');
                    sRub = i >= 0 ? sRub.Substring(0, i) : sRub.Trim();
                    nRubric.sRubric = sRub;
                    nRubric.iBkPt = sr.ReadInt32();
                    nRubric.iBkSrc = sr.ReadInt32();
                    nRubric.lRemAdd = sr.ReadInt32();
                    nRubric.iNumRem = sr.ReadInt32();
                    nRubric.lCrossRef = sr.ReadInt32();
                    for (i = 0; i <= 10; i++)
                    { nRubric.lthemes[i] = sr.ReadInt32(); }
                    // Old records end after the eleven themes; rubrics with empty text are
                    // dropped.
                    if (sRub.Length > 0) { LoadSymptom.Add(nRubric); }
                }
            }
            catch (Exception ex)
            {
                // Read errors are swallowed; rubrics read so far are still converted.
                string s = ex.Message;
            }
            finally
            {
                sr.Close();
                aFile.Close();
            }
            //now read the user drugs file
            List<ModUser.UserDrug> recRem = new List<ModUser.UserDrug>();
            UserRemReader(nChCode, ref recRem);
            foreach (Rubric r in LoadSymptom)
            {
                foreach (ModUser.UserDrug ur in recRem)
                {
                    // Nested scan: each drug is attached to every rubric whose lOrdRef equals its
                    // nOldOR.
                    if (r.lOrdRef == ur.nOldOR)
                    {
                        r.oRem.Add(ur.ToDrug());
                        // UserRemReader always sets nOldOR equal to nOrdRef, so every rubric that
                        // receives a drug gets lOrdRefAdd 1.
                        if (ur.nOrdRef == ur.nOldOR) //this was not part of older User rems, the author was always 1
                            r.lOrdRefAdd = 1;
                    }
                }
            }

            try
            {
                if (!Directory.Exists(sDocPath + "UserWin" + Path.DirectorySeparatorChar)) 
                {
                    Directory.CreateDirectory(sDocPath + "UserWin" + Path.DirectorySeparatorChar);
                }
                string s = sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + nChCode.ToString("00000") + ".bin";
                // Any copy already in UserWin is deleted first, because File.Move fails when the
                // target exists.
                if (File.Exists(sDocPath + "UserWin" + Path.DirectorySeparatorChar + Path.GetFileName(s))) {File.Delete(sDocPath + "UserWin" + Path.DirectorySeparatorChar + Path.GetFileName(s));}
                File.Move(s, sDocPath + "UserWin" + Path.DirectorySeparatorChar + Path.GetFileName(s));
                s = sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSDL" + nChCode.ToString("00000") + ".bin";
                if (File.Exists(sDocPath + "UserWin" + Path.DirectorySeparatorChar + Path.GetFileName(s))) {File.Delete(sDocPath + "UserWin" + Path.DirectorySeparatorChar + Path.GetFileName(s));}
                File.Move(s, sDocPath + "UserWin" + Path.DirectorySeparatorChar + Path.GetFileName(s));
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                // The old files stay and are converted on a later read; a new file beside the old
                // drug file would be read as the old format again.
                return;
            }
            // Written only after both moves succeed; UserRepWriter recreates UserSym in the
            // current layout at the path just vacated.
            Rubric[] loadedSymptoms = LoadSymptom.ToArray();
            UserRepWriter(nChCode, ref loadedSymptoms);


        }

        internal static Rubric GetUserRepertory(SearchValue sv)
        {
            List<Rubric> mySymps = new List<Rubric>();
            // Re-reads the whole chapter file on each call.
            UserRepReader(sv.NChapter, ref mySymps);
            foreach (Rubric r in mySymps)
            {
                // The section is the last four digits of lOrdRef: 3001234 % 10000 gives 1234. The
                // first rubric matching both section and addition is returned; otherwise the
                // result is null.
                if ((r.lOrdRef % 10000) == (sv.NSection) && r.lOrdRefAdd == sv.NAddition)
                {
                    return r;
                }
            }
            return null;
        }


        private static void UserRemReader(int nChCode, ref List<UserDrug> recRem)
        {
            // Opened before the try, so a missing file throws to the caller instead of being
            // swallowed.
            FileStream aFile = new FileStream(sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSDL" + nChCode.ToString("00000") + ".bin", FileMode.Open);
            BinaryReader sr = new BinaryReader(aFile, fEncU);
            long k;
            try
            {
                sr.BaseStream.Seek(0, SeekOrigin.Begin);
                recRem.Clear();
                k = sr.BaseStream.Length;
                // bVersion2 picks the record size: 32 bytes (Int64 plus six Int32) or 16 bytes
                // (Int64 plus two Int32), so a 64-byte file yields 2 or 4 drugs.
                if (bVersion2)
                {
                    while (sr.BaseStream.Position < k)
                    {
                        UserDrug u = new UserDrug() { nOrdRef = sr.ReadInt64(), iCodeRem = sr.ReadInt32(), iCodeSrc = sr.ReadInt32(), iAuNum = sr.ReadInt32(), iAuCt = sr.ReadInt32(), iLibNum = sr.ReadInt32(), iLibCt = sr.ReadInt32() };
                            u.nOldOR = u.nOrdRef;
                        recRem.Add(u);
                    }
                }
                else
                {
                    while (sr.BaseStream.Position < k)
                    {
                        // Older records carry only the remedy and source codes; the author and
                        // library fields stay 0.
                        UserDrug u = new UserDrug() { nOrdRef = sr.ReadInt64(), iCodeRem = sr.ReadInt32(), iCodeSrc = sr.ReadInt32() };
                        u.nOldOR = u.nOrdRef;
                        recRem.Add(u);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors end reading silently, keeping the drugs read so far.
                string s = ex.Message;
            }
            finally
            {
                sr.Close();
                aFile.Close();
            }
            
        }

        private static readonly FileStream[] fswd = new FileStream[26];
        private static readonly BinaryWriter[] bwwd = new BinaryWriter[26];
        private static readonly string sAppPath = Path.GetTempPath();

        #endregion // User File IO
    }
}
