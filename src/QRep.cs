/*
 * Supplies a table delegate that fills remedy cells, and a view that draws one rubric as a
 * coloured, clickable tile inside a QRepView. A single click toggles the rubric's highlight across
 * every tile in ModDeclare.qItem. A double click toggles selection, and either appends the rubric
 * to a clipboard form's aRubric array or removes it by its text from every clipboard form. The
 * info button loads a note file into the parent's editor and shows it next to the tile, and
 * dragging puts the rubric into ModDeclare.dragRubric. State is shared through ModDeclare's static
 * fields, so tiles, clipboards and main window views read from them and are redrawn after each
 * change.
 */
using System;
using System.IO;
using System.Collections.Generic;
using AppKit;
using CoreAnimation;
using Foundation;
using CoreGraphics;
using ObjCRuntime;

namespace GalroVex
{

	/// <summary>
	/// Supplies cells for an NSTableView whose rows come from RemDataSource.XRL; the row index is
	/// used directly as the list index, so the table's row count must match the list.
	/// </summary>
	public class RemDataDelegate : NSTableViewDelegate 
	{
		/// <summary>
		/// MakeView returns a recycled field with this identifier when one is available; otherwise
		/// a new one is built below with the same identifier, so it can be recycled later.
		/// </summary>
		const string CellIdentifier = "TableCell";

		RemDataSource DataSource;

		public RemDataDelegate (RemDataSource dsource)
		{
			DataSource = dsource;
		}

		public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			NSTextField view = (NSTextField)tableView.MakeView (CellIdentifier, this);

			if (view == null) {
				view = new NSTextField {                    
					Identifier = CellIdentifier,
					BackgroundColor = NSColor.Clear,
					Bordered = false,
					Selectable = false,
					Editable = true,
				};
			}


			// Every column title, including the two named ones, shows the remedy's SRem text, so a
			// new column shows that same value unless a case is added for it.
			Remedy p = DataSource.XRL [(int)row];

			var cellIdentifier = tableColumn.Title;
			switch (cellIdentifier) {
			case "Remedy":
			case "Arznei":
				view.StringValue = p.SRem;
				break;
			default:
				view.StringValue = p.SRem;
				break;
			}

			return view;
		}

