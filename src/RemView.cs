/*
 * Paints the remedy view of a remedies window in one of two modes, chosen by the window
 * controller's pop-up value. In mode 0 it lays out every remedy of the controller's rubric as a
 * wrapped, comma-separated list, styled by remedy code, with optional author marks, and hides
 * remedies whose authors are all in the excluded-author list. In other modes it draws a framed
 * detail pane with a title; only when the pop-up value is 1 does it add the selected remedy's
 * name, its tag, and its sources or authors, looked up in shared data views and user-author
 * arrays. Both modes read shared state from ModDeclare, and the detail pane also writes to the
 * controller's bVersion2 flag and to the shared author array.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using System.IO;
using Foundation;
using System.Drawing;
namespace GalroVex
{
// The RemView class
	class RemView : NSView
	{
		/// <summary>
		/// Set on the first list-mode paint so that the window is resized to fit the laid-out list
		/// only once, not on every later redraw.
		/// </summary>
		private bool bResized;
		public RemView (CGRect rect) : base (rect)
		{
		}
		public RemView () : base ()
		{
		}
		/// <summary>
		/// Paints the whole view on each call. Both modes lay text out top-down by lowering a
		/// vertical position after each line. The list mode counts h down from zero; the detail
		/// pane lowers rDr.Y, which starts near the frame top.
		/// </summary>
		public override void DrawRect (CGRect dirtyRect)
		{
			base.DrawRect (dirtyRect);

			// 0 selects the remedy list; any other value selects the detail pane.
			int gs = ((frmRemediesController)Window.WindowController).nPopUpValue;
			CGRect rTemp;
			CGSize sTemp;
			Rubric r = ((frmRemediesController)Window.WindowController).r;
			Remedy rx = new Remedy ();
			nfloat w, h, pw, rh;
			ModDeclare.MyFont FontSett;
			NSStringAttributes sa, sa1, sa2, sa3, sa4, sac;
			NSString ns;
			nfloat yPos;
			int i;
			string sAuthors;
			int nn, np = 0;
			int intCht;
			bool bFailCheck;
			// List mode: w is the horizontal pen, h the current line offset (zero or negative), pw
			// and rh the dirty rect's width and height.
			if (gs == 0) {
				pw = dirtyRect.Width;
				rh = dirtyRect.Height;
				// Left margin, which is restored at each line wrap.
				w = 16 * ModDeclare.nIndentFactor;
				h = 0;
				FontSett = new ModDeclare.MyFont ();
				// The five styles share one font and differ only by colour slot fntCol[0..4];
				// style 3 is also underlined.
				ModLoadSave.LoadFontSettings ("Remedy Font", 14, ref FontSett);
				sa = new NSStringAttributes ();
				sa.ForegroundColor = ModDeclare.fntCol [0];
				sa.Font = NSFont.FromFontName (FontSett.Name, FontSett.Size);
				sa1 = new NSStringAttributes ();
				sa1.ForegroundColor = ModDeclare.fntCol [1];
				sa1.Font = NSFont.FromFontName (FontSett.Name, FontSett.Size);
				sa2 = new NSStringAttributes ();
				sa2.ForegroundColor = ModDeclare.fntCol [2];
				sa2.Font = NSFont.FromFontName (FontSett.Name, FontSett.Size);
				sa3 = new NSStringAttributes ();
				sa3.ForegroundColor = ModDeclare.fntCol [3];
				sa3.Font = NSFont.FromFontName (FontSett.Name, FontSett.Size);
				sa3.SetUnderlineStyle (NSUnderlineStyle.Single, NSUnderlinePattern.Solid, false);
				sa4 = new NSStringAttributes ();
				sa4.ForegroundColor = ModDeclare.fntCol [4];
				sa4.Font = NSFont.FromFontName (FontSett.Name, FontSett.Size);
				// Author numbers use black text 4 points smaller than the remedy font, drawn
				// slightly raised after the remedy.
				sac = new NSStringAttributes ();
				sac.ForegroundColor = NSColor.Black;
				sac.Font = NSFont.FromFontName (sa.Font.FontName, sa.Font.PointSize - 4);
				// Top margin below the first line. Example: an x-height of 7 gives h = -24.5.
				h -= 3.5f * sa.Font.XHeight;
				yPos = 0;
				// font adjustment
				for (i = 0; i <= r.oRem.Count - 1; i++) {
					// Remedies are visited in rubric order, and each one may be hidden by the
					// author check below.
					rx = r.oRem [i];
					// Wrap test uses the remedy's width in the base style, against the width minus
					// 4. Example: w 40 + width 120 > pw 150 - 4, so w returns to the margin and h
					// drops by 2 plus the text height.
					if (w + NSStringDrawing.StringSize (rx.SRem, sa).Width > pw - 4) {
						// we need to go to a new line
						w = 16 * ModDeclare.nIndentFactor;
						h -= 2 + NSStringDrawing.StringSize (rx.SRem, sa).Height;
					}
					// The rect spans the full pane height; DrawInRect places text at its top, so a
					// more negative h puts the line lower.
					rTemp = new CGRect (w, h + yPos, pw, rh);
					sAuthors = "";
					// bFailCheck true means the remedy is skipped. sAuthors holds what is drawn
					// after it: an author number, "" for nothing, or "-1" for the multi-author
					// marker.
					bFailCheck = false;
					// failcheck stops remedies coded to authors in the past from showing
					if (ModDeclare.bShowAuthors) {
						// default - show authors
						if (ModDeclare.bVersion2) {
							// version 2 authors two tier
							if (rx.IAuNum == -1) {
								// no authors
								sAuthors = "";
								bFailCheck = false;
							} else if (rx.IAuCt < 2) {
								// single author: show author number
								if (ModDeclare.nLoadedBook == 26) {
									// For loaded book 26 the stored author number is used as is;
									// other books map it through GetAuthor.
									nn = rx.IAuNum;
									// no lookup required
									bFailCheck = ModDeclare.asAuthEx.IndexOf (nn) > -1;
									if (!bFailCheck && nn > -1) {
										sAuthors = nn.ToString ();
									}
								} else {
									nn = ModMain2.GetAuthor (rx.IAuNum);
									// lookup from bnu
									bFailCheck = ModDeclare.asAuthEx.IndexOf (nn) > -1;
									if (!bFailCheck && nn > -1) {
										sAuthors = nn.ToString ();
									}
								}
							} else if (rx.IAuCt > 1) {
								// Multi-author remedy: it stays hidden only if every author that
								// resolves (nn > -1) is excluded. nOffCt counts the authors that
								// are not excluded, and sAuthors keeps the last of them.
								bFailCheck = true;
								int nOffCt = 0;
								for (intCht = 0; intCht <= rx.IAuCt - 1; intCht++) {
									nn = ModMain2.GetAuthor (rx.IAuNum + intCht);
									if (nn > -1) {
										if (ModDeclare.asAuthEx.IndexOf (nn) < 0) {
											nOffCt++;
										}
										bFailCheck = bFailCheck && (ModDeclare.asAuthEx.IndexOf (nn) > -1);
										if (ModDeclare.asAuthEx.IndexOf (nn) < 0) {
											sAuthors = nn.ToString ();
										}
									}
								}
								// Two or more shown authors give the "-1" marker instead of a
								// number. Example: authors 5, 7 and 9 with only 7 excluded give
								// nOffCt 2, so the marker is drawn.
								if (nOffCt > 1) {
									sAuthors = "-1";
								}
							}
						} else {
							// pre version 3.0 old system: one author per remedy
							if (rx.ICodeSrc != -1) {
								// Old system: ICodeSrc is the single author number and -1 means
								// none.
								bFailCheck = ModDeclare.asAuthEx.IndexOf (rx.ICodeSrc) > -1;
								if (!bFailCheck) {
									np = rx.ICodeSrc;
									sAuthors = np.ToString ();
								}
							}
						}
					} else {
						// don't show authors
						// do a failcheck for the remedy
						if (ModDeclare.bVersion2) {
							// version 2 authors two tier
							if (rx.IAuCt < 2) {
								// Authors hidden: the same exclusion rules apply to decide
								// visibility, but in this branch the collected author text is
								// never drawn.
								if (ModDeclare.nLoadedBook == 26) {
									nn = rx.IAuNum;
									// no lookup required
									bFailCheck = ModDeclare.asAuthEx.IndexOf (nn) > -1;
									if (!bFailCheck && nn > -1) {
										sAuthors = nn.ToString ();
									}
								} else {
									nn = ModMain2.GetAuthor (rx.IAuNum);
									// lookup from bnu
									bFailCheck = ModDeclare.asAuthEx.IndexOf (nn) > -1;
								}
							} else if (rx.IAuCt > 1) {
								// All authors of the remedy must be excluded for it to be hidden.
								bFailCheck = true;
								for (intCht = 0; intCht <= rx.IAuCt - 1; intCht++) {
									nn = ModMain2.GetAuthor (rx.IAuNum + intCht);
									bFailCheck = bFailCheck && (ModDeclare.asAuthEx.IndexOf (nn) > -1);
								}
							}
						} else {
							// pre version 3.0 old system: one author per remedy
							if (rx.ICodeSrc != -1) {
								bFailCheck = ModDeclare.asAuthEx.IndexOf (rx.ICodeSrc) > -1;
							}
						}
					}
					// Visible remedies only: optional highlight, then the text, author mark and
					// separator, each advancing w.
					if (!bFailCheck) {
						if (rx.BHighLight) {
							// do the highlight
							NSColor.Yellow.SetFill ();
							// The ten-thousands digit of ICodeRem selects the style: 2 to 5 map to
							// sa1 to sa4, 3 and 5 are upper-cased, and anything else uses sa.
							// Example: 31234 / 10000 = 3.
							switch (rx.ICodeRem / 10000) {
							case 2:
								ns = (NSString)rx.SRem;
								sTemp = ns.StringSize (sa1);
								break;
							case 3:
								ns = (NSString)(rx.SRem.ToUpper ());
								sTemp = ns.StringSize (sa2);
								break;
							case 4:
								ns = (NSString)rx.SRem;
								sTemp = ns.StringSize (sa3);
								break;
							case 5:
								ns = (NSString)(rx.SRem.ToUpper ());
								sTemp = ns.StringSize (sa4);
								break;
							default:
								ns = (NSString)rx.SRem;
								sTemp = ns.StringSize (sa);
								break;
							}
							// Yellow band the size of the styled text, aligned with the top of the
							// draw rect.
							NSBezierPath.FillRect (new CGRect (w, h + rh - sTemp.Height, sTemp.Width, sTemp.Height));
						}
						// Same style choice as the highlight, so the measured size matches what
						// was drawn.
						switch (rx.ICodeRem / 10000) {
						case 2:
							ns = (NSString)rx.SRem;
							ns.DrawInRect (rTemp, sa1);
							sTemp = ns.StringSize (sa1);
							break;
						case 3:
							ns = (NSString)(rx.SRem.ToUpper ());
							ns.DrawInRect (rTemp, sa2);
							sTemp = ns.StringSize (sa2);
							break;
						case 4:
							ns = (NSString)rx.SRem;
							ns.DrawInRect (rTemp, sa3);
							sTemp = ns.StringSize (sa3);
							break;
						case 5:
							ns = (NSString)(rx.SRem.ToUpper ());
							ns.DrawInRect (rTemp, sa4);
							sTemp = ns.StringSize (sa4);
							break;
						default:
							ns = (NSString)rx.SRem;
							ns.DrawInRect (rTemp, sa);
							sTemp = ns.StringSize (sa);
							break;
						}
						// The pen advances by the width of the drawn style.
						w += sTemp.Width;
						// The author mark follows the remedy directly, before any comma.
						if (ModDeclare.bShowAuthors) {
							ns = (NSString)sAuthors;
							// Multi-author marker: a 6 by 6 square in the base-style colour near
							// the line top, then a 10-unit advance.
							if (sAuthors == "-1") {
								sa.ForegroundColor.SetFill ();
								NSBezierPath.FillRect (new CGRect (w, h + rh + yPos - 8, 6, 6));
								w += 10;
							} else {
								// Drawn 4 units higher than the remedy text in the smaller black
								// style.
								ns.DrawInRect (new CGRect (w, h + yPos + 4, pw, rh), sac);
								w += ns.StringSize (sac).Width;
							}
						}
						// A comma follows every index except the last in the rubric, whether or
						// not later remedies are hidden.
						if (i < r.oRem.Count - 1) {
							ns = (NSString)", ";
							ns.DrawInRect (new CGRect (w, h + yPos, pw, rh), sa);
							w += ns.StringSize (sa).Width;
						}
					}
				}
				// Window height becomes the depth of the laid-out list plus 80, with left and
				// bottom kept. Example: h = -62.5 gives 142.5.
				if (!bResized) {
					bResized = true;
					Window.SetFrame (new CGRect (Window.Frame.Left, Window.Frame.Bottom, Window.Frame.Width, -h + 80), true, true);
				}
			} else {
				base.DrawRect (dirtyRect);

				frmRemediesController cc = (frmRemediesController)this.Window.WindowController;
				ModDeclare.MyFont fSubFontSett;
				fSubFontSett = new ModDeclare.MyFont ();
				ModDeclare.MyFont fMainFontSett;
				fMainFontSett = new ModDeclare.MyFont ();
				// The sub font is for the remedy details and the main font is for the title; both
				// use size slot 2 as their default.
				ModLoadSave.LoadFontSettings ("Remedy Pane Sub Font", ModDeclare.nFontSize [2], ref fSubFontSett);
				ModLoadSave.LoadFontSettings ("Remedy Pane Main Font", ModDeclare.nFontSize [2], ref fMainFontSett);
				int nItems = 0;
				int nItem = 0;
				string strTemp = "";
				Remedy rxx = new Remedy (-1, -1, -1, -1, -1, -1);
				CGRect rDr;
				rDr = new CGRect ();
				CGRect rDa;
				rDa = new CGRect ();
				nfloat lSize = 0f;
				NSStringAttributes[] saFontStyles = new NSStringAttributes[4];
				// drawing in pane
				base.DrawRect (Frame);
				try {
					// get version2
					int incBook = (int)(cc.r.lOrdRef / 1000000L);
					// The book number is lOrdRef divided by one million. Example: 26001234 gives
					// 26, so the check is for Data/SDA00026.bnu under the library path; if that
					// file exists the two-tier author scheme is used.
					cc.bVersion2 = File.Exists (ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "SDA" + incBook.ToString ("00000") + ".bnu");
					if (cc.bVersion2) {
						// Loads the additional author table for that book into the shared aAuth
						// array, which later indexes by IAuNum.
						ModMain2.AuthorReader (incBook, ref ModDeclare.aAuth, true); // read addition author file; optional array
					}
					// White background with a black border, one unit inside the frame.
					rDa.X = 0;
					rDa.Width = Frame.Width - 1;
					rDa.Y = 0;
					rDa.Height = Frame.Height - 1;
					NSColor.White.SetFill ();
					NSBezierPath.FillRect (rDa);
					NSColor.Black.SetFill ();
					NSBezierPath.StrokeRect (rDa);
					NSFont fTemp = NSFont.FromFontName (fMainFontSett.Name, fMainFontSett.Size);
					// Title in the main font with a thick underline, drawn 20 units in from the
					// top-left; hh is its wrapped height, used to place the text below it.
					saFontStyles [0] = new NSStringAttributes () {
						Font = fTemp
					};
					saFontStyles [0].SetUnderlineStyle (NSUnderlineStyle.Thick, NSUnderlinePattern.Solid, false);
					((NSString)cc.sTitle).DrawAtPoint (new CGPoint (20, Frame.Height - 20), saFontStyles [0]);
					NSAttributedString tbt = new Foundation.NSAttributedString (cc.sTitle, saFontStyles [0]);
					nfloat hh = ModMain.TextHeight(tbt, rDa.Width);
					// Remedy details and authors are drawn only in pop-up mode 1; other non-zero
					// modes show just the title.
					if (cc.nPopUpValue == 1) {
						// DataView.Find searches the sort column, so later dvAuth.Find calls match
						// on "Author number".
						ModDeclare.dvAuth.Sort = "Author number";
						strTemp = cc.Rx.SRem;
						try {
							rxx = cc.Rx;
						} catch {
							rxx = new Remedy (-1, -1, -1, -1, -1, -1);
						}
						ModMain.SetColorFont(fSubFontSett);
						#region initialize labels
						// Style 0 is underlined by word, style 1 is plain, style 2 is slanted by
						// obliqueness 0.3, and style 3 is plain; all use the sub font.
						fTemp = NSFont.FromFontName (fSubFontSett.Name, fSubFontSett.Size);
						saFontStyles [0] = new NSStringAttributes () {
							Font = fTemp
						};
						saFontStyles [0].SetUnderlineStyle (NSUnderlineStyle.ByWord, NSUnderlinePattern.Solid, false);
						fTemp = NSFont.FromFontName (fSubFontSett.Name, fSubFontSett.Size);
						saFontStyles [1] = new NSStringAttributes () {
							Font = fTemp
						};
						fTemp = NSFont.FromFontName (fSubFontSett.Name, fSubFontSett.Size);
						saFontStyles [2] = new NSStringAttributes () {
							Font = fTemp,
							Obliqueness = 0.3f
						};
						fTemp = NSFont.FromFontName (fSubFontSett.Name, fSubFontSett.Size);
						saFontStyles [3] = new NSStringAttributes () {
							Font = fTemp
						};
						// The block that follows starts 4 units below the title. Its width is the
						// frame minus 5 on each side, and its height is replaced below by the
						// measured text height.
						rDr.X = 0;
						rDr.Width = Frame.Width;
						rDr.Y = 0;
						rDr.Height = Frame.Height - hh;
						rDr.Height = saFontStyles [0].Font.PointSize;
						sTemp = ((NSString)cc.sTag).StringSize (saFontStyles [0]);
						rDr.X = 5;
						rDr.Y = Frame.Height - hh - 4;
						rDr.Width = Frame.Width - 10;
						rDr.Height = sTemp.Height;
						// Each block measures its wrapped height, moves rDr.Y down by that much,
						// and keeps the height at least 10 before drawing.
						if (strTemp.Length > 0) {

							lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles [0]), rDr.Width);
							rDr.Height = lSize;
							rDr.Y -= lSize;
						}
						if (rDr.Height < 10) {
							rDr.Height = 10;
						}
						((NSString)strTemp).DrawInRect (rDr, saFontStyles [0]);
						// The tag's text after the first '|' is drawn with '#' turned into ", ".
						// Example: "x|a#b" draws "a, b".
						if (Convert.ToString (cc.sTag).Split ("|".ToCharArray ()).GetLength (0) > 1) {
							strTemp = cc.sTag.Split ("|".ToCharArray ()) [1].Replace ("#", ", ");
							if (strTemp.Length > 0) {

								lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles [0]), rDr.Width);
								rDr.Height = lSize;
								rDr.Y -= lSize;
							}
							if (rDr.Height < 10) {
								rDr.Height = 10;
							}
							((NSString)strTemp).DrawInRect (rDr, saFontStyles [0]);
						}
						#endregion
						#region Authors
						// Nothing is drawn below the tag unless both the author and publication
						// views exist.
						if (ModDeclare.dvAuth == null) {
							return;
						}
						if (ModDeclare.dvPub == null) {
							return;
						}
						// Source or two-tier author layout is used for chapter 2600, a version 2
						// book, or a remedy with library references; otherwise the single
						// old-system author is shown.
						if (ModDeclare.nLoadedChapter == 2600 || cc.bVersion2 | rxx.ILibCt > 0) {
							// New authors
							if (rxx.ILibCt > 0) {
								#region library sources
								// v3.0 referenced sources
								strTemp = ModLocal.GetLocalString("Source");
								// manual_heading
								if (strTemp.Length > 0) {
									// The heading's height is set 4 units taller than measured,
									// but Y moves down only by the measured height.
									lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles [0]), rDr.Width);
									rDr.Height = lSize + 4;
									rDr.Y -= lSize;

								}
								if (rDr.Height < 10) {
									rDr.Height = 10;
								}
								((NSString)strTemp).DrawInRect (rDr, saFontStyles [0]);
								// nItems is reset to 0 before the loop, so the count computed here
								// does not limit it.
								nItems = 0;
								// Ref Authors (new system)
								nItems = rxx.ILibCt * 5 + 4;
								if (nItems < 0) {
									nItems = 0;
								}
								nItems = 0;
								// One entry per library reference, from ILibNum to ILibNum +
								// ILibCt - 1.
								for (nItem = 0; nItem < rxx.ILibCt; nItem++) {
									// The publication number is looked up only for tab index 1 or
									// 5; any other tab reuses the previous np.
									if (ModDeclare.nTabCtlIndex == 1) {
										np = ModMain2.GetPublication (rxx.ILibNum + nItem, (int)(cc.r.lOrdRef / 1000000L));
									} else if (ModDeclare.nTabCtlIndex == 5) {
										np = ModMain2.GetPublication (rxx.ILibNum + nItem, (int)(cc.r.lOrdRef / 1000000L));
									}
									// A source is shown only if its publication row exists, has an
									// Author ID, and that ID is not excluded.
									nn = ModDeclare.dvPub.Find(np);
									// check dataview excluding authors
									if ( nn > -1 && (!Convert.IsDBNull(ModDeclare.dvPub[nn]["Author ID"]) && ModDeclare.asAuthEx.IndexOf(Convert.ToInt32(ModDeclare.dvPub[nn]["Author ID"])) == -1)) {
										// manual full name
										strTemp = ModMain.NulltoBlank(ModDeclare.dvPub[nn]["Author"]);
										// Author name with its ID in parentheses at X 5; the
										// title, magazine and year follow, indented to X 15.
										if (!Convert.IsDBNull(ModDeclare.dvPub[nn]["Author ID"])) {
										    strTemp = strTemp + " (" + ModDeclare.dvPub[nn]["Author ID"]?.ToString() + ")";
										}
										if (strTemp.Length > 0) {
											lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[1]), rDr.Width);
											rDr.Height = lSize;
											rDr.Y -= lSize;
										}
										rDr.X = 5;
										if (rDr.Height < 10) {
											rDr.Height = 10;
										}
										((NSString)strTemp).DrawInRect(rDr, saFontStyles[1]);
										strTemp = ModMain.NulltoBlank(ModDeclare.dvPub[nn]["Title"]);
										if (strTemp.Length > 0) {
											// Indented fields are measured 15 units narrower to
											// match their indent.
											lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[2]), rDr.Width - 15);
											rDr.Height = lSize;
											rDr.Y -= lSize;
										}
										rDr.X = 15;
										if (rDr.Height < 10) {
											rDr.Height = 10;
										}
										((NSString)strTemp).DrawInRect(rDr, saFontStyles[2]);
										strTemp = ModMain.NulltoBlank(ModDeclare.dvPub[nn]["Magazine"]);
										if (strTemp.Length > 0) {
											lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[3]), rDr.Width - 15);
											rDr.Height = lSize;
											rDr.Y -= lSize;
										}
										rDr.X = 15;
										if (rDr.Height < 10) {
											rDr.Height = 10;
										}
										((NSString)strTemp).DrawInRect(rDr, saFontStyles[3]);
										strTemp = ModMain.NulltoBlank(ModDeclare.dvPub[nn]["Year"]);
										if (strTemp.Length > 0) {
											lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[3]), rDr.Width - 15);
											rDr.Height = lSize;
											rDr.Y -= lSize;
										}
										rDr.X = 15;
										if (rDr.Height < 10) {
											rDr.Height = 10;
										}
										((NSString)strTemp).DrawInRect(rDr, saFontStyles[3]);
										// The loop stops once the position has risen above the
										// frame.
										if (rDr.Y > Frame.Height) {
											break; 
										}
									}
								}
								#endregion
							} else if (rxx.IAuCt > 0) {
								// Codes whose last four digits are 9000 or more take a
								// single-author path through aAuth[IAuNum]. ICodeSrc -3 marks a
								// user author, and the user list is read once if it is not yet
								// loaded.
								if (rxx.ICodeRem % 10000 > 8999) {
									// author 9000+ range
									if (rxx.ICodeSrc == -3 && ModUser.aUAuth == null) {
										ModUser.ReadUserAuthors();
									}
									// Find returns the row index, or -1 when the number is not in
									// the "Author number" column.
									nn = ModDeclare.dvAuth.Find(ModDeclare.aAuth[rxx.IAuNum]);
									// Known, non-user authors that are not excluded get the
									// heading, then the name placed relative to the heading's
									// rect.
									if (nn > -1 && rxx.ICodeSrc != -3) {
										if (ModDeclare.asAuthEx.IndexOf(ModDeclare.aAuth[rxx.IAuNum]) == -1) {
											// author
											strTemp = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode36_str);
											if (strTemp.Length > 0) {
												lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[0]), rDr.Width);
											}
											if (rDr.Height < 10) {
												rDr.Height = 10;
											}
											((NSString)strTemp).DrawInRect(rDr, saFontStyles[0]);
											if (strTemp.Length > 0) {
												rDr.Y -= lSize;
											}
											if (!Convert.IsDBNull(ModDeclare.dvAuth[nn]["Author Name"])) {
												rDr.X = 5;
												rDr.Y = rDr.Top + saFontStyles[0].Font.PointSize + 2;
												rDr.Width = Frame.Width - 5;
												rDr.Height = 50;
												strTemp = ModDeclare.dvAuth[nn]["Author Name"].ToString ();
												if (strTemp.Length > 0) {
													lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[1]), rDr.Width - 15);
													rDr.Height = lSize;
													rDr.Y -= lSize;
												}
												if (rDr.Height < 10) {
													rDr.Height = 10;
												}
												((NSString)strTemp).DrawInRect(rDr, saFontStyles[1]);
											}
										}
									}
									else if ( ModUser.aUAuth != null)
									{
										int nStat = 0;
										// BinarySearch returns the index, or a negative value if
										// not found, and it needs aUAuth ordered as
										// AuthorFindernum compares.
										nStat = Array.BinarySearch(ModUser.aUAuth, rxx.IAuNum, new AuthorFindernum());
										{
											if (nStat > -1)
											{
												// author
												strTemp = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode36_str);
												if (strTemp.Length > 0)
												{
													lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[0]), rDr.Width);

												}
												if ( rDr.Height < 10)
												{
													rDr.Height = 10;
												}
												// In user-author blocks Y drops before drawing the
												// heading, and by the height again afterwards.
												rDr.Y -= lSize;
												((NSString)strTemp).DrawInRect(rDr, saFontStyles[0]);
												if (strTemp.Length > 0)
												{
													rDr.Height = lSize;
													rDr.Y -= lSize;
												}
												rDr.X = 10;
												rDr.Width = Frame.Width - 5;
												rDr.Height = 50;
												// User authors are shown with the remedy's author
												// number in parentheses.
												strTemp = ModUser.aUAuth[nStat].sName + " (" + rxx.IAuNum + ")";
												if (strTemp.Length > 0)
												{
													lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[1]), rDr.Width - 15);

												}
												rDr.Height = lSize;
												rDr.Y -= lSize;
												if (rDr.Height < 10)
												{
													rDr.Height = 10;
												}
												((NSString)strTemp).DrawInRect(rDr, saFontStyles[1]);
												if (strTemp.Length > 0)
												{
													rDr.Height = lSize;
													rDr.Y -= lSize;
												}

											}
										}
									}
								} else {
									// One author per count. Book 26 uses consecutive raw numbers;
									// ICodeSrc -3 repeats IAuNum for every pass; otherwise
									// GetAuthor maps each number within the loaded chapter.
									for (nItem = 0; nItem < rxx.IAuCt; nItem++) {
										//v3.00 new in v3.00
										if (ModDeclare.nLoadedBook == 26) {
											np = rxx.IAuNum + nItem;
										}
										else if ( rxx.ICodeSrc == -3)
										{
											np = rxx.IAuNum;
										}
										else {
											np = ModMain2.GetAuthor(rxx.IAuNum + nItem, ModDeclare.nLoadedChapter);
										}
										// Authors missing from dvAuth fall back to a binary search
										// in the user-author array.
										nn = ModDeclare.dvAuth.Find(np);
										if ( nn > -1) {
											// check dataview excluding authors
											if (ModDeclare.asAuthEx.IndexOf(np) == -1) {
												// author
												strTemp = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode36_str);
												if (strTemp.Length > 0)
												{
													lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[0]), rDr.Width);
													rDr.Height = lSize;
													rDr.Y -= lSize;
												}
												if (rDr.Height < 10)
												{
													rDr.Height = 10;
												}
												((NSString)strTemp).DrawInRect(rDr, saFontStyles[0]);

												if (!Convert.IsDBNull(ModDeclare.dvAuth[nn]["Author Name"]))
												{
													rDr.X = 5;
													rDr.Width = Frame.Width - 5;
													rDr.Height = 10;
													strTemp = ModDeclare.dvAuth[nn]["Author Name"].ToString();
													if (strTemp.Length > 0)
													{
														lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[1]), rDr.Width - 5);
														rDr.Height = lSize;
														rDr.Y -= lSize;
													}
													if (rDr.Height < 10)
													{
														rDr.Height = 10;
													}
													((NSString)strTemp).DrawInRect(rDr, saFontStyles[1]);
												}
											}
										}
										else if ( ModUser.aUAuth != null)
										{
											int nStat = 0;
											nStat = Array.BinarySearch(ModUser.aUAuth, np, new AuthorFindernum());
											{
												if (nStat > -1)
												{
													//new in v3.00
													strTemp = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode36_str);
													if (strTemp.Length > 0)
													{
														lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[0]), rDr.Width);

													}
													if (rDr.Height < 10)
													{
														rDr.Height = 10;
													}
													rDr.Y -= lSize;
													((NSString)strTemp).DrawInRect(rDr, saFontStyles[0]);
													if (strTemp.Length > 0)
													{
														rDr.Height = lSize;
														rDr.Y -= lSize;
													}
													rDr.X = 10;
													// Before the name block, Y is reset relative to the
													// heading's top plus the cap height.
													rDr.Y = rDr.Top + saFontStyles[0].Font.CapHeight + 2;
													rDr.Width = Frame.Width - 5;
													rDr.Height = 50;
													strTemp = ModUser.aUAuth[nStat].sName;
													if (strTemp.Length > 0)
													{
														lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[1]), rDr.Width - 15);

													}
													rDr.Height = lSize;
													rDr.Y -= lSize;
													if (rDr.Height < 10)
													{
														rDr.Height = 10;
													}
													((NSString)strTemp).DrawInRect(rDr, saFontStyles[1]);
													if (strTemp.Length > 0)
													{
														rDr.Height = lSize;
														rDr.Y -= lSize;
													}

												}

											}
										}
										// As with sources, listing stops once the position has
										// passed the frame top.
										if (rDr.Y > Frame.Height)
										{
											break;
										}
									}
								}
							}
						}
					     else {
							// old authors
							np = rxx.ICodeSrc;
							// lookup from lrf
							nn = ModDeclare.dvAuth.Find(np);
							// Old system: ICodeSrc is the author number, looked up in dvAuth first
							// and in the user authors if it is not found there.
							if (nn > -1) {
								if (ModDeclare.asAuthEx.IndexOf(rxx.ICodeSrc) == -1) {
									strTemp = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode36_str);
									if (strTemp.Length > 0)
									{
										lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[0]), rDr.Width);
										rDr.Height = lSize;
										rDr.Y -= lSize;
									}
									if (rDr.Height < 10)
									{
										rDr.Height = 10;
									}
									// When the name is present, the heading and name are drawn as
									// one line, "heading: name", in style 1; otherwise only the
									// heading is drawn.
									if (!Convert.IsDBNull(ModDeclare.dvAuth[nn]["Author Name"]))
									{
										rDr.X = 5;
										rDr.Y = rDr.Top + saFontStyles[0].Font.PointSize * 2 + 2;
										rDr.Width = Frame.Width - 5;
										rDr.Height = 10;
										strTemp = strTemp + ": " + ModDeclare.dvAuth[nn]["Author Name"]?.ToString();
										if (strTemp.Length > 0)
										{
											lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[1]), rDr.Width - 10);
											rDr.Height = lSize;
											rDr.Y -= lSize;
										}
										if (rDr.Height < 10)
										{
											rDr.Height = 10;
										}
										((NSString)strTemp).DrawInRect(rDr, saFontStyles[1]);
									}
									else
									{
										((NSString)strTemp).DrawInRect(rDr, saFontStyles[0]);
									}
								}
							}
							else if ( ModUser.aUAuth != null)
							{
								int nStat = 0;
								// Same binary-search rule as above: aUAuth must be ordered for
								// AuthorFindernum.
								nStat = Array.BinarySearch(ModUser.aUAuth, np, new AuthorFindernum());
								{
									if (nStat > -1)
									{
										//new in v3.00
										strTemp = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode36_str);
										if (strTemp.Length > 0)
										{
											lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[0]), rDr.Width);

										}
										if (rDr.Height < 10)
										{
											rDr.Height = 10;
										}
										((NSString)strTemp).DrawInRect(rDr, saFontStyles[0]);
										if (strTemp.Length > 0)
										{
											rDr.Height = lSize;
											rDr.Y -= lSize;
										}
										rDr.X = 5;
										rDr.Y = rDr.Top + saFontStyles[0].Font.CapHeight + 2;
										rDr.Width = Frame.Width - 10;
										rDr.Height = 50;
										strTemp = ModUser.aUAuth[nStat].sName;
										if (strTemp.Length > 0)
										{
											lSize = ModMain.TextHeight(new Foundation.NSAttributedString(strTemp, saFontStyles[1]), rDr.Width);

										}
										rDr.Height = lSize;
										rDr.Y -= lSize;
										if (rDr.Height < 10)
										{
											rDr.Height = 10;
										}
										((NSString)strTemp).DrawInRect(rDr, saFontStyles[1]);
										if (strTemp.Length > 0)
										{
											rDr.Height = lSize;
											rDr.Y -= lSize;
										}

									}
								}
							}
						}
						#endregion
					}
				} catch (Exception ex) {
					// Any exception ends the pane's drawing where it occurred; the message is read
					// into a local and not shown.
					string sTestEx = ex.Message;
				}
			}
		}
	}
}
