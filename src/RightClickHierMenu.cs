/*
 * Builds the context menu for the main window's rubric views and routes each item either to the
 * MainWindow in owner or to helpers in ModMain2. Most handlers flip a shared ModDeclare flag and
 * then show, hide or redraw owner's views to match. The clipboard submenu has ten entries whose
 * Tag is the zero-based clipboard index. AddRubricToClipboard walks the hierarchy markers of
 * owner.rhv and passes each highlighted rubric to TakeTVNodetoClipboard. That method appends the
 * rubric to the chosen clipboard and, when the index is not 0, to clipboard 0 as well. owner must
 * be set before any item that reads it is chosen.
 */
using AppKit;
using System;
using System.Collections.Generic;

using EventArgs = System.EventArgs;

namespace GalroVex
{
	public class RightClickHierMenu : NSMenu
	{
		// constructor

		internal Rubric[] rb;
		/// <summary>
		/// The main window whose rubric views, toolbar and lRubric array the handlers read and
		/// redraw.
		/// </summary>
		internal MainWindow owner;

		public RightClickHierMenu() : base()
		{
			var A = new NSMenuItem(ModLocal.GetLocalString("Back to top"));
			A.Activated += A_Activated;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("Hierarchical/classic view"));
			A.Activated += J_Activated;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("Display remedies for selected rubric"));
			A.Activated += V_Activated;
			AddItem(A);

			AddItem(NSMenuItem.SeparatorItem);

