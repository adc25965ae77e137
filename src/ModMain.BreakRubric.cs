/*
 * Cuts a rubric text into five levels and loads two kinds of per-chapter binary data files.
 * BreakRubric trims the text and picks a separator set from the chapter number. It splits the
 * text, pushes empty pieces to the end and places up to five pieces into levels, joining any
 * surplus into the last level. It then keeps "(see" cross-references together in one level.
 * StrNotLike supplies its word-boundary test. PolarityReader and SynReader each fill a caller's
 * ref array or list from a file under ModDeclare.sLibPath + "Data", using the encodings held in
 * ModDeclare.
 */
using System;
using System.Collections;
using System.IO;
using GalroVex;
using Nevron.Nov.Dom;
using Mono.Data.Sqlite;
using Nevron.Nov.Text;

namespace GalroVex
{
	internal partial class ModMain
	{
		
		/// <summary>
		/// Returns five strings, levels 0 to 4, cut from the trimmed text. Chapters 66 to 104 use a
		/// fixed rule. Other chapters use a rule picked by nChapter / 100. Levels with no piece
		/// hold "", and pieces past the fifth are joined into level 4. If anything throws, for
		/// example Trim on a null txtString, the catch below returns an array of five nulls rather
		/// than empty strings.
		/// </summary>
		internal static string[] BreakRubric(string txtString, int Index, int nChapter = 0)
		{
			try
			{
				string[] sRet = new string[5];
				string[] s = null;
				string sStr = "";
				string[] aL;
				int nn;
				int n;
				int nFirst = 0;
				// Taken from the incoming chapter before nChapter can be replaced further down, so
				// chapter 38 still reaches the semicolon-only split in the last branch.
				bool hackPunc = (nChapter == 38);

				s = new string[5];
				txtString = txtString.Trim();
				sRet[0] = "";
				sRet[1] = "";
				sRet[2] = "";
				sRet[3] = "";
				sRet[4] = "";
				
				// Also taken before the replacement of nChapter. Any chapter below 100 gives group
				// 0 and so ends up in the final else branch.
				int nGrp = nChapter / 100;

				nFirst = 0;
				// Chapters 66 to 104 split only on ';' and ':', so commas and spaces stay inside a
				// level.
				if (nChapter > 65 && nChapter < 105) {
					nFirst = -1;
					sStr = txtString;
					char[] charSeparatorsH = ";:".ToCharArray();
					aL = txtString.Split(charSeparatorsH);
					// Split leaves an empty piece between adjacent separators. This loop shifts
					// later pieces left over each empty one and blanks the last slot. Empties
					// gather at the end while the array keeps its length. Stepping nn back, with a
					// floor of zero, makes slots that just received a piece get checked again.
					// Example: "a", "", "b" becomes "a", "b", "".
					for (nn = 0; nn < aL.GetUpperBound(0); nn++) {
						if (aL[nn].Length == 0) {
							for (n = nn; n < aL.GetUpperBound(0); n++) {
								aL[n] = aL[n + 1];
								if (aL[n + 1].Length > 0) {
									nn--;
								}
							}
							aL[aL.GetUpperBound(0)] = "";
							if (nn < 0) {
								nn = 0;
							}
						}
					}
					// With nFirst at -1 the offset nFirst + 1 is zero, so piece k lands in level
					// k. With five or more pieces, pieces from index 5 on are appended to level 4
					// after a space. Otherwise the unused levels get "". Trailing empties left by
					// compaction still count as pieces but add only spaces, which the final Trim
					// removes.
					if (aL.GetUpperBound(0) >= (s.GetUpperBound(0) - (nFirst + 1))) {
						for (nn = 0; nn <= s.GetUpperBound(0) - (nFirst + 1); nn++) {
							s[nn + nFirst + 1] = aL[nn];
						}
						for (nn = s.GetUpperBound(0) - nFirst; nn <= aL.GetUpperBound(0); nn++) {
							s[s.GetUpperBound(0)] = s[s.GetUpperBound(0)] + " " + aL[nn];
						}
					} else {
						for (nn = 0; nn <= aL.GetUpperBound(0); nn++) {
							s[nn + nFirst + 1] = aL[nn];
						}
						for (nn = aL.GetUpperBound(0) + 1; nn <= s.GetUpperBound(0); nn++) {
							s[nn] = "";
						}
					}
				} else {
					// Chapters below 66 have nChapter replaced by -100. For them, only Index 0
					// leads to the first return below.
					if (nChapter < 66) {
						nChapter = -100;
					}
					// Groups 5 and 7 split on comma, period, colon, ampersand and space.
					// Semicolons are not separators here and stay inside pieces.
					if (nGrp == 5 | nGrp == 7) {
						char[] charSeparatorsB = ",.:& ".ToCharArray();
						aL = txtString.Split(charSeparatorsB);
						for (nn = 0; nn < aL.GetUpperBound(0); nn++) {
							if (aL[nn].Length == 0) {
								for (n = nn; n < aL.GetUpperBound(0); n++) {
									aL[n] = aL[n + 1];
									if (aL[n + 1].Length > 0) {
										nn--;
									}
								}
								aL[aL.GetUpperBound(0)] = "";
								if (nn < 0) {
									nn = 0;
								}
							}
						}
						// Same placement as every group: the first five pieces fill levels 0 to 4,
						// and the rest are appended to level 4 with spaces.
						if (aL.GetUpperBound(0) >= s.GetUpperBound(0)) {
							for (nn = 0; nn <= s.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
							}
							for (nn = s.GetUpperBound(0) + 1; nn <= aL.GetUpperBound(0); nn++) {
								s[s.GetUpperBound(0)] = s[s.GetUpperBound(0)] + " " + aL[nn];
							}
						} else {
							for (nn = 0; nn <= aL.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
							}
							for (nn = aL.GetUpperBound(0) + 1; nn <= s.GetUpperBound(0); nn++) {
								s[nn] = "";
							}
						}
					} else if (nGrp == 9 | nGrp == 10 | nGrp == 12 | nGrp == 13 | nGrp == 14 | nGrp == 16 | nGrp == 19 | nGrp == 20 | nGrp == 21 | nGrp == 22 | nGrp > 22) {
						nFirst = -1;
						sStr = txtString;
						char[] charSeparatorsG = ";:".ToCharArray();
						aL = txtString.Split(charSeparatorsG);
						for (nn = 0; nn < aL.GetUpperBound(0); nn++) {
							if (aL[nn].Length == 0) {
								for (n = nn; n < aL.GetUpperBound(0); n++) {
									aL[n] = aL[n + 1];
									if (aL[n + 1].Length > 0) {
										nn--;
									}
								}
								aL[aL.GetUpperBound(0)] = "";
								if (nn < 0) {
									nn = 0;
								}
							}
						}
						if (aL.GetUpperBound(0) >= (s.GetUpperBound(0) - (nFirst + 1))) {
							for (nn = 0; nn <= s.GetUpperBound(0) - (nFirst + 1); nn++) {
								s[nn + nFirst + 1] = aL[nn];
							}
							for (nn = s.GetUpperBound(0) - nFirst; nn <= aL.GetUpperBound(0); nn++) {
								s[s.GetUpperBound(0)] = s[s.GetUpperBound(0)] + " " + aL[nn];
							}
						} else {
							for (nn = 0; nn <= aL.GetUpperBound(0); nn++) {
								s[nn + nFirst + 1] = aL[nn];
							}
							for (nn = aL.GetUpperBound(0) + 1; nn <= s.GetUpperBound(0); nn++) {
								s[nn] = "";
							}
						}
					} else if (nGrp == 11 | nGrp == 18) {
						// Groups 11 and 18 split only on ';' and skip compaction, so "a;;b" gives
						// the levels "a", "", "b".
						char[] charSeparatorsF = ";".ToCharArray();
						aL = txtString.Split(charSeparatorsF);
						// Five pieces or fewer are copied straight, and the remaining levels are
						// set to "".
						if (aL.GetUpperBound(0) <= 4) {
							for (nn = 0; nn <= aL.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
							}
							for (int i = nn; i <= 4; i++) {
								s[i] = "";
							}
						} else {
							// With more than five pieces, the first four fill levels 0 to 3. Every
							// piece from index 4 on is joined into level 4 with single spaces.
							// Example: "a;b;c;d;e;f" gives "a", "b", "c", "d", "e f".
							for (nn = 0; nn < s.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
							}
							s[s.GetUpperBound(0)] = "";
							for (int i = nn; i <= aL.GetUpperBound(0); i++) {
								s[s.GetUpperBound(0)] = s[s.GetUpperBound(0)] + aL[i].Replace(";", "") + " ";
							}
							s[s.GetUpperBound(0)] = s[s.GetUpperBound(0)].TrimEnd();
						}
					} else if (nGrp == 6) {
						// Group 6 splits on the default set including ';' and strips commas. It
						// then applies the parenthesis fold described below.
						char[] charSeparatorsE = null;
						charSeparatorsE = ",.:&; ".ToCharArray();
						aL = txtString.Split(charSeparatorsE);
						for (nn = 0; nn < aL.GetUpperBound(0); nn++) {
							aL[nn] = aL[nn].Replace(",", "");
							if (aL[nn].Length == 0) {
								for (n = nn; n < aL.GetUpperBound(0); n++) {
									aL[n] = aL[n + 1];
									if (aL[n + 1].Length > 0) {
										nn--;
									}
								}
								aL[aL.GetUpperBound(0)] = "";
								if (nn < 0) {
									nn = 0;
								}
							}
						}
						// If the second piece begins with "(" and is not a "(see" reference, it
						// is folded into the first level. Pieces up to one containing ")" are
						// folded in too, so a parenthesised note is not split across levels. After
						// that, the emptied slots are compacted again.
						if (aL.GetUpperBound(0) > 0) {
							if (aL[1].IndexOf("(", StringComparison.CurrentCultureIgnoreCase) == 0 && aL[1].ToLower().IndexOf("(see", StringComparison.CurrentCultureIgnoreCase) == -1) {
								aL[0] = aL[0] + " " + aL[1];
								aL[1] = "";
								for (nn = 2; nn <= aL.GetUpperBound(0); nn++) {
									if (aL[nn].IndexOf(")", StringComparison.CurrentCultureIgnoreCase) > -1) {
										for (n = 1; n <= nn; n++) {
											aL[0] = aL[0] + " " + aL[n];
											aL[n] = "";
										}
									}
								}
								for (nn = 0; nn < aL.GetUpperBound(0); nn++) {
									if (aL[nn].Length == 0) {
										for (n = nn; n < aL.GetUpperBound(0); n++) {
											aL[n] = aL[n + 1];
											if (aL[n + 1].Length > 0) {
												nn--;
											}
										}
										aL[aL.GetUpperBound(0)] = "";
										if (nn < 0) {
											nn = 0;
										}
									}
								}
							}
						}
						// Any ';' found in a level is removed during placement.
						if (aL.GetUpperBound(0) >= s.GetUpperBound(0)) {
							for (nn = 0; nn <= s.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
								if (s[nn].IndexOf(";", StringComparison.CurrentCultureIgnoreCase) > -1) {
									s[nn] = s[nn].Replace(";", "");
								}
							}
							for (nn = s.GetUpperBound(0) + 1; nn <= aL.GetUpperBound(0); nn++) {
								s[s.GetUpperBound(0)] = s[s.GetUpperBound(0)] + " " + aL[nn];
								if (s[s.GetUpperBound(0)].IndexOf(";", StringComparison.Ordinal) > -1) {
									s[s.GetUpperBound(0)] = s[s.GetUpperBound(0)].Replace(";", "");
								}
							}
						} else {
							for (nn = 0; nn <= aL.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
								if (s[nn].IndexOf(";", StringComparison.CurrentCultureIgnoreCase) > -1) {
									s[nn] = s[nn].Replace(";", "");
								}
							}
							for (nn = aL.GetUpperBound(0) + 1; nn <= s.GetUpperBound(0); nn++) {
								s[nn] = "";
							}
						}
					} else if (nGrp == 15) {
						// Group 15 splits on comma, period, colon, ampersand and space. It keeps
						// ';' inside pieces and has no parenthesis fold.
						char[] charSeparatorsC = null;
						if (hackPunc) {
							if (txtString.IndexOf(";", StringComparison.CurrentCultureIgnoreCase) > -1) {
								charSeparatorsC = ";".ToCharArray();
							} else {
								charSeparatorsC = ",.:& ".ToCharArray();
							}
						} else {
							charSeparatorsC = ",.:& ".ToCharArray();
						}
						aL = txtString.Split(charSeparatorsC);
						for (nn = 0; nn < aL.GetUpperBound(0); nn++) {
							aL[nn] = aL[nn].Replace(",", "");
							if (aL[nn].Length == 0) {
								for (n = nn; n < aL.GetUpperBound(0); n++) {
									aL[n] = aL[n + 1];
									if (aL[n + 1].Length > 0) {
										nn--;
									}
								}
								aL[aL.GetUpperBound(0)] = "";
								if (nn < 0) {
									nn = 0;
								}
							}
						}
						if (aL.GetUpperBound(0) >= s.GetUpperBound(0)) {
							for (nn = 0; nn <= s.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
							}
							for (nn = s.GetUpperBound(0) + 1; nn <= aL.GetUpperBound(0); nn++) {
								s[s.GetUpperBound(0)] = s[s.GetUpperBound(0)] + " " + aL[nn];
							}
						} else {
							for (nn = 0; nn <= aL.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
							}
							for (nn = aL.GetUpperBound(0) + 1; nn <= s.GetUpperBound(0); nn++) {
								s[nn] = "";
							}
						}
					} else {
						// For chapter 38 with a ';' in the text, only ';' separates, so spaces
						// stay inside levels. Otherwise ';' is added to the usual set. Example:
						// "Head, pain. Severe" splits into Head, "", pain, "", Severe. Compaction
						// turns this into Head, pain, Severe, "", "".
						char[] charSeparatorsD = null;
						if (hackPunc) {
							if (txtString.IndexOf(";", StringComparison.CurrentCultureIgnoreCase) > -1) {
								charSeparatorsD = ";".ToCharArray();
							} else {
								charSeparatorsD = ",.:& ".ToCharArray();
							}
						} else {
							charSeparatorsD = ",.:;& ".ToCharArray();
						}
						aL = txtString.Split(charSeparatorsD);
						for (nn = 0; nn < aL.GetUpperBound(0); nn++) {
							aL[nn] = aL[nn].Replace(",", "");
							if (aL[nn].Length == 0) {
								for (n = nn; n < aL.GetUpperBound(0); n++) {
									aL[n] = aL[n + 1];
									if (aL[n + 1].Length > 0) {
										nn--;
									}
								}
								aL[aL.GetUpperBound(0)] = "";
								if (nn < 0) {
									nn = 0;
								}
							}
						}
						// Same parenthesis fold as in group 6. Example: "Pain (dull) head" splits
						// on spaces into Pain, (dull), head. The fold makes level 0 "Pain (dull)",
						// and after compaction level 1 holds "head".
						if (aL.GetUpperBound(0) > 0) {
							if (aL[1].IndexOf("(", StringComparison.CurrentCultureIgnoreCase) == 0 && aL[1].ToLower().IndexOf("(see", StringComparison.CurrentCultureIgnoreCase) == -1) {
								aL[0] = aL[0] + " " + aL[1];
								aL[1] = "";
								for (nn = 2; nn <= aL.GetUpperBound(0); nn++) {
									if (aL[nn].IndexOf(")", StringComparison.CurrentCultureIgnoreCase) > -1) {
										for (n = 1; n <= nn; n++) {
											aL[0] = aL[0] + " " + aL[n];
											aL[n] = "";
										}
									}
								}
								for (nn = 0; nn < aL.GetUpperBound(0); nn++) {
									if (aL[nn].Length == 0) {
										for (n = nn; n < aL.GetUpperBound(0); n++) {
											aL[n] = aL[n + 1];
											if (aL[n + 1].Length > 0) {
												nn--;
											}
										}
										aL[aL.GetUpperBound(0)] = "";
										if (nn < 0) {
											nn = 0;
										}
									}
								}
							}
						}
						if (aL.GetUpperBound(0) >= s.GetUpperBound(0)) {
							for (nn = 0; nn <= s.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
							}
							for (nn = s.GetUpperBound(0) + 1; nn <= aL.GetUpperBound(0); nn++) {
								s[s.GetUpperBound(0)] = s[s.GetUpperBound(0)] + " " + aL[nn];
							}
						} else {
							for (nn = 0; nn <= aL.GetUpperBound(0); nn++) {
								s[nn] = aL[nn];
							}
							for (nn = aL.GetUpperBound(0) + 1; nn <= s.GetUpperBound(0); nn++) {
								s[nn] = "";
							}
						}
					}
				}
				// Level 0 is skipped. In levels 1 to 4, ";;" becomes ";". The first level
				// containing "(see" absorbs all later levels and those are emptied. Example: Pain,
				// (see, Head, "", "" becomes Pain, "(see Head", "", "", "" after trimming.
				for (nn = 1; nn <= 4; nn++) {
					if (s[nn] != null) {
						if (s[nn].IndexOf(";;", StringComparison.CurrentCultureIgnoreCase) > -1) {
							s[nn] = s[nn].Replace(";;", ";");
						}
						if (s[nn].ToLower().IndexOf("(see", 0, StringComparison.CurrentCultureIgnoreCase) > -1) {
							for (n = nn + 1; n <= 4; n++) {
								s[nn] = s[nn] + " " + s[n];
							}
							for (n = nn + 1; n <= 4; n++) {
								s[n] = "";
							}
							break;
						}
					}
				}
				// Chapters 66 and above keep their number, so they always pass this test. The same
				// goes for any chapter when Index is 0. Each level is trimmed into sRet, and a
				// null or empty level gives "".
				if (Index == 0 | nChapter == 5 | nChapter == 7 | nChapter >= 9) {
					if (4 > sRet.GetUpperBound(0)) {
						Array.Resize(ref sRet, 5);
					}
					for (nn = 0; nn <= 4; nn++) {
						if (nn <= s.GetUpperBound(0) && s[nn] != null) {
							if (s[nn].Length > 0) {
								sRet[nn] = s[nn].Trim();
							} else {
								sRet[nn] = "";
							}
						} else {
							sRet[nn] = "";
						}
					}
					return sRet;
				} else if (Index <= sRet.GetUpperBound(0)) {
					if (txtString.IndexOf(sRet[0], StringComparison.CurrentCultureIgnoreCase) == 0) {
						// The match counts as a whole word if the text ends right there. It also
						// counts if the next character is not in ModDeclare.sAllLetters, space,
						// apostrophe or hyphen.
						if (txtString.Length == sRet[0].Length || (StrNotLike(txtString.Substring(txtString.IndexOf(sRet[0], StringComparison.CurrentCultureIgnoreCase) + sRet[0].Length, 1), ModDeclare.sAllLetters + " '-"))) {
							sStr = sRet[0];
							if (sRet[1].Length == 0) {
								sRet[4] = s[4].Trim();
								sRet[3] = s[3].Trim();
								sRet[2] = s[2].Trim();
								sRet[1] = s[1].Trim();
								sRet[0] = s[0].Trim();
								goto Done;
							} else if (string.Compare(sRet[1], sRet[1], true) == 0) {
								// Each deeper level repeats the boundary test without the hyphen
								// and extends sStr with the matched level.
								if (txtString.Length == sRet[1].Length || (StrNotLike(txtString.Substring(txtString.IndexOf(sRet[1], StringComparison.CurrentCultureIgnoreCase) + 1 + sRet[1].Length - 1, 1), ModDeclare.sAllLetters + " '"))) {
									sStr = sStr + " " + sRet[1];
									if (sRet[2].Length == 0) {
										sRet[4] = s[4].Trim();
										sRet[3] = s[3].Trim();
										sRet[2] = s[2].Trim();
										sRet[1] = sRet[1].Trim();
										sRet[0] = sRet[0].Trim();
										goto Done;
									} else if (string.Compare(sRet[2], sRet[2], true) == 0) {
										if (txtString.Length == sRet[2].Length || (StrNotLike(txtString.Substring(txtString.IndexOf(sRet[2], StringComparison.CurrentCultureIgnoreCase) + 1 + sRet[2].Length - 1, 1), ModDeclare.sAllLetters + " '"))) {
											sStr = sStr + " " + sRet[2];
											if (sRet[3].Length == 0) {
												sRet[4] = s[4].Trim();
												sRet[3] = s[3].Trim();
												sRet[2] = sRet[2].Trim();
												sRet[1] = sRet[1].Trim();
												sRet[0] = sRet[0].Trim();
												goto Done;
											} else if (string.Compare(sRet[3], sRet[3], true) == 0) {
												if (txtString.Length == sRet[3].Length || (StrNotLike(txtString.Substring(txtString.IndexOf(sRet[3], StringComparison.CurrentCultureIgnoreCase) + 1 + sRet[3].Length - 1, 1), ModDeclare.sAllLetters + " '"))) {
													sStr = sStr + " " + sRet[3];
													if (sRet[4].Length == 0) {
														sRet[4] = s[4].Trim();
														sRet[3] = sRet[3].Trim();
														sRet[2] = sRet[2].Trim();
														sRet[1] = sRet[1].Trim();
														sRet[0] = sRet[0].Trim();
														goto Done;
													} else if (string.Compare(sRet[4], sRet[4], true) == 0) {
														if (txtString.Length == sRet[4].Length || (StrNotLike(txtString.Substring(txtString.IndexOf(sRet[4], StringComparison.CurrentCultureIgnoreCase) + 1 + sRet[4].Length - 1, 1), ModDeclare.sAllLetters + " '"))) {
															sStr = sStr + " " + sRet[4];
															sRet[4] = s[4].Trim();
															sRet[3] = sRet[3].Trim();
															sRet[2] = sRet[2].Trim();
															sRet[1] = sRet[1].Trim();
															sRet[0] = sRet[0].Trim();
															goto Done;
														}
													}
													sRet[4] = s[4].Trim();
													sRet[3] = sRet[3].Trim();
													sRet[2] = sRet[2].Trim();
													sRet[1] = sRet[1].Trim();
													sRet[0] = sRet[0].Trim();
													goto Done;
												}
											}
											sRet[4] = s[4].Trim();
											sRet[3] = s[3].Trim();
											sRet[2] = sRet[2].Trim();
											sRet[1] = sRet[1].Trim();
											sRet[0] = sRet[0].Trim();
											goto Done;
										}
									}
									sRet[4] = s[4].Trim();
									sRet[3] = s[3].Trim();
									sRet[2] = s[2].Trim();
									sRet[1] = sRet[1].Trim();
									sRet[0] = sRet[0].Trim();
									goto Done;
								}
							}
							sRet[4] = s[4].Trim();
							sRet[3] = s[3].Trim();
							sRet[2] = s[2].Trim();
							sRet[1] = s[1].Trim();
							sRet[0] = sRet[0].Trim();
							goto Done;
						}
					}
					sRet[4] = s[4].Trim();
					sRet[3] = s[3].Trim();
					sRet[2] = s[2].Trim();
					sRet[1] = s[1].Trim();
					sRet[0] = s[0].Trim();
				} else {
					// An Index above 4 for a chapter below 66 gets a plain trimmed copy. sRet
					// already has five slots, so the resize keeps that length.
					Array.Resize(ref sRet, 5);
					sRet[4] = s[4].Trim();
					sRet[3] = s[3].Trim();
					sRet[2] = s[2].Trim();
					sRet[1] = s[1].Trim();
					sRet[0] = s[0].Trim();
				}
				// Any slot still null is set to "", so the normal paths never hand back null
				// entries.
				Done:
				s = null;
				for (nn = 0; nn <= sRet.GetUpperBound(0); nn++) {
					if (sRet[nn] == null) {
						sRet[nn] = "";
					}
				}
				return sRet;
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
			// Only reached through the catch. Its five entries are null.
			return new string[5];
		}
		
		// Note, do not compare this with INSTR. It is the reverse.
		internal static bool StrLike(string sValue, string sRef)
		{
			foreach (char cc in sValue.ToCharArray()) {
				if (sRef.IndexOfAny(cc.ToString().ToCharArray()) > -1) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The negation of StrLike: true when no character of sValue occurs in sRef, and also for
		/// an empty sValue. BreakRubric calls it with a one-character substring.
		/// </summary>
		internal static bool StrNotLike(string sValue, string sRef)
		{
			foreach (char cc in sValue.ToCharArray()) {
				if (sRef.IndexOfAny(cc.ToString().ToCharArray()) > -1) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Replaces apol with one Polarities per 8-byte record of the chapter's SDP file, whose
		/// name carries the chapter code padded to five digits. Each record holds two unsigned
		/// 32-bit codes.
		/// </summary>
		public static void PolarityReader(int nChCode, ref Polarities[] apol)
		{
			System.IO.FileStream stm = null;
			System.IO.BinaryReader rdr = null;

			// The .bnu file is preferred over .bin, with a different encoding for each.
			// BinaryReader ignores the encoding when reading integers. A missing .bin makes the
			// FileStream constructor throw before the try, so the exception reaches the caller.
			if (System.IO.File.Exists(ModDeclare.sLibPath + "Data/SDP" + nChCode.ToString("00000") + ".bnu")) {
				stm = new System.IO.FileStream(ModDeclare.sLibPath + "Data/SDP" + nChCode.ToString("00000") + ".bnu", System.IO.FileMode.Open);
				rdr = new System.IO.BinaryReader(stm, ModDeclare.fEncU);
			} else {
				stm = new System.IO.FileStream(ModDeclare.sLibPath + "Data/SDP" + nChCode.ToString("00000") + ".bin", System.IO.FileMode.Open);
				rdr = new System.IO.BinaryReader(stm, ModDeclare.fEncA);
			}
			int n = 0;
			try {
				rdr.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
				long nLen = rdr.BaseStream.Length;

				// The array is sized at one slot per 8 bytes. The resize below runs only when the
				// stream length is not a multiple of 8.
				apol = new Polarities[(nLen / 8)];
				n = -1;
				while (rdr.BaseStream.Position < nLen) {
					n = n + 1;
					if (n > apol.GetUpperBound(0)) {
						Array.Resize(ref apol, n + 1);
					}
					long cd1 = Convert.ToInt64(rdr.ReadUInt32());
					// Codes below 1,000,000 are made absolute by adding the chapter code times
					// 1,000,000. Example: chapter 12 and code 345 give 12000345. Larger codes are
					// kept as they are.
					if (cd1 < 1000000) {
						cd1 = cd1 + Convert.ToInt64(nChCode) * 1000000;
					}
					long cd2 = Convert.ToInt64(rdr.ReadUInt32());
					if (cd2 < 1000000) {
						cd2 = cd2 + Convert.ToInt64(nChCode) * 1000000;
					}
					apol[n] = new Polarities(cd1, cd2);
				}
				return;
			} catch (Exception ex) {
				// After a read error the message is shown. apol keeps the array allocated above,
				// with slots past the failure left at their default value. The finally block
				// closes the reader and stream on every path.
				ModMain.ShowMessage(ex.Message, "Polarity Reader");
				rdr.Close();
				stm.Close();
				return;
			} finally {
				rdr.Close();
				stm.Close();
			}
		}
		
		/// <summary>
		/// aList is always replaced with a new list, so a missing SYN file leaves the caller with
		/// an empty list.
		/// </summary>
		internal static void SynReader(int nChCode, ref ArrayList aList)
		{
			aList = new ArrayList();
			if (System.IO.File.Exists(ModDeclare.sLibPath + "Data" + System.IO.Path.DirectorySeparatorChar + "SYN" + nChCode.ToString("00000") + ".bnu")) {
				System.IO.FileStream stm = null;
				BinaryReader rdr = null;

				// The file is known to exist at this point, so OpenOrCreate just opens it.
				stm = new System.IO.FileStream(ModDeclare.sLibPath + "Data" + System.IO.Path.DirectorySeparatorChar + "SYN" + nChCode.ToString("00000") + ".bnu", System.IO.FileMode.OpenOrCreate);
				rdr = new System.IO.BinaryReader(stm, ModDeclare.fEncU);
				ModDeclare.NewRepData nrd = new ModDeclare.NewRepData();
				while (rdr.BaseStream.Position < rdr.BaseStream.Length) {
					// Each record is seven length-prefixed strings in this fixed order, decoded
					// with ModDeclare.fEncU. A truncated record makes ReadString throw out of this
					// method before the sort and the Close calls.
					nrd = new ModDeclare.NewRepData {
						sTextDe = rdr.ReadString(),
						sTextUk = rdr.ReadString(), 
						sSy = rdr.ReadString(), 
						sUDe = rdr.ReadString(), 
						sUUk = rdr.ReadString(),
						sBI = rdr.ReadString(), 
						sP = rdr.ReadString()
					};
					aList.Add(nrd);
				}
				// Sorting runs once, after every record is loaded, in the order defined by
				// ClsCompare.NRDSort.
				aList.Sort(new ClsCompare.NRDSort());
				rdr.Close();
				stm.Close();
			}
		}

	}
}
