/*
 * Builds the context menu for the main window and maps each item to a handler. The handlers toggle
 * shared flags on ModDeclare, redraw views of the owning window, open modal dialogs, or forward to
 * ModMain2. The constructor does not set owner or rb, so callers must assign them before the menu
 * is shown: most handlers dereference owner, and several act only on the rubrics in rb whose
 * bHighlight is set. Clipboard handlers append highlighted rubrics to per-index clipboard windows
 * kept in ModDeclare.cClipform. Multimedia handlers find, copy or delete files named "r" plus the
 * nine-digit zero-padded lOrdRef inside a Media folder.
 */
using System;
using System.Collections.Generic;

using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;

using System.IO;
using System.IO.Compression;
using System.Data;
using Mono.Data.Sqlite;
using System.Security.Cryptography;
using System.Drawing;

using AVKit;
using AVFoundation;
using System.Linq;
using System.Xml.Serialization;

namespace GalroVex
{
	public class RightClickMenu : NSMenu
	{
		/// <summary>
		/// Rubrics the handlers act on; only entries with bHighlight set are sent to clipboards or
		/// checked for media. When null, the clipboard, select-all and media-show handlers do
		/// nothing.
		/// </summary>
		internal Rubric[] rb;
		/// <summary>
		/// Main window the handlers read and redraw; it must be assigned before any item is
		/// activated.
		/// </summary>
		internal MainWindow owner;
		
		/// <summary>
		/// Items are added in a fixed order, and the starred ones are created hidden with empty
		/// handlers.
		/// </summary>
		public RightClickMenu() : base()
		{
			NSMenu subMenu;
			NSMenuItem Menu;
			string x;
			Menu = new NSMenuItem(ModLocal.GetLocalString("Back hyperlink"));
			subMenu = new NSMenu();
			NSMenuItem subMenu2;
			
			// One entry per oldHyperC slot 0 to 3; a slot with null or empty text still gets an
			// item with an empty title. The Tag holds the slot index that U_Activated reads back.
			for (int i = 0; i < 4; i++) {
				
				if (ModDeclare.oldHyperC[i].sText != null && ModDeclare.oldHyperC[i].sText.Length > 0) {
					x = ModDeclare.oldHyperC[i].sText;
				}
				else {
					x = "";
				}
				subMenu2 = new NSMenuItem(x){Tag = i};
				
				subMenu.AddItem(subMenu2);
				subMenu2.Activated += U_Activated;
			}
			Menu.Submenu = subMenu;
			
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Find"));
			Menu.Activated += A_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Find Next*")){Hidden = true};
			Menu.Activated += B_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Find Previous*")){Hidden = true};
			Menu.Activated += C_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Hide"));
			Menu.Activated += D_Activated;
			AddItem(Menu);
			
			Menu = new NSMenuItem(ModLocal.GetLocalString("Hierarchical/Classic View"));
			Menu.Activated += E_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Take to Clipboard"));
			subMenu = new NSMenu();
			// Tags run 1 to 10, and F_Activated subtracts one to get clipboard index 0 to 9.
			for (int i = 1; i < 11; i++) {
				subMenu2 = new NSMenuItem(ModLocal.GetLocalString("Clipboard") + " " + i.ToString()){Tag = i};
				subMenu.AddItem(subMenu2);
				
				subMenu2.Activated += F_Activated;
			}
			Menu.Submenu = subMenu;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Select/Deselect All"));
			Menu.Activated += G_Activated;
			AddItem(Menu);
			
			Menu = new NSMenuItem(ModLocal.GetLocalString("Copy to OS Clipboard"));
			Menu.Activated += H_Activated;
			AddItem(Menu);
			
			Menu = new NSMenuItem(ModLocal.GetLocalString("Delete All Rubrics From All Clipboards"));
			Menu.Activated += I_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Kingdoms Chart"));
			Menu.Activated += J_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Families"));
			Menu.Activated += K_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Authors"));
			Menu.Activated += L_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Appearance")){Hidden = true};
			Menu.Activated += M_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Display remedies for selected rubric"));
			Menu.Activated += V_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Remedies with media attached*")){Hidden = true};
			Menu.Activated += N_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("My Connections*")){Hidden = true};
			Menu.Activated += O_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Multimedia"));
			subMenu = new NSMenu();
			subMenu2 = new NSMenuItem(ModLocal.GetLocalString("Show"));
			
