/*
 * Handles the main window's close: first offering to save an open case, then saving edited notes,
 * closing other windows, writing layout, colours and option flags to settings, deleting leftover
 * temp save files and ending the process. WindowShouldClose runs before WillClose and can veto the
 * close, while WillClose cannot. Both read and write shared static state in ModDeclare, such as
 * bSaveCheck, bRTBEdit and bReset. When bReset is true, WillClose skips everything except notes
 * saving, temp-file cleanup and exit. Several settings blocks catch and discard exceptions, so a
 * failing step stops only the rest of its own block.
 */
using System;



using AppKit;

using Foundation;

using System.IO;
using System.Collections.Generic;
using Nevron.Nov.Text;
using Nevron.Nov.Text.Formats;



namespace GalroVex
{
	internal class WDelegate : NSWindowDelegate
	{
		public override void DidResize(NSNotification notification)
		{
			((NSWindow)notification.Object).ToString();


		}
		public override void DidEndLiveResize(NSNotification notification)
		{

			((NSWindow)notification.Object).ToString();

		}

		/// <summary>
		/// Returns the requested size unchanged, so resizing is not limited here.
		/// </summary>
		public override CoreGraphics.CGSize WillResize(NSWindow sender, CoreGraphics.CGSize toFrameSize)
		{
			((NSWindow)sender).ToString();

			return toFrameSize;

		}


		/// <summary>
		/// Prompts only when a temp case file name is set, at least one clip form is open and
		/// bSaveCheck is set, and otherwise allows the close. Returning false keeps the window
		/// open. Any exception during the prompt or the save is discarded and the close goes ahead.
		/// </summary>
		public override bool WindowShouldClose(NSObject sender)
		{
			nint yesno;
			try
			{

				MainWindow form = (MainWindow)sender;

				if (ModDeclare.sTempFile.Length > 0 && ModDeclare.cClipform.Count > 0 && ModDeclare.bSaveCheck)
				{
					// The First button saves, the Second clears bSaveCheck, and the Third vetoes
					// the close.
					yesno = ModMain.AskYNC(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode86_str), ModLocal.GetLocalString("Save Current Case"));

					if (yesno == (int)NSAlertButtonReturn.First)
					{
						// With no stored file name, SaveCase gets an empty name and an extra true
						// argument in place of the stored path.
						if (ModDeclare.SaveFileName != null)
						{
							form.SaveCase(false, ModDeclare.SaveFileName, true);
						}
						else
						{
							form.SaveCase(false, "", true,true);
						}
					}
					else if (yesno == (int)NSAlertButtonReturn.Second)
					{
						// Clearing bSaveCheck lets this close go ahead and stops later close
						// attempts from prompting.
						ModDeclare.bSaveCheck = false;
					}
					else if (yesno == (int)NSAlertButtonReturn.Third)
					{
						// bSaveCheck stays set on Cancel, so a second close attempt will prompt
						// again.
						ModDeclare.bSaveCheck = true;
						return false;
					}
				}
			}
			catch (Exception e)
			{
				_ = e.Message;
			}


			return true;

		}