			A = new NSMenuItem(ModLocal.GetLocalString("Take to clipboard"));
			A.Submenu = new NSMenu(A.Title);
			{
				for (long i = 0; i < 10; i++)
				{
					var B = new NSMenuItem(ModLocal.GetLocalString("Clipboard") + " " + (i + 1).ToString())
					{
						Tag = (nint)i
					};
					B.Activated += AddRubricToClipboard;
					A.Submenu.AddItem(B);
				}
			}
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("Change font"));
			A.Activated += B_Activated;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("My repertory"));
			A.Activated += C_Activated;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("Show/hide remedies"));
			A.Activated += D_Activated;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("Add rubric"));
			A.Activated += E_Activated;
			AddItem(A);
			// The rubric add and edit items are always added, but they stay hidden unless
			// bNewfeatures is set when the menu is built.
			A.Hidden = !ModDeclare.bNewfeatures;

			A = new NSMenuItem(ModLocal.GetLocalString("Edit rubric"));
			A.Activated += F_Activated;
			AddItem(A);
			A.Hidden = !ModDeclare.bNewfeatures;

			A = new NSMenuItem(ModLocal.GetLocalString("Delete all rubrics from all clipboards"));
			A.Activated += I_Activated;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("Add/Edit/Delete rubric notes"));
			A.Activated += T_Activated;
			AddItem(A);

		}

		void Initialize()
		{
		}

		//-- methods --
		void A_Activated(object sender, EventArgs e)
		{
			// Setting the slider to 0 and highlighting rubric 0 returns to the first rubric; only
			// rhv is asked to redraw.
			owner.sl1.IntValue = 0;
			owner.lRubric[0].bHighlight = true;
			owner.rhv.SetNeedsDisplayInRect(owner.rhv.Frame);
		}

		void B_Activated(object sender, EventArgs e)
		{
			// show font select
			var objpnlLogin = new LoginSheetController();
			// The shared preferences sheet shows only its repertory pane, gets repertory titles,
			// and is attached to owner as a sheet.
			objpnlLogin.Window.vwRep.Hidden = false;
			objpnlLogin.Window.vwMM.Hidden = true;
			objpnlLogin.Window.vwRx.Hidden = true;
			objpnlLogin.Window.vwDict.Hidden = true;
			objpnlLogin.Window.tf.StringValue = ModLocal.GetLocalString("Repertory Preferences");
			objpnlLogin.Window.fttva.StringValue = ModLocal.GetLocalString("Repertories");
			objpnlLogin.ShowSheet(owner);
		}

		void C_Activated(object sender, EventArgs e)
		{
			ModMain2.ShowMyRepertory(0);
		}

		void D_Activated(object sender, EventArgs e)
		{
			// On tab 1, and on tab 5 when srchIndex is 1, bShowNoRem is flipped and the toolbar
			// button at subview 8 updated. On tab 5 otherwise, bMMShow is flipped and the book
			// view reloaded. On any other tab the flag is left unchanged and passed to
			// ShowHideRemedies as it stands.
			switch (ModDeclare.nTabCtlIndex)
			{
				case 1:
					ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
					owner.ShowHideRemedies((NSButton)owner.tb.Subviews[8], !ModDeclare.bShowNoRem);
					break;
				case 5:
					if (ModDeclare.srchIndex == 1)
					{
						ModDeclare.bShowNoRem = !ModDeclare.bShowNoRem;
						owner.ShowHideRemedies((NSButton)owner.tb.Subviews[8], !ModDeclare.bShowNoRem);
					}
					else
					{
						ModDeclare.bMMShow = !ModDeclare.bMMShow;
						owner.LoadOVData(owner.vwBookView);
					}
					break;
				default:
					owner.ShowHideRemedies((NSButton)owner.tb.Subviews[8], ModDeclare.bShowNoRem);
					break;
			}
		}

		void E_Activated(object sender, EventArgs e)
		{
			ModMain2.AddUserRubric(sender, e);
		}

		void F_Activated(object sender, EventArgs e)
		{
			ModMain2.EditUserRubric(sender, e);
		}

		void I_Activated(object sender, EventArgs e)
		{
			// delete all clipboards

			ModDeclare.cClipform.Clear();
			// Along with the cleared cClipform, the save file name is emptied and the temp file at
			// TempSaveDir + sTempFile is deleted if present; only owner.cv is redrawn afterwards.
			ModDeclare.SaveFileName = "";

			if (System.IO.File.Exists(ModDeclare.TempSaveDir + ModDeclare.sTempFile))
			{
				System.IO.File.Delete(ModDeclare.TempSaveDir + ModDeclare.sTempFile);
			}

			owner.cv.SetNeedsDisplayInRect(owner.cv.Frame);
		}
		/// <summary>
		/// Hands rb, the rubrics this menu was given, to AddEditDelete.
		/// </summary>
		void T_Activated(object sender, EventArgs e)
		{
			ModMain2.AddEditDelete(rb);
		}

		void J_Activated(object sender, EventArgs e)
		{
			// toggles between hierarch/full

			ModDeclare.bShowHier = !ModDeclare.bShowHier;
			// The hierarchical and classic views are shown alternately; the slider belongs to the
			// classic view.
			owner.rdv.Hidden = ModDeclare.bShowHier;
			owner.sl1.Hidden = ModDeclare.bShowHier;
			owner.rhv.Hidden = !ModDeclare.bShowHier;
			// The toolbar button at subview 9 is titled after the view not currently shown, and
			// only the view now visible is redrawn.
			if (!ModDeclare.bShowHier)
			{
				((NSButton)owner.tb.Subviews[9]).Title = "Hierarch";
				owner.rdv.SetNeedsDisplayInRect(owner.rdv.Frame);
			}
			else
			{
				((NSButton)owner.tb.Subviews[9]).Title = "Full";
				owner.rhv.SetNeedsDisplayInRect(owner.rhv.Frame);
			}
		}

		void V_Activated(object sender, EventArgs e)
		{
			ModMain2.ShowRemedies(sender, e);
		}

		void AddRubricToClipboard(object sender, EventArgs e)
		{
			nint index = ((NSMenuItem)sender).Tag;

			// The drill-down state stored on rhv is used when present; otherwise a freshly
			// initialized one is used. GetHierNodeList turns that state into the HierData list
			// indexed by each marker's nMkr.
			var dd = new DrillDown();
			if (owner.rhv.ddTag == null)
			{
				dd.Initialize();
			}
			else
			{
				dd = owner.rhv.ddTag;
			}

			var hd = owner.rhv.GetHierNodeList(dd);
			foreach (Hierarch hyMkr in owner.rhv.alHier)
			{
				// A marker is taken when the rubric at its node's nStart is highlighted. For tag 3
				// the rubric goes to clipboard 3 and then to clipboard 0; for tag 0 it goes to
				// clipboard 0 once.
				if (owner.lRubric[hd[hyMkr.nMkr].nStart].bHighlight)
				{
					TakeTVNodetoClipboard((int)index, hyMkr, hd[hyMkr.nMkr]);
					if (index != 0)
						TakeTVNodetoClipboard(0, hyMkr, hd[hyMkr.nMkr]);
				}
			}
		}

		/// <summary>
		/// Copies the rubric at hd.nStart in owner.lRubric into clipboard Index, creating and
		/// registering that clipboard's controller on first use; hyMkr supplies the row used for
		/// the tick mark.
		/// </summary>
		void TakeTVNodetoClipboard(int Index, Hierarch hyMkr, HierData hd)
		{
			var lngrubric = hd.nStart;

			FrmClipController cfClip;

			if (ModDeclare.cClipform.ContainsKey(Index))
			{
				cfClip = ModDeclare.cClipform[Index];
			}
			else
			{
				cfClip = new FrmClipController(Index);
				ModDeclare.cClipform.Add(Index, cfClip);
			}

			if (cfClip.aRubric == null)
			{
				cfClip.aRubric = new CBRubric[0];
			}

			MainWindow f = owner;
			var r = f.lRubric[lngrubric];
			var rTemp = cfClip.aRubric;
			// Only a rubric that NewRubric accepts against the clipboard's current contents is
			// appended. Otherwise the whole block, including the temp-file save, is skipped.
			if (ModMain.NewRubric(r, rTemp))
			{
				Array.Resize(ref cfClip.aRubric, cfClip.aRubric.GetLength(0) + 1);
				cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)] = new CBRubric(owner.lRubric[lngrubric], cfClip.aRubric.GetLength(0))
				{
					bHighlight = false
				};

				ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand
				{
					CommandText = "SELECT * FROM Chapters INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]",
					Connection = ModDeclare.SQLiteConnection1
				};
				var dTable = new System.Data.DataTable("Chapters");

				ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(dTable);

				var dv = new System.Data.DataView(dTable)
				{
					Sort = "[Chapter Code]",
					RowFilter = "[Chapter Code]=" + (owner.lRubric[lngrubric].lOrdRef / 1000000L).ToString()
				};

				if (dv.Count > 0)
				{
					cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)].Book = dv[0]["Book Name"].ToString();
					cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)].Chapter = dv[0]["Chapter Name"].ToString();
				}

				// When gsMMExtra contains BGGP, the loaded chapter's polarity file is read if it
				// exists and then sorted. The sort lets BinarySearch with PolFinder find the new
				// rubric by lOrdRef; without the file, aPol stays empty and the search fails.
				if (ModDeclare.gsMMExtra.IndexOf("BGGP") > -1)
				{
					var nPolCount = new Polarities[0];
					Polarities[] aPol = nPolCount;

					if (ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDP" + ModDeclare.nLoadedChapter.ToString("00000")))
					{
						ModMain.PolarityReader(ModDeclare.nLoadedChapter, ref aPol);
						Array.Sort(aPol, new PolSorter());
					}

					var pr = Array.BinarySearch(aPol, cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)].lOrdRef, new PolFinder());
					if (pr > -1)
					{
						// NTo is split like lOrdRef: NTo % 1000000 + 1 and NTo / 1000000 go to
						// GetRepertory, so NTo 7000041 gives 42 and 7. One remedy per lCrossRef is
						// then added to the polarity rubric's oRem.
						var cbPol = new CBRubric(ModMain.GetRepertory(aPol[pr].NTo % 1000000L + 1L, (int)(aPol[pr].NTo / 1000000L), true), cfClip.aRubric.GetUpperBound(0));
						cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)].oPol = cbPol;
						for (var i = 0; i < cbPol.lCrossRef; i++)
						{
							cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)].oPol.oRem.Add(ModMain.GetRemedies(cbPol.iNumRem, i, (int)(cbPol.lOrdRef / 1000000L)));
						}
					}
				}

				var rct = owner.cv.Frame;
				rct.X = rct.X + owner.cv.Superview.Frame.Left;
				rct.Y = rct.Y + owner.cv.Superview.Frame.Top;

				ModDeclare.mainWindowController.Window.cv.DrawRect(rct);

				ModDeclare.bSaveCheck = true;
				ModMain2.SaveTempFile();
			}

			// Whatever NewRubric decided, the clipboard window is hidden, owner.cv and every
			// clipboard's cv are redrawn, and bChangedClipboards is set.
			cfClip.Window.IsVisible = false;
			owner.cv.SetNeedsDisplayInRect(owner.cv.Frame);

			foreach (System.Collections.Generic.KeyValuePair<int, FrmClipController> k in ModDeclare.cClipform)
			{
				k.Value.Window.cv.SetNeedsDisplayInRect(k.Value.Window.cv.Frame);
			}

			ModDeclare.bChangedClipboards = true;

			// The rubric is added to anRubrictoClip only when RubricOnClipboard does not already
			// report it. A red tick is then drawn at nColumnOffset and the top of the marker's
			// rubric rectangle.
			if (!ModMain2.RubricOnClipboard(owner.lRubric[lngrubric]))
			{
				ModDeclare.anRubrictoClip.Add(new CBNums(owner.lRubric[lngrubric]));
				ModMain.Drawtick(NSColor.Red, Convert.ToInt32(ModDeclare.nColumnOffset), Convert.ToInt32(hyMkr.rRubric.Top));
			}

		}
	}
}