			subMenu.AddItem(subMenu2);
			subMenu2.Activated += ShowMM;
			subMenu2 = new NSMenuItem(ModLocal.GetLocalString("Add"));
			
			subMenu.AddItem(subMenu2);
			subMenu2.Activated += AddMM;
			subMenu2 = new NSMenuItem(ModLocal.GetLocalString("Delete"));
			
			subMenu.AddItem(subMenu2);
			subMenu2.Activated += DeleteMM;
			Menu.Submenu = subMenu;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("My Repertory"));
			Menu.Activated += P_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Add Rubric"));
			Menu.Activated += Q_Activated;
			AddItem(Menu);
			// The flag is read once here, so changing bNewfeatures later does not show or hide
			// these two items.
			Menu.Hidden = !ModDeclare.bNewfeatures;
			Menu = new NSMenuItem(ModLocal.GetLocalString("Edit Rubric"));
			Menu.Activated += R_Activated;
			AddItem(Menu);
			Menu.Hidden = !ModDeclare.bNewfeatures;
			Menu = new NSMenuItem(ModLocal.GetLocalString("Translate Rubric*")){Hidden = true};
			Menu.Activated += S_Activated;
			AddItem(Menu);
			Menu = new NSMenuItem(ModLocal.GetLocalString("Add/Edit/Delete Rubric Notes"));
			Menu.Activated += T_Activated;
			AddItem(Menu);
		}
		private void Initialize()
		{							
		}
		void A_Activated(object sender, EventArgs e)
		{
			frmSAYTController SAYTW = new frmSAYTController();
			// Loading the combo box and then firing TextChanged fills the search window before it
			// is shown attached to owner.
			SAYTW.Window.LoadCBBox();
			SAYTW.Window.TV_TextChanged(SAYTW.Window.Text0, new EventArgs());
			SAYTW.ShowWindow(owner);
		}
		void B_Activated(object sender, EventArgs e)
		{
		}
		void C_Activated(object sender, EventArgs e)
		{
		}
		void D_Activated(object sender, EventArgs e)
		{
			// Only tabs 1 and 5 react, and any other nTabCtlIndex does nothing. The remedy toggle
			// passes the inverted flag together with toolbar subview 9, so the toolbar must have
			// at least ten subviews.
			switch (ModDeclare.nTabCtlIndex) {
				case 1:
					
					ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
					
					this.owner.ShowHideRemedies((NSButton) this.owner.tb.Subviews[9], !ModDeclare.bShowNoRem);
					break;
				
				case 5:
					
					if (ModDeclare.srchIndex == 1) {
						
						ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
						
						this.owner.ShowHideRemedies((NSButton) this.owner.tb.Subviews[9], !ModDeclare.bShowNoRem);
					}
					else {
						// On tab 5 with any other search index, the multimedia flag is toggled and
						// the book view data reloaded so the change appears.
						ModDeclare.bMMShow = !ModDeclare.bMMShow;
						this.owner.LoadOVData(owner.vwBookView);
					}
					break;
				
			}
		}
		void E_Activated(object sender, EventArgs e)
		{
			
			// In hierarchical mode rdv and sl1 are hidden, rhv is shown, and the column and indent
			// buttons are disabled; classic mode reverses all of these.
			ModDeclare.bShowHier = !ModDeclare.bShowHier;
			
			this.owner.rdv.Hidden = ModDeclare.bShowHier;
			this.owner.sl1.Hidden = ModDeclare.bShowHier;
			this.owner.rhv.Hidden = !ModDeclare.bShowHier;
			((NSControl) this.owner.Btn1Col).Enabled = !ModDeclare.bShowHier;
			((NSControl) this.owner.Btn2Col).Enabled = !ModDeclare.bShowHier;
			((NSControl) this.owner.BtnIncInd).Enabled = !ModDeclare.bShowHier;
			((NSControl) this.owner.BtnDecind).Enabled = !ModDeclare.bShowHier;
			// Toolbar button 9 reads "Hierarch" in classic view and "Full" in hierarchical view,
			// and only the view that is now visible is redrawn.
			if (!ModDeclare.bShowHier) {
				((NSButton) this.owner.tb.Subviews[9]).Title = "Hierarch";
				this.owner.rdv.SetNeedsDisplayInRect(owner.rdv.Frame);
			}
			else {
				((NSButton) this.owner.tb.Subviews[9]).Title = "Full";
				this.owner.rhv.SetNeedsDisplayInRect(owner.rhv.Frame);
			}
		}
		void F_Activated(object sender, EventArgs e)
		{
			// Converts the 1-based Tag to a clipboard index, so "Clipboard 3" with Tag 3 targets
			// index 2.
			int j = (int)(sender as NSMenuItem).Tag - 1;
			if (rb != null)
			{
				foreach (Rubric i in rb) {
					if (i.bHighlight) {
						AddRubricToClipboard(i, j);
						// Clipboard 0 also receives every rubric sent elsewhere. Choosing
						// Clipboard 3 adds the rubric to indexes 2 and 0, while choosing Clipboard
						// 1 adds it to index 0 only once.
						if (j != 0) {
							AddRubricToClipboard(i, 0);
						}
					}
				}
			}
			owner.cv.SetNeedsDisplayInRect(owner.cv.Frame);
		}
		void G_Activated(object sender, EventArgs e)
		{
			if (rb != null)
			{
				foreach (Rubric i in rb) {
					// Each rubric's highlight is inverted on its own, so a mixed selection becomes
					// its complement rather than all selected.
					i.bHighlight = !i.bHighlight;
				}
			}
			this.owner.rdv.SetNeedsDisplayInRect(owner.rdv.Frame);
		}
		void H_Activated(object sender, EventArgs e)
		{
			owner.CopyToOSCB(sender, e);
		}
		void I_Activated(object sender, EventArgs e)
		{
			// Empties the clipboard window dictionary, clears the save name and removes the
			// temporary save file if present, then redraws the clipboard view.
			ModDeclare.cClipform.Clear();
			ModDeclare.SaveFileName = "";
			if (File.Exists(ModDeclare.TempSaveDir + ModDeclare.sTempFile))
			{
				File.Delete(ModDeclare.TempSaveDir + ModDeclare.sTempFile);
			}
			owner.cv.SetNeedsDisplayInRect(owner.cv.Frame);
		}
		void J_Activated(object sender, EventArgs e)
		{
			// Runs only on tab 1, or on tab 5 when srchIndex is 5.
			if (ModDeclare.nTabCtlIndex == 1) {
				this.owner.RBKing();
			}
			else if (ModDeclare.nTabCtlIndex == 5 && ModDeclare.srchIndex == 5) {
				this.owner.RSKing();
			}
		}
		void K_Activated(object sender, EventArgs e)
		{
			// Runs on tab 1, or on any tab from 5 upward when srchIndex is 1.
			if (ModDeclare.nTabCtlIndex == 1) {
				this.owner.RBFam();
			}
			else if (ModDeclare.nTabCtlIndex >= 5 && ModDeclare.srchIndex == 1) {
				this.owner.RSFam();
			}
		}
		void L_Activated(object sender, EventArgs e)
		{
			frmOptionsController optw = new frmOptionsController();
			
			optw.Window.mw = owner;
			optw.Window.SelectTab("Authors");
			// Blocks until the options window ends the modal session, then calls StopModal.
			NSApplication.SharedApplication.RunModalForWindow(optw.Window);
			NSApplication.SharedApplication.StopModal();
		}
		void M_Activated(object sender, EventArgs e)
		{
			frmOptionsController optw = new frmOptionsController();
			optw.Window.mw = owner;
			optw.Window.SelectTab("Font");
			NSApplication.SharedApplication.RunModalForWindow(optw.Window);
			NSApplication.SharedApplication.StopModal();
		}
		void N_Activated(object sender, EventArgs e)
		{
		}
		void O_Activated(object sender, EventArgs e)
		{
		}
		void P_Activated(object sender, EventArgs e)
		{
			ModMain2.ShowMyRepertory(new object(), new EventArgs());
		}
		void Q_Activated(object sender, EventArgs e)
		{
			ModMain2.AddUserRubric(sender, e);
		}
		void R_Activated(object sender, EventArgs e)
		{
			ModMain2.EditUserRubric(sender, e);
		}
		void S_Activated(object sender, EventArgs e)
		{
		}
		void T_Activated(object sender, EventArgs e)
		{
			ModMain2.AddEditDelete(rb);
		}
		void U_Activated(object sender, EventArgs e)
		{
			// Slot index 0 to 3 set when the hyperlink submenu was built.
			int i = (int)(sender as NSMenuItem).Tag;
			
			// The tree row is reselected and the data reloaded only when the stored bcPos is not
			// already the selected item.
			if (this.owner.vwBookView.ItemAtRow(this.owner.vwBookView.SelectedRow) != ModDeclare.oldHyperC[i].bcPos)
			{
					
				this.owner.vwBookView.SelectRow(owner.vwBookView.RowForItem((NSObject)ModDeclare.oldHyperC[i].bcPos), true);
				
				this.owner.LoadOVData(owner.vwBookView);
			}
			
			// Only the lower bound is clamped. With a slider minimum of 0, a topMarker of -1 sets
			// the slider to 0.
			if (this.owner.sl1.MinValue <= ModDeclare.oldHyperC[i].topMarker) {
				this.owner.sl1.IntValue = ModDeclare.oldHyperC[i].topMarker;
			}
			else {
				this.owner.sl1.IntValue = (int)this.owner.sl1.MinValue;
			}
			if (ModDeclare.oldHyperC[i].rub != null) {
				
				// topMarker also serves as the index into lRubric of the rubric to highlight.
				this.owner.lRubric[ModDeclare.oldHyperC[i].topMarker].bHighlight = true;
				this.owner.rdv.SetNeedsDisplayInRect(owner.rdv.Frame);
			}
		}
		void V_Activated(object sender, EventArgs e)
		{
			ModMain2.ShowRemedies(sender, e);
		}
		void ShowMM(object sender, EventArgs e)
		{
			if (rb != null)
			{
				foreach (Rubric i in rb)
				{
					if (i.bHighlight)
					{
						// The media base path has no extension; lOrdRef 12345 gives
						// "Media/r000012345". The document path is checked first, then the library
						// path.
						string path1 = ModDeclare.sDocPath + "Media/r" + i.lOrdRef.ToString().PadLeft(9, '0');
						bool musefile = false;
						string cpdfn = "";
						string cpict = "";
						string csound = "";
						ModMain2.MediaFileExists(path1, ref cpdfn, ref cpict, ref csound);
						musefile = cpdfn.Length > 0 || cpict.Length > 0 || csound.Length > 0;
						if (!musefile)
						{
							ModMain2.MediaFileExists(ModDeclare.sLibPath + "Media/r" + i.lOrdRef.ToString().PadLeft(9, '0'), ref cpdfn, ref cpict, ref csound);
							musefile = cpdfn.Length > 0 || cpict.Length > 0 || csound.Length > 0;
						}
						// Only the first highlighted rubric with media is shown, because the
						// method returns after its window closes. A movie takes precedence over a
						// picture, and a picture over a sound.
						if (musefile)
						{
							ModDeclare.MMLink MM = new ModDeclare.MMLink();
							// A 20-by-20 link rectangle is placed at x = lPosn[2] and y =
							// lPosn[0], and a new link is appended to listMMLinks each time media
							// is shown.
							MM.r = new CGRect((float) i.lPosn[2], (float) i.lPosn[0], 20f, 20f);
							MM.n = i.lOrdRef;
							if (cpdfn.Length > 0)
							{
								MM.nFileType = 2; 
								MM.filename = cpdfn;
							} 
							else if (cpict.Length > 0) {
								MM.nFileType = 0; 
								MM.filename = cpict;
								}
							else if (csound.Length > 0) {
								MM.nFileType = 1; 
								MM.filename = csound;
								}
							ModDeclare.listMMLinks.Add(MM);
							frmImageController frm;
							frm = new frmImageController();
							switch (MM.nFileType) {
								case 0:
									frm.sPicture = MM.filename;
									frm.sSound = "";
									frm.sMovie = "";
									break;
								case 1:
									frm.sPicture = "";
									frm.sSound = MM.filename;
									frm.sMovie = "";
									break;
								case 2:
									frm.sPicture = "";
									frm.sSound = "";
									frm.sMovie = MM.filename;
									break;
							}
							NSApplication.SharedApplication.RunModalForWindow(frm.Window);
							// After the modal window closes, any movie or sound player is paused
							// before the controller is closed, and exceptions from the pause are
							// ignored.
							try {
								if (frm.sMovie.Length > 0 || frm.sSound.Length > 0)
								{
									frm.Window.avPlayer.Player.Pause();
								}
							}
							catch (Exception) {
							}
							frm.Close();
							frm.Dispose();
							return;
						}
					}
				}
			}
		}
		void AddMM(object sender, EventArgs e)
		{
			int j = -1;
			ModDeclare.sMultiMediaPath = "";

			IniFileReader myFile = new IniFileReader(ModDeclare.sIniFile);
			ModDeclare.sMultiMediaPath = myFile.GetIniValue("Settings", "MM Folder");
			// With no "MM Folder" entry in the ini file, the open panel starts in the user's
			// Documents folder.
			if (ModDeclare.sMultiMediaPath == null)
			{
				ModDeclare.sMultiMediaPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			}
			NSOpenPanel fol = new NSOpenPanel()
			{ CanChooseDirectories = false, 
				CanChooseFiles = true, 
				AllowsMultipleSelection = false
			};
			fol.FloatingPanel = true;
			fol.Title = ModLocal.GetLocalString("Multimedia files");
			fol.DirectoryUrl = new NSUrl(ModDeclare.sMultiMediaPath, true);
			
			fol.AllowedFileTypes = new string[] {"bmp", "dib", "jpg", "gif", "png", "avi", "mov", "mpg", "mp4", "mp3", "wav"};
			
			// A return value of 1 means the user confirmed a file.
			if (fol.RunModal() == 1) {
				string npath = fol.Filename;
				if (npath.Length > 0) {
					int i;
					// Media is attached to the first highlighted rubric in the main window's list.
					// When none is highlighted the method returns before the folder is saved back
					// to the ini file.
					for (i = 0; i <= owner.lRubric.GetUpperBound(0); i++) {
						if (owner.lRubric[i].bHighlight) {
							j = i;
							break;
						}
					}
					
					if (j > owner.lRubric.GetUpperBound(0) || j == -1) return;
					string path1 = "r" + owner.lRubric[j].lOrdRef.ToString().PadLeft(9, '0') + ".*";
					
					if (!Directory.Exists(ModDeclare.sDocPath + "Media")) Directory.CreateDirectory(ModDeclare.sDocPath + "Media");
					// Existing media for this rubric is deleted whatever its extension, so one
					// file remains and File.Copy, which is not told to overwrite, finds no target.
					// Picking clip.mp4 for lOrdRef 12345 yields Media/r000012345.mp4.
					foreach (string fname in Directory.GetFiles(ModDeclare.sDocPath, "Media/" + path1)) 
					{
						File.Delete(fname);
					}
					var extension = Path.GetExtension(npath);
					string sDestinationPath = ModDeclare.sDocPath + "Media/r" + owner.lRubric[j].lOrdRef.ToString().PadLeft(9, '0') + extension;
					File.Copy(npath, sDestinationPath);
					if (ModDeclare.bShowHier) {
						owner.rhv.SetNeedsDisplayInRect(owner.rhv.Frame);
					}
					else {
						owner.rdv.SetNeedsDisplayInRect(owner.rdv.Frame);
					}
				}
			}
			// The panel's last directory is saved to the ini file whether or not a file was
			// chosen.
			ModDeclare.sMultiMediaPath = fol.DirectoryUrl.Path;
			myFile.SetIniValue("Settings", "MM Folder", ModDeclare.sMultiMediaPath );
			myFile.XmlDoc.Save(ModDeclare.sIniFile);
		}
		void DeleteMM(object sender, EventArgs e)
		{
			int j = -1;
			
			// The highlighted rubric is looked up only when AskOKC returns 1000. Otherwise j stays
			// -1 and the method returns below without deleting anything.
			if (ModMain.AskOKC(ModLocal.GetLocalString("Delete multimedia file") + "?", ModLocal.GetLocalString("Multimedia files")) == (int)1000) {
				int i;
				for (i = 0; i <= owner.lRubric.GetUpperBound(0); i++) {
					if (owner.lRubric[i].bHighlight) {
						j = i;
						break;
					}
				}
			}
			
			if (j > owner.lRubric.GetUpperBound(0) || j == -1) return;
			string path1 = "r" + owner.lRubric[j].lOrdRef.ToString().PadLeft(9, '0') + ".*";
			if (!Directory.Exists(ModDeclare.sDocPath + "Media")) Directory.CreateDirectory(ModDeclare.sDocPath + "Media");
			// Removes every file for the rubric, whatever its extension.
			foreach (string fname in Directory.GetFiles(ModDeclare.sDocPath + "Media/", path1)) 
			{
				File.Delete(fname);
			}
			if (ModDeclare.bShowHier) {
				owner.rhv.SetNeedsDisplayInRect(owner.rhv.Frame);
			}
			else {
				owner.rdv.SetNeedsDisplayInRect(owner.rdv.Frame);
			}
		}
		/// <summary>
		/// Gets or creates the clipboard window for Index and appends the rubric to it. It fills in
		/// the book and chapter names from the database, redraws the clipboard views, and feeds the
		/// clipboard's rubrics to any matching repertorisation window.
		/// </summary>
		void AddRubricToClipboard(Rubric r, int Index)
		{
			FrmClipController f;
			if (ModDeclare.cClipform.ContainsKey(Index))
			{
				f = ModDeclare.cClipform[Index];
			}
			else {
				f = new FrmClipController(Index);
				ModDeclare.cClipform.Add(Index, f);
			}
			f.Window.Miniaturize(owner);
			if (f.aRubric == null)
			{
				f.aRubric = new CBRubric[0];
			}
			// The array grows by one each call, and the new entry receives the new length as its
			// position, so the first rubric added to an empty clipboard gets position 1.
			Array.Resize(ref f.aRubric, f.aRubric.GetLength(0) + 1);
			
			f.aRubric[f.aRubric.GetUpperBound(0)] = new CBRubric(r, f.aRubric.GetLength(0));
			f.aRubric[f.aRubric.GetUpperBound(0)].bHighlight = false;
			
			// The whole Chapters-Books join is queried on every call and then filtered in memory.
			// For an integer lOrdRef of 12034567, the chapter code filter is 12.
			ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters" + " INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] " + "ORDER BY [Chapter Code]", ModDeclare.SQLiteConnection1);
			DataTable dtbl = new DataTable("Chapters");
			ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(dtbl);
			DataView dv;
			dv = new DataView(dtbl);
			dv.Sort = "[Chapter Code]";
			dv.RowFilter = "[Chapter Code]=" + (r.lOrdRef / 1000000).ToString();
			// With no matching chapter, Book and Chapter stay unset on the new entry.
			if (dv.Count > 0)
			{
				f.aRubric[f.aRubric.GetUpperBound(0)].Book = dv[0]["Book Name"].ToString();
				f.aRubric[f.aRubric.GetUpperBound(0)].Chapter = dv[0]["Chapter Name"].ToString();
			}
			// The cv frame is offset by its superview's origin before DrawRect is called directly.
			CGRect v = ModDeclare.mainWindowController.Window.cv.Frame;
			v.X += ModDeclare.mainWindowController.Window.cv.Superview.Frame.Left;
			v.Y += ModDeclare.mainWindowController.Window.cv.Superview.Frame.Top;
			ModDeclare.mainWindowController.Window.cv.DrawRect(v);
			// gaCBSet must hold an entry at Index, because its Username becomes the window title.
			f.Window.Title = ModDeclare.gaCBSet[Index].Username;
			ModDeclare.bChangedClipboards = true;
			// Every clipboard window is redrawn. With bAutoRepert set, each repertorisation window
			// sharing a clipboard's Index takes that clipboard's rubrics, but only when there is
			// at least one, and recomputes its remedies.
			foreach (KeyValuePair<int, FrmClipController> pair in ModDeclare.cClipform)
			{
				if (ModDeclare.bAutoRepert) {
					frmRepChartController wRep = null;
					foreach (KeyValuePair<int, frmRepChartController> pair2 in ModDeclare.cRepertForm) {
						wRep = pair2.Value;
						if (pair.Value.Index == wRep.Index) {
							if (pair.Value.aRubric != null && pair.Value.aRubric.GetLength(0) > 0) {
								wRep.aRubric = pair.Value.aRubric;
							}
							wRep.Window.PrepareRCRems(true);
						}
					}
				}
			
			
				pair.Value.Window.cv.SetNeedsDisplayInRect(pair.Value.Window.cv.Frame);
				pair.Value.Window.cbdv.SetNeedsDisplayInRect(pair.Value.Window.cbdv.Frame);
			}
			// Records the rubric in anRubrictoClip, then redraws the main rubric view.
			ModDeclare.anRubrictoClip.Add(new CBNums(r));
			ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
		}
	}
	
}