		/// <summary>
		/// Form is the closing window cast to MainWindow, so this delegate must only serve a
		/// MainWindow. The sequence is notes save and reindex, then window closing and settings
		/// writes unless bReset is set, then temp cleanup and process exit.
		/// </summary>
		public override void WillClose(NSNotification notification)
		{
			string myFile;
			MainWindow Form = (MainWindow)((NSWindow)notification.Object);

			if (ModDeclare.MyFile != null && ModDeclare.MyFile.Length > 0)
			{
				// Only an edited notes file prompts. Any answer but the first button leaves
				// bRTBEdit set and the file unsaved.
				if (ModDeclare.bRTBEdit)
				{
					myFile = ModDeclare.MyFile;
					if (ModMain.AskYN(ModLocal.GetLocalString("Do you want to reindex all your My Notes files?"), ModLocal.GetLocalString("My Notes")) == (int)NSAlertButtonReturn.First)
					{
						NTextFormat fmt=new NRtfTextFormat(); 
						// If the first RTF save throws, the same save runs once more, and a second
						// exception is not caught here and leaves WillClose.
						try
						{
							Form.mmdv1.SaveToFile(myFile, fmt);
						}
						catch 
						{
							Form.mmdv1.SaveToFile(myFile, fmt);
						}
						
						// ReIndexMyNotes has an event-handler signature, so it is called with a
						// new object as sender and new EventArgs.
						ModMain2.ReIndexMyNotes(new System.Object(), new System.EventArgs());
						ModDeclare.bRTBEdit = false;
					}
				}
			}
			// With bReset true, all window closing and settings writes below are skipped.
			if (ModDeclare.bReset == false)
			{
				string sfile = ModDeclare.sIniFile;

				try
				{
					// Clip forms and repertory chart forms close both their window and their
					// controller, while analysis forms close only the controller.
					foreach (KeyValuePair<int, FrmClipController> Clipform in ModDeclare.cClipform)
					{
						Clipform.Value.Window.Close();
						Clipform.Value.Close();
					}

					foreach (KeyValuePair<int, frmRepChartController> cForms in ModDeclare.cRepertForm)
					{
						cForms.Value.Window.Close();
						cForms.Value.Close();
					}
					foreach (KeyValuePair<string, frmRepAnalyseController> cForms in ModDeclare.cRepAnForm)
					{
						cForms.Value.Close();
					}


					// Windows are matched by full type-name string, so a subclass of MainWindow
					// would not match and would be closed.
					for (int n1=0;n1<NSApplication.SharedApplication.Windows.Length;n1++)
					{
						NSWindow item;
						item = NSApplication.SharedApplication.Windows[n1];

						// The main window is left open
						if (item.GetType().ToString() != "GalroVex.MainWindow")
						{
							item.Close();
						}
					}

					// The closing window's frame goes under the Main Window key in the file named
					// by sIniFile.
					ModMain.SetRectValue("Settings", "Main Window", Form.Frame, sfile);

					NSOutlineView outlineview;
					outlineview = Form.vwBookView;
					// Book settings are written only when a row is selected, because SelectedRow
					// is -1 when nothing is.
					if (outlineview.SelectedRow > -1)
					{
						BookChap data = (BookChap) outlineview.ItemAtRow(outlineview.SelectedRow);
						
						string BookName ;

						// A child item is stored as parent and name joined by a colon, so parent
						// 'A' and name 'B' give 'A:B', while a top-level item uses its name alone.
						if (data.SParent.Length > 0)
						{
							BookName = data.SParent + ":" + data.Name;
						}
						else
						{
							BookName = data.Name;
						}
						// Tab 1 stores the selected book as Repertory and keeps sLastMM, tab 2
						// stores it as MateriaMedica and keeps sLastRep, and any other tab stores
						// both last values.
						switch (ModDeclare.nTabCtlIndex)
						{
							case 1:
								ModMain.SetStringValue("Settings", "Repertory", BookName, sfile);
								ModMain.SetStringValue("Settings", "MateriaMedica", ModDeclare.sLastMM, sfile);
								break;
							case 2:
								ModMain.SetStringValue("Settings", "Repertory", ModDeclare.sLastRep, sfile);
								ModMain.SetStringValue("Settings", "MateriaMedica", BookName, sfile);
								break;
							default:
								ModMain.SetStringValue("Settings", "Repertory", ModDeclare.sLastRep, sfile);
								ModMain.SetStringValue("Settings", "MateriaMedica", ModDeclare.sLastMM, sfile);
								break;
						}
						if (ModDeclare.bShowHier == false)
						{
							ModMain.SetIntValue("Settings", "Repertory Last Position", Form.sl1.IntValue, sfile);
						}
						else
						{
							ModMain.SetIntValue("Settings", "Repertory Last Position", Form.sl1.IntValue, sfile);
						}
					}


				}
				catch (Exception mye)
				{
					_ = mye.Message;
				}

				// Widths come from the first three subviews of the content view's first subview.
				// If that layout differs, the index throws and the rest of this block is skipped.
				try
				{
					double cellWidth = (double)Form.ContentView.Subviews[0].Subviews[0].Frame.Width;
					// The width is truncated and then reduced by one, so a width of 200.6 stores
					// 199.
					ModMain.SetIntValue("Settings", "TreeWidth", (int)cellWidth - 1, sfile);

					cellWidth = (double)Form.ContentView.Subviews[0].Subviews[1].Frame.Width;
					ModMain.SetIntValue("Settings", "CBWidth", (int)(cellWidth), sfile);

					cellWidth = (double)Form.ContentView.Subviews[0].Subviews[2].Frame.Width;
					ModMain.SetIntValue("Settings", "MainWidth", (int)(cellWidth), sfile);


					ModMain.SetFloatValue("Settings", "Indentation level", ModDeclare.nIndentFactor, sfile);
					ModMain.SetFloatValue("Settings", "Repertory Columns", ModDeclare.nRepColumns, sfile);
					ModMain.SetBoolValue("Settings", "Show Remedies by Grade", ModDeclare.bRemOrder.ToString(), sfile);

					ModLoadSave.SaveChartColours();

					string col;
					// Fifteen text colours are saved from fntCol indices 0 to 14, so fntCol needs
					// at least 15 entries. Index 14 falls to the default case and is saved as
					// Difference.
					for (int lloop = 0; lloop < 15; lloop++)
					{
						switch (lloop)
						{
							case 0:
								col = "Grade 1";
								break;
							case 1:
								col = "Grade 2";
								break;
							case 2:
								col = "Grade 3";
								break;
							case 3:
								col = "Grade 4";
								break;
							case 4:
								col = "Grade 5";
								break;
							case 5:
								col = "Rep Grade 0";
								break;
							case 6:
								col = "Rep Grade 1";
								break;
							case 7:
								col = "Rep Grade 2";
								break;
							case 8:
								col = "Rep Grade 3";
								break;
							case 9:
								col = "Rep Grade 4";
								break;
							case 10:
								col = "Rep Grade 5";
								break;
							case 11:
								col = "Total Count";
								break;
							case 12:
								col = "Grade Total";
								break;
							case 13:
								col = "Values";
								break;
							default:
								col = "Difference";
								break;
						}
						ModLoadSave.SaveColour(ModDeclare.fntCol[lloop], col);
					}

					//Colours;
					ModLoadSave.SaveColour(ModDeclare.cRepBackCol, "Background colour");
					ModLoadSave.SaveColour(ModDeclare.cRemBackCol, "Rem Background colour");

					ModLoadSave.SaveColour(ModDeclare.cTreeBackCol, "Tree Background colour");
					ModLoadSave.SaveColour(ModDeclare.cTreeForeCol, "Tree Foreground colour");
					ModLoadSave.SaveColour(ModDeclare.cCBBackCol, "Clip Background Colour");


					ModLoadSave.SaveColour(ModDeclare.cBackColorLeft, "BackgroundColour1");
					ModLoadSave.SaveColour(ModDeclare.cBackColorRight, "BackgroundColour2");

					ModLoadSave.SaveColour(ModDeclare.cForeColorLeft, "ForegroundColour1");
					ModLoadSave.SaveColour(ModDeclare.cForeColorRight, "ForegroundColour2");

					ModLoadSave.SaveColour(ModDeclare.cRepForeCol, "Rep Foreground colour");

					//Booleans
					ModMain.SetBoolValue("Settings", "Show Hierarchic", ModDeclare.bShowHier.ToString().ToLower(), sfile);
					ModMain.SetBoolValue("Settings", "Show remedy count Clipboard", ModDeclare.bShowRemCountClip.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Show remedy count", ModDeclare.bShowRemCount.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Synonym MM", ModDeclare.bSynMM.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Stemming MM", ModDeclare.bStemMM.ToString(), sfile);
					// Stores the list index and scroll position of VscrValue[1] joined by a colon,
					// so 12 and 340 give '12:340'.
					ModMain.SetStringValue("Settings", "Repertory Last Position", ModDeclare.VscrValue[1].Listindex + ":" + ModDeclare.VscrValue[1].ScrollPosn, sfile);



					ModMain.SetBoolValue("Settings", "Show book clipboard", ModDeclare.bShowBkCb.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Show chapter clipboard", ModDeclare.bShowChapCb.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Show authors", ModDeclare.bShowAuthors.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Show search words", ModDeclare.bShowSearchWords.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Translate", ModDeclare.bTranslate.ToString(), sfile);


					ModMain.SetBoolValue("Settings", "Repertory search by all", ModDeclare.bRepSearchByAll.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Number rubrics rep chart", ModDeclare.bRubNum.ToString(), sfile);

					ModMain.SetBoolValue("Settings", "Show book rep chart", ModDeclare.bShowBkRep.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Show chapter rep chart", ModDeclare.bShowChapRep.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Show remedy count rep chart", ModDeclare.bShowRemCountRep.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Gridlines rep chart", ModDeclare.bShowRubricGridLines.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Show empty boxes", ModDeclare.bShowEmptyBoxes.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Show grades rep chart", ModDeclare.bGradesoff.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Automatically rerepertorise", ModDeclare.bAutoRepert.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Repertorisation equalisation", ModDeclare.bEqualisation.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Cumulative filters", ModDeclare.bCumulative.ToString(), sfile);


					ModMain.SetBoolValue("Settings", "Show grade totals", ModDeclare.bShowGradeTotals.ToString(), sfile);


					ModMain.SetBoolValue("Settings", "Show kingdom colours", ModDeclare.bShowKingCol.ToString(), sfile);


					ModMain.SetBoolValue("Settings", "Show book remedy compare chart", ModDeclare.bShowBkRxComp.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Show chapter remedy compare chart", ModDeclare.bShowChapRxComp.ToString(), sfile);

					ModMain.SetBoolValue("Settings", "Show grades", ModDeclare.bShowGrades.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Suppress rubrics with no remedies", ModDeclare.bSuppressRubNoRem.ToString(), sfile);

					ModMain.SetBoolValue("Settings", "Show crossreferences on mouseover", ModDeclare.bShowXRefonMouseOver.ToString(), sfile);
					ModMain.SetBoolValue("Settings", "Suppress forward references display", ModDeclare.bSuppressForward.ToString(), sfile);

					// The current zoom of mmdv2's content is copied into Form.nZoom and then
					// written as a float.
					Form.nZoom = Form.mmdv2.Content.ZoomFactor;
					ModMain.SetFloatValue("Settings", "MM Zoom", (float)Form.nZoom, sfile);
					ModMain.SetIntValue("Settings", "MM Alignment", (int)ModDeclare.nMMAlignment, sfile);
					ModMain.SetStringValue("Settings", "Show Remedies", ModDeclare.bShowNoRem.ToString().ToLower(), sfile);
					// The multimedia folder is written lowercased, and only for a non-empty path,
					// otherwise no MM Folder write happens.
					if ((ModDeclare.sMultiMediaPath != null) && (ModDeclare.sMultiMediaPath.Length > 0))
					{

						ModMain.SetStringValue("Settings", "MM Folder", ModDeclare.sMultiMediaPath.ToLower(), sfile);
					}

				}
				catch (Exception ex)
				{
					_ = ex.Message;
				}

				// Each compare entry gets a numbered key, RXComp0, RXComp1 and so on, with a
				// lowercased value. These writes and those after them are outside any try, so an
				// exception here leaves WillClose.
				for (int i = 0; i < ModDeclare.asRxCompare.Count; i++)
				{
					ModMain.SetStringValue("Settings", "RXComp" + i.ToString(), ModDeclare.asRxCompare[i].ToLower(), sfile);
				}

				ModMain.SetBoolValue("Settings", "Show Unclassed Remedies in Generals Filter", ModDeclare.bShowUnclassed.ToString(), sfile);
				ModMain.SetIntValue("Settings", "MM Page View", ModDeclare.nRTFView, sfile);

				// The ini file, the exclusion lists and the notes files are written only after
				// every setting above has been set.
				ModLoadSave.SaveINIFile();
				ModMain.WriteRepExcl();
				ModMain.WriteMMExcl();
				ModMain.WriteMMSrchExcl();
				ModMain.SaveMyNotesFiles();

			}

			// Leftover temp save files in TempSaveDir are deleted even when bReset skipped the
			// settings, and an error here is not caught.
			String[] saTemp = Directory.GetFiles(ModDeclare.TempSaveDir, "DRAVIRIOSave*.tmp");
			foreach (String f in saTemp)
			{
				File.Delete(f);
			}

			// The process ends here with exit code 1.
			Environment.Exit(1);

		}
	}
}
