/*
 * Text field for a FrmSearch window that acts on key releases. Submit keys trigger btnOK's click,
 * some keys move through the PnlWords suggestion list, and other keys rebuild that list from
 * ModDeclare word lists. The last space-separated token of the text is both the prefix for
 * matching and the part replaced when a suggestion is accepted.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace GalroVex
{
	public class EnterTextField : NSTextField
	{
		public EnterTextField()
		{
		}

		public EnterTextField(CGRect rect) : base(rect) {
			RegisterForDraggedTypes(new[] { "NSFilenamesPboardType" });
		}

		public override void KeyUp(NSEvent theEvent) {
			FrmSearch frm = (FrmSearch)Window;
			NSTableView tb = frm.LstWords;
			bool bVal = (theEvent.KeyCode == 36 || theEvent.KeyCode == 76);
			// Fields with Tag 1 never show suggestions: they submit when the search is loaded and
			// ignore every other key.
			if (bVal && ModDeclare.bSearchLoaded && Tag == 1) {
				frm.ButtonClick(frm.btnOK, new EventArgs());
				return;
			}
			else if (Tag == 1) {
				return;
			}
			if (bVal && ModDeclare.bSearchLoaded && frm.PnlWords.Hidden)	{
				frm.ButtonClick(frm.btnOK, new EventArgs());
			}
			else if (bVal && Tag == 0 && !frm.PnlWords.Hidden && tb.SelectedRow > -1) {
				int nVal = (int)tb.SelectedRow;
				if (nVal == -1) {
					return;
				}

				string[] aStr = StringValue.Split(" ", StringSplitOptions.None);
				string sSWs = aStr[aStr.GetUpperBound(0)];

				// Replaces the last token with the chosen word, so "red ap" plus "apple" gives
				// "red apple"; a trailing space leaves an empty token, so the word is simply
				// appended.
				StringValue = StringValue.Substring(0, StringValue.Length - sSWs.Length) + ((WordSource)tb.DataSource).Wd[nVal];
				frm.PnlWords.Hidden = true;
				tb.DeselectRow(nVal);
				BecomeFirstResponder();

				// Puts the caret at the end with nothing selected, so typing continues after the
				// inserted word.
				CurrentEditor.SelectedRange = new NSRange(StringValue.Length, 0);
			}
			else if (bVal && ModDeclare.bSearchLoaded && Tag == 0 && tb.SelectedRow == -1) {
				frm.ButtonClick(frm.btnOK, new EventArgs());
				return;
			}
			else if (theEvent.KeyCode == 53 || (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.FunctionKeyMask) && theEvent.KeyCode == 13)) {
				Window.Close();
				return;
			}
			else if (theEvent.KeyCode == 125) {
				if (!frm.PnlWords.Hidden) {
					int nVal = (int)tb.SelectedRow + 1;
					if (nVal == tb.RowCount) {
						nVal = 0;
					}
					tb.BecomeFirstResponder();
					tb.SelectRow(nVal, false);
					return;
				}
			}
			else if (theEvent.KeyCode == 126) {
				if (!frm.PnlWords.Hidden) {
					int nVal = (int)tb.SelectedRow - 1;
					// With no row selected, -1 becomes -2 here, so the selection jumps to the last
					// row, as it does from row 0.
					if (nVal < 0) {
						nVal = (int)tb.RowCount - 1;
					}
					tb.BecomeFirstResponder();
					tb.SelectRow(nVal, false);
					return;
				}
			}
			else if (theEvent.KeyCode != 123 && theEvent.KeyCode != 124) {
				string[] aStr = StringValue.Split(" ", StringSplitOptions.None);
				string sSWs = aStr[aStr.GetUpperBound(0)];
				string sVal;

				if (ModDeclare.bShowSearchWords && sSWs.Length > 2) { // first show a dropdown list of the first search words
					nfloat fWd = 0;
					NSStringAttributes sa;
					CGSize ptSz;
					nfloat xPos = 0;

					sa = new NSStringAttributes {
						Font = NSFont.FromFontName("Verdana", 9)
					};
					ptSz = NSStringDrawing_NSString.StringSize((NSString)frm.LstWords.TableColumns()[0].Title, sa);
					fWd = ptSz.Width + 20;
					// The panel's horizontal offset is the width of the text with the token
					// removed, measured in the same font.
					xPos = NSStringDrawing_NSString.StringSize((NSString)StringValue.Replace(sSWs, ""), sa).Width;

					WordSource ws = new WordSource();
					int nIdx = 0;
					// A value of 1 in either index selects aAthIndex and 2 selects LPlainMMWords;
					// any other value leaves ws empty, which hides the panel.
					if (ModDeclare.nTabCtlIndex == 1 || ModDeclare.srchIndex == 1) {
						nIdx = 1;
					}
					else if (ModDeclare.nTabCtlIndex == 2 || ModDeclare.srchIndex == 2) {
						nIdx = 2;
					}
					try {
						switch (nIdx) {
							case 1:
								for (int i = 0; i < ModDeclare.aAthIndex.Count; i++) {
									sVal = ModDeclare.aAthIndex[i];
									// Case-sensitive prefix match; fWd grows to the widest match.
									if (sVal.StartsWith(sSWs)) {
										ptSz = NSStringDrawing_NSString.StringSize((NSString)sVal, sa);
										ws.Wd.Add(sVal);
										if (fWd < ptSz.Width) {
											fWd = ptSz.Width;
										}
									}
								}
								frm.LstWords.DataSource = ws;
								frm.LstWords.Delegate = new WordDelegate(ws);
								break;
							case 2:
								for (int i = 0; i < ModDeclare.LPlainMMWords.Count; i++) {
									sVal = ModDeclare.LPlainMMWords[i];
									if (sVal.StartsWith(sSWs)) {
										ptSz = NSStringDrawing_NSString.StringSize((NSString)sVal, sa);
										ws.Wd.Add(sVal);
										if (fWd < ptSz.Width) {
											fWd = ptSz.Width;
										}
									}
								}
								frm.LstWords.DataSource = ws;
								frm.LstWords.Delegate = new WordDelegate(ws);
								break;
						}
					}
					catch (Exception ex) {
						ex.Message.ToString();
					}

					if (ws.Wd.Count > 0) {
						// Each row takes 24 points, plus two rows of padding, capped at 200: 3
						// matches give 120, 7 give 216 and are cut to 200, and one match's 72 is
						// raised to 90.
						int nBottom = (ws.Wd.Count + 2) * 24;
						if (nBottom > 200) {
							nBottom = 200;
						}
						if (nBottom == 72) {
							nBottom = 90;
						}
						// The width is 1.5 times the larger of the column title width plus 20 and
						// the widest match.
						frm.PnlWords.SetFrameSize(new CGSize((float)fWd * 1.5f, nBottom));
						frm.PnlWords.SetFrameOrigin(new CGPoint((float)((float)frm.Text1.Frame.Left + xPos), (float)frm.Text1.Frame.Top - nBottom));
						frm.PnlWords.Hidden = false;
					}
					else {
						frm.PnlWords.Hidden = true;
					}
				}
				else {
					frm.PnlWords.Hidden = true;
				}
			}
		}
	}
}
