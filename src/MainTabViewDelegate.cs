/*
 * Reacts to a tab change in the main window. It points the shared book/chapter outline at that
 * tab's data set, restores the last selection, and shows or hides the panes, sliders, toolbar
 * buttons and menu items that suit the tab. Before the switch it saves the outgoing tab's slider
 * and list positions into ModDeclare.VscrValue under the old nTabCtlIndex. Each case then sets
 * nTabCtlIndex to the new tab (1 repertory, 2 materia medica, 3 remedies, 4 dictionary, 5 search),
 * and the end of DidSelect reads the positions saved for that new index. Tab labels are matched
 * literally in several languages, and an unmatched label falls back to the repertory data set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using Nevron.Nov.Graphics;
using Nevron.Nov.Text;
using Nevron.Nov.Views;

namespace GalroVex
{
	public class MainTabViewDelegate : NSTabViewDelegate
	{
		/// <summary>
		/// Set once the remedies tab has auto-selected its first row. Later visits to that tab then
		/// keep the selection the user left instead of jumping back to row 0.
		/// </summary>
		bool bRxLoaded;
		const string CellIdentifier = "BookChapCell";

		/// <summary>
		/// Every tab change is allowed; all the work happens in DidSelect after the switch.
		/// </summary>
		public override bool ShouldSelectTabViewItem(NSTabView tabView, NSTabViewItem item)
		{
			return true;
		}

		public override void DidSelect(NSTabView tabView, NSTabViewItem item)
		{
			var window = ModDeclare.mainWindowController.Window;

			// nTabCtlIndex still holds the tab being left at this point, so these positions are
			// stored under the old tab. The cases below overwrite the index.
			if (ModDeclare.bShowHier)
				ModDeclare.VscrValue[ModDeclare.nTabCtlIndex].ScrollPosn = window.sl1.IntValue;
			else
				ModDeclare.VscrValue[ModDeclare.nTabCtlIndex].ScrollPosn = window.sl1.IntValue;
			
			ModDeclare.VscrValue[ModDeclare.nTabCtlIndex].Listindex = window.vwBookView.IntValue;

			switch (item.Label)
			{
				case "Rep":
				case "Reps":
				case "Repertory":
				case "Repertories":
				case "Repertorium":
				case "Repertorien":
				case "Repertori":
					ModDeclare.bRpMMFilter = false;
					window.LoadRepData();
					// A new outline delegate is built over the same data set each time. ReloadData
					// must run before the row scan below so the rows reflect the data just loaded.
					window.vwBookView.DataSource = ModDeclare.dsRep;
					window.vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsRep); 
					window.vwBookView.ReloadData();
					ModDeclare.nTabCtlIndex = 1;
					// sLastRep holds the last repertory selection as "book" or "book:chapter".
					// With one part (upper bound 0) the book row is selected. With two, the book
					// is expanded and rows from it onward are scanned for the chapter name. For
					// example, "A:B" expands the first row named A and selects the first row at or
					// after it named B.
					if (ModDeclare.sLastRep.Length > 0)
					{
						string[] hits = ModDeclare.sLastRep.Split(':');
						bool found = false;
						for (int r = 0; r < window.vwBookView.RowCount; r++)
						{
							BookChap book = (BookChap)window.vwBookView.ItemAtRow(r);
							if (book.Name == hits[0])
							{
								if (hits.GetUpperBound(0) == 0)
								{
									window.vwBookView.SelectRow(r, true);
									// Scrolling to the last row first and then back to the target
									// leaves the target at the top of the visible area rather than
									// just inside the bottom edge.
									window.vwBookView.ScrollRowToVisible(window.vwBookView.RowCount - 1);
									window.vwBookView.ScrollRowToVisible(r);
									found = true;
									break;
								}
								window.vwBookView.ExpandItem(book);
								for (int vc = r; vc < window.vwBookView.RowCount; vc++)
								{
									book = (BookChap)window.vwBookView.ItemAtRow(vc);
									if (book.Name == hits[1])
									{
										window.vwBookView.SelectRow(vc, true);
										window.vwBookView.ScrollRowToVisible(window.vwBookView.RowCount - 1);
										window.vwBookView.ScrollRowToVisible(vc);
										found = true;
										break;
									}		
									if (found)
										break;		
								}
							}
							if (found)
								break;
						}
					}
					// bShowHier chooses between two panes: rdv with slider sl1 and the column and
					// indent buttons enabled, or rhv with slider sl2 and those buttons disabled.
					window.rdv.Hidden = ModDeclare.bShowHier;
					window.sl1.Hidden = ModDeclare.bShowHier;
					window.rhv.Hidden = !ModDeclare.bShowHier;
					window.sl2.Hidden = !ModDeclare.bShowHier;
					window.Btn1Col.Enabled = !ModDeclare.bShowHier;
					window.Btn2Col.Enabled = !ModDeclare.bShowHier;
					window.BtnIncInd.Enabled = !ModDeclare.bShowHier;
					window.BtnDecind.Enabled = !ModDeclare.bShowHier;

					window.nhMyNote.Hidden = true;
					window.nhMM.Hidden = true;
					window.rxdv.Hidden = true;
					// Toolbar buttons are addressed by their position in tb.Subviews, so
					// reordering the toolbar changes which button each index reaches. Button 8's
					// caption follows bShowNoRem.
					if (ModDeclare.bShowNoRem)
						((NSButton)window.tb.Subviews [8]).Title = ModLocal.GetLocalString("Show");
					else
						((NSButton)window.tb.Subviews [8]).Title = ModLocal.GetLocalString("Hide");
					((NSButton)window.tb.Subviews [9]).Enabled = true;
					((NSButton)window.tb.Subviews [18]).Enabled = true;
					ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(13).Enabled = false;
					break;

				case "MM":
				case "MMs":
				case "Mat Meds":
				case "Materia meds":
				case "Materia Meds":
				case "Materia medica":
					ModDeclare.bRpMMFilter = false;
					window.LoadMMData();
					window.vwBookView.DataSource = ModDeclare.dsMM;
					window.vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsMM); 
					window.vwBookView.ReloadData();
					ModDeclare.nTabCtlIndex = 2;
					// Any exception raised during the lookup is caught and discarded. The current
					// selection then stays as it is, and the tab setup below still runs.
					try
					{
						if (ModDeclare.sLastMM.Length > 0)
						{
							string[] hits = ModDeclare.sLastMM.Split(':');
							bool found = false;
							// Unlike the repertory lookup, this walks the data source's BookChaps
							// list and maps items to rows with RowForItem. It searches chapters
							// and their sub-chapters, two levels deep. A book also matches when it
							// is the localised "My Notes" entry and the saved name contains "My
							// Notes".
							for (int s = 0; s < ((BookChapOutlineDataSource)window.vwBookView.DataSource).BookChaps.Count; s++)
							{
								BookChap book = ((BookChapOutlineDataSource)window.vwBookView.DataSource).BookChaps[s];
								if (book.Name == hits[0] || (book.Name == ModLocal.GetLocalString("My Notes") && hits[0].Contains("My Notes")))
								{
									if (hits.GetUpperBound(0) == 0)
									{
										var row = window.vwBookView.RowForItem(book);
										window.vwBookView.SelectRow(row, true);
										window.vwBookView.ScrollRowToVisible(row);
										found = true;
										break;
									}
									if (book.Chapters.Count > 0)
									{
										nint row;
										// The book is expanded with its children first, because
										// RowForItem only yields a row for items currently shown
										// in the outline.
										window.vwBookView.ExpandItem(book, true);
										for (int t = 0; t < book.Chapters.Count; t++)
										{
											BookChap chap = book.Chapters[t];
											if (chap.Name == hits[1])
											{
												row = window.vwBookView.RowForItem(chap);
												window.vwBookView.SelectRow(row, true);
												window.vwBookView.ScrollRowToVisible(row);
												found = true;
												break;
											}

											for (int u = 0; u < chap.Chapters.Count; u++)
											{
												BookChap chp = chap.Chapters[u];
												if (chp.Name == hits[1])
												{
													row = window.vwBookView.RowForItem(chp);
													window.vwBookView.SelectRow(row, true);
													window.vwBookView.ScrollRowToVisible(row);
													found = true;
													break;
												}
											}
											if (found)
												break;
										}
									}
								}
								if (found)
									break;
							}
						}
					}
					catch (Exception ex)
					{
						string s = ex.Message;
					}

					window.rdv.Hidden = true;
					window.rhv.Hidden = true;
					window.sl1.Hidden = true;
					window.sl2.Hidden = true;

					// nTabCtlIndex was set to 2 above, so this condition holds here. A selected
					// row whose ChapCode is -1 shows nhMyNote; any other selected row shows nhMM.
					// With no selection, both panes keep their state.
					if (ModDeclare.nTabCtlIndex == 2 || (ModDeclare.nTabCtlIndex == 5 && ModDeclare.srchIndex == 2))
					{
						if (window.vwBookView.SelectedRow > -1)
                        {
                        	if (((BookChap)(window.vwBookView.ItemAtRow(window.vwBookView.SelectedRow))).ChapCode == -1)
                        	{
                            	window.nhMM.Hidden = true;
							    window.nhMyNote.Hidden = false;
							}
							else
							{
                            	window.nhMM.Hidden = false;
							    window.nhMyNote.Hidden = true;
							}
                        }
					}
					window.rxdv.Hidden = true;

					if (!ModDeclare.bMMShow && ModDeclare.srchIndex == 5)
						((NSButton)window.tb.Subviews [8]).Title = ModLocal.GetLocalString("Matches");
					else
						((NSButton)window.tb.Subviews [8]).Title = ModLocal.GetLocalString("All text");
					((NSButton)window.tb.Subviews [10]).Enabled = true;
					((NSButton)window.tb.Subviews [18]).Enabled = false;
					window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(1).Enabled = true;
					window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(13).Enabled = true;
					NColor col;
					// The stored cMMBackCol is converted to an NColor one component at a time. If
					// that throws, light grey is used; the foreground below falls back to black
					// the same way.
					try
                    {
                        col = NColor.FromARGB(ModDeclare.cMMBackCol.AlphaComponent, ModDeclare.cMMBackCol.RedComponent, ModDeclare.cMMBackCol.GreenComponent, ModDeclare.cMMBackCol.BlueComponent);
                    }
                    catch
                    {
                        col = NColor.LightGray;
                    }
					ModMain2.FillBackColour(window.mmdv1, col);
					ModMain2.FillBackColour(window.mmdv2, col);

					try
                    {
                        col = NColor.FromARGB(ModDeclare.cMMForeCol.AlphaComponent, ModDeclare.cMMForeCol.RedComponent, ModDeclare.cMMForeCol.GreenComponent, ModDeclare.cMMForeCol.BlueComponent);
                    }
                    catch
                    {
                        col = NColor.Black;
                    }
					ModMain2.FillForeColour(window.mmdv1, col);
					ModMain2.FillForeColour(window.mmdv2, col);
					break;

				case "Rx":
				case "Rems":
				case "Remedies":
				case "Mittel":
				case "Arzneien":
				case "Arz":
					window.LoadRemData();
					window.vwBookView.DataSource = ModDeclare.dsRx;
					window.vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsRx); 
					window.vwBookView.ReloadData();
					ModDeclare.nTabCtlIndex = 3;
					window.rdv.Hidden = true;
					window.rhv.Hidden = true;
					window.sl1.Hidden = true;
					window.sl2.Hidden = true;

					window.nhMM.Hidden = true;
					window.nhMyNote.Hidden = true;
					window.rxdv.Hidden = false;
					((NSButton)window.tb.Subviews [10]).Enabled = true;

					window.vwBookView.ReloadData();
					// The first row is auto-selected only on the first visit with rows present;
					// see bRxLoaded.
					if (!bRxLoaded && window.vwBookView.RowCount > 0)
					{
						BookChap book = (BookChap)window.vwBookView.ItemAtRow(0);
						window.vwBookView.SelectRow(window.vwBookView.RowForItem(book), true);
						window.vwBookView.ScrollRowToVisible(window.vwBookView.RowCount - 1);
						window.vwBookView.ScrollRowToVisible(window.vwBookView.RowForItem(book));
						bRxLoaded = true;
					}
					// If nothing is selected, ModDeclare.sRemedy is looked up in dsRx's "Abbrev"
					// field. A result of -1 means no match and leaves the outline unselected.
					if (window.vwBookView.SelectedRow == -1 && !String.IsNullOrWhiteSpace (ModDeclare.sRemedy))
					{
						var idx = ModMain.DSFindvalue(ModDeclare.dsRx, ModDeclare.sRemedy, "Abbrev");
						if (idx > -1)
						{
							BookChap book = ModDeclare.dsRx.BookChaps[idx];
							window.vwBookView.SelectRow(window.vwBookView.RowForItem(book), true);
						}
					}
					((NSButton)window.tb.Subviews [18]).Enabled = false;
					ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(1).Enabled = true;
					ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(13).Enabled = false;
					
					window.SetDisplay(ModDeclare.nTabCtlIndex);
					break;

				case "Dict":
				case "WöBu":
				case "Dizionario":
				case "Dictionary":
				case "Wörterbuch":
					window.LoadDictData();
					window.vwBookView.DataSource = ModDeclare.dsDict;
					window.vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsDict); 
					window.vwBookView.ReloadData();
					ModDeclare.nTabCtlIndex = 4;
					window.rdv.Hidden = true;
					window.rhv.Hidden = true;
					window.sl1.Hidden = true;
					window.sl2.Hidden = true;
					window.nhMM.Hidden = false;
					window.nhMyNote.Hidden = true;
					window.rxdv.Hidden = true;
					((NSButton)window.tb.Subviews [10]).Enabled = true;
					// Expands the first top-level row and selects row 1. After the expansion, row
					// 1 is that row's first child if it has any, otherwise the next top-level row.
					if (window.vwBookView.RowCount > 0)
					{
						BookChap book = (BookChap)window.vwBookView.ItemAtRow(0);

						window.vwBookView.ExpandItem(book);
						if (window.vwBookView.RowCount > 1)
						{
							book = (BookChap)window.vwBookView.ItemAtRow(1);
							window.vwBookView.SelectRow(window.vwBookView.RowForItem(book), true);
						}
					}
					((NSButton)window.tb.Subviews [18]).Enabled = false;
					window.Menu.ItemAt(0).Menu.ItemAt(1).Submenu.ItemAt(9).Enabled = false;
					window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(13).Enabled = false;
					// The dictionary background comes from cDictBackCol and is applied only to
					// mmdv2, with white as the fallback. The foreground reuses the materia medica
					// colour, with black as the fallback.
					try
                    {
                        col = NColor.FromARGB(ModDeclare.cDictBackCol.AlphaComponent, ModDeclare.cDictBackCol.RedComponent, ModDeclare.cDictBackCol.GreenComponent, ModDeclare.cDictBackCol.BlueComponent);
                        ModMain2.FillBackColour(window.mmdv2, col);
                    }
                    catch
                    {
                        ModMain2.FillBackColour(window.mmdv2, new NColor(ENNamedColor.White));
                    }
                    try
                    {
                        col = NColor.FromARGB(ModDeclare.cMMForeCol.AlphaComponent, ModDeclare.cMMForeCol.RedComponent, ModDeclare.cMMForeCol.GreenComponent, ModDeclare.cMMForeCol.BlueComponent);
                        ModMain2.FillForeColour(window.mmdv2, col);
                    }
                    catch
                    {
                        ModMain2.FillForeColour(window.mmdv2, new NColor(ENNamedColor.Black));
                    }
					break;
								
				case "Srch":
				case "Search":
				case "Search hits":
				case "Treffer suchen":
				case "Suche":
				case "Cerca":
					// The search results set is attached without a load call or ReloadData. The
					// row scan below mirrors the repertory one but reads "book" or "book:chapter"
					// from sSelectedSearch.
					window.vwBookView.DataSource = ModDeclare.dsSrch;
					window.vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsSrch); 
					ModDeclare.nTabCtlIndex = 5;

					if (ModDeclare.sSelectedSearch.Length > 0)
					{
						var hits = ModDeclare.sSelectedSearch.Split(':');
						bool found = false;
						for (int s = 0; s < window.vwBookView.RowCount; s++)
						{
							BookChap book = (BookChap)window.vwBookView.ItemAtRow(s);
							if (book.Name == hits[0])
							{
								if (hits.GetUpperBound(0) == 0)
								{
									window.vwBookView.SelectRow(s, true);
									window.vwBookView.ScrollRowToVisible(s);
									found = true;
									break;
								}
								window.vwBookView.ExpandItem(book);
								for (int vc = s; vc < window.vwBookView.RowCount; vc++)
								{
									book = (BookChap)window.vwBookView.ItemAtRow(vc);
									if (book.Name == hits[1])
									{
										window.vwBookView.SelectRow(vc, true);
										window.vwBookView.ScrollRowToVisible(vc);
										found = true;
										break;
									}		
									if (found)
										break;		
								}
							}
							if (found)
								break;
						}
					}

					// srchIndex is set by the search window's tab delegate: 1 repertory, 2 materia
					// medica, 3 remedies. A value with no case here, such as 4, leaves the panes
					// as they were.
					switch(ModDeclare.srchIndex)
					{
						case 1:
							window.rdv.Hidden = false;
							window.sl1.Hidden = false;
							window.rhv.Hidden = true;
							window.sl2.Hidden = true;

							window.nhMyNote.Hidden = true;
							window.nhMM.Hidden = true;
							window.rxdv.Hidden = true;
							NSButton btn = (NSButton)ModDeclare.mainWindowController.Window.tb.Subviews [8];
							if (ModDeclare.bShowNoRem)
                                btn.Title = ModLocal.GetLocalString("Show");
                            else
                                btn.Title = ModLocal.GetLocalString("Hide");
							ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(13).Enabled = false;
							break;
						case 2:
							window.rdv.Hidden = true;
							window.rhv.Hidden = true;
							window.sl1.Hidden = true;
							window.sl2.Hidden = true;

							window.nhMyNote.Hidden = true;
							window.nhMM.Hidden = false;
							window.rxdv.Hidden = true;
							if (ModDeclare.bMMShow)
								((NSButton)window.tb.Subviews [8]).Title = ModLocal.GetLocalString("Matches");
							else
								((NSButton)window.tb.Subviews [8]).Title = ModLocal.GetLocalString("All Text");
							window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(13).Enabled = true;
							break;
						case 3:
							window.rdv.Hidden = true;
							window.rhv.Hidden = true;
							window.sl1.Hidden = true;
							window.sl2.Hidden = true;

							window.nhMyNote.Hidden = true;
							window.nhMM.Hidden = true;
							window.rxdv.Hidden = false;
							ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(13).Enabled = false;
							break;
					}
					((NSButton)window.tb.Subviews [9]).Enabled = false;
					((NSButton)window.tb.Subviews [18]).Enabled = ModDeclare.srchIndex == 1 ? true : false;
					break;

				// An unrecognised label shows the repertory data set without reloading it or
				// restoring a selection.
				default:
					window.vwBookView.DataSource = ModDeclare.dsRep;
					window.vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsRep); 
					ModDeclare.nTabCtlIndex = 1;
					break;
			}
			// After the switch, RIView is redrawn, and the slider and list positions saved for the
			// newly selected tab index are restored before the status bar is re-laid out.
			window.RIView.SetNeedsDisplayInRect(window.RIView.Frame);
			if (ModDeclare.bShowHier)
				window.sl1.IntValue = ModDeclare.VscrValue[ModDeclare.nTabCtlIndex].ScrollPosn;
			else
				window.sl1.IntValue = ModDeclare.VscrValue[ModDeclare.nTabCtlIndex].ScrollPosn;
			window.vwBookView.IntValue = ModDeclare.VscrValue[ModDeclare.nTabCtlIndex].Listindex;
			window.ArrangeStatusBar();
		}
	}
}