		/// <summary>
		/// Lets the user drag any column to any new position.
		/// </summary>
		public override bool ShouldReorder(NSTableView tableView, nint columnIndex, nint newColumnIndex)
		{
			return true;
		}
	}
	// This sample requires that we create a new class, in this instance, a subclass
	// of NSView that implements support for the dragging session.
	//
	public class QRep : NSView, INSDraggingSource
	{
		/// <summary>
		/// Rubric shown by this tile; DrawRect, MouseDown and the button handler all dereference
		/// it, so Rub must be set before the view is drawn or clicked.
		/// </summary>
		Rubric _rubric;
		/// <summary>
		/// Toggled by double clicks; while true the tile is painted with the red-to-magenta
		/// gradient.
		/// </summary>
		bool _Selected = false;
		RemPopUpView rpuv;
		/// <summary>
		/// Small info button whose click runs B_Activated to show the rubric's note.
		/// </summary>
		NSButton b;

		public Rubric Rub {
			get {
				return _rubric;
			}
			set {
				_rubric = value;
			}
		}

		public bool Selected {
			get {
				return _Selected;
			}
			set {
				_Selected = value;
			}
		}

		public QRep (CGRect rect)
			: base (rect)
		{
			// Registers the tile as a drop target for the file names pasteboard type.
			RegisterForDraggedTypes (new string[] { "NSFilenamesPboardType" });

			rpuv = new RemPopUpView (new CGRect(0, 0, 100, 100));
			rpuv.Hidden = true;
			AddSubview (rpuv);

			b = new NSButton (new CGRect (10, 10, 24, 24));
			b.Title = "i";
			b.Activated += B_Activated;
			AddSubview(b);
		}

		public void SetFrame(CGRect rect)
		{
			SetFrameSize (rect.Size);
			SetFrameOrigin (rect.Location);
			this.Frame = rect;
		}


		public override void DrawRect (CGRect dirtyRect)
		{
			base.DrawRect (dirtyRect);

			// This local b is the tile's own bounds at origin zero, and it hides the button field
			// of the same name.
			CGRect b = new CGRect (0, 0, this.Frame.Width, this.Frame.Height);
			NSBezierPath path = new NSBezierPath ();
			NSStringAttributes stringAttributes = new NSStringAttributes () {
				Font = NSFont.FromFontName (ModDeclare.sDefaultFont, 16),
			};


			CGRect r = new CGRect (0, 0, 0, 0);
			NSGradient Gradient1 = new NSGradient (NSColor.Red, NSColor.Magenta);
			NSColor ngreen = NSColor.FromRgb (0f, 0.4f, 0f);

			// The fill colour depends on the size of ModDeclare.qItem: with 35 tiles or fewer
			// (upper bound below 35) it is dark green, otherwise the orange shade.
			if (ModDeclare.qItem.GetUpperBound (0) < 35) {
				ngreen = NSColor.FromRgb (0f, 0.4f, 0f);
			} else {
				ngreen = NSColor.FromRgb (0.875f, 0.384f, 0.165f); // #DF6228
			}
			// r is the border rectangle, inset by 2 points on each side; for example, a 100 by 40
			// tile gets a border at (2,2) sized 96 by 36.
			r.X = b.Left + 2;
			r.Y = b.Top + 2;
			r.Width = b.Width - 4;
			r.Height = b.Height - 4;
			// Selected tiles get the gradient at a 315 degree angle and others a flat swatch; the
			// border colour is chosen separately from the highlight state.
			if (this.Selected) {
				
				Gradient1.DrawInRect (b, 315);

			} else {
				ngreen.DrawSwatchInRect (b);
			}
			if (Rub.bHighlight == true) {
				NSColor.Red.SetStroke ();
			} else {
				NSColor.FromRgb (125f / 255f, 1f, 125f / 255f).SetStroke (); // #7DFF7D
			}
			path.AppendPathWithRect (r);
			path.Stroke ();
			NSString nss;
			CGSize stringSize ;
			CGRect textRect ;

			nss = new NSString(this.Rub.sRubric) ;
			stringSize  = nss.StringSize(stringAttributes);
			// When the text fits with more than 8 points to spare, it is centred vertically at its
			// natural size; otherwise it goes into a box 8 points narrower than the tile and half
			// its height, and DrawInRect wraps it. For example, a 120 wide tile with 100 wide text
			// leaves 20, so the single-line layout is used.
			if (b.Width - stringSize.Width > 8) {
				textRect  = new CGRect (new CGPoint(4 + b.Left,  b.Top + (b.Height - stringSize.Height)/2), stringSize) ;
			} else {
				textRect  = new CGRect(4 + b.Left,  b.Top + stringSize.Height, b.Width -8, b.Height/2) ;

			}

			// Highlighted rubrics get yellow text to go with the red border.
			if (Rub.bHighlight == true) {
				stringAttributes.ForegroundColor = NSColor.Yellow;
				nss.DrawInRect(textRect, stringAttributes);
			}
			else
			{
				stringAttributes.ForegroundColor = NSColor.White;
				nss.DrawInRect(textRect, stringAttributes);
			}
		}
		public override void MouseDown (NSEvent theEvent)
		{
			base.MouseDown (theEvent);
			// A single click clears every tile's highlight first, but only when this rubric is not
			// yet highlighted, so the toggle leaves this one as the only highlighted tile;
			// clicking an already highlighted tile just turns its own highlight off.
			if (theEvent.ClickCount == 1) {
				if(Rub.bHighlight == false) {
					foreach (QRep q in ModDeclare.qItem) {
						q.Rub.bHighlight = false;
					}
				}
				Rub.bHighlight = !Rub.bHighlight;
			} else {
				// Any other click count toggles selection. Selecting forces the highlight on,
				// because CopyQReptoClipboard copies only highlighted rubrics, and it always
				// targets clipboard 0; deselecting removes the rubric from every clipboard form.
				Selected = !Selected;
				if (Selected == true) {
					Rub.bHighlight = true;
					CopyQReptoClipboard (Rub, 0);
				} else {
					// Delete rubric!!!!
					DeleteRubricFromCB (Rub);
				}
			}
			// Redraws the whole parent, so other tiles whose highlight changed are repainted too.
			Superview.SetNeedsDisplayInRect(Superview.Frame);
		}

		public override void MouseDragged(NSEvent theEvent)
		{
			// The drag payload travels in ModDeclare.dragRubric, not on the pasteboard; the
			// dragging item only supplies the copy icon in a 10 by 10 frame.
			NSImage fileImage = new NSImage (ModDeclare.sResPath + "images/Copy.png");
			List<NSDraggingItem> dragItems = new List<NSDraggingItem> ();

			ModDeclare.dragRubric = new List<Rubric> ();
			ModDeclare.dragRubric.Add (this.Rub);
			dragItems.Add (new NSDraggingItem (fileImage));
			dragItems[dragItems.Count-1].DraggingFrame = new CGRect (0, 0, 10, 10);
			BeginDraggingSession (dragItems.ToArray(),theEvent , this);

		}

		/// <summary>
		/// Places the note panel, 2.5 tile widths by 2 tile heights, at the tile's x, pulled left
		/// when it would pass the parent's right edge. For example, with the parent's right edge at
		/// 800 and a tile at x 700 that is 80 wide, 700+200 exceeds 800, so x becomes 600. The y
		/// offset is two tile heights, or one height the other way when that would be negative.
		/// </summary>
		void B_Activated (object sender, EventArgs e)
		{
			// Display iso ordering for this rubric.
			nfloat xpos, ypos;
			int ref1;
			string Lang;
			xpos = this.Frame.Left;
			if (this.Frame.Left + this.Frame.Width * 2.5 > Superview.Frame.Right) {
				xpos = (nfloat)(Superview.Frame.Right - this.Frame.Width * 2.5);
			}
			ypos = this.Frame.Top - this.Frame.Height*2 ;
			if (ypos < 0) {
				ypos = this.Frame.Top + this.Frame.Height;
			}

			// The low six digits of lOrdRef choose the note file, numbered one higher. For
			// example, lOrdRef 12003456 gives ref1 3456 and the file 3457en.rtf (3457de.rtf when
			// nLangNum is 2), falling back to 3457.txt shown in the default font at size 12. If
			// neither file exists, the editor keeps whatever was loaded last.
			ref1 = (int)(Rub.lOrdRef % 1000000);
			Lang = "en";
			switch (ModDeclare.nLangNum) {
			case 2:
				Lang = "de";
				break;
			default:
				Lang = "en";
				break;
			}
		
			if (System.IO.File.Exists (ModDeclare.sLibPath + "QRep" + System.IO.Path.DirectorySeparatorChar + (ref1 + 1) + Lang + ".rtf") == true) {
				((QRepView)Superview).rtf.LoadFromFile (ModDeclare.sLibPath +"QRep" + System.IO.Path.DirectorySeparatorChar + (ref1 + 1) + Lang + ".rtf");
			} else if (System.IO.File.Exists (ModDeclare.sLibPath + "QRep" + System.IO.Path.DirectorySeparatorChar + (ref1 + 1) + ".txt") == true) {
				((QRepView)Superview).rtf.LoadFromFile (ModDeclare.sLibPath +"QRep" + System.IO.Path.DirectorySeparatorChar + (ref1 + 1) + ".txt");
				((QRepView)Superview).rtf.Font = new Nevron.Nov.Graphics.NFont (ModDeclare.sDefaultFont, 12);
			}

			// nTag remembers whose note is open, so a second click on the same tile toggles the
			// panel, while a click on a different tile always shows it.
			if (((QRepView)Superview).nTag == ref1) {
				((QRepView)Superview).nhMyNote.Hidden = !((QRepView)Superview).nhMyNote.Hidden;
			} else {
				((QRepView)Superview).nhMyNote.Hidden = false;
			}
			((QRepView)Superview).rtf.Content.Layout = Nevron.Nov.Text.ENTextLayout.Print;
			((QRepView)Superview).rtf.VRuler.Visibility = Nevron.Nov.UI.ENVisibility.Hidden;
			((QRepView)Superview).rtf.HRuler.Visibility = Nevron.Nov.UI.ENVisibility.Hidden;
			((QRepView)Superview).nhMyNote.SetFrameOrigin (new CGPoint (xpos, ypos));
			((QRepView)Superview).nhMyNote.SetFrameSize (new CGSize ((this.Frame.Width * 2.5), (this.Frame.Height * 2)));
			((QRepView)Superview).nTag = ref1;
			// Afterwards only this tile is highlighted, and only while its note is visible.
			foreach (QRep q in ModDeclare.qItem) {
				q.Rub.bHighlight = false;
			}
			Rub.bHighlight = !((QRepView)Superview).nhMyNote.Hidden;
			((QRepView)Superview).AddSubview (((QRepView)Superview).nhMyNote);

		}

		/// <summary>
		/// Appends aSymptom as a new CBRubric to the clipboard form chosen by clipindex, filling
		/// Book, Chapter and remedies. Nothing is added unless the rubric is highlighted, lCrossRef
		/// is positive and ModMain.NewRubric accepts it. Exceptions are shown as a message, and the
		/// finally block still marks the clipboards changed and refreshes the main window.
		/// </summary>
		void CopyQReptoClipboard(Rubric aSymptom, Int32 clipindex)
		{
			int i = 0;
			int y = 0;
			BookChap sh = null;
			string[] sa = null;

			FrmClipController FormClip = null;
			try
			{
				// On tab 1, or on tab 5 when srchIndex is 1, the selected book tree node fills sa
				// with the parent and node names (just the node name at top level), and for a
				// child node the loaded chapter is looked up and expanded again.
				if (ModDeclare.nTabCtlIndex == 1) {
					sh = (BookChap)((MainWindow)Window).vwBookView.ItemAtRow(((MainWindow)Window).vwBookView.SelectedRow);
					if (sh.bcParent != null) {
						// We are dealing with a first remedy here==>post it under the source...
						sa = new string[2];
						sa [0] = sh.bcParent.Name;
						sa [1] = sh.Name;
					} else {
						sa = new string[1];
						sa [0] = sh.Name;
					}

					// We've got two indices at the most in sa (book and chapter)....
					if (sa.GetUpperBound (0) == 1) {
						sh = ModMain.TVFindvalue (ModDeclare.dsRep, ModDeclare.nLoadedChapter, "Chaptercode");
						if (sh != null) {
							((MainWindow)Window).vwBookView.ExpandItem (sh, true);
						}
					}
				} else if (ModDeclare.nTabCtlIndex == 5) {
					if (ModDeclare.srchIndex == 1) {
						sh = (BookChap)((MainWindow)Window).vwBookView.ItemAtRow(((MainWindow)Window).vwBookView.SelectedRow); ;
						if (sh.bcParent != null) {
							// We are dealing with a first remedy here==>post it under the source...
							sa = new string[2];
							sa [0] = sh.bcParent.Name;
							sa [1] = sh.Name;
						} else {
							sa = new string[1];
							sa [0] = sh.Name;;
						}

						// We've got two indices at the most in sa (book and chapter)....
						if (sa.GetUpperBound (0) == 1) {
							sh = ModMain.TVFindvalue (ModDeclare.dsSrch, ModDeclare.nLoadedChapter, "Chaptercode");
							if (sh != null) {
								((MainWindow)Window).vwBookView.ExpandItem (sh, true);
							}
						}
					}
				}
	
				// Finds y, the index of the last filled entry, because the scan stops at the first
				// empty sRubric. For example, with entries 0 to 3 filled in an array of 6, i ends
				// at 4 and y is 3; a full array gives its upper bound, and a null array gives -1.
				ModMain.ActivateClipboard (clipindex, ref FormClip);
				if (FormClip.aRubric == null) {
					y = -1;
				} else {
					for (i = 0; i < FormClip.aRubric.GetLength (0); i++) {
						if (String.IsNullOrEmpty (FormClip.aRubric [i].sRubric)) {
							break;
						} else if (FormClip.aRubric [i].sRubric.Length == 0) {
							break;
						}

					}
					if (i <= FormClip.aRubric.GetUpperBound (0)) {
						y = i - 1;
					} else {
						y = FormClip.aRubric.GetUpperBound (0);
					}
				}

				if (aSymptom.bHighlight == true) {
					if (aSymptom.lCrossRef > 0) {
						if (ModMain.NewRubric (aSymptom, FormClip.aRubric)) {
							// The new entry goes at y+1, and the array grows by one when it is
							// full; with no array, a fresh one-element array is used.
							if (y == -1) {
								FormClip.aRubric = new CBRubric[1];
						
								y = 0;
							} else {
								y++;

								if (y > FormClip.aRubric.GetUpperBound (0)) {
									Array.Resize (ref FormClip.aRubric, y + 1);
								}
							}
							FormClip.aRubric [y] = new CBRubric ();
							FormClip.aRubric [y].Initialize ();
							FormClip.aRubric [y].bHighlight = false;
							FormClip.aRubric [y].combine = aSymptom.combine;
							FormClip.aRubric [y].iBkPt = aSymptom.iBkPt;
							FormClip.aRubric [y].iBkSrc = aSymptom.iBkSrc;
							FormClip.aRubric [y].iNumRem = aSymptom.iNumRem;
							FormClip.aRubric [y].isrch = aSymptom.isrch;
							FormClip.aRubric [y].lAudRef = aSymptom.lAudRef;
							FormClip.aRubric [y].lBmpRef = aSymptom.lBmpRef;
							FormClip.aRubric [y].lCrossRef = aSymptom.lCrossRef;
							FormClip.aRubric [y].lOrdRef = aSymptom.lOrdRef;
							FormClip.aRubric [y].lPosn = aSymptom.lPosn;
							FormClip.aRubric [y].lRemAdd = aSymptom.lRemAdd;
							FormClip.aRubric [y].lthemes = aSymptom.lthemes;
							FormClip.aRubric [y].lVidRef = aSymptom.lVidRef;
							FormClip.aRubric [y].sRubric = aSymptom.sRubric;
							FormClip.aRubric [y].sNode = aSymptom.sNode;

					
					

							// When gsMMExtra contains that marker and the chapter's SDP file
							// exists (the high part of lOrdRef, padded to five digits, so 12 gives
							// SDP00012), the polarity list is sorted and searched for this
							// lOrdRef. A match loads the opposite rubric into oPol and its
							// remedies into oRem.
							if (ModDeclare.gsMMExtra.IndexOf ("BGGP") > -1) {
								if (ModMain2.FileExists (ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "SDP" + Math.Truncate (FormClip.aRubric [y].lOrdRef / (double)1000000).ToString ("00000"))) {
									Polarities[] CrossReferences = null;
									CrossReferences = new Polarities[1];
									ModMain.PolarityReader ((int)(FormClip.aRubric [y].lOrdRef / (double)1000000), ref CrossReferences);
									Array.Sort (CrossReferences, new PolSorter ());
									i = Array.BinarySearch (CrossReferences, FormClip.aRubric [y].lOrdRef, new PolFinder ());
									if (i > -1) {
										Rubric Pole = ModMain.GetRepertory ((CrossReferences [i].NTo % 1000000) + 1, (int)(CrossReferences [i].NTo / 1000000), true);
										FormClip.aRubric [y].oPol = Pole;
										FormClip.aRubric [y].oRem = new List<Remedy> ();
										i = 0;
										for (i = 0; i < Pole.lCrossRef; i++) {
											FormClip.aRubric [y].oRem.Add (ModMain.GetRemedies (Pole.iNumRem, i, (int)(Pole.lOrdRef / (double)1000000)));
										}
									}
								}
							}

							// Counter is the one-based position in the clipboard, and the
							// weighting flags start at their defaults.
							FormClip.aRubric [y].Counter = (y + 1);
							FormClip.aRubric [y].Weight = 1;
							FormClip.aRubric [y].Elim = false;
							FormClip.aRubric [y].Caus = false;
							FormClip.aRubric [y].RuleOut = false;
							// For the special book name, the two tree names become Book and
							// Chapter directly. Otherwise the chapter table is searched by the
							// high part of lOrdRef, falling back to the tree names when no row
							// matches. With no tree selection, only a matching chapter row sets
							// them.
							if (!(sa == null)) {
								if (sa [0] == "Sherr Qrep") {
									FormClip.aRubric [y].Chapter = sa [1];
							
									FormClip.aRubric [y].Book = sa [0];
								} else if (sa.GetUpperBound (0) >= 2) {
									FormClip.aRubric [y].Chapter = sa [2];
							
									FormClip.aRubric [y].Book = sa [1];
								} else {
									int RowNum = ModDeclare.dvChapter.Find(aSymptom.lOrdRef / 1000000);
									if (RowNum == -1) {
										FormClip.aRubric [y].Chapter = sa [sa.GetUpperBound (0)];
										FormClip.aRubric [y].Book = sa [0];
									} else {
										FormClip.aRubric [y].Chapter =ModDeclare.dvChapter[RowNum][2].ToString() ;
										FormClip.aRubric [y].Book = ModDeclare.dvChapter [RowNum] [1].ToString () ;
									}
							
								}
							} else {
								int RowNum = ModDeclare.dvChapter.Find(aSymptom.lOrdRef / 1000000);
								if (RowNum > -1) {
									FormClip.aRubric [y].Chapter = ModDeclare.dvChapter [RowNum] [2].ToString () ;
									FormClip.aRubric [y].Book =ModDeclare.dvChapter[RowNum][1].ToString();
								}
							}
							// Adds one remedy per cross reference, so lCrossRef serves as the
							// remedy count.
							for (i = 0; i < aSymptom.lCrossRef; i++) {
								FormClip.aRubric [y].oRem.Add (ModMain.GetRemedies (aSymptom.iNumRem, i, 1701));
							}
							if (ModDeclare.bEqualisation == true) {
								ModMain.RepEqualisation (FormClip.aRubric [y], ref FormClip.aRubric [y].oRem);
							}
						
							// Records the rubric in anRubrictoClip only once.
							if (!ModMain2.RubricOnClipboard (aSymptom)) {
								ModDeclare.anRubrictoClip.Add (new CBNums (aSymptom));
							}
						
						}
					}
				}
			} catch (Exception e) {
				ModMain.ShowMessage(e.Message);
			} finally {
				ModDeclare.bChangedClipboards = true;
				// With automatic repertorisation on, each open chart whose Index equals clipindex
				// gets the updated array, then is recalculated and shown.
				if (ModDeclare.bAutoRepert == true) {
					// Open a repertory form...
					frmRepChartController ActChild = null;

					foreach (KeyValuePair<int, frmRepChartController> k in ModDeclare.cRepertForm) {
						// Re-initialise the repertory and open it up...
						ActChild = k.Value;
						if (ActChild.Index == clipindex) {
							ActChild.aRubric = FormClip.aRubric;
							ActChild.Window.PrepareRCRems (true);
							ActChild.ShowWindow (Window);
						}
					}
					if (ActChild == null) {
						ActChild = new frmRepChartController ();
						ActChild.Index = clipindex;
					}
				}

				((NSButton)ModDeclare.mainWindowController.Window.tb.Subviews [10]).Enabled = true;
				ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect (ModDeclare.mainWindowController.Window.cv.Frame);
				ModDeclare.bSaveCheck = true;
			}

		}

		/// <summary>
		/// Removes, from each clipboard form, the first entry whose sRubric equals r.sRubric, by
		/// shifting later entries down one place and shrinking the array. Matching is by text, so a
		/// different rubric with the same wording is removed instead if it comes first. Ticks are
		/// then rechecked, and the hierarchical or flat rubric view (chosen by bShowHier) and the
		/// clipboard view are redrawn.
		/// </summary>
		void DeleteRubricFromCB(Rubric r)
		{
			int i, j;
			foreach (KeyValuePair<int, FrmClipController> kvp in ModDeclare.cClipform) {
				
				FrmClipController ActChild = kvp.Value;
				// Find the row and delete it!!!
				for (i = 0; i < ActChild.aRubric.GetLength(0); i++) {
					if (ActChild.aRubric [i].sRubric == r.sRubric) {
						for (j = i + 1; j < ActChild.aRubric.GetLength (0); j++) {
							ActChild.aRubric [j - 1] = ActChild.aRubric [j];
						}
						Array.Resize (ref ActChild.aRubric, ActChild.aRubric.GetLength (0) - 1);
						break;
					}
				}
			}
			ModMain.CheckTickedRubrics();
			if (ModDeclare.bShowHier == true) {
				ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect (ModDeclare.mainWindowController.Window.rhv.Frame);
			} else {
				ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect (ModDeclare.mainWindowController.Window.rdv.Frame);
			}
			ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect (ModDeclare.mainWindowController.Window.cv.Frame);
		}
	}
}
