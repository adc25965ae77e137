/*
 * Reads and writes application settings and fills the shared lookup lists the program works from.
 * The settings getters search the in-memory ModDeclare.tIniData list of lowercase key/value pairs
 * and fall back to the caller's default. The setters save the value into the XML ini file first
 * and then replace the cached pair. LoadPrimaryRepInd parses binary word indexes from the Index
 * and Index32 folders into alRepList and the sorted aAthIndex, then flags the search as loaded.
 * The other loaders fill aCross, asAuthEx, the noise words and the book order lists from .dta
 * files, resource files and the SQLite Books tables; ReadRepOrder always, and ReadMMOrder after a
 * merge, writes the merged order back. The loaders that query the database share ModDeclare's
 * single command and adapter fields and dispose them when done.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using CoreGraphics;
using AppKit;
using Mono.Data.Sqlite;

namespace GalroVex
{
    internal partial class ModMain
    {
		#region Settings
		/// <summary>
		/// Looks up the lowercased key in the shared tIniData cache and parses the first match as a
		/// float; a missing key returns sDefault without any parsing.
		/// </summary>
		internal static float GetFloatValue(
			string sKeyName,
			float sDefault
			)
        {
            // The setters below store keys lowercased, so lowercasing the lookup key lets callers
            // pass any casing even though the comparison itself is case-sensitive.
            string sKeyLower = sKeyName.ToLower();
			string sReturn = null;
			foreach (Tuple<string, string> ini in ModDeclare.tIniData)
			{
				// string.Compare with no flag is case-sensitive, so a match depends on the cached
				// key already being lowercase; the first match ends the scan.
				if (string.Compare(sKeyLower, ini.Item1) == 0)
				{
					sReturn = ini.Item2;
					break;
				}
			}
			if (sReturn == null)
			{
				return sDefault;
			}
			else
			{
				try
				{
					// Values written with a "." decimal separator are misread under locales that
					// use ",", so the "." is first replaced with the separator from the current
					// culture's rendering of 0.5 (for example "0,5" gives ","). The catch retries
					// the same way. A second failure propagates to the caller.
					return Convert.ToSingle(
						sReturn.Replace(".", 0.5.ToString().Substring(1, 1))
						);
				}
				catch
				{
                    string sSeperator = null;
                    sSeperator = 0.5.ToString().Substring(1, 1);
					return Convert.ToSingle(
						sReturn.Replace(".", sSeperator)
						);
				}
			}
        }

        /// <summary>
        /// Uses the same lookup as GetFloatValue. A stored value that Convert.ToInt32 rejects, such
        /// as "12.5" or "abc", yields nDefault, so a present but unparsable entry behaves like a
        /// missing one.
        /// </summary>
        internal static int GetIntValue(
            string sKeyName,
            int nDefault
            )
        {
            string sKeyLower = sKeyName.ToLower();
            string sReturn = null;
            foreach (Tuple<string, string> ini in ModDeclare.tIniData)
            {
                if (string.Compare(sKeyLower, ini.Item1) == 0)
                {
                    sReturn = ini.Item2;
                    break;
                }
            }
            if (sReturn == null)
            {
                return nDefault;
            }
            else
            {
                try
                {
                    return Convert.ToInt32(sReturn);
                }
                catch
                {
                    return nDefault;
                }
            }
        }

        /// <summary>
        /// The default is a string and goes through the same test as a stored value. "True", "TRUE"
        /// and "true" give true, and anything else, including "1" or "yes", gives false.
        /// </summary>
        internal static bool GetBoolValue(
            string sKeyName,
            string sDefault
            )
        {
            string sKeyLower = sKeyName.ToLower();
            string sReturn = null;
            foreach (Tuple<string, string> ini in ModDeclare.tIniData)
            {
                if (string.Compare(sKeyLower, ini.Item1) == 0)
                {
                    sReturn = ini.Item2;
                    break;
                }
            }
            if (sReturn == null)
            {
                sReturn = sDefault;
            }
            return sReturn.ToLower() == "true";
        }

        /// <summary>
        /// The value is split on commas after its braces are removed. Each part is recognised by
        /// the name it contains, and the number after a fixed-length prefix is parsed. For example,
        /// "{X=10,Y=20,Width=300,Height=200}" gives a rect at 10,20 sized 300 by 200. A part
        /// missing from the string leaves that field 0.
        /// </summary>
        internal static CGRect GetRectValue(
            string sKeyName,
            string sDefault
            )
        {
            string sKeyLower = sKeyName.ToLower();
            string sReturn = null;
            foreach (Tuple<string, string> ini in ModDeclare.tIniData)
            {
                if (string.Compare(sKeyLower, ini.Item1) == 0)
                {
                    sReturn = ini.Item2;
                    break;
                }
            }
            if (sReturn == null) { sReturn = sDefault; }
            int nLeft = 0, nTop = 0, nHeight = 0, nWidth = 0;
            foreach (string sPart in sReturn.Replace("{", "").Replace("}", "").Split(','))
            {
                if (sPart.Contains("X="))
                {
                    nLeft = Convert.ToInt32(sPart.Substring(2));
                }
                else if (sPart.Contains("Y="))
                {
                    nTop = Convert.ToInt32(sPart.Substring(2));
                }
                else if (sPart.Contains("Width="))
                {
                    nWidth = Convert.ToInt32(sPart.Substring(6));
                }
                else if (sPart.Contains("Height="))
                {
                    nHeight = Convert.ToInt32(sPart.Substring(7));
                }
            }
            return new CGRect(nLeft, nTop, nWidth, nHeight);
        }

        /// <summary>
        /// Writes through: the ini file is loaded, the key is set under sAppName, and the file is
        /// saved before the cache changes. If loading or saving throws, tIniData keeps its old
        /// value.
        /// </summary>
        internal static void SetStringValue(
            string sAppName,
            string sKeyName,
            string sValue,
            string sInifile
            )
        {
            IniFileReader ifr = new IniFileReader(sInifile);
            ifr.SetIniValue(
                sAppName,
                sKeyName,
                sValue
                );
            ifr.XmlDoc.Save(sInifile);

			// At most one cached entry with this key is removed, then the new one is appended with
			// a lowercased key. An updated key therefore moves to the end of the list, and a key
			// that was not cached yet is simply added.
			for (int i = 0; i < ModDeclare.tIniData.Count; i++)
			{
				if (string.Compare(
						sKeyName.ToLower(),
						ModDeclare.tIniData[i].Item1.ToLower()
						) == 0)
				{
					ModDeclare.tIniData.RemoveAt(i);
					break;
				}
			}
			ModDeclare.tIniData.Add(new Tuple<string, string>(sKeyName.ToLower(), sValue));
		}

        /// <summary>
        /// The float is written with the current culture's ToString, so 1.5 becomes "1,5" under a
        /// comma locale. GetFloatValue replaces "." with that same separator, so a value reads back
        /// correctly as long as the locale does not change.
        /// </summary>
        internal static void SetFloatValue(
            string sAppName,
            string sKeyName,
            float nValue,
            string sInifile
            )
        {
            IniFileReader ifr = new IniFileReader(sInifile);
            ifr.SetIniValue(
                sAppName,
                sKeyName,
                nValue.ToString()
                );
            ifr.XmlDoc.Save(sInifile);

			for (int i = 0; i < ModDeclare.tIniData.Count; i++)
			{
				if (string.Compare(
						sKeyName.ToLower(),
						ModDeclare.tIniData[i].Item1.ToLower()
						) == 0)
				{
					ModDeclare.tIniData.RemoveAt(i);
					break;
				}
			}
			ModDeclare.tIniData.Add(new Tuple<string, string>(sKeyName.ToLower(), nValue.ToString()));
		}

        /// <summary>
        /// nDefault is the value being stored, not a fallback; it is written as its decimal string
        /// in both the file and the cache.
        /// </summary>
        internal static void SetIntValue(
            string sAppName,
            string sKeyName,
            int nDefault,
            string sInifile
            )
        {
            IniFileReader ifr = new IniFileReader(sInifile);
            ifr.SetIniValue(
                sAppName,
                sKeyName,
                nDefault.ToString()
                );
            ifr.XmlDoc.Save(sInifile);

            for (int i = 0; i < ModDeclare.tIniData.Count; i++)
            {
                if (string.Compare(
                        sKeyName.ToLower(),
                        ModDeclare.tIniData[i].Item1.ToLower()
                        ) == 0)
                {
                    ModDeclare.tIniData.RemoveAt(i);
                    break;
                }
            }
            ModDeclare.tIniData.Add(new Tuple<string, string>(sKeyName.ToLower(), nDefault.ToString()));
        }

        /// <summary>
        /// The file gets the lowercased value while the cache keeps sValue as passed. GetBoolValue
        /// lowercases before comparing, so both copies read the same.
        /// </summary>
        internal static void SetBoolValue(
            string sAppName,
            string sKeyName,
            string sValue,
            string sInifile
            )
        {
            IniFileReader ifr = new IniFileReader(sInifile);
            ifr.SetIniValue(
                sAppName,
                sKeyName,
                sValue.ToLower()
                );
            ifr.XmlDoc.Save(sInifile);

            for (int i = 0; i < ModDeclare.tIniData.Count; i++)
            {
                if (string.Compare(
                        sKeyName.ToLower(),
                        ModDeclare.tIniData[i].Item1.ToLower()
                        ) == 0)
                {
                    ModDeclare.tIniData.RemoveAt(i);
                    break;
                }
            }
            ModDeclare.tIniData.Add(new Tuple<string, string>(sKeyName.ToLower(), sValue));
        }

        /// <summary>
        /// Stores rDefault.ToString() in both the file and the cache. GetRectValue recovers only
        /// the parts of that text that contain "X=", "Y=", "Width=" and "Height=".
        /// </summary>
        internal static void SetRectValue(
            string sAppName,
            string sKeyName,
            CGRect rDefault,
            string sInifile
            )
        {
            IniFileReader ifr = new IniFileReader(sInifile);
            ifr.SetIniValue(
                sAppName,
                sKeyName,
                rDefault.ToString()
                );
            ifr.XmlDoc.Save(sInifile);

            for (int i = 0; i < ModDeclare.tIniData.Count; i++)
            {
                if (string.Compare(
                        sKeyName.ToLower(),
                        ModDeclare.tIniData[i].Item1.ToLower()
                        ) == 0)
                {
                    ModDeclare.tIniData.RemoveAt(i);
                    break;
                }
            }
            ModDeclare.tIniData.Add(new Tuple<string, string>(sKeyName.ToLower(), rDefault.ToString()));
		}
		#endregion

		#region Index Loading
		/// <summary>
		/// Reads every *.1 index file in Index, then in Index32, that passes the repertory filter,
		/// and turns its fixed-size records into a sorted RepIndex list added to alRepList. Each
		/// word is also merged into the sorted aAthIndex search list. When both folders are done,
		/// it sets bSearchLoaded and enables the OK button of the first open FrmSearch window. An
		/// exception outside the per-file read loop is logged and ends the whole load, leaving
		/// bSearchLoaded unchanged.
		/// </summary>
		public static void LoadPrimaryRepInd()
        {
			try
			{
				int i = 0;
				int nWordOffset = 0;

				FileStream fileStream = null;
				BinaryReader br = null;

				RepList rlRemedy;

				string[] saInd = Directory.GetFiles(
					ModDeclare.sLibPath + "Index" + Path.DirectorySeparatorChar.ToString(),
					"*.1"
					);
				List<RepIndex> alData = null;

				// Maps index file names (keys) to repertory names (values); a file name may match
				// either side. Values are not unique: Clarke appears under both ClarkeRep and
				// Classic8, and IndexOfValue returns the first in sorted key order, which is
				// ClarkeRep because "Clar" sorts before "Clas". SortedList.Add throws on a
				// repeated key, so every new entry needs a key not already listed.
				SortedList slRepType = new SortedList();
                slRepType.Add("Classic1", "CombRepEng");
                slRepType.Add("Classic2", "Boericke");
                slRepType.Add("Classic3", "PhatakRep");
                slRepType.Add("Classic9", "Boenninghausen");
                slRepType.Add("Classic0", "BgHausen");
                slRepType.Add("Classic4", "BoenRepEng");
                slRepType.Add("ClarkeRep", "Clarke");
                slRepType.Add("Classic5", "BogerGARepEng");
                slRepType.Add("CombDeut", "Combined dt.");
                slRepType.Add("Classic6", "Complete");
                slRepType.Add("Classic10", "CR45");
                slRepType.Add("Classic7", "Complete dt. 2007");
                slRepType.Add("CR2010DE", "Complete dt. 2010");
                slRepType.Add("2", "Complete Classic dt. 2011");
                slRepType.Add("CR2012", "Complete 2012");
                slRepType.Add("CR2012DE", "Complete dt. 2012");
                slRepType.Add("CR2014", "Complete 2014");
                slRepType.Add("CR2014C", "Complete Classic 2014");
                slRepType.Add("CR2014D", "Complete dt. 2014");
                slRepType.Add("CR2016", "Complete 2016");
                slRepType.Add("CR2016D", "Complete dt. 2016");
                slRepType.Add("Complete2018", "Complete 2018");
                slRepType.Add("Complete2018DE", "Complete dt. 2018");
                slRepType.Add("Complete2020", "Complete 2020");
                slRepType.Add("Complete2021", "Complete 2021");
                slRepType.Add("Complete 2023", "Complete 2023");
                slRepType.Add("Complete dt. 2023", "Complete dt. 2023");
                slRepType.Add("Complete2020DE", "Complete dt. 2020");
                slRepType.Add("BgHausenDE", "Bönninghausen Th.");
                slRepType.Add("BogerDT", "Boger GA dt.");
                slRepType.Add("Miasmatisches", "Stöteler Miasma Rep");
                slRepType.Add("PennKin", "Kinder Repertorium");
                slRepType.Add("PennPsy", "Psychiatrie Rep.");
                slRepType.Add("Classic8", "Clarke");
                slRepType.Add("4", "Sehgal Rep");
                slRepType.Add("LacsRep", "Lacs");
                slRepType.Add("MedRep", "Meditative");
                slRepType.Add("Mur3", "Murphy3");
                slRepType.Add("SherrQRepv4", "Sherr Qrep");
                slRepType.Add("miasmrepeng", "Stöteler Miasma Rep Eng");
                slRepType.Add("Practical", "Practical");
                slRepType.Add("Royal", "Royal");
                slRepType.Add("Sehgal Rep", "Neues");
                slRepType.Add("Knerr", "Knerr");
                slRepType.Add("Covid Rep", "Covid Rep");
                slRepType.Add("AIDS Rep", "AIDS Rep");

                long nLength;

				for (i = 0; i <= saInd.GetUpperBound(0); i++)
				{
					// nIdx finds the name among the values, and skey becomes the matching key;
					// nKey finds the name among the keys. A name found on neither side leaves skey
					// empty.
					string s = Path.GetFileNameWithoutExtension(saInd[i]);
					int nIdx = slRepType.IndexOfValue(s);
					int nKey = slRepType.IndexOfKey(s);
					string skey;
					if (nIdx > -1) { skey = (string)slRepType.GetKey(nIdx); }
					else { skey = ""; }
					// A file is loaded if its key or path contains "Classic", or if gsRepType
					// holds its file name (only for names in the table), its mapped name or its
					// key. The last two are compared without regard to case.
					if (
						skey.Contains("Classic") ||
						saInd[i].Contains("Classic") ||
						(
							(ModDeclare.gsRepType.Contains(s) && (nIdx > -1 || nKey > -1)) ||
							GRTContains((string)slRepType[Path.GetFileNameWithoutExtension(saInd[i])]) ||
							GRTContains(skey)
						)
						)
					{
						alData = new List<RepIndex>();
						// The file is read with code page 1252, so each of the 20 chars is one
						// byte and a record is 28 bytes: the word, then two little-endian Int32
						// values.
						fileStream = new FileStream(saInd[i], FileMode.Open);
						br = new BinaryReader(fileStream, Encoding.GetEncoding(1252));
						br.BaseStream.Seek(0, SeekOrigin.Begin);
						nLength = br.BaseStream.Length;
						try
						{
							// A truncated last record makes ReadChars or ReadInt32 throw. The
							// catch below keeps the words read so far but skips the sort, so that
							// list stays in file order.
							while (br.BaseStream.Position < nLength)
							{
								String sWord = new string(br.ReadChars(20));
								// The file stores the remedy offset before the word offset, while
								// RepIndex takes the word offset first, so the two values are
								// passed to it in swapped order.
								int nRemedyOffset = br.ReadInt32();
								nWordOffset = br.ReadInt32();
								//  Extract Indexed Word
								int nPosition = sWord.IndexOf('\0');
								// Substring(0, nPosition) cuts the word at the first NUL. For
								// example, "Head\0\0..." becomes "Head". A NUL at position 0 is
								// not cut here.
								if (nPosition > 0)
								{
									sWord = sWord.Substring(0, nPosition);
								}
								nPosition = sWord.IndexOf("\0", StringComparison.Ordinal);
								if (nPosition > 0)
								{
									sWord = sWord.Replace("\0", "").Trim();
									nPosition = sWord.IndexOf('\0');
									if (nPosition > 0)
									{
										sWord = sWord.Substring(0, nPosition - 1).Trim();
									}
								}
								else
								{
									// Padding spaces are trimmed, and a record whose word is empty
									// after trimming is dropped instead of stored.
									sWord = sWord.Trim();
								}
								if (sWord.Length > 0)
								{
									RepIndex riWord = new RepIndex(sWord, nWordOffset, nRemedyOffset);
									alData.Add(riWord);
								}
							}
							//  Sort the Word Offsets
							alData.Sort();
						}
						catch (Exception ex) { string e = ex.Message; }
						//  Add Sorted Word Offsets to ModDeclare.alRepList
						rlRemedy = new RepList(
							"Index" + Path.DirectorySeparatorChar.ToString() + Path.GetFileNameWithoutExtension(saInd[i]),
							alData
							);
						// The list is stored even when empty or partly read. Its name is the
						// folder plus the file name without extension, for example
						// Index/Complete2018.
						ModDeclare.alRepList.Add(rlRemedy);
						br.Close();
						fileStream.Close();
						//  Load Athenaeum Search List
						foreach (RepIndex ri_ in rlRemedy.LData)
						{
							// BinarySearch returns a negative number when the word is absent, and
							// missing words are appended at the end. The list is re-sorted after
							// each file so that the next file's binary searches run over sorted
							// data.
							if (ModDeclare.aAthIndex.BinarySearch(ri_.SWord) < 0)
							{
								ModDeclare.aAthIndex.Add(ri_.SWord);
							}
						}
						ModDeclare.aAthIndex.Sort();
                    }
				}
				//	Load 32-Bit Indexes as well
				saInd = Directory.GetFiles(
					ModDeclare.sLibPath + "Index32" + Path.DirectorySeparatorChar.ToString(),
					"*.1"
					);
				// If Index32 is empty, the loops below do nothing, and bSearchLoaded is still set
				// for the primary indexes.

				for (i = 0; i <= saInd.GetUpperBound(0); i++)
				{
					// Any Index32 file name not yet in the table is added as its own key and
					// value. In the next loop it then resolves to nIdx > -1 with skey equal to the
					// name, and it is loaded when gsRepType lists that name.
					string s = Path.GetFileNameWithoutExtension(saInd[i]);
					int nIdx = slRepType.IndexOfValue(s);
					int nKey = slRepType.IndexOfKey(s);
					if (nIdx == -1 && nKey == -1)
					{
						slRepType.Add(s, s);
					}
				}
				// The Index32 pass uses the same record format and inclusion test as the Index
				// pass; only the folder and the stored name prefix differ.
				Encoding e32 = Encoding.GetEncoding(1252);
				for (i = 0; i <= saInd.GetUpperBound(0); i++)
				{
					string s = Path.GetFileNameWithoutExtension(saInd[i]);
					int nIdx = slRepType.IndexOfValue(s);
					int nKey = slRepType.IndexOfKey(s);
					string skey;
					if (nIdx > -1) { skey = (string)slRepType.GetKey(nIdx); }
					else { skey = ""; }
					if (
						skey.Contains("Classic") ||
						saInd[i].Contains("Classic") ||
						(
							(ModDeclare.gsRepType.Contains(s) && (nIdx > -1 || nKey > -1)) ||
							GRTContains((string)slRepType[Path.GetFileNameWithoutExtension(saInd[i])]) ||
							GRTContains(skey)
						)
						)
					{
						alData = new List<RepIndex>();
						fileStream = new FileStream(saInd[i], FileMode.Open);
						br = new BinaryReader(fileStream, e32);
						br.BaseStream.Seek(0, SeekOrigin.Begin);
						nLength = br.BaseStream.Length;
						try
						{
							while (br.BaseStream.Position < nLength)
							{
								String sWord = new string(br.ReadChars(20));
								int nRemedyOffset = br.ReadInt32();
								nWordOffset = br.ReadInt32();
								//  Extract Indexed Word
								int nPosition = sWord.IndexOf('\0');
								if (nPosition > 0)
								{
									sWord = sWord.Substring(0, nPosition);
								}
								nPosition = sWord.IndexOf("\0", StringComparison.Ordinal);
								if (nPosition > 0)
								{
									sWord = sWord.Replace("\0", "").Trim();
									nPosition = sWord.IndexOf('\0');
									if (nPosition > 0)
									{
										sWord = sWord.Substring(0, nPosition - 1).Trim();
									}
								}
								else
								{
									sWord = sWord.Trim();
								}
								if (sWord.Length > 0)
								{
									RepIndex riWord = new RepIndex(sWord, nWordOffset, nRemedyOffset);
									alData.Add(riWord);
								}
							}
							//  Sort the Word Offsets
							alData.Sort();
						}
						catch (Exception ex) { string e = ex.Message; }
						//  Add Sorted Word Offsets to ModDeclare.alRepList
						rlRemedy = new RepList(
							"Index32" + Path.DirectorySeparatorChar.ToString() + Path.GetFileNameWithoutExtension(saInd[i]),
							alData
							);
						ModDeclare.alRepList.Add(rlRemedy);
						br.Close();
						fileStream.Close();
						//  Load Athenaeum Search List
						foreach (RepIndex riSub in rlRemedy.LData)
						{
							if (ModDeclare.aAthIndex.BinarySearch(riSub.SWord) < 0)
							{
								ModDeclare.aAthIndex.Add(riSub.SWord);
							}
						}
						ModDeclare.aAthIndex.Sort();
					}
				}
				// The flag is set only after both passes finish without an outer exception, so it
				// covers the Index and Index32 words together.
				ModDeclare.aAthIndex.Sort();
				ModDeclare.bSearchLoaded = true;
				for (int i_ = 0; i_ < NSApplication.SharedApplication.Windows.Length; i_++)
				{
					NSWindow nw_ = NSApplication.SharedApplication.Windows[i_];
					// The window is matched by its full type name string. Only the first FrmSearch
					// found is updated: its OK button is enabled and given the localized "Search"
					// title, and its content view is marked for redraw.
					if (nw_.GetType().ToString() == "GalroVex.FrmSearch")
					{
						((FrmSearch)nw_).btnOK.Enabled = true;
						((FrmSearch)nw_).btnOK.Title = ModLocal.GetLocalString("Search");
						((FrmSearch)nw_).ContentView.SetNeedsDisplayInRect(((FrmSearch)nw_).ContentView.Frame);
						break;
					}
				}
			}
			catch (Exception ex) { ModMain2.WriteLog(ex.Message, "LoadPrimaryRepInd"); }
        }

        /// <summary>
        /// Case-insensitive test for s among the gsRepType entries; for example, "complete2018"
        /// matches "Complete2018". It returns false when nothing matches.
        /// </summary>
        private static bool GRTContains(string s)
        {
            foreach (string sRep in ModDeclare.gsRepType)
            {
                if(String.Compare(sRep, s, true) == 0)
                {
                    return true;
                }
            }
            return false;
		}
		#endregion

		#region Synonyms File Loader
		/// <summary>
		/// Rebuilds aCross from scratch. The user's XRef.dta in the documents folder takes priority
		/// and is read as length-prefixed strings in fEncU; otherwise the bundled xref.dat is read
		/// one line per entry. Only the fallback read is guarded, so an error while reading
		/// XRef.dta reaches the caller with the entries read so far kept.
		/// </summary>
		public static void LoadSynonyms()
        {
            //  Try to read Synonyms File
            ModDeclare.aCross.Clear();
            //  Preference for the file in the documents folder
            if (File.Exists(ModDeclare.sDocPath + "XRef.dta"))
            {
                FileStream fileStream = new FileStream(ModDeclare.sDocPath + "XRef.dta", FileMode.Open);
                BinaryReader br = new BinaryReader(fileStream, ModDeclare.fEncU);
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    ModDeclare.aCross.Add(br.ReadString());
                }
                br.Close();
                fileStream.Close();
            }
            else
            {
                try
                {
                    StreamReader sr = new StreamReader(ModDeclare.sResPath + "xref.dat");
                    while (!sr.EndOfStream)
                    {
                        ModDeclare.aCross.Add(sr.ReadLine());
                    }
                    sr.Close();
                }
                catch (Exception ex)
                {
                    ModMain.ShowMessage(ex.Message, "LoadSynonyms");
                }
            }
        }
		#endregion

		#region LoadAuthEx

		/// <summary>
		/// Turns the author names saved in AuthorExcl.dta into author numbers in asAuthEx by
		/// looking each name up in the Authors &amp; Books table; names with no matching row are
		/// skipped. Errors are swallowed, leaving asAuthEx with whatever was added before the
		/// failure.
		/// </summary>
		public static void LoadAuthEx()
		{
			int i = 0;
			string s;
			DataTable dt = null;
			DataView dv = null;
			try
			{
				// SQLiteCommand1 and SQLiteDataAdapter1 are shared ModDeclare fields. Each loader
				// here assigns new ones, and the finally block disposes them, so they hold
				// disposed objects once this method returns.
				ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT [Author Number], [Author Name] From [Authors & Books];", ModDeclare.SQLiteConnection1);
				dt = new DataTable();
				ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(dt);
				dv = new DataView(dt);
				// DataView.Find searches the Sort column, so this sort is what lets Find match an
				// author name and return its row index, or -1 when there is no match.
				dv.Sort = "Author Name";
				ModDeclare.asAuthEx.Clear();
				if (File.Exists(ModDeclare.sDocPath + "AuthorExcl.dta"))
				{
					BinaryReader br = new BinaryReader(
						new FileStream(ModDeclare.sDocPath + "AuthorExcl.dta", FileMode.Open),
						ModDeclare.fEncU
						);
					while (br.BaseStream.Position < br.BaseStream.Length)
					{
						s = br.ReadString();
						i = dv.Find(s);
						if (i > -1)
						{
							ModDeclare.asAuthEx.Add(Convert.ToInt32(dv[i]["Author Number"]));
						}
					}
				}
			}
			catch (Exception ex) { string a = ex.Message; }
			finally { if (dv != null) { dv.Dispose(); } if (dt != null) { dt.Dispose(); } if (ModDeclare.SQLiteDataAdapter1 != null) { ModDeclare.SQLiteDataAdapter1.Dispose(); } if (ModDeclare.SQLiteCommand1 != null) { ModDeclare.SQLiteCommand1.Dispose(); } }
		}
		#endregion

		#region Noise Words File Loader
		/// <summary>
		/// Fills sNoise from the first noise file that exists, in this order: Noisedata.dta (fEncU
		/// strings), Noisedata.dat (fEncA strings), Noisewords.dat (text lines). Once one file is
		/// found, the others are not read. With none present, the list is left empty. A read error
		/// is shown, and the words read before it stay in the list.
		/// </summary>
		public static void LoadNoise(ref List<string> sNoise)
        {
            sNoise.Clear();
            if (File.Exists(ModDeclare.sResPath + "Noisedata.dta"))
            {
                FileStream fileStream = new FileStream(ModDeclare.sResPath + "Noisedata.dta", FileMode.Open);
                BinaryReader br = new BinaryReader(fileStream, ModDeclare.fEncU);
                try
                {
                    while (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        sNoise.Add(br.ReadString());
                    }
                }
                catch (Exception e)
                {
                    ShowMessage(e.Message, "LoadNoise 0");
                }
                finally
                {
                    br.Close();
                    fileStream.Close();
                }
            }
            else if (File.Exists(ModDeclare.sResPath + "Noisedata.dat"))
            {
                FileStream fileStream = new FileStream(ModDeclare.sResPath + "Noisedata.dat", FileMode.Open);
                BinaryReader br = new BinaryReader(fileStream, ModDeclare.fEncA);
                try
                {
                    while(br.BaseStream.Position < br.BaseStream.Length)
                    {
                        sNoise.Add(br.ReadString());
                    }
                }
                catch (Exception e)
				{
					ShowMessage(e.Message, "LoadNoise 1");
				}
				finally
				{
					br.Close();
					fileStream.Close();
				}
			}
            else if (File.Exists(ModDeclare.sResPath + "Noisewords.dat"))
            {
                try
                {
                    StreamReader sr = new StreamReader(ModDeclare.sResPath + "Noisewords.dat");
                    while (!sr.EndOfStream)
                    {
                        sNoise.Add(sr.ReadLine());
                    }
                    sr.Close();
                }
                catch (Exception e)
                {
                    ShowMessage(e.Message, "LoadNoise 2");
                }
            }
        }

		#endregion

		#region Load Order

		/// <summary>
		/// Rebuilds asRepBook from the saved RepOrder.dta, then appends each repertory book from
		/// the Books table, in display order, that is not yet listed and is named in gsRepType. The
		/// result is saved through WriteRepOrder. Saved positions win and new books go to the end:
		/// saved [B, A] with table order A, B, C gives [B, A, C] if C is in gsRepType.
		/// </summary>
		public static void ReadRepOrder(NSWindow f = null)
		{
			int i = 0;
			DataTable dt = null;
			DataView dv = null;
			try
			{
				ModDeclare.asRepBook.Clear();
				ModDeclare.asRepExcl.Clear();
				if (File.Exists(ModDeclare.sDocPath + "RepOrder.dta"))
				{
					FileStream fileStream = new FileStream(ModDeclare.sDocPath + "RepOrder.dta", FileMode.Open);
					BinaryReader br = null;
					try
					{
						br = new BinaryReader(fileStream, ModDeclare.fEncU);
						while (br.BaseStream.Position < br.BaseStream.Length)
						{
							ModDeclare.asRepBook.Add(br.ReadString());
						}
					}
					finally
					{
						br.Close();
						fileStream.Close();
					}
				}
				ModMain.ReadRepExcl();
				ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Books;", ModDeclare.SQLiteConnection1);
				dt = new DataTable();
				ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(dt);
				dv = new DataView(dt);
				// The filter keeps only Repertory rows and sorts them by screen display order, so
				// newly found books are appended in that order.
				dv.RowFilter = "[Book Type] = 'Repertory'";
				dv.Sort = "[Book Screen Display Order]";
				if (dv.Count > 0)
				{
					for (i = 0; i < dv.Count; i++)
					{
						if (
							(ModDeclare.asRepBook.IndexOf(dv[i]["Book Name"].ToString()) == -1) &&
							ModDeclare.gsRepType.Contains(dv[i]["Book Name"].ToString())
							)
						{
							ModDeclare.asRepBook.Add(dv[i]["Book Name"].ToString());
						}
					}
				}
				// This write runs even when nothing was added, so RepOrder.dta is created on first
				// use; WriteRepOrder also calls WriteRepExcl.
				ModMain.WriteRepOrder();
			}
			catch (Exception ex) { ModMain.ShowMessage(ex.Message, "ReadRepOrder"); }
			finally { if (dv != null) { dv.Dispose(); } if (dt != null) { dt.Dispose(); } if (ModDeclare.SQLiteDataAdapter1 != null) { ModDeclare.SQLiteDataAdapter1.Dispose(); } if (ModDeclare.SQLiteCommand1 != null) { ModDeclare.SQLiteCommand1.Dispose(); } }
		}

		/// <summary>
		/// Reloads the Materia Medica display order and search order from MMOrder.dta and
		/// MMSrchOrder.dta, reads both exclusion lists, then merges missing Materia Medica books
		/// from the Books table into each order. Each merge runs only when the table's count
		/// differs from that list's count. With 6 books in the table and 6 saved names, nothing is
		/// added or written, even if a name differs.
		/// </summary>
		public static void ReadMMOrder(NSWindow f = null)
        {
            int i = 0;
            DataTable dt = null;
            DataView dv = null;
            try
            {
                ModDeclare.asMMBook.Clear();
                ModDeclare.asMMExcl.Clear();
                ModDeclare.asMMSrchBook.Clear();
                if (File.Exists(ModDeclare.sDocPath + "MMOrder.dta"))
                {
                    FileStream fileStream = new FileStream(ModDeclare.sDocPath + "MMOrder.dta", FileMode.Open);
                    BinaryReader br = new BinaryReader(fileStream, ModDeclare.fEncU);
                    while (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        ModDeclare.asMMBook.Add(br.ReadString());
                    }
                    br.Close();
                    fileStream.Close();
                }
                if (File.Exists(ModDeclare.sDocPath + "MMSrchOrder.dta"))
                {
                    FileStream fileStream = new FileStream(ModDeclare.sDocPath + "MMSrchOrder.dta", FileMode.Open);
                    BinaryReader br = new BinaryReader(fileStream, ModDeclare.fEncU);
                    while (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        // asMMSrchBook is cleared at the start, so calling the method again
                        // does not append the file's entries a second time.
                        ModDeclare.asMMSrchBook.Add(br.ReadString());
                    }
                    br.Close();
                    fileStream.Close();
                }
                ReadMMExcl();
                ReadMMSrchExcl();
                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Books;", ModDeclare.SQLiteConnection1);
                dt = new DataTable();
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dt);
                dv = new DataView(dt);
                dv.RowFilter = "[Book Type] = 'Materia Medica'";
                dv.Sort = "[Book Screen Display Order]";
                // When the counts differ, missing names are appended in display order, and the
                // list is saved together with its exclusions through WriteMMOrder(true).
                if (dv.Count > 0 && dv.Count != ModDeclare.asMMBook.Count)
                {
                    for (i = 0; i < dv.Count; i++)
                    {
                        if (ModDeclare.asMMBook.IndexOf(dv[i]["Book Name"]) == -1)
                        {
                            ModDeclare.asMMBook.Add(dv[i]["Book Name"]);
                        }
                    }
                    ModMain.WriteMMOrder(true);
                }
                // Applies the same merge to the search order, which is saved by WriteMMSrchOrder;
                // that method also writes the search exclusions.
                if (dv.Count > 0 && dv.Count != ModDeclare.asMMSrchBook.Count)
                {
                    for (i = 0; i < dv.Count; i++)
                    {
                        if (ModDeclare.asMMSrchBook.IndexOf(dv[i]["Book Name"]) == -1)
                        {
                            ModDeclare.asMMSrchBook.Add(dv[i]["Book Name"]);
                        }
                    }
                    ModMain.WriteMMSrchOrder();
                }
			}
			catch (Exception ex) { ModMain.ShowMessage(ex.Message, "ReadMMOrder"); }
			finally { if (dv != null) { dv.Dispose(); } if (dt != null) { dt.Dispose(); } if (ModDeclare.SQLiteDataAdapter1 != null) { ModDeclare.SQLiteDataAdapter1.Dispose(); } if (ModDeclare.SQLiteCommand1 != null) { ModDeclare.SQLiteCommand1.Dispose(); } }
		}

		#endregion

		#region Write Order

		/// <summary>
		/// FileMode.Create truncates any old file, and each name is written as a length-prefixed
		/// string in fEncU, the format ReadRepOrder reads back. Errors are shown rather than
		/// rethrown, and an error also skips WriteRepExcl.
		/// </summary>
		public static void WriteRepOrder()
		{
			try
			{
				int i = 0;
				FileStream fileStream = new FileStream(ModDeclare.sDocPath + "RepOrder.dta", FileMode.Create);
				BinaryWriter bw = new BinaryWriter(fileStream, ModDeclare.fEncU);
				{
					for (i = 0; i < ModDeclare.asRepBook.Count; i++)
					{
						bw.Write(ModDeclare.asRepBook[i]);
					}
				}
				bw.Close();
				fileStream.Close();
				ModMain.WriteRepExcl();
			}
			catch (Exception ex) { ModMain.ShowMessage(ex.Message, "WriteRepOrder"); }
		}

		/// <summary>
		/// Queries the Books table only to count its Materia Medica rows. If asMMBook holds no more
		/// names than that count, it is written as is. Otherwise duplicates are dropped while
		/// writing and asMMBook is replaced by the deduplicated list: with 4 books in the table,
		/// [A, B, A, C, D] writes and keeps [A, B, C, D].
		/// </summary>
		public static void WriteMMOrder(bool bWriteExcl)
        {
            int i = 0;
            try
            {
                ModDeclare.SQLiteCommand1 = new SqliteCommand("select [Book Code], [Book Name], [Book Type], [MatMedFilePrefix], [Book Screen Display Order] from [Books] order by [Book Screen Display Order]", ModDeclare.SQLiteConnection1);
                DataTable dt = new DataTable();
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dt);
                DataView dv = new DataView(dt);
                dv.RowFilter = "[Book Type]='Materia Medica'";
                FileStream fileStream = new FileStream(ModDeclare.sDocPath + "MMOrder.dta", FileMode.Create);
                BinaryWriter bw = new BinaryWriter(fileStream, ModDeclare.fEncU);
                if (dv.Count >= ModDeclare.asMMBook.Count)
                {
                    for (i = 0; i < ModDeclare.asMMBook.Count; i++)
                    {
                        bw.Write(ModDeclare.asMMBook[i].ToString());
                    }
                }
                else
				{
					List<string> sArray = new List<string>();
					for (i = 0; i < ModDeclare.asMMBook.Count; i++)
					{
						if (!sArray.Contains(ModDeclare.asMMBook[i].ToString()))
						{
							bw.Write(ModDeclare.asMMBook[i].ToString());
							sArray.Add(ModDeclare.asMMBook[i].ToString());
						}
					}
					ModDeclare.asMMBook.Clear();
					ModDeclare.asMMBook.AddRange(sArray.ToArray());
				}
				bw.Close();
                fileStream.Close();
                // Passing false saves only the order file; passing true also writes the
                // exclusions.
                if (bWriteExcl) { ModMain.WriteMMExcl(); }
            }
			catch (Exception ex) { ModMain.ShowMessage(ex.Message, "WriteMMOrder"); }
		}

		/// <summary>
		/// Overwrites MMSrchOrder.dta with asMMSrchBook as length-prefixed strings, without
		/// removing duplicates, then writes the search exclusions. Errors are shown rather than
		/// rethrown.
		/// </summary>
		public static void WriteMMSrchOrder()
		{
			int i = 0;
			try
			{
				FileStream fileStream = new FileStream(ModDeclare.sDocPath + "MMSrchOrder.dta", FileMode.Create);
				BinaryWriter bw = new BinaryWriter(fileStream, ModDeclare.fEncU);
				for(i = 0; i < ModDeclare.asMMSrchBook.Count; i++)
                {
					bw.Write(ModDeclare.asMMSrchBook[i].ToString());
                }
				bw.Close();
				fileStream.Close();
				ModMain.WriteMMSrchExcl();
			}
			catch (Exception ex) { ModMain.ShowMessage(ex.Message, "WriteMMSrchOrder"); }
		}
		#endregion
	}
}
