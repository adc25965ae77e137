/*
 * Writes the open case to a binary file and reads a chapter's data into the window, using static
 * state in ModDeclare as both source and destination. SaveCase picks or takes a file name,
 * serialises every clip form's rubric array and then ModDeclare.aCombinedSymp in a fixed field
 * order, and, when the patient link is on, stores the file name and a repertorisation image
 * reference in the cases database. The show/hide handlers flip display flags chosen by
 * nTabCtlIndex and srchIndex, then relabel the toolbar button and redraw. LoadData fills the
 * ModDeclare rubric, remedy, author and polarity arrays for chCode, attaches remedies to each
 * rubric, resets both scroller ranges, and builds the tile grid only for chapter 1701.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using Foundation;
using AppKit;
using CoreGraphics;
using Mono.Data.Sqlite;
using System.Text;
using System.Data.Common;
using System.IO.Compression;
using Nevron.Nov.Chart;
using System.Linq;
using Nevron.Nov.Text;


namespace GalroVex
{
	public partial class MainWindow : NSWindow
	{

		#region methods
		/// <summary>
		/// Writes only when clipboards have changed or bTemp is set. A temp save leaves SaveDir,
		/// bChangedClipboards and bSaveCheck untouched, so a later real save is still requested.
		/// </summary>
		internal void SaveCase(bool bTemp, string sFilename = "", bool bUpdate = true, bool bSavePatient = true)
		{
			// With the patient link on, any target other than the temp file path only shows
			// guidance and writes nothing. The !bTemp block at the end still runs afterwards.
			if (ModDeclare.bCVLink & bSavePatient && string.Compare(sFilename, ModDeclare.TempSaveDir + ModDeclare.sTempFile, true)!=0)
			{
				ModMain.ShowMessage (ModLocal.GetLocalString ("If you are trying to save case details then click the Patient icon") + Environment.NewLine +
				ModLocal.GetLocalString ("and return to the patient visit screen.") + Environment.NewLine + Environment.NewLine +
				ModLocal.GetLocalString ("If you wish to discard the current case without saving") + Environment.NewLine +
				ModLocal.GetLocalString ("then click the New icon."), ModLocal.GetLocalString ("Patient problem!"));
			}

			else if (ModDeclare.bChangedClipboards || bTemp )
			{
				int i = 0, j = 0, k=0;
				string temp = "";
				SqliteConnection DB = null;
				DataTable dt = null;
				DataView dv = null;
				FileStream Output = null;
				BinaryWriter wrt = null;
				FrmClipController RCform;
				try
				{
					// With no name given, a free numbered name is proposed. For example,
					// SaveFileName "/cases/A.cdt" gives the base "/cases/A.", then
					// "/cases/A.1.cdt", "/cases/A.2.cdt" and so on until one does not exist.
					if (string.IsNullOrEmpty(sFilename))
					{
						if (!Directory.Exists(ModDeclare.SaveDir))
						{
							try 
							{
								Directory.CreateDirectory(ModDeclare.SaveDir);
							} 
							catch (Exception e)
							{
								string sMessage = e.Message;
							}
						}
						var sfile = ModDeclare.SaveFileName;
						var ext = Path.GetExtension (sfile);
						sfile = sfile.Substring (0,sfile.Length - ext.Length) + ".";
						if (sfile.Length > 0)
						{
							var num = 1;
							while (File.Exists (sfile + num.ToString () + ext)) num++;
							sfile += num.ToString () + ext;
						}
						else
							sfile = ModDeclare.SaveDir + "Untitled";
						
						// Only the proposed name without its extension is offered, in SaveDir. An
						// empty result means the dialog was cancelled, so nothing is written and
						// no flags change.
						sFilename = ModMain.SaveFile ("cdt", ModLocal.GetLocalString ("Save file"), Path.GetFileNameWithoutExtension (sfile),
							ModDeclare.SaveDir);
						
						if (sFilename.Length == 0)
							return;
						ModDeclare.SaveFileName = sFilename;
					}
					// A folder path is rebuilt with a trailing separator, and the folder is
					// created when it is missing, so the FileStream below can open the file.
					temp = Path.GetDirectoryName (sFilename);
					if(!temp.EndsWith (Path.DirectorySeparatorChar.ToString(), StringComparison.InvariantCulture))
					{
						temp += Path.DirectorySeparatorChar;
						if (!Directory.Exists (temp)) Directory.CreateDirectory (temp);
					}
					// On a real save, SaveDir follows the chosen file's folder (compared
					// case-insensitively) and keeps a trailing separator, so the next prompt opens
					// there.
					if (!bTemp && string.Compare(temp, ModDeclare.SaveDir, true) != 0) 
					{
						ModDeclare.SaveDir = Path.GetDirectoryName (sFilename);
						if(!ModDeclare.SaveDir.EndsWith (Path.DirectorySeparatorChar.ToString(), StringComparison.InvariantCulture))
							ModDeclare.SaveDir += Path.DirectorySeparatorChar.ToString ();
					}
					// The title comes from ModDeclare.SaveFileName, which is reassigned only when
					// the name was chosen in the dialog above.
					Title = ModLocal.GetLocalString("Main") + " - " + Path.GetFileNameWithoutExtension (ModDeclare.SaveFileName);
				}
				catch (Exception e)
				{
					string msg = e.Message;
					if (e.InnerException != null) 
						msg += Environment.NewLine + e.InnerException.Message;
					msg += Environment.NewLine + "Filename = " + sFilename;
					msg += Environment.NewLine + "Path = " + temp;
					if (!bTemp) 
						msg += Environment.NewLine + "Save folder = " + ModDeclare.SaveDir;
					ModMain.ShowMessage (msg);
					return;
				} //Cancelled
				// FileMode.Create truncates an existing file. The layout is a header string, the
				// clip form count, each form's Index, each form's rubric block, and then the
				// combined list. A reader must consume the same order and types.
				Output = new FileStream (sFilename, FileMode.Create);
				wrt = new BinaryWriter (Output, ModDeclare.fEnc);
				wrt.Write ("Draleza v4.2");
				wrt.Write (ModDeclare.cClipform.Count);
				foreach (var clip in ModDeclare.cClipform)
				{
					RCform = clip.Value;
					wrt.Write (RCform.Index);
				}
				foreach (var clip in ModDeclare.cClipform)
				{
					RCform = clip.Value;
					// A null rubric array is marked -2. Otherwise the upper bound is written,
					// which is count minus one: 3 rubrics write 2, and an empty array writes -1.
					if (RCform.aRubric == null)
						wrt.Write (-2);
					else
					{
						wrt.Write (RCform.aRubric.GetUpperBound (0));
						for (j=0; j<= RCform.aRubric.GetUpperBound(0); j++)
						{
							wrt.Write (RCform.aRubric[j].lOrdRef);
							// Strings are replaced by "" when null, because
							// BinaryWriter.Write(string) throws on null. Each string is
							// length-prefixed in fEnc.
							if (RCform.aRubric [j].sRubric != null) 
								wrt.Write (RCform.aRubric [j].sRubric);
							else 
								wrt.Write ("");
							wrt.Write (RCform.aRubric[j].iBkPt);
							wrt.Write (RCform.aRubric[j].iBkSrc);
							wrt.Write (RCform.aRubric[j].lRemAdd);
							wrt.Write (RCform.aRubric[j].iNumRem);
							wrt.Write (RCform.aRubric[j].lCrossRef);
							// lthemes always contributes 11 values (k 0..10), or eleven -1 values
							// when sRubric is null, so every record keeps a fixed shape.
							if (RCform.aRubric [j].sRubric != null) 
							{
								for (k=0; k<=10; k++) 
									wrt.Write (RCform.aRubric[j].lthemes[k]);
							} else 
							{
								for (k=0; k<=10; k++)
									wrt.Write (-1);
							}
							wrt.Write (RCform.aRubric[j].lAudRef);
							wrt.Write (RCform.aRubric[j].lBmpRef);
							wrt.Write (RCform.aRubric[j].lVidRef);
							wrt.Write (RCform.aRubric[j].isrch);
							wrt.Write (RCform.aRubric[j].bHighlight);
							if(RCform.aRubric[j].combine != null) 
								wrt.Write (RCform.aRubric[j].combine);
							else 
								wrt.Write ("");
							// lPosn contributes 5 values, or five zeros when sRubric is null, for
							// the same fixed record shape.
							if (RCform.aRubric [j].sRubric != null) 
							{ 
								for (k=0; k<=4; k++) 
									wrt.Write (RCform.aRubric[j].lPosn[k]);
							} 
							else 
							{
								for (k=0; k<=4; k++) 
									wrt.Write (0);
							}
							wrt.Write (RCform.aRubric[j].Counter);
							if(RCform.aRubric[j].Book != null) 
								wrt.Write (RCform.aRubric[j].Book);
							else 
								wrt.Write ("");
							if(RCform.aRubric[j].Chapter != null) 
								wrt.Write (RCform.aRubric[j].Chapter);
							else 
								wrt.Write ("");
							wrt.Write (RCform.aRubric [j].Weight);
							wrt.Write (RCform.aRubric [j].Elim);
							wrt.Write (RCform.aRubric [j].Caus);
							wrt.Write (RCform.aRubric [j].RuleOut);
							wrt.Write(RCform.aRubric [j].Y);
							// The remedy count is followed by six fields per remedy. oRem must be
							// non-null here or the write throws.
							wrt.Write(RCform.aRubric[j].oRem.Count);
							for(i = 0; i<RCform.aRubric[j].oRem.Count; i++)
							{
								wrt.Write(RCform.aRubric[j].oRem[i].IAuCt);
								wrt.Write(RCform.aRubric[j].oRem[i].IAuNum);
								wrt.Write(RCform.aRubric[j].oRem[i].ICodeRem);
								wrt.Write(RCform.aRubric[j].oRem[i].ICodeSrc);
								wrt.Write(RCform.aRubric[j].oRem[i].ILibCt);
								wrt.Write(RCform.aRubric[j].oRem[i].ILibNum);
							}
						}
					}
				}
				// This list is written with its Count, not an upper bound, unlike the per-form
				// rubric arrays above. A reader must treat the two counts differently.
				wrt.Write(ModDeclare.aCombinedSymp.Count);
				for (i = 0; i < ModDeclare.aCombinedSymp.Count; i++)
				{
					wrt.Write(ModDeclare.aCombinedSymp[i].lOrdRef);
					if (ModDeclare.aCombinedSymp[i].sRubric != null) 
						wrt.Write (ModDeclare.aCombinedSymp[i].sRubric);
					else
						wrt.Write ("");
					wrt.Write(ModDeclare.aCombinedSymp[i].iBkPt);
					wrt.Write(ModDeclare.aCombinedSymp[i].iBkSrc);
					wrt.Write(ModDeclare.aCombinedSymp[i].lRemAdd);
					wrt.Write(ModDeclare.aCombinedSymp[i].iNumRem);
					wrt.Write(ModDeclare.aCombinedSymp[i].lCrossRef);
					if (ModDeclare.aCombinedSymp[i].sRubric != null) 
					{
						for (k=0; k<=10; k++) 
							wrt.Write (ModDeclare.aCombinedSymp[i].lthemes[k]);
					} else 
					{
						for (k=0; k<=10; k++)
							wrt.Write (-1);
					}
					wrt.Write(ModDeclare.aCombinedSymp[i].lAudRef);
					wrt.Write(ModDeclare.aCombinedSymp[i].lBmpRef);
					wrt.Write(ModDeclare.aCombinedSymp[i].lVidRef);
					wrt.Write(ModDeclare.aCombinedSymp[i].isrch);
					wrt.Write(ModDeclare.aCombinedSymp[i].bHighlight);
					if(ModDeclare.aCombinedSymp[i].combine != null) 
						wrt.Write (ModDeclare.aCombinedSymp[i].combine);
					else
						wrt.Write ("");
					if (ModDeclare.aCombinedSymp[i].sRubric != null) 
					{ 
						for (k=0; k<=4; k++) 
							wrt.Write (ModDeclare.aCombinedSymp[i].lPosn[k]);
					} 
					else 
					{
						for (k=0; k<=4; k++) 
							wrt.Write (0);
					}
					wrt.Write(ModDeclare.aCombinedSymp[i].Counter);
					if(ModDeclare.aCombinedSymp[i].Book != null)
						wrt.Write(ModDeclare.aCombinedSymp[i].Book);
					else
						wrt.Write("");
					if(ModDeclare.aCombinedSymp[i].Chapter != null)
						wrt.Write(ModDeclare.aCombinedSymp[i].Chapter);
					else
						wrt.Write("");
					wrt.Write(ModDeclare.aCombinedSymp[i].Weight);
					wrt.Write(ModDeclare.aCombinedSymp[i].Elim);
					wrt.Write(ModDeclare.aCombinedSymp[i].Caus);
					wrt.Write(ModDeclare.aCombinedSymp[i].RuleOut);
					wrt.Write(ModDeclare.aCombinedSymp[i].Y);
					wrt.Write(ModDeclare.aCombinedSymp[i].oRem.Count);
					for(int g = 0; g < ModDeclare.aCombinedSymp[i].oRem.Count; g++)
					{
						wrt.Write(ModDeclare.aCombinedSymp[i].oRem[g].IAuCt);
						wrt.Write(ModDeclare.aCombinedSymp[i].oRem[g].IAuNum);
						wrt.Write(ModDeclare.aCombinedSymp[i].oRem[g].ICodeRem);
						wrt.Write(ModDeclare.aCombinedSymp[i].oRem[g].ICodeSrc);
						wrt.Write(ModDeclare.aCombinedSymp[i].oRem[g].ILibCt);
						wrt.Write(ModDeclare.aCombinedSymp[i].oRem[g].ILibNum);
					}
				}
				// The file is closed before any database work, so the saved case is complete even
				// if the database steps fail.
				wrt.Close ();
				Output.Close ();
				// This runs only for linked saves that do not target the temp file. It reads the
				// current patient row joined with Patient and its Consultation.
				if (ModDeclare.bCVLink && string.Compare(ModDeclare.TempSaveDir + ModDeclare.sTempFile, sFilename, true)!=0) 
				{
					var lpt = 0;
					var lst = 0;
					DB = new SqliteConnection ("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
					ModDeclare.SQLiteCommand1 = new SqliteCommand ("SELECT * FROM ([Current Patient] INNER JOIN Patient ON Patient.[unique id]=[Current Patient].[Patient unique id]) LEFT JOIN Consultation ON Consultation.[unique id]=[Current Patient].[Visit unique id];" , DB);
					dt = new DataTable ();
					ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter (ModDeclare.SQLiteCommand1);
					ModDeclare.SQLiteDataAdapter1.Fill (dt);
					dv = new DataView (dt);
					if (dv.Count > 0) 
					{
						// The patient and visit ids are kept for the name lookup and the fallback
						// document id below.
						lpt = Convert.ToInt32 (dv [0] ["patient unique id"]);
						lst = Convert.ToInt32 (dv [0] ["visit unique id"]);
						var sb1 = new StringBuilder ();
						// The current patient row for this visit gets the case file name through
						// parameters, so quotes in paths do not affect the SQL.
						sb1.Append ("UPDATE [Current Patient] SET [Rep File Name]=@FileName");
						sb1.Append(" WHERE [Visit Unique ID]=@VisitId;");
						ModDeclare.SQLiteCommand1?.Dispose ();
						try
						{
							DB.Open ();
							ModDeclare.SQLiteCommand1 = new SqliteCommand (sb1.ToString (), DB);
							ModDeclare.SQLiteCommand1.Parameters.AddWithValue ("@FileName", sFilename);
							ModDeclare.SQLiteCommand1.Parameters.AddWithValue ("@VisitId", dv [0] ["Visit Unique ID"]);
							ModDeclare.SQLiteCommand1.ExecuteNonQuery ();
							ModDeclare.SQLiteCommand1?.Dispose ();
						} 
						catch
						{
							ModMain.ShowMessage (ModLocal.GetLocalString ("The case name and location may be too long to save.  Try a shorter name or another, shorter location."));
						} 
						finally
						{
							DB.Close ();
						}

						if (ModDeclare.bCVLink)
						{
							var sDocId = "";
							// Repertorisation runs before the image is produced from
							// cRepertForm[0] further down.
							Repertorize_Click (new object(), new EventArgs());
							try
							{
								DB.Open ();
								sb1 = new StringBuilder ();
								// Fill appends to dt, which still holds the joined rows, so dv[0]
								// stays the first joined row. Its Visit Unique ID is reused in the
								// Consultation update.
								sb1.Append ("Select * from Patient where [unique id]=" + lpt.ToString () + ";");
								ModDeclare.SQLiteCommand1 = new SqliteCommand (sb1.ToString (), DB);
								ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter (ModDeclare.SQLiteCommand1);
								ModDeclare.SQLiteDataAdapter1.Fill (dt);
								dv = new DataView (dt);
								if (dv.Count > 0) {
									// The id is built as first name, last name and visit id, for
									// example "First Last 42". Without a patient row it is "RC",
									// the short date and the visit id.
									sDocId = dv [0] ["First name"] + " " + dv [0] ["Last name"] + " " + lst.ToString ();
								} else
									sDocId = "RC" + DateTime.Today.ToShortDateString () + lst.ToString ();
							}
							catch 
							{
								ModMain.ShowMessage (ModLocal.GetLocalString ("The case name and location may be too long to save.  Try a shorter name or another, shorter location."));
							} 
							finally
							{
								DB.Close ();
							}

							ModDeclare.cRepertForm [0].Window.PrepareRCRems (true);
							ModDeclare.cRepertForm [0].ShowWindow (this);
							// A non-empty string returned here is stored in RepCImage. An empty
							// one leaves that column out of the update entirely.
							sDocId = ModMain2.SaveRepCHImage (sDocId.Trim(), ModDeclare.cRepertForm [0].Window);
							sb1 = new StringBuilder ();
							sb1.Append ("UPDATE [Consultation] SET [Repertorisation File Name]=@FileName");
							if (sDocId.Length > 0) 
							{
								sb1.Append(", [RepCImage]=@RepCImage");
							}
							sb1.Append(" WHERE [Unique ID]=@VisitId;");
							ModDeclare.SQLiteCommand1?.Dispose ();
							try
							{
								DB.Open ();
								ModDeclare.SQLiteCommand1 = new SqliteCommand (sb1.ToString (), DB);
								ModDeclare.SQLiteCommand1.Parameters.AddWithValue ("@FileName", sFilename);
								if (sDocId.Length > 0)
									ModDeclare.SQLiteCommand1.Parameters.AddWithValue ("@RepCImage", sDocId);
								ModDeclare.SQLiteCommand1.Parameters.AddWithValue ("@VisitId", dv [0] ["Visit Unique ID"]);
								ModDeclare.SQLiteCommand1.ExecuteNonQuery ();
								ModDeclare.SQLiteCommand1?.Dispose ();
							} 
							catch
							{
								ModMain.ShowMessage (ModLocal.GetLocalString ("The case name and location may be too long to save.  Try a shorter name or another, shorter location."));
							} 
							finally
							{
								DB.Close ();
							}
						}
					}
				}
				// The case file name is always recorded as "Current case" in the settings file,
				// even when bUpdate is false.
				if (bUpdate) ModMain.UpdateCaseFile ();
				ModMain.SetStringValue ("Settings", "Current case", ModDeclare.SaveFileName, ModDeclare.sIniFile);
				// These objects are disposed on every path that reached the write, including
				// unlinked saves where most of them are still null.
				dv?.Dispose ();
				dt?.Dispose ();
				ModDeclare.SQLiteDataAdapter1?.Dispose ();
				ModDeclare.SQLiteCommand1?.Dispose ();
				DB?.Dispose ();
				// Only a real save clears the changed flag. A temp save leaves it set so the case
				// still counts as unsaved.
				if (!bTemp)
				{
					ModDeclare.bChangedClipboards = false;
				}
			}
			// This runs after either branch above, including the link message and the no-change
			// case. It clears bSaveCheck and deletes any temp save file.
			if (!bTemp)
			{
				ModDeclare.bSaveCheck = false;
				if (File.Exists (ModDeclare.TempSaveDir + ModDeclare.sTempFile))
					File.Delete (ModDeclare.TempSaveDir + ModDeclare.sTempFile);
			}
		}

		/// <summary>
		/// An empty clip collection, or any exception while reading entry 0 or opening
		/// repertorisation, shows the same message instead of a repertorisation.
		/// </summary>
		internal void Repertorize_Click(object sender, EventArgs e)
		{
			if (ModDeclare.cClipform.Count == 0)
			{
				ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode104_str));
				return; 
			}
			try
			{
				int temp = ModDeclare.cClipform[0].Index;
				ModMain.ShowRepertorisation(0, this);
			}
			catch
			{
				ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode104_str));
			}
		}

		/// <summary>
		/// Control with the VKeys.CTRL_RIGHT key code opens a quick search on the name of the book
		/// list's selected item. Space goes through the same path as the show/hide button.
		/// </summary>
		public override void KeyDown(NSEvent theEvent)
		{
			if (theEvent.KeyCode == (ushort) VKeys.CTRL_RIGHT && theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask))
			{
				MainWindow mvc = ModDeclare.mainWindowController.Window as MainWindow;
				BookListView Bkvc = mvc.vwBookView;
				var BCItem = (BookChap)Bkvc.ItemAtRow(Bkvc.SelectedRow);
				if (BCItem != null)
					ModMain2.ShowQuickSearch(mvc,BCItem.Name);
			} else if (theEvent.KeyCode == (ushort)VKeys.SPACE) 
				ShowHide(new object(), new EventArgs());
		} 
		
		/// <summary>
		/// On tab 1, and on tab 5 with srchIndex 1, this toggles bShowNoRem. On tab 5 with any
		/// other srchIndex, it toggles bMMShow and reloads vwBookView. Other tabs change no flag,
		/// but the button from tb.Subviews[8] is still refreshed.
		/// </summary>
		internal void ShowHide(Object sender, EventArgs e)
		{
			switch (ModDeclare.nTabCtlIndex)
			{
			case 1:
				ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
				break;
			case 5:
				if (ModDeclare.srchIndex == 1) 
					ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
				else 
				{
					ModDeclare.bMMShow = !ModDeclare.bMMShow;
					LoadOVData (vwBookView);
				}
				break;
			}
			ShowHideRemedies ((NSButton)tb.Subviews[8], true);
		}
		                                                
		/// <summary>
		/// The title names the action, not the state: when bShowNoRem is true the button reads
		/// "Show". After relabelling, the first highlighted rubric becomes the sl1 value so the
		/// list opens there.
		/// </summary>
		internal void ShowHideRemedies(NSButton sender, bool bdisplay)
		{
			int i1 = -1;
			int i;
			switch (ModDeclare.nTabCtlIndex)
			{
			case 1:
				if (ModDeclare.bShowNoRem)
				{
					sender.Title = ModLocal.GetLocalString("Show");
					SetShowHideImage(sender,"Show48.png");
				}
				else
				{
					sender.Title = ModLocal.GetLocalString("Hide");
					SetShowHideImage(sender,"Hide48.png");
				}
			
				// Only the first highlighted rubric counts. When none is highlighted, i1 stays -1
				// and the scroll position is kept.
				for (i = 0; i <= lRubric.GetUpperBound(0); i++)
				{
					if (lRubric[i].bHighlight == true)
					{
						i1 = i;
						break;
					}
				}
				sender.ToolTip = ModLocal.GetLocalString("Full view/ Hierarchic repertory view");
				if (i1 > -1)
				{
					sl1.IntValue = i1;
					sl1.ChangeSlider();
				}
				// Only the view matching bShowHier is redrawn.
				if (ModDeclare.bShowHier)
					rhv.SetNeedsDisplayInRect(rhv.Frame);
				else rdv.SetNeedsDisplayInRect(rdv.Frame);
				break;
			case 5:
				if (ModDeclare.srchIndex == 1)
				{
					if (ModDeclare.bShowNoRem)
					{
						sender.Title = ModLocal.GetLocalString("Show");
						SetShowHideImage(sender,"Show48.png");
					}
					else
					{
						sender.Title = ModLocal.GetLocalString("Hide");
						SetShowHideImage(sender,"Hide48.png");
					}
				
					for (i = 0; i <= ModDeclare.SrchSymp.GetUpperBound(0); i++)
					{
						if (ModDeclare.SrchSymp[i].bHighlight)
						{
							i1 = i;
							break;
						}
					}
					sender.ToolTip = ModLocal.GetLocalString("Full view/ Hierarchic repertory view");
					if (i1 > -1)
					{
						sl1.IntValue = i1;
						sl1.ChangeSlider();
					}
					rdv.SetNeedsDisplayInRect(rdv.Frame);
				}
				else if (ModDeclare.srchIndex == 2 || ModDeclare.srchIndex == 4)
				{
					if (ModDeclare.bMMShow)
						sender.Title = ModLocal.GetLocalString("Matches");
					else 
						sender.Title = ModLocal.GetLocalString("All text");
					sender.ToolTip = ModLocal.GetLocalString("Compress/Decompress");
				}
				break;
			}
		}
		/// <summary>
		/// Loads the button image from sResPath. On any failure, such as a missing file, the
		/// exception is ignored and the previous image stays.
		/// </summary>
		internal void SetShowHideImage(NSButton sender, string sFile)
		{
			try
			{
				sender.Image = NSImage.FromStream(new FileStream(ModDeclare.sResPath + sFile, FileMode.Open));
			} 
			catch (Exception e) {}
		}
		/// <summary>
		/// Menu item 0 of submenu 2 under the first menu is enabled each time this window becomes
		/// main, before the base handling runs.
		/// </summary>
		public override void BecomeMainWindow()
		{
			ModDeclare.mainWindowController.Window.Menu.ItemAt((nint)0).Menu.ItemAt((nint)2).Submenu.ItemAt((nint)0).Enabled = true;
			base.BecomeMainWindow ();	
		}

		/// <summary>
		/// chCode selects the chapter, and chCode/100 is its book: 1701 gives book 17. Data file
		/// names pad chCode to five digits, so 1701 gives "SDA01701".
		/// </summary>
		internal void LoadData(int chCode)
		{
			ModMain.RepReader(chCode, ref ModDeclare.aSymptom);
			Remedy[] tempRem = new Remedy[0];
			ModMain.RemReader(chCode, ref tempRem, false);
			if (ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDA" + chCode.ToString("00000")))
			{
				ModMain2.AuthorReader(chCode, ref ModDeclare.aAuth, true);
			}
			if (ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDP" + chCode.ToString("00000")))
			{
				ModMain.PolarityReader(chCode, ref ModDeclare.aPol);
			}
			else
			{
				// Without a polarity file the array is emptied rather than left with the previous
				// chapter's data.
				ModDeclare.aPol = new Polarities[0];
			}
			
			int i;
			int j = 0;
			try
			{
				// Each rubric takes lCrossRef consecutive remedies from tempRem starting at
				// iNumRem / RemedyFileSize. Entries with an empty SRem or an SRem already taken
				// are skipped, so "A", "", "A" yields one remedy.
				foreach (Rubric rub in ModDeclare.aSymptom)
				{
					if (rub !=  null)
					{
						j = rub.iNumRem/ModDeclare.RemedyFileSize;//This should be zero.  if not then there are des in other files for this rubric.
						if (rub !=  null)
						{
							try
							{
								rub.oRem = new List<Remedy>();
								List<string> strings = new List<string>();
								for (i = 0; i < rub.lCrossRef; i++)
								{
									if (tempRem[i+j].SRem.Length > 0 && !strings.Contains(tempRem[i+j].SRem))
									{
										rub.oRem.Add(tempRem[i+j]);
										strings.Add(tempRem[i+j].SRem);
									}
								}
								j = j + rub.lCrossRef;
							}
							catch (Exception e)
							{
								string sMessage = e.Message;
							}
						}
					}
				}
			} 
			catch
			{
				ModMain.ShowMessage("3 " + chCode.ToString() + " " + ModDeclare.aSymptom.GetLength(0).ToString());
			}
			// The sl1 maximum is the rubric count plus 10, and sl1.sl gets the mirrored negative
			// range: 0..110 becomes -110..0, starting at its minimum.
			lRubric = ModDeclare.aSymptom;
			sl1.IntValue = 0;
			sl1.MaxValue = lRubric.GetLength(0) + 10;
			if (sl1.MinValue > sl1.MaxValue)
			{
				sl1.MinValue = 0;
				sl1.IntValue = 0;
			}
			sl1.sl.MinValue = -sl1.MaxValue;
			sl1.sl.MaxValue = -sl1.MinValue;
			sl1.sl.IntValue = (int)sl1.sl.MinValue;
			sl1.sl.SetNeedsDisplayInRect(sl1.sl.Frame);
			// The hierarchy is built first because the sl2 range depends on the ModDeclare.aHD
			// count it produces.
			ModMain.LoadHierarchicdata(lRubric);
			sl2.IntValue = 0;
			sl2.MaxValue = ModDeclare.aHD.Count + 10;
			if (sl2.MinValue > sl2.MaxValue)
			{
				sl2.MinValue = 0;
				sl2.IntValue = 0;
			}
			sl2.sl.MinValue = -sl2.MaxValue;
			sl2.sl.MaxValue = -sl2.MinValue;
			sl2.sl.IntValue = (int)sl2.sl.MinValue;
			sl2.sl.SetNeedsDisplayInRect(sl2.sl.Frame);
			ModMain.SynReader(chCode, ref ModDeclare.aNRDList);
			ModDeclare.nLoadedBook = chCode/100;
			ModDeclare.nLoadedChapter = chCode;
			ModMain.LoadXRef(ModDeclare.nLoadedBook, ref ModDeclare.tXRefData);
			// Chapter 1701 replaces the old tiles with a grid of QRep tiles. When the view is
			// hierarchic, rhv and sl2 are hidden.
			if (chCode == 1701)
			{
				if (ModDeclare.bShowHier) 
				{
					rhv.Hidden = true;
					sl2.Hidden = true;
				}
				ModDeclare.qItem = new QRep[lRubric.GetUpperBound(0) + 1];
				nfloat qW = 0;
				nfloat qL = 0;
				nfloat xMargin = 0;
				nfloat yMargin = 0;
				int VertItems;
				int HorizItems;
				// An upper bound below 35, meaning at most 35 items, uses 6 columns by 6 rows.
				// Larger chapters use 5 columns by 8 rows.
				if (ModDeclare.qItem.GetUpperBound(0) < 35)
				{
					HorizItems = 6;
					VertItems = 6;
				}
				else
				{
					HorizItems = 5;
					VertItems = 8;
				}
				// The tiles share 20/23 of each side, and a 3/46 margin sits on each edge, which
				// together make up the full side. For a width of 460, the margin is 30 and each of
				// 5 columns is 80 wide.
				qW = pnlQRep.Frame.Width * (nfloat)0.8695652 / HorizItems;
				qL = pnlQRep.Frame.Height * (nfloat)0.8695652 / VertItems;
				xMargin = pnlQRep.Frame.Width * (nfloat)3 / 46;
				yMargin = pnlQRep.Frame.Height * (nfloat)3 / 46;
				while (pnlQRep.Subviews.GetLength(0) > 0) pnlQRep.Subviews [0].RemoveFromSuperview ();
				// Tiles fill row by row and are inset 2 points on each side. Rows are measured
				// from the top by subtracting from the panel height: with 6 columns, item 7 lands
				// in column 1, row 1.
				for (int iItem = 0; iItem <= lRubric.GetUpperBound (0); iItem++)
				{
					var x = (nfloat)(iItem % HorizItems);
					var y = (nfloat)(iItem / HorizItems);
					ModDeclare.qItem [iItem] = new QRep (new CGRect (xMargin + x * qW + 2, pnlQRep.Frame.Height - (yMargin + (y + 1) * qL + 2), qW - 4, qL - 4))
						{
							Rub = lRubric [iItem]
						};
					// A tile starts selected when any anRubrictoClip entry matches both its
					// lOrdRef and its lOrdRefAdd.
					foreach (var CBN in ModDeclare.anRubrictoClip)
					{
						if (CBN.lOrdRef == lRubric [iItem].lOrdRef && CBN.lOrdRefAdd == lRubric [iItem].lOrdRefAdd)
							ModDeclare.qItem [iItem].Selected = true;
					}
					pnlQRep.AddSubview (ModDeclare.qItem [iItem]);
				}
				ModMain.ReCalculateQRep ();
				FrmClipController RCform;
				foreach (var clip in ModDeclare.cClipform)
				{
					RCform = clip.Value;
					if (RCform.aRubric == null)
						continue;
					// The chapter is lOrdRef / 1000000 and the tile index is the remainder, so
					// 1701000012 highlights tile 12. Rubrics from other chapters are ignored.
					for (int iRub = 0; iRub <= RCform.aRubric.GetUpperBound (0); iRub++)
					{
						if (RCform.aRubric [iRub].lOrdRef / 1000000L == 1701) 
							ModDeclare.qItem [RCform.aRubric [iRub].lOrdRef % 1000000L].Rub.bHighlight = true;
					}
				}
			}
			else
			{
				// For any other chapter the tile array is cleared and every tile view is removed.
				ModDeclare.qItem = null;
				while (pnlQRep.Subviews.GetLength(0) > 0) pnlQRep.Subviews [0].RemoveFromSuperview ();
			}//Quick Rep needs removing
			if (ModDeclare.nLoadedBook != chCode/100)
			{
				ModMain.LoadXRef(chCode/100, ref ModDeclare.tXRefData);
			}
			ModMain.LoadHierarchicdata(ModDeclare.aSymptom);
			ModMain.SynReader(chCode, ref ModDeclare.aNRDList);
			try
			{
				// Chapter 38 swaps which of menu items 12 and 13 is enabled. Any exception from a
				// missing menu item is ignored.
				if (chCode != 38)
				{
					ModDeclare.mainWindowController.Window.Menu.ItemAt((nint)0).Menu.ItemAt((nint)2).Submenu.ItemAt((nint)12).Enabled = true;
					ModDeclare.mainWindowController.Window.Menu.ItemAt((nint)0).Menu.ItemAt((nint)2).Submenu.ItemAt((nint)13).Enabled = false;
				}
				else
				{
					ModDeclare.mainWindowController.Window.Menu.ItemAt((nint)0).Menu.ItemAt((nint)2).Submenu.ItemAt((nint)12).Enabled = false;
					ModDeclare.mainWindowController.Window.Menu.ItemAt((nint)0).Menu.ItemAt((nint)2).Submenu.ItemAt((nint)13).Enabled = true;
				}
			} 
			catch 
			{}
		}
		#endregion
	}
}
