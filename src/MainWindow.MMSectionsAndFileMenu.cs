/*
 * Pulls the parts of a decrypted text that match search hits, and runs the File-menu actions for
 * cases and printing. DecryptFileSectionOld and DecryptFileSection decrypt a file and split it
 * into chapters on <END> markers. For each hit they cut a chapter into smaller pieces, then use
 * CheckContainsMMSearchWord and ContainsMMWd to pick a piece holding a word from every search
 * list. The chosen pieces are joined after the text that comes before the first "REMEDY". Newcase,
 * OpenCase, Print, Save and SaveAs act on state shared through ModDeclare: open windows, the
 * current save file name, the database connection and the settings file.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using System.Linq;
using Foundation;
using System.Security;
using AppKit;
using Nevron.Nov;
using Nevron.Nov.UI;
using Nevron.Nov.Graphics;
using Nevron.Nov.Presentation;
using Nevron.Nov.Host.XamarinMac;
using Nevron.Nov.Layout;
using Nevron.Nov.Text;
using Nevron.Nov.Chart;

using static GalroVex.ModSearch;

namespace GalroVex
{
	public partial class MainWindow : NSWindow
	{
		/// <summary>
		/// Narrows each hit step by step, from chapter to tagged section to paragraph to sentence.
		/// When the narrower piece lacks the search words, it falls back to the wider one. Any
		/// failure returns "", or whatever result was built before the failure.
		/// </summary>
		static string DecryptFileSectionOld(string strFileToDecrypt, List<SearchValue> alHits)
		{
			string result = "";

			try
			{
				int nit = -1;
				int nCase = -1;
				using (MemoryStream msForDecrypt = ClsEncrypt.DecryptFile(strFileToDecrypt))
				{
					// With no hits nothing is decoded and the result stays "".
					if (alHits.Count > 0)
					{
						byte[] data = msForDecrypt.ToArray();
						// Decodes every byte except the last one; the same length is used for
						// every whole-text copy below.
						string sText = Encoding.UTF8.GetString(data, 0, data.Length -1);
						// Chapters are indexed by SearchValue.NChapter, so chapter n is the text
						// between the n-th and (n+1)-th <END> marker in any of the three casings.
						string[] text = sText.Split(new string[] { "<END>", "<End>", "<end>" }, StringSplitOptions.None);

						// Everything before the first "REMEDY" becomes the head of the result; if
						// "REMEDY" is absent there is no head.
						int nRem = sText.IndexOf("REMEDY", StringComparison.InvariantCulture);
						string sMasterList = nRem > -1 ? sText.Substring(0, nRem) : "";

						List<string> foundtext = new List<string>();
						List<int> lFound = new List<int>();
						ArrayList alTempSearchHits = new ArrayList();

						//Remove Duplicates
						foreach (SearchValue sv3 in alHits)
						{
							IComparer cMMSearch;
							// The comparer decides which hits count as duplicates; emFalk and any
							// unlisted method both compare with SearchValueFinderFull.
							if (ModDeclare.nMMSearchMethod == (int)ModDeclare.EMatMethod.emByParagraph)
							{
								cMMSearch = new SearchValueFinderParagraph();
							}
							else if (ModDeclare.nMMSearchMethod == (int)ModDeclare.EMatMethod.emBySentence)
							{
								cMMSearch = new SearchValueFinderSentence();
							}
							else if (ModDeclare.nMMSearchMethod == (int)ModDeclare.EMatMethod.emBySection)
							{
								cMMSearch = new SearchValueFinderSection();
							}
							else if (ModDeclare.nMMSearchMethod == (int)ModDeclare.EMatMethod.emFalk)
							{
								cMMSearch = new SearchValueFinderFull();
							}
							else
							{
								cMMSearch = new SearchValueFinderFull();
							}
							// A hit is kept only when BinarySearch with the chosen comparer finds
							// no match among the hits kept so far; skipped hits add no text.
							if (alTempSearchHits.BinarySearch(sv3, cMMSearch) < 0)
							{
								alTempSearchHits.Add(sv3);
								// A chapter of -1 stands for the whole decoded text.
								if (sv3.NChapter == -1)
								{
									foundtext.Add(Encoding.Default.GetString(data, 0, data.Length -1));
								}
								else
								{
									// Any exception while handling one hit is swallowed here, so
									// that hit simply adds nothing and the loop moves on.
									try
									{
										// Catches out-of-range hits. If the chapter exists, the
										// whole chapter is used (or the whole text for a negative
										// chapter). If the chapter is past the last one, the whole
										// text is added and the loop stops. Example: with 3
										// chapters, a hit with NChapter 5 adds the whole text and
										// ends processing of all later hits.
										if (sv3.NSection < -1 || sv3.NChapter > text.GetUpperBound(0))
										{
											if (sv3.NChapter < text.GetLength(0))
											{
												if (sv3.NChapter < 0)
												{
													foundtext.Add(Encoding.Default.GetString(data, 0, data.Length -1));
													continue;
												}
												foundtext.Add(text[sv3.NChapter] + @"\b0\line\line ");
												continue;
											}
											else
											{
												foundtext.Add(Encoding.Default.GetString(data, 0, data.Length - 1));
												break;
											}
										}
										// table1 is re-split only when the chapter changes, so
										// consecutive hits in the same chapter reuse the previous
										// split.
										if (nCase != sv3.NChapter)
										{
											// split the text up using the section char which is used as the splitter
											// the splitter remains part of the prior string but is backcoloured to each section
											table1 = Regex.Split(text[sv3.NChapter].Replace(Environment.NewLine, ""), "<[a-zA-Z ,.()&0-9;:'/-]+>", RegexOptions.IgnoreCase);
											nCase = sv3.NChapter;
										}

										// With no paragraph index, the whole section is added, but
										// only if the section index lies within table1.
										if (sv3.NPara < 0 || sv3.NSection > table1.GetUpperBound(0))
										{
											if (sv3.NSection <= table1.GetUpperBound(0))
											{
												foundtext.Add(table1[sv3.NSection] + @"\b0\line\line ");
											}
										}

										else
										{
											// choose the section using the SectionName value
											string sCase;
											// Section text is taken from table1[0] when the hit
											// has no section (-1), otherwise from the hit's own
											// section.
											if (sv3.NSection == -1)
											{
												sCase = Cleantext(table1[0]);
											}
											else
											{
												sCase = Cleantext(table1[sv3.NSection]);
											}

											// Splits the section into paragraphs on RTF paragraph
											// words and line breaks, dropping empty pieces, so
											// paragraph indices count non-empty pieces only.
											table2 = sCase.Split(new string[] { @"\pard", @"\pard ", "\n\n", @"\par", @"\par ", "\r\n ", "\n\n ", "\r", "\t", "\n" }, StringSplitOptions.RemoveEmptyEntries);
											nit = sv3.NSection;

											string sFoundText;
											if (sv3.NSentence == -1 || sv3.NPara > table2.GetUpperBound(0))
											{
												// An out-of-range paragraph, or a section with a
												// single paragraph, falls back to the first
												// paragraph.
												if (sv3.NPara > table2.GetUpperBound(0) || table2.GetUpperBound(0) == 0)
												{
													sFoundText = table2[0] + @"\b0\line\line ";
												}
												else // find the Para value which may not correspond with the subsubsection in table2 because of paras split by tab, or cf vbflf & CR
												{
													// Tries the hit's paragraph first, then scans from
													// two paragraphs earlier for an unused one that
													// holds the search words; if none is found, the
													// whole section is used.
													sFoundText = table2[sv3.NPara] + @"\b0\line\line ";

													if (!CheckContainsMMSearchWord(ref sFoundText, table2, sv3, 1, ref lFound))
													{
														sFoundText = table1[sv3.NSection == -1 ? 0 : sv3.NSection] + @"\b0\line\line ";
													}
												}
											}
											else
											{
												// Cuts the paragraph into sentence-like pieces at
												// punctuation, brackets, slash, hyphen and
												// backslash, so NSentence indexes these pieces
												// rather than true sentences.
												string[] tempList = table2[sv3.NPara].Split(new string[] { ".", "!", "?", ". ", "! ", "? ", "(", ")", "/", "-", @"\" }, StringSplitOptions.RemoveEmptyEntries);

												if (sv3.NSentence > tempList.GetUpperBound(0)) // NSentence has a max of 214, Array out of bounds time
												{
													sFoundText = table2[sv3.NPara] + @"\b0\line\line ";

													if (!CheckContainsMMSearchWord(ref sFoundText, table2, sv3, 1, ref lFound))
													{
														sFoundText = table2[0] + @"\b0\line\line ";
													}
												}
												else
												{
													// Widens step by step: the sentence, then an unused
													// matching paragraph, then the whole section.
													sFoundText = tempList[sv3.NSentence] + @"\b0\line\line ";

													if (!CheckContainsMMSearchWord(ref sFoundText, tempList, sv3, 2, ref lFound))
													{
														sFoundText = table2[sv3.NPara] + @"\b0\line\line ";

														if (!CheckContainsMMSearchWord(ref sFoundText, table2, sv3, 1, ref lFound))
														{
															sFoundText = table1[sv3.NSection == -1 ? 0 : sv3.NSection] + @"\b0\line\line ";
														}
													}
												}
											}

											foundtext.Add(sFoundText);
										}
									}
									catch (Exception ex)
									{
										string box = ex.Message;
									}
								}
							}
						}

						// Each piece is appended after the head text, with a leading "}" or " }"
						// removed first.
						foreach (string s in foundtext)
						{
							if (s.StartsWith(" }", StringComparison.CurrentCultureIgnoreCase))
							{
								sMasterList += s.Substring(2);
								continue;
							}
							if (s.StartsWith("}", StringComparison.CurrentCultureIgnoreCase))
							{
								sMasterList += s.Substring(1);
								continue;
							}
							sMasterList += s;
						}

						// Drops every "REMEDY NAME:" label from the joined text.
						result = sMasterList.Replace("REMEDY NAME:", "");
					}
				}
			}
			catch (Exception ex)
			{
				string box = ex.Message;
			}
			return result;
		}
		/// <summary>
		/// Unlike DecryptFileSectionOld, this variant skips duplicate filtering and cuts each
		/// chapter once into pieces whose size depends on nMMSearchMethod. It then picks the first
		/// unused piece holding the search words, or else the chapter's first piece. Failures are
		/// swallowed and return "" or the text built so far.
		/// </summary>
		static string DecryptFileSection(string strFileToDecrypt, List<SearchValue> alHits)
		{
			string result = "";

			try
			{
				int nCase = -1;
				using(MemoryStream msForDecrypt = ClsEncrypt.DecryptFile(strFileToDecrypt))
				{
					if (alHits.Count > 0)
					{
						byte[] data = msForDecrypt.ToArray();
						string sText = Encoding.UTF8.GetString(data, 0, data.Length -1);
						string[] text = sText.Split(new string[] { "<END>", "<End>", "<end>" }, StringSplitOptions.None);

						int nRem = sText.IndexOf("REMEDY", StringComparison.InvariantCulture);
						string sMasterList = nRem > -1 ? sText.Substring(0, nRem) : "";

						List<string> foundtext = new List<string>();
						List<int> lFound = new List<int>();

						// A hit with a chapter index outside the split text throws, which the
						// outer catch turns into an early return of "".
						foreach (SearchValue sv3 in alHits)
						{
							if (ModDeclare.nMMSearchMethod == (int)ModDeclare.EMatMethod.emBySentence)
							{
								if (nCase != sv3.NChapter)
								{
									// split the text up using the section char which is used as the splitter
									// the splitter remains part of the prior string but is backcoloured to each section
									table1 = text[sv3.NChapter].Split(new string[] { ".", "!", "?", ". ", "! ", "? ", "(", ")", "/", "-", @"\" }, StringSplitOptions.RemoveEmptyEntries);
									nCase = sv3.NChapter;
								}

							}
							else if (ModDeclare.nMMSearchMethod == (int)ModDeclare.EMatMethod.emByParagraph)
							{
								if (nCase != sv3.NChapter)
								{
									// split the text up using the section char which is used as the splitter
									// the splitter remains part of the prior string but is backcoloured to each section
									table1 = text[sv3.NChapter].Split(new string[] { @"\pard", @"\pard ", "\n\n", @"\par", @"\par ", "\r\n ", "\n\n ", "\r", "\t", "\n" }, StringSplitOptions.RemoveEmptyEntries);
									nCase = sv3.NChapter;
								}

							}
							else if (ModDeclare.nMMSearchMethod == (int)ModDeclare.EMatMethod.emBySection)
							{
								if (nCase != sv3.NChapter)
								{
									// split the text up using the section char which is used as the splitter
									// the splitter remains part of the prior string but is backcoloured to each section
									table1 = Regex.Split(text[sv3.NChapter], "<[a-zA-Z ,.()&0-9;:'/-]+>", RegexOptions.IgnoreCase);
									nCase = sv3.NChapter;
								}

							}
							else if (ModDeclare.nMMSearchMethod == (int)ModDeclare.EMatMethod.emFalk)
							{
								if (nCase != sv3.NChapter)
								{
									// split the text up using the section char which is used as the splitter
									// the splitter remains part of the prior string but is backcoloured to each section
									table1 = text[sv3.NChapter].Split(new string[] { ".", "!", "?", ". ", "! ", "? " }, StringSplitOptions.RemoveEmptyEntries);
									nCase = sv3.NChapter;
								}

							}
							else
							{
								// A method outside the four listed splits like emFalk.
								if (nCase != sv3.NChapter)
								{
									// split the text up using the section char which is used as the splitter
									// the splitter remains part of the prior string but is backcoloured to each section
									table1 = text[sv3.NChapter].Split(new string[] { ".", "!", "?", ". ", "! ", "? " }, StringSplitOptions.RemoveEmptyEntries);
									nCase = sv3.NChapter;
								}
								else
								{
									// For an unlisted method, a hit in the same chapter as the
									// previous one also adds the whole decoded text, before the
									// piece added below.
									foundtext.Add(Encoding.Default.GetString(data, 0, data.Length -1));
								}
							}

							// The hit's NPara, not its sentence index, sets where the scan starts
							// (nCheck 1), whatever the split granularity.
							string sTemp = table1[0] + @"\b0\line\line";
							if (!CheckContainsMMSearchWord(ref sTemp, table1, sv3, 1, ref lFound))
							{
								sTemp = table1[0] + @"\b0\line\line";
							}
							foundtext.Add(sTemp);
						}

						foreach (string s in foundtext)
						{
							if (s.StartsWith(" }", StringComparison.CurrentCultureIgnoreCase))
							{
								sMasterList += s.Substring(2);
							}
							else if (s.StartsWith("}", StringComparison.CurrentCultureIgnoreCase))
							{
								sMasterList += s.Substring(1);
							}
							else
							{
								sMasterList += s;
							}
						}

						result = sMasterList.Replace("REMEDY NAME:", "");
					}
				}
			}
			catch (Exception ex)
			{
				string box = ex.Message;
			}

			return result;
		}

		/// <summary>
		/// Scans forward from two entries before the hit's paragraph (nCheck 1) or sentence (any
		/// other value). The start falls back to 0 when out of range. It returns true for the first
		/// entry holding the search words whose index is not yet in lFound, and records that index.
		/// On false, sFoundText holds the last entry tried, which callers overwrite. Example: NPara
		/// 5 in a 10-entry table starts at 3; if entry 3 fails and entry 4 matches, 4 is returned
		/// and recorded. lFound holds bare indices shared across all hits in one call, so an index
		/// taken once is skipped in later tables too.
		/// </summary>
		static bool CheckContainsMMSearchWord(ref string sFoundText, string[] table, SearchValue sv, int nCheck, ref List<int> lFound)
		{
			int nTempi;
			if (nCheck == 1)
			{
				nTempi = sv.NPara - 2;
			}
			else
			{
				nTempi = sv.NSentence - 2;
			}

			if (nTempi < 0 || nTempi > table.GetUpperBound(0))
			{
				nTempi = 0;
			}
			while (true)
			{
				sFoundText = table[nTempi] + @"\b0\line\line ";

				if (ContainsMMWd(sFoundText) && !lFound.Contains(nTempi))
				{
					lFound.Add(nTempi);
					return true;
				}

				nTempi++;
				if (nTempi > table.GetUpperBound(0))
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Counts the search lists that have at least one of their Otherwords in the text, ignoring
		/// case. Each list counts once because of the break. Returns true once every list has
		/// matched. Example: lists {HEAD, CRANIUM} and {PAIN} against "head pain" reach a count of
		/// 2 and return true. An empty sMMSearchArray returns false.
		/// </summary>
		static bool ContainsMMWd(string sText)
		{
			int Count = 0;
			foreach (Searchlist asrch in ModDeclare.sMMSearchArray)
			{
				foreach (string sOW in asrch.Otherwords.ToArray())
				{
					if (sText.ToUpper().Contains(sOW.ToUpper()))
					{
						Count++;
						if (Count >= ModDeclare.sMMSearchArray.Count)
						{
							return true;
						}
						break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Removes CR and LF characters from each span that starts at "hgoal" and ends just before
		/// the next "}", and leaves the rest unchanged. Example: "a\r\nhgoal x\r\ny}z" becomes
		/// "a\r\nhgoal xy}z". Without any "hgoal", nPos2 stays 0 and the whole source is returned.
		/// </summary>
		static string Cleantext(string sSource)
		{
			int nPos = 0;
			int nPos2 = 0;

			StringBuilder sbTemp = new StringBuilder();

			nPos = sSource.IndexOf("hgoal", nPos, StringComparison.InvariantCulture);
			if (nPos > -1)
			{
				sbTemp.Append(sSource.Substring(0, nPos));
			}

			while (nPos > -1)
			{
				nPos2 = sSource.IndexOf("}", nPos + 1, StringComparison.InvariantCulture);
				sbTemp.Append(sSource.Substring(nPos, nPos2 - nPos).Replace("\r\n", "").Replace("\r", ""));

				// The next search starts at the "}" just found, so spans never overlap.
				nPos = sSource.IndexOf("hgoal", nPos2, StringComparison.InvariantCulture);
			}
			sbTemp.Append(sSource.Substring(nPos2));

			return sbTemp.ToString();
		}

		/// <summary>
		/// Resets the window to an empty case. Changed clipboards are saved first: silently when a
		/// patient link is active and bOpenPatient is set, or after a Yes/No prompt otherwise. It
		/// then closes the repertorisation and clipboard windows, clears the shared collections and
		/// quick-rep highlights, and blanks "Current case" in the settings file. Count marks how
		/// far the reset got and is shown with any error. After the quick-rep loop it holds that
		/// loop's end index instead.
		/// </summary>
		internal void Newcase(bool bMsg = true, bool bOpenPatient = true)
		{
			int Count = 0;

			if (ModDeclare.bCVLink && bOpenPatient) // So we are trying to open a case while a patient is loaded
			{
				// Leaving a patient link replaces the prompt and the final message with the one
				// notice below.
				bMsg = false;
				ModDeclare.bCVLink = false;
				if (ModDeclare.bChangedClipboards && ModDeclare.cClipform.Count > 0) // cClipform.Count is used to tell if we need to save all clipboards before starting new case.
				{ 
					if (ModDeclare.SaveFileName != null)  // were using an existing case
					{
            SaveCase(false, ModDeclare.SaveFileName, true, true);
          }
          else
          {
            SaveCase(false, "", true, true);
          }
				}
				ModMain.ShowMessage(ModLocal.GetLocalString("Vision has saved all details for your previous patient. Click OK to start work with a new case."));
			}
			try
			{
				if (bMsg && ModDeclare.bChangedClipboards && ModDeclare.cClipform.Count > 0) // cClipform.Count is used to tell if we need to save all clipboards before starting new case.
				{
					NSAlert sayYesNo = new NSAlert ();
					sayYesNo.AddButton (ModLocal.GetLocalString ("Yes"));
					sayYesNo.AddButton (ModLocal.GetLocalString ("No"));
					sayYesNo.MessageText = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode86_str);
					// The first button added is "Yes", so First means the user chose to save.
					if ((int)sayYesNo.RunModal () == (int)NSAlertButtonReturn.First)
					{
						if (ModDeclare.SaveFileName != null)  // were using an existing case
						{
              SaveCase(false, ModDeclare.SaveFileName, true, true);
            }
            else
            {
              SaveCase(false, "", true, true);
            }
					}
				}
				Count++;
				// The file name is set to "", not null, so later checks against null treat it as
				// an existing case.
				ModDeclare.SaveFileName = "";
				if (File.Exists(ModDeclare.TempSaveDir + ModDeclare.sTempFile))
				{
					File.Delete(ModDeclare.TempSaveDir + ModDeclare.sTempFile);
				}
				cv.SetNeedsDisplayInRect(cv.Frame);
				Count++;
				// Windows are closed before their dictionaries are cleared, while the references
				// are still reachable.
				foreach (var kvp in ModDeclare.cRepertForm)
					kvp.Value.Close ();
				foreach (var kvp in ModDeclare.cClipform)
					kvp.Value.Close ();
				ModDeclare.cClipform.Clear();
				ModDeclare.cRepertForm.Clear();
				Count++;
				ModDeclare.cRepAnForm.Clear();
				Count++;
				ModDeclare.anRubrictoClip.Clear();
				if (ModDeclare.bShowHier)
				{
					rhv.SetNeedsDisplayInRect (rhv.Frame);
				}
				else
				{
					rdv.SetNeedsDisplayInRect (rdv.Frame);
				}
				Title = ModLocal.GetLocalString("Main");
				if (ModDeclare.qItem != null)
				{
					// Clear highlights on quick reps
					for (Count = 0; Count <= ModDeclare.qItem.GetUpperBound(0); Count++)
					{
						ModDeclare.qItem[Count].Rub.bHighlight = false;
						ModDeclare.qItem[Count].Selected = false;
					}
				}
				if (!ModDeclare.mainWindowController.Window.pnlQRep.Hidden)
					ModDeclare.mainWindowController.Window.pnlQRep.SetNeedsDisplayInRect (ModDeclare.mainWindowController.Window.pnlQRep.Frame);

				if (bMsg)
				{
					ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode85_str));
				}
			}
			catch (Exception ex)
			{
				ModMain.ShowMessage(ex.Message + " " + Count);
			}

			// Runs even after an exception above, so the settings file never keeps the old case
			// name.
			ModMain.SetStringValue("Settings", "Current case", "", ModDeclare.sIniFile);
		}

		/// <summary>
		/// Lets the user pick one case file and load it, making it the current save file and the
		/// settings file's current case. The panel opens in SaveDir, or in the resources Cases
		/// folder when SaveDir is missing.
		/// </summary>
		internal void OpenCase(Object sender, EventArgs e)
		{
			// Blocked only when a patient link is active and the Command key is held.
			if (ModDeclare.bCVLink && NKeyboard.CommandPressed)
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("As you have a patient active you cannot use this function. Click the Patient icon to save the case and return to patient details. If you wish to stop working with the patient record then click the New icon to begin a new case."));
				return;
			}
			NSOpenPanel op = new NSOpenPanel();

			op.CanChooseDirectories = false;
			op.CanChooseFiles = true;
			op.AllowsMultipleSelection = false;
			op.FloatingPanel = true;
			op.Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode88_str);
			if (System.IO.Directory.Exists(ModDeclare.SaveDir))
			{
				op.DirectoryUrl = new NSUrl(ModDeclare.SaveDir, true);
			}
			else
			{
				op.DirectoryUrl = new NSUrl(ModDeclare.sResPath + "Cases/", true);
			}

			if (op.RunModal() == (int)NSModalResponse.OK)
			{
				ModDeclare.SaveFileName = op.Urls[0].Path;
				ModDeclare.anRubrictoClip.Clear();
				if (!string.IsNullOrEmpty(ModDeclare.SaveFileName))
				{
					ModMain.LoadFile(ModDeclare.SaveFileName);
					ModMain.UpdateCaseFile();
					// The window title shows the case file name without its extension.
					Title = ModLocal.GetLocalString("Main") + " - " + Path.GetFileNameWithoutExtension(ModDeclare.SaveFileName);
				}
				else
				{
					Title = ModLocal.GetLocalString("Main");
				}
				if (ModDeclare.SaveFileName != null)
				{
					ModMain.SetStringValue("Settings", "Current case", ModDeclare.SaveFileName, ModDeclare.sIniFile);
				}
			}
			else
			{
				Title = ModLocal.GetLocalString("Main");
			}

            // The second toolbar subview is re-enabled whether or not a file was chosen.
            NSButton defaultButt = (NSButton)tb.Subviews[1];
            defaultButt.Enabled = true;

            op.Dispose();
			if (!ModDeclare.mainWindowController.Window.pnlQRep.Hidden)
				ModDeclare.mainWindowController.Window.pnlQRep.SetNeedsDisplayInRect (ModDeclare.mainWindowController.Window.pnlQRep.Frame);
		}

		/// <summary>
		/// Prints only when a book row is selected. The tab index chooses what to check. Tabs 2 and
		/// 6 check the selected book's "Printable?" flag. Tab 4, and Materia Medica search on tab
		/// 5, check the Dictionary and then the book matched by file prefix. Any other tab prints
		/// the repertorisation.
		/// </summary>
		internal void Print(object sender, EventArgs eventArgs)
		{
			DataTable dt = null;
			DataView dv = null;
			BookChap bc = (BookChap)vwBookView.ItemAtRow(vwBookView.SelectedRow);
			if (bc == null)
			{
				return;
			}

			//check that printable
			try
			{
				if (ModDeclare.nTabCtlIndex == 2 || ModDeclare.nTabCtlIndex == 6)
				{
					ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Books", ModDeclare.SQLiteConnection1);
					dt = new DataTable("A");

					ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
					ModDeclare.SQLiteDataAdapter1.Fill(dt);

					dv = new DataView(dt);
					// Single quotes are doubled so the book name stays one DataView filter
					// literal; a null name filters on "".
					dv.RowFilter = "[Book Name]='" + (bc.MD.SBook ?? "").Replace("'", "''") + "'";
					if (dv.Count > 0)
					{
						if ((bool)dv[0]["Printable?"])
						{
							mmdv2.Print();
						}
						else
						{
							ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode83_str));
						}
					}
				}
				else if (ModDeclare.nTabCtlIndex == 4 || (ModDeclare.srchIndex == (int)ModDeclare.ESearch.byMateriaMedica && ModDeclare.nTabCtlIndex == 5))
				{
					//check Dict printable first, if so use Dict
					string dictref = "Dictionary";
					ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Books WHERE [Book Type]='Dictionary';", ModDeclare.SQLiteConnection1);
					dt = new DataTable("c");

					ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
					ModDeclare.SQLiteDataAdapter1.Fill(dt);

					dv = new DataView(dt);
					// When no Dictionary row exists, the check falls through to the book itself
					// below.
					dv.RowFilter = "[Book Name]='" + dictref + "'";
					if (dv.Count > 0)
					{
						if ((bool)dv[0]["Printable?"])
						{
							mmdv2.Print();
						}
						else
						{
							ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode83_str));
						}
					}
					else
					{
						//book info
						//now check the actual materia medica, it may be printable
						if (ModDeclare.srchIndex == 2 && ModDeclare.nTabCtlIndex == 5)
						{
							dictref = bc.MD.SBook;
							ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Books", ModDeclare.SQLiteConnection1);
							dt = new DataTable("b");

							ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
							ModDeclare.SQLiteDataAdapter1.Fill(dt);

							dv = new DataView(dt);
							dv.RowFilter = "[MatMedFilePrefix]='" + (dictref ?? "").Replace("'", "''") + "'";
							if (dv.Count > 0)
							{
								if ((bool)dv[0]["Printable?"])
								{
									try
									{
										// For a non-contiguous book, printing is refused when two
										// highlighted SrchSymp entries sit next to each other.
										// Example: highlights at 3 and 4 give nLast 4 at index 3,
										// so index 4 matches and the method returns; highlights at
										// 3 and 5 pass.
										if ((bool)dv[0]["NonContiguous"]) // more work if non contiguous as we have to populate again?? as we don't really know what amount of text the srchsymps represent so i'll pick that up in the copy routine.
										{
											int nLast = -1;
											for (int i = 0; i <= ModDeclare.SrchSymp.GetUpperBound(0); i++)
											{
												if (ModDeclare.SrchSymp[i].bHighlight)
												{
													if (i == nLast)
													{
														ModMain.ShowMessage(ModLocal.GetLocalString("A maximum if 20 rubrics can be copied from this work onto the OS clipboard in one copy operation. However the author of this work does not allow you to copy rubrics that are next to each other in the repertory. Please re-select."));
														return;
													}
													else
													{
														nLast = i + 1;
													}
												}
											}
										}
									}
									catch (Exception ex)
									{
										// A failure in the adjacency check is ignored and printing
										// goes ahead.
										string box = ex.Message;
									}

									mmdv2.Print();
								}
								else
								{
									ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode83_str));
								}
							}
						}
					}
				}
				else // print repertorisation
				{
					if (ModDeclare.cRepertForm.Count == 0)
					{
						NSAlert tell = new NSAlert();
						tell.MessageText = ModLocal.GetLocalString("You must repertorise a clipboard first");
						tell.RunModal();
					}
					else
					{
						if (ModDeclare.gbPrinter)
						{
							// Prints from the repertorisation window stored under key 0, and only
							// when gbPrinter is set.
							ModDeclare.cRepertForm[0].Window.ShowPrint(new Object(), new EventArgs());
						}
					}
				}
			}
			catch (Exception ex)
			{
				ModMain.ShowMessage(ex.Message + " in fCM.mFP");
			}
			finally
			{
				// Also runs on the early return above. It disposes the shared ModDeclare command
				// and adapter, which this method reassigned.
				if (dv != null)
				{
					dv.Dispose();
				}
				if (dt != null)
				{
					dt.Dispose();
				}
				if (ModDeclare.SQLiteDataAdapter1 != null)
				{
					ModDeclare.SQLiteDataAdapter1.Dispose();
				}
				if (ModDeclare.SQLiteCommand1 != null)
				{
					ModDeclare.SQLiteCommand1.Dispose();
				}
			}
		}

		internal void Save(Object sender, EventArgs e)
		{
			// Saves under the current case file name.
			SaveCase(false, ModDeclare.SaveFileName, true, true);
		}

		internal void SaveAs(Object sender, EventArgs e)
		{
			// Differs from Save only in passing true and an empty file name.
			SaveCase(true, "", true, true);
		}
	}
}
