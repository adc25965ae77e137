/*
 * Fills the shared repertory and dictionary book trees in ModDeclare from the books table and the
 * chapter data. It also binds main-menu items by position, keeps the scroll sliders and the
 * repertory views in step, and dispatches toolbar clicks. Clicks are routed by the button's
 * localised title. Most branches also depend on the shared nTabCtlIndex and srchIndex values,
 * which decide whether browsed chapters, repertory search hits or materia medica search hits are
 * acted on. OpenSearch, OpenPatients and several branches run modal windows and then read back the
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using AppKit;
using Foundation;
using Nevron.Nov.Cairo;
using Nevron.Nov.Drawing;
using Nevron.Nov.Editors;
using Nevron.Nov.Text;
using Nevron.Nov.UI;
using Nevron.Nov.UI.Controls;
using Nevron.Nov.UI.Trees;
using Nevron.Nov.CairoSVG;
using Nevron.Nov.Dom;
using Nevron.Nov.UI.Grids;
using Nevron.Nov.Windows;
using Mono.Data.Sqlite;

namespace GalroVex {
	public partial class MainWindow: NSWindow
    {
		#region methods
		/// <summary>
		/// Rebuilds dsRep.BookChaps from the repertory books, each holding its chapters in Chapter
		/// Code order. Books named in asRepExcl, or absent from gsRepType, are never loaded. The
		/// first pass follows screen display order when bRepOrder is set or asRepBook is empty, and
		/// otherwise follows the asRepBook order. A last pass appends any allowed gsRepType book
		/// that the first pass missed.
		/// </summary>
		internal void LoadRepData()
        {
            int nNDX;
			BookChap oBook;
            DataView dvBookTable = new DataView(ModDeclare.BookDataTable);
            dvBookTable.RowFilter = "[Book Type]='Repertory'";
            dvBookTable.Sort = "[Book Screen Display Order]";
            // The chapter query is ordered by Chapter Code and the DataView is never sorted, so
            // each filtered view lists chapters in that order.
            ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM [Chapters] Order By [Chapter Code]", ModDeclare.SQLiteConnection1);
            DataTable tbChaps = new DataTable("Chapter");
            ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(tbChaps);
            var dvChaps = new DataView(tbChaps);
            //Load Books
            ModDeclare.dsRep.BookChaps.Clear();
            if (ModDeclare.bRepOrder || ModDeclare.asRepBook.Count == 0) {
                foreach (DataRowView oRow in dvBookTable) {
					if (!ModDeclare.asRepExcl.Contains(oRow["Book Name"].ToString()) & ModDeclare.gsRepType.Contains(oRow["Book Name"].ToString())) {
						oBook = new BookChap(oRow["Book Name"].ToString(), Convert.ToInt32(oRow["Book Code"]));
						// Single quotes in a book name are doubled so the RowFilter literal stays
						// intact; a name containing O'B becomes O''B inside the quotes.
						dvChaps.RowFilter = "[Book Name]='" + oRow["Book Name"]?.ToString().Replace("'", "''") + "'";
						foreach (DataRowView oRow2 in dvChaps) {
							oBook.Chapters.Add(new BookChap(oRow2["Chapter Name"].ToString(), Convert.ToInt32(oRow2["Chapter Code"]), oBook.Name, oBook));
						}
						ModDeclare.dsRep.BookChaps.Add(oBook);
					}
				}
            } else {
                // Find searches the Sort column, so the view is re-sorted by name before the names
                // in asRepBook are looked up. Names missing from the table are skipped.
                dvBookTable.Sort = "[Book Name]";
                foreach (string s in ModDeclare.asRepBook) {
                    nNDX = dvBookTable.Find(s);
                    if ((nNDX > -1) && (!ModDeclare.asRepExcl.Contains(s) & ModDeclare.gsRepType.Contains(dvBookTable[nNDX]["Book Name"].ToString()))) {
						oBook = new BookChap(dvBookTable[nNDX]["Book Name"].ToString(), Convert.ToInt32(dvBookTable[nNDX]["Book Code"]));
						dvChaps.RowFilter = "[Book Name]='" + dvBookTable[nNDX]["Book Name"]?.ToString().Replace("'", "''") + "'";
						foreach (DataRowView oRow in dvChaps) {
							oBook.Chapters.Add(new BookChap(oRow["Chapter Name"].ToString(), Convert.ToInt32(oRow["Chapter Code"]), oBook.Name, oBook));
						}
						ModDeclare.dsRep.BookChaps.Add(oBook);
					}
                }
            }
			// The fallback pass runs only when fewer books were loaded than gsRepType lists, for
			// example 4 loaded against 6. DSContains keeps a book that is already in dsRep from
			// being added twice.
			if (ModDeclare.dsRep.BookChaps.Count < ModDeclare.gsRepType.Count) {
				dvBookTable.Sort = "[Book Name]";
				foreach (string s in ModDeclare.gsRepType) {
					bool tblLoaded = ModMain2.DSContains(ModDeclare.dsRep, s);
					if (!tblLoaded && !ModDeclare.asRepExcl.Contains(s)) {
						nNDX = dvBookTable.Find(s);
						if (nNDX > -1) {
							oBook = new BookChap(dvBookTable[nNDX]["Book Name"].ToString(), Convert.ToInt32(dvBookTable[nNDX]["Book Code"]));
							dvChaps.RowFilter = "[Book Name]='" + dvBookTable[nNDX]["Book Name"]?.ToString().Replace("'", "''") + "'";
							foreach (DataRowView oRow in dvChaps) {
								oBook.Chapters.Add(new BookChap(oRow["Chapter Name"].ToString(), Convert.ToInt32(oRow["Chapter Code"]), oBook.Name, oBook));
							}
							ModDeclare.dsRep.BookChaps.Add(oBook);
						}
					}
				}
			}
		}
        /// <summary>
        /// Rebuilds dsDict.BookChaps from the dictionary books in display order. Each book gets an
        /// MMData record, and its chapters are read from Books/&lt;MatMedFilePrefix&gt;.nma under
        /// sLibPath. bRpMMFilter is held false while the chapters are read and is set back to its
        /// earlier value afterwards.
        /// </summary>
        internal void LoadDictData()
        {
            bool bOldVal = ModDeclare.bRpMMFilter;
            ModDeclare.bRpMMFilter = false;
            DataView oDataView = new DataView(ModDeclare.BookDataTable);
            oDataView.RowFilter = "[Book Type]='Dictionary'";
            oDataView.Sort = "[Book Screen Display Order]";
            ModDeclare.dsDict.BookChaps.Clear();
            BookChap oBook;
            foreach (DataRowView oRow in oDataView) {
                oBook = new BookChap(oRow["Book Name"].ToString(), Convert.ToInt32(oRow["Book Code"]));
                oBook.MD = new GalroVex.MMData(Convert.ToInt32(oRow["Book Code"]), -1, oRow["Book Name"].ToString(), Convert.ToInt32(oRow["Book Screen Display Order"]), oRow["MatMedFilePrefix"].ToString(), "", 0);
                ModDeclare.dsDict.BookChaps.Add(oBook);
                // The book is already in dsDict when its chapters are read into it.
                ModMain.ReadChapters(ModDeclare.sLibPath + "Books" + System.IO.Path.DirectorySeparatorChar + oBook.MD.MMFP + ".nma", oBook, false);
            }
            ModDeclare.bRpMMFilter = bOldVal;
        }
        /// <summary>
        /// Handlers are attached by menu position, not by identifier. Inserting or moving items in
        /// the third submenu of the first menu changes which command each handler receives. All ten
        /// entries of the nested submenu at position 2 share CopyReptoClipboard, and entry 12 shows
        /// the author source.
        /// </summary>
        private void LoadMenu()
        {
			//Undo
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(0).Activated += Undo;
			//Copy
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(1).Activated += CopyToOSCB;
			//Copy Rep to Clipboard
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(0).Activated += CopyReptoClipboard;
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(1).Activated += CopyReptoClipboard;
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(2).Activated += CopyReptoClipboard;
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(3).Activated += CopyReptoClipboard;
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(4).Activated += CopyReptoClipboard;
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(5).Activated += CopyReptoClipboard;
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(6).Activated += CopyReptoClipboard;
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(7).Activated += CopyReptoClipboard;
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(8).Activated += CopyReptoClipboard;
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(2).Submenu.ItemAt(9).Activated += CopyReptoClipboard;
            //Author Source
			this.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(12).Activated += ShowAuthorSource;
		}
        /// <summary>
        /// Redraws the flat view rdv when hierarchy mode is off or tab 5 is active, and otherwise
        /// the hierarchy view rhv. The other overloads choose the view the same way.
        /// </summary>
        internal void Sliderchanged(Object sender, EventArgs e)
        {
            RepSlider myscr = (RepSlider)sender;
            if (!ModDeclare.bShowHier || ModDeclare.nTabCtlIndex == 5)
            {
                rdv.SetNeedsDisplayInRect(rdv.Frame);
            } else {
                rhv.SetNeedsDisplayInRect(rhv.Frame);
            }
        }
        internal void Sliderchanged(VisionSlider sender, EventArgs e)
        {
			e.ToString();
			if (!ModDeclare.bShowHier || ModDeclare.nTabCtlIndex == 5) {
				// The slider value is saved as the scroll position of the current tab's VscrValue
				// entry before the redraw is requested. Both branches store it the same way and
				// differ only in the view they redraw.
				ModDeclare.VscrValue[ModDeclare.nTabCtlIndex].ScrollPosn = sender.IntValue;
                rdv.SetNeedsDisplayInRect(rdv.Frame);
            }else{
				ModDeclare.VscrValue[ModDeclare.nTabCtlIndex].ScrollPosn = sender.IntValue;
                rhv.SetNeedsDisplayInRect(rhv.Frame);
            }
            sender.SetNeedsDisplayInRect(sender.Frame);
        }
        /// <summary>
        /// Takes a position reported by the hierarchy view and clamps it to 0..MaxValue of sl2.
        /// With MaxValue 100, -3 gives 0 and 120 gives 100. The view is then redrawn and
        /// ChangeSlider updates the slider.
        /// </summary>
        internal void Sliderchanged(HierView h, int nValue, EventArgs e)
        {
            e.ToString();
			if (nValue < 0) {
                sl2.IntValue = 0;
            } else if (nValue > sl2.MaxValue) {
                sl2.IntValue = sl2.MaxValue;
			} else {
                sl2.IntValue = nValue;
			}
			rhv.SetNeedsDisplayInRect(rhv.Frame);
            sl2.ChangeSlider();
            sl2.SetNeedsDisplayInRect(sl2.Frame);
        }
        /// <summary>
        /// The same clamp and update for sl1 and the flat view rdv.
        /// </summary>
        internal void Sliderchanged(RepDisplayView rep, int nValue, EventArgs e)
        {
            e.ToString();
			if (nValue < 0) {
                sl1.IntValue = 0;
            } else if (nValue > sl1.MaxValue) {
                sl1.IntValue = sl1.MaxValue;
			} else {
                sl1.IntValue = nValue;
			}
			rdv.SetNeedsDisplayInRect(rdv.Frame);
            sl1.ChangeSlider();
            sl1.SetNeedsDisplayInRect(sl1.Frame);
        }
        #region toolbar
        private void HandleToolbarClickNew(object sender, EventArgs e)
        {
		    sender.GetType();
		    var initBtn = (NSButton)sender;
			// The title is passed through GetLocalString with 1, and each case lists both the
			// English and the German titles, so a button matches whichever form comes back. Any
			// title with no case falls through to the "Not yet implemented" alert.
			var sBtnName = ModLocal.GetLocalString(initBtn.Title, 1);
			switch (sBtnName) {
				case ("New"):
				case("Neue"):
					Newcase(true, false);
					break;
                case ("Open"):
                case("Öffne"):
					OpenCase(new object(), new EventArgs());
					break;
                case ("Save"):
                case("Sichern"):
					SaveCase(false, ModDeclare.SaveFileName, true, true);
					break;
                case ("Print"):
                case("Drucken"):
					Print(new object(), new EventArgs());
					break;
                case ("Search"):
                case("Suche"):
					OpenSearch();
					break;
                case ("Rx Comp"):
                case("Vergleich"):
					OpenRxComp();
					break;
                case ("Copy"):
                case("Kopieren"):
                case ("Take to CB"):
                case("Take to clipboard"):
                case ("Zum Clipboard hinzufügen"):
                case("Zum AB fügen"):
					AddtoClipboard();
                    break;
                case ("Patients"):
                case("Patienten"):
					OpenPatients();
					break;
                case ("Show"):
                case ("Hide"):
                case("Zeige"):
                case("Ausblenden"):
					// On tab 1, and on tab 5 with repertory search, the toggle flips bShowNoRem.
					// On tab 5 with MM search it flips bMMShow and reloads the outline. On other
					// tabs nothing is flipped, but the caption is still reset and the setting is
					// written again.
					switch (ModDeclare.nTabCtlIndex) {
							case 1:
                                ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
                                break;
							case 5:
								if (ModDeclare.srchIndex == 1) {
                                    ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
                                } else {
									ModDeclare.bMMShow = !ModDeclare.bMMShow;
									LoadOVData(vwBookView);
								}
                                break;
					}
                    // The caption names the next action, so while bShowNoRem is false the button
                    // reads "Hide". The new state is written to the Settings section of sIniFile.
                    ShowHideRemedies(initBtn, !ModDeclare.bShowNoRem);
                    if ((!ModDeclare.bShowNoRem)){
                        initBtn.Title = ModLocal.GetLocalString("Hide");
                    } else {
                        initBtn.Title = ModLocal.GetLocalString("Show");
                    }
					if (!ModDeclare.bShowHier ){
						rdv.SetNeedsDisplayInRect(rdv.Frame);
					} else {
						rhv.SetNeedsDisplayInRect(rhv.Frame);
                    }
                    ModMain.SetBoolValue("Settings", "Show Remedies", ModDeclare.bShowNoRem.ToString(), ModDeclare.sIniFile);
                    break;
                case ("All text"):
                case("Matches"):
                case("Gesamter Text"):
                case("Stimmt überein"):
					// The same toggle, but the caption and the saved setting follow bMMShow: the
					// button reads "All text" while bMMShow is false.
					switch (ModDeclare.nTabCtlIndex) {
							case 1:
                                ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
                                break;
							case 5:
								if (ModDeclare.srchIndex == 1) {
                                    ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
                                } else {
									ModDeclare.bMMShow = !ModDeclare.bMMShow;
									LoadOVData(vwBookView);
								}
                                break;
					}
                    ShowHideRemedies(initBtn, !ModDeclare.bMMShow);
                    if ((ModDeclare.bMMShow == false)){
                        initBtn.Title = ModLocal.GetLocalString("All text");
                    } else {
                        initBtn.Title = ModLocal.GetLocalString("Matches");
                    }
                    ModMain.SetBoolValue("Settings", "Show All MM Search Text", ModDeclare.bMMShow.ToString(), ModDeclare.sIniFile);
                    break;
                case ("Hierarch"):
				case ("Full"):
                case ("Hier"):
                case("Voll"):
					// The hierarchy toggle is ignored on tab 5, so the search tab always uses the
					// flat view. The slider overloads rely on this when they redraw rdv on tab 5.
					if (ModDeclare.nTabCtlIndex == 5) {
						return;
					}
					ModDeclare.bShowHier = !ModDeclare.bShowHier;
					if (ModDeclare.bShowHier) {
						pnlQRep.Hidden = true;
						rdv.Hidden = true;
						sl1.Hidden = true;
					} else {
                        // When leaving hierarchy mode, chapter 1701 is shown in pnlQRep instead of
                        // rdv and sl1. Every other chapter shows rdv with its slider.
                        pnlQRep.Hidden = ModDeclare.nLoadedChapter != 1701;
                        rdv.Hidden = ModDeclare.nLoadedChapter == 1701;
                        sl1.Hidden = ModDeclare.nLoadedChapter == 1701;
					}
                    rhv.Hidden = !ModDeclare.bShowHier;
					sl2.Hidden = !ModDeclare.bShowHier;
                    // The column and indent buttons are enabled only in the flat view.
                    Btn1Col.Enabled = !ModDeclare.bShowHier;
                    Btn2Col.Enabled = !ModDeclare.bShowHier;
                    BtnIncInd.Enabled = !ModDeclare.bShowHier;
                    BtnDecind.Enabled = !ModDeclare.bShowHier;
					if (!ModDeclare.bShowHier) {
						initBtn.Title = ModLocal.GetLocalString("Hierarch");
						rdv.SetNeedsDisplayInRect(rdv.Frame);
					} else {
						initBtn.Title = ModLocal.GetLocalString("Full");
						rhv.SetNeedsDisplayInRect(rhv.Frame);
					}
                    break;
                case ("Repertorise"):
                case ("Rep"):
                case("Repertorisieren"):
					ModMain2.ShowRepChart(this);
                    break;
                case ("Multianalysis"):
                case("Multi-Analyse"):
					ModMain.ShowRepertorisation2(0, "");
					break;
                case ("MultiCB Analysis"):
                case("Multi-Arbeitsblatt-Analyse"):
					ModMain.ShowRepertorisation3();
					break;
                case ("Kingdoms"):
                case("Klassen"):
					// Tab 1 charts the browsed chapter's rubrics. Tab 5 with srchIndex 1 charts
					// the repertory search hits, and tab 5 or higher with srchIndex 2 charts the
					// MM search hits. Any other combination does nothing.
					if (ModDeclare.nTabCtlIndex == 1) {
                        RBKing();
					} else if (ModDeclare.nTabCtlIndex == 5 && ModDeclare.srchIndex == 1) {
						RSKing();
                    } else if (ModDeclare.nTabCtlIndex >= 5 && ModDeclare.srchIndex == 2)
                    {
                        ChartMMSearch(0);
                    }
                    break;
                case ("Families"):
                case("Familien"):
					if (ModDeclare.nTabCtlIndex == 1) {
						RBFam();
					} else if (ModDeclare.nTabCtlIndex >= 5 && ModDeclare.srchIndex == 1) {
						RSFam();
                    } else if (ModDeclare.nTabCtlIndex >= 5 && ModDeclare.srchIndex == 2)
                    {
                        ChartMMSearch(1);
                    }
                    break;
                case ("Remedies"):
                case ("Mittel"):
                case ("Arzneien"):
					if (ModDeclare.nTabCtlIndex > 4) {
						if (ModDeclare.srchIndex == 1) {
							// From tab 6 the book view is first switched back to the search
							// results: tab 5 is set and dsSrch becomes the outline source. When
							// one exists, the first chapter of the first book is selected, and
							// ChartRubrics uses that selection in the chart title.
							if (ModDeclare.nTabCtlIndex == 6) {
								ModDeclare.nTabCtlIndex = 5;
								ModDeclare.nPosMM = 1;
								vwBookView.DataSource = ModDeclare.dsSrch;
								vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsSrch);
								vwBookView.SetNeedsDisplayInRect(vwBookView.Frame);
								if (ModDeclare.dsSrch.BookChaps.Count > 0 && ModDeclare.dsSrch.BookChaps[0].Chapters.Count > 0) {
									vwBookView.ExpandItem(ModDeclare.dsSrch.BookChaps[0]);
									vwBookView.SelectRow(vwBookView.RowForItem(ModDeclare.dsSrch.BookChaps[0].Chapters[0]), true);
								}
							}
							ChartRepRemedies();
                        } else if (ModDeclare.srchIndex == 2) {
                            ChartMMRemedies();
                        }
					}
					break;
                case ("Combine"):
                case ("Verbinden"):
					// Combining copies the search results and happens only on tab 5. The repertory
					// case and the MM case call different ModSearch methods.
					if (ModDeclare.nTabCtlIndex != 1 && ModDeclare.nTabCtlIndex != 2) {
						if (ModDeclare.nTabCtlIndex == 5 && ModDeclare.srchIndex == 1) {
							ModSearch.CopySearchRep(this, 0, true);
						} else if (ModDeclare.nTabCtlIndex == 5 && ModDeclare.srchIndex == 2) {
							ModSearch.CopySearchMM(this, 0);
						}
					}
					break;
                case ("Insights"):
                case("Einblicke"):
					ModMain2.ShowInsights(new object(), new EventArgs());
					break;
                case ("Undo"):
                case("Rückgängig"):
					Undo(new NSObject(), new EventArgs());
					break;
                case ("Preferences"):
                case("Präferenzen"):
					ModMain2.ShowPreferences(this);
					break;
                case ("Themes"):
                case("Themen"):
					BtnThemes_PerformClick(new object(), new EventArgs());
					break;
				default:
					try
					{
						NSAlert objNotesAlert = new NSAlert()
						{
							MessageText = "Not yet implemented"
						};
						objNotesAlert.RunModal();
					} catch (Exception Ex) {
						// A failure to show the alert is only logged, so an unknown button never
						// raises an error.
						ModMain2.WriteLog(Ex.Message, "MainWindow, HandleToolbarClickNew");
					}
					break;
			}
		}
        /// <summary>
        /// Adds each highlighted rubric through the view that is showing: rdv when the hierarchy
        /// view rhv is hidden, else rhv. When aCPHL holds entries, the rubric is added once for
        /// each of them, so entries 1 and 3 give two additions. Otherwise it is added once with 0.
        /// Nothing happens when lRubric is null.
        /// </summary>
        internal void AddtoClipboard()
        {
			if (lRubric == null) {
				return;
			}
			if (rhv.Hidden) {
				foreach (Rubric r in lRubric) {
					if (r.bHighlight) {
						if (ModDeclare.aCPHL.Count > 0) {
						foreach (int hl in ModDeclare.aCPHL) {
						rdv.AddRubricToClipboard(r, hl);
						}
						} else {
						rdv.AddRubricToClipboard(r, 0);
						}
					}
				}
			} else {
				foreach (Rubric r in lRubric) {
					if (r.bHighlight) {
						if (ModDeclare.aCPHL.Count > 0) {
						foreach (int hl in ModDeclare.aCPHL) {
						rhv.AddRubricToClipboard(r, hl);
						}
						} else {
						rhv.AddRubricToClipboard(r, 0);
						}
					}
				}
			}
        }
        /// <summary>
        /// Opens the search window modally on the page that matches the current tab and records
        /// that page in srchIndex; tab 3 opens page 2 with srchIndex 3. After a repertory search, a
        /// result row in vwBookView is selected. On tabs 5 and 6, srchIndex is read again once the
        /// window closes.
        /// </summary>
        internal void OpenSearch()
        {
            var frmSearchController = new frmSearchController();
            switch (ModDeclare.nTabCtlIndex) {
				case 1:
					frmSearchController.Window.tv.SelectAt(0);
					ModDeclare.srchIndex = 1;
					AppKit.NSApplication.SharedApplication.RunModalForWindow(frmSearchController.Window);
					AppKit.NSApplication.SharedApplication.StopModal();
                    if (vwBookView.RowCount > 0) {
						// With bRepSearchByAll set, the first row is selected. Otherwise the
						// outline is walked to the first expandable book, which is expanded and
						// its first child selected. For rows [BookA, BookB], where BookA expands
						// to three chapters, the count grows from 2 to 5 and row 1, BookA's first
						// chapter, is selected.
						if (ModDeclare.bRepSearchByAll) {
							BookChap oBook;
							oBook = (BookChap)vwBookView.ItemAtRow(0);
							vwBookView.SelectRow(vwBookView.RowForItem(oBook), true);
							vwBookView.ScrollRowToVisible(vwBookView.RowForItem(oBook));
						} else {
							nint initRowCount = vwBookView.RowCount;
							for (int i = 0; i < initRowCount; i = i + 1) {
								BookChap oBook;
								var oTemp = true;
								oBook = (BookChap)vwBookView.ItemAtRow(i);
								if (vwBookView.IsExpandable(oBook)) {
									vwBookView.ExpandItem(oBook);
									if (vwBookView.RowCount > initRowCount) {
										initRowCount = vwBookView.RowCount;
										for (int j = i + 1; j < initRowCount; j = j + 1) {
											oBook = (BookChap)vwBookView.ItemAtRow(j);
											vwBookView.SelectRow(vwBookView.RowForItem(oBook), true);
											vwBookView.ScrollRowToVisible(vwBookView.RowForItem(oBook));
											oTemp = false;
											break;
										}
									}
									oTemp = false;
								}
								if (!oTemp) {
									break;
								}
							}
						}
                    }
                    break;
                case 2:
                    // Before an MM search on tab 2, when editing is on and the user agrees, the
                    // open My Notes file is saved as RTF. All My Notes files are then reindexed,
                    // so the reindex sees the current text.
                    if (ModDeclare.bRTBEdit && ModMain.AskYN(ModLocal.GetLocalString("Do you want to reindex all your My Notes files?"), ModLocal.GetLocalString("My Notes")) == (int)AppKit.NSAlertButtonReturn.First) {
                        if (ModDeclare.MyFile != null && ModDeclare.MyFile.Length > 0 && ModDeclare.bRTBEdit) {
                            Nevron.Nov.Text.Formats.NTextFormat oFormat = new Nevron.Nov.Text.Formats.NRtfTextFormat();
							try {
                                mmdv1.SaveToFile(ModDeclare.MyFile, oFormat);
							} catch {
                                mmdv1.SaveToFile(ModDeclare.MyFile, oFormat);
							}
						}
						ModMain2.ReIndexMyNotes(new object(), new EventArgs());
					}
                    frmSearchController.Window.tv.SelectAt(1);
					ModDeclare.srchIndex = 2;
					AppKit.NSApplication.SharedApplication.RunModalForWindow(frmSearchController.Window);
					AppKit.NSApplication.SharedApplication.StopModal();
					break;
                case 3:
                    frmSearchController.Window.tv.SelectAt(2);
					ModDeclare.srchIndex = 3;
					AppKit.NSApplication.SharedApplication.RunModalForWindow(frmSearchController.Window);
					AppKit.NSApplication.SharedApplication.StopModal();
					break;
				case 4:
                    frmSearchController.Window.tv.SelectAt(3);
					ModDeclare.srchIndex = 4;
					AppKit.NSApplication.SharedApplication.RunModalForWindow(frmSearchController.Window);
					AppKit.NSApplication.SharedApplication.StopModal();
					break;
				case 5:
				case 6:
                    switch (ModDeclare.srchIndex) {
						case 1:
							frmSearchController.Window.tv.SelectAt(0);
							break;
						case 2:
							frmSearchController.Window.tv.SelectAt(1);
							break;
						case 3:
							frmSearchController.Window.tv.SelectAt(2);
							break;
						case 4:
							frmSearchController.Window.tv.SelectAt(3);
							break;
						default:
							frmSearchController.Window.tv.SelectAt(0);
							break;
					}
					// bThemes and bConnections are cleared before the window opens.
					ModDeclare.bThemes = false;
					ModDeclare.bConnections = false;
					AppKit.NSApplication.SharedApplication.RunModalForWindow(frmSearchController.Window);
					AppKit.NSApplication.SharedApplication.StopModal();
                    // Each page is selected and stored again from the value srchIndex has after
                    // the window closes. Any other value falls back to page 0 with srchIndex 1.
                    switch (ModDeclare.srchIndex) {
						case 1:
                            frmSearchController.Window.tv.SelectAt(0);
                            ModDeclare.srchIndex = 1;
							if (vwBookView.RowCount > 0) {
								// Repertory results move the main view to tab 5 and hide nhMM.
								// When there are no result rows, lRubric is cleared.
								ModDeclare.nTabCtlIndex = 5;
								if (ModDeclare.bRepSearchByAll) {
									BookChap oBook;
									oBook = (BookChap)vwBookView.ItemAtRow(0);
									vwBookView.SelectRow(vwBookView.RowForItem(oBook), true);
									vwBookView.ScrollRowToVisible(vwBookView.RowForItem(oBook));
								} else {
									int initRowCount = (int)vwBookView.RowCount;
									for (int i = 0; i <= initRowCount - 1; i++) {
										BookChap oBook;
										var oTemp = true;
										oBook = (BookChap)vwBookView.ItemAtRow(i);
										if (vwBookView.IsExpandable(oBook)) {
											vwBookView.ExpandItem(oBook);
											if (initRowCount < vwBookView.RowCount) {
												initRowCount = (int)vwBookView.RowCount;
												for (int j = i + 1; j < initRowCount; j++) {
													oBook = (BookChap)vwBookView.ItemAtRow(j);
													vwBookView.SelectRow(vwBookView.RowForItem(oBook), true);
													vwBookView.ScrollRowToVisible(vwBookView.RowForItem(oBook));
													oTemp = false;
													break;
												}
												oTemp = false;
											}
										}
										if (!oTemp) {
											break;
										}
									}
								}
								nhMM.Hidden = true;
							} else {
								lRubric = null;
							}
							// The redraw goes to the view that is showing: rhv in hierarchy mode,
							// pnlQRep for chapter 1701, and rdv otherwise.
							if (ModDeclare.bShowHier) {
								rhv.SetNeedsDisplayInRect(rhv.Frame);
							} else if (ModDeclare.nLoadedChapter == 1701) {
                                pnlQRep.SetNeedsDisplayInRect(pnlQRep.Frame);
                            } else {
								rdv.SetNeedsDisplayInRect(rdv.Frame);
							}
							break;
						case 2:
							frmSearchController.Window.tv.SelectAt(1);
							ModDeclare.srchIndex = 2;
							break;
						case 3:
							frmSearchController.Window.tv.SelectAt(2);
							ModDeclare.srchIndex = 3;
							break;
						case 4:
							frmSearchController.Window.tv.SelectAt(3);
							ModDeclare.srchIndex = 4;
							break;
						default:
							frmSearchController.Window.tv.SelectAt(0);
							ModDeclare.srchIndex = 1;
							break;
					}
					break;
				default:
                    // On any other tab the window is not opened; page 0 is selected and srchIndex
                    // is set to 0.
                    frmSearchController.Window.tv.SelectAt(0);
					ModDeclare.srchIndex = 0;
					break;
			}
        }
        /// <summary>
        /// One remedy-comparison controller is kept in ModDeclare.rxsc and reused on later calls.
        /// Its window is recoloured each time before it is shown.
        /// </summary>
        internal void OpenRxComp()
        {
			if (ModDeclare.rxsc == null) {
				ModDeclare.rxsc = new frmRxSearchController();
			}
			ModDeclare.rxsc.Window.ColourWindow(ModDeclare.rxsc.Window.ContentView);
			ModDeclare.rxsc.ShowWindow(this);
        }
        /// <summary>
        /// Makes sure the patients database exists and lets the user save or confirm discarding the
        /// current clipboards. It then opens the patients window modally. Afterwards the New, Open
        /// and Save toolbar buttons follow bCVLink, and a fresh case is started when there is no
        /// link.
        /// </summary>
        internal void OpenPatients()
        {
            CheckPatientsDatabase();
            if (ModDeclare.bCVLink == false) {
                // Without a link: with a named case file and the first button, the case is saved
                // only if its clipboards changed and are not empty. With no named file, or the
                // other answer, rubrics on the clipboards need confirmation, and the second button
                // cancels the whole call. On confirmation bChangedClipboards is forced true for
                // the save and cleared after it.
                if (ModDeclare.SaveFileName != null && ModDeclare.SaveFileName.Length > 0 && ModMain.AskMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode110_str), "") == (int)AppKit.NSAlertButtonReturn.First) {
					if (ModDeclare.bChangedClipboards && ModDeclare.cClipform.Count > 0) {
						if (ModDeclare.SaveFileName != null) {
							SaveCase(false, ModDeclare.SaveFileName, true, true);
						} else {
							SaveCase(false, "", true, true);
						}
					}
				} else if (ModDeclare.cClipform.Count > 0) {
					if (ModMain.AskMessage(ModLocal.GetLocalString("You currently have rubrics on the clipboard.  Vision will remove these rubrics if you access patient records.  OK to continue?"), ModLocal.GetLocalString("Patients")) == (int)AppKit.NSAlertButtonReturn.Second) {
						return;
					}
					ModDeclare.bChangedClipboards = true;
					if (!string.IsNullOrEmpty(ModDeclare.SaveFileName)) {
						SaveCase(false, ModDeclare.SaveFileName, true, true);
					} else {
						SaveCase(false, "", true, true);
					}
					ModDeclare.bChangedClipboards = false;
				}
			} else {
				// With a link, changed clipboards that are not empty are saved without a prompt.
				if (ModDeclare.bChangedClipboards && ModDeclare.cClipform.Count > 0) {
					if (ModDeclare.SaveFileName != null) {
						SaveCase(false, ModDeclare.SaveFileName, true, false);
					} else {
						SaveCase(false, "", true, true);
					}
				}
			}
			var frmPatientsController = new frmPatientsController();
			// bCVLink is cleared just before the window runs, so once the window returns the flag
			// is true only if it was set while the window was open.
			ModDeclare.bCVLink = false;
			AppKit.NSApplication.SharedApplication.RunModalForWindow(frmPatientsController.Window);
			AppKit.NSApplication.SharedApplication.StopModal();
            foreach (NSButton aBtn in tb.Subviews) {
                switch (aBtn.Title) {
					case "New":
					case "Open":
					case "Save":
						// Disabled buttons lose the handler. Enabled ones have it removed and
						// added again, so it is attached exactly once however often this method
						// runs.
						if (ModDeclare.bCVLink) {
							aBtn.Activated -= new EventHandler(HandleToolbarClickNew);
							aBtn.Enabled = false;
						} else {
							aBtn.Activated -= HandleToolbarClickNew;
							aBtn.Activated += HandleToolbarClickNew;
							aBtn.Enabled = true;
						}
						break;
				}
			}
			if (ModDeclare.bCVLink == false) {
				Newcase(false, false);
			}
		}
        #endregion
        #endregion
    }
}
