/*
 * Draws rubrics in columns, starting at the slider's value, each one followed by its remedies
 * styled by grade. While drawing, it records hit rectangles: lc for rubrics, rhs for remedies. The
 * mouse handlers test clicks against these lists afterwards. Keys and the scroll wheel pass a new
 * position to Move. DrawRect publishes nLastRubric and nColumnOffset in ModDeclare. Subclasses can
 * override Sl, Move, Last, Cols and OpenMenu to supply another slider, list or menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// The main window's rubric pane: lRubric from the slider on, with graded remedies; lc and rhs are rebuilt on every draw.
	public class RepDisplayView : NSView, INSDraggingSource
	{
		internal RemPopUpView rpuv;
		/// <summary>
		/// rhs and lc are emptied in Clear and filled only by drawing Lay calls, so hit tests
		/// always refer to the last completed draw.
		/// </summary>
		internal List<RemedyHotSpot> rhs = new List<RemedyHotSpot>();
		internal List<RubricRect> lc = new List<RubricRect>();
		internal bool bSAYT;
		protected NSStringAttributes aPri, aSec, aSup;
		/// <summary>
		/// Indexed by grade minus one: grade 1 uses aRx[0], grade 5 uses aRx[4].
		/// </summary>
		protected NSStringAttributes[] aRx = new NSStringAttributes[5];
		protected nfloat lh = 16;
		/// <summary>
		/// Cache of whether the current chapter has an SDA file, so the file check runs only when
		/// the chapter changes; -1 forces a check on the first rubric.
		/// </summary>
		int sdaChap = -1;
		bool sdaHas;
		/// <summary>
		/// Per-record counts of cross-reference entries, rebuilt only when ModDeclare.tXRefData
		/// refers to a different list object than xrSrc.
		/// </summary>
		Dictionary<long, int> xrN;
		List<ModDeclare.XRefData> xrSrc;

		public RepDisplayView(CGRect rect) : base(rect)
		{
			rpuv = new RemPopUpView(new CGRect(0, 0, 100, 100)) { Hidden = true };
			AddSubview(rpuv);
			LoadFonts();
		}

		/// <summary>
		/// Null when the window is not a MainWindow; DrawRect then draws only the background.
		/// </summary>
		protected Rubric[] Rubrics => (Window as MainWindow)?.lRubric;
		protected virtual VisionSlider Sl => ((MainWindow)Window).sl1;
		protected virtual void Move(int v) => ((MainWindow)Window).Sliderchanged(this, v, new EventArgs());
		protected virtual int Last() => Rubrics.Length - 1;
		/// <summary>
		/// Never below 1, which keeps the column width division in DrawRect defined; tab 5 uses the
		/// search column count.
		/// </summary>
		protected virtual int Cols() => Math.Max(1, ModDeclare.nTabCtlIndex == 5 ? ModDeclare.nRepSrchColumns : ModDeclare.nRepColumns);

		// Rubric and remedy fonts (five grade styles) and the row height.
		internal void LoadFonts()
		{
			var f = new ModDeclare.MyFont[3];
			ModLoadSave.LoadFontSettings("Primary Font", (nfloat)ModDeclare.nFontSize[0], ref f[0]);
			ModLoadSave.LoadFontSettings("Symptom Font", (nfloat)ModDeclare.nFontSize[1], ref f[1]);
			ModLoadSave.LoadFontSettings("Remedy Font", (nfloat)ModDeclare.nFontSize[2], ref f[2]);
			aPri = ModMain.SetColorFont(f[0]);
			aSec = ModMain.SetColorFont(f[1]);
			NSColor[] def = { NSColor.Black, NSColor.Blue, NSColor.Red, NSColor.FromRgba(0.15f, 0.63f, 0.04f, 1), NSColor.Orange };
			for (int g = 0; g < 5; g++)
			{
				// Fills only the grade colours still missing from the shared fntCol, so they load
				// once for every view.
				ModDeclare.fntCol[g] ??= ModLoadSave.LoadColour("Grade " + (g + 1), def[g]);
				aRx[g] = new NSStringAttributes { Font = ModMain.SetColorFont(f[2]).Font, ForegroundColor = ModDeclare.fntCol[g] };
			}
			// Grade 2 is slanted, grade 3 is bolded by a negative stroke width (stroke plus fill),
			// grade 4 is underlined.
			aRx[1].Obliqueness = 0.2f;
			aRx[2].StrokeWidth = -4;
			aRx[2].StrokeColor = ModDeclare.fntCol[2];
			aRx[3].SetUnderlineStyle(NSUnderlineStyle.Single, NSUnderlinePattern.Solid, false);
			// Reduced only after aRx is built, so just the author marks get the font 4 points
			// smaller.
			f[2].Size -= 4;
			aSup = new NSStringAttributes { Font = ModMain.SetColorFont(f[2]).Font, ForegroundColor = NSColor.DarkGray };
			// Row height is the tallest "Wg" in the three main styles plus 2: heights 15, 17 and
			// 16 give 19.
			lh = 0;
			foreach (var a in new[] { aPri, aSec, aRx[0] })
			{
				nfloat h = ((NSString)"Wg").StringSize(a).Height;
				if (h > lh) lh = h;
			}
			lh += 2;
		}

		protected void Clear()
		{
			(ModDeclare.cRepBackCol ?? NSColor.White).DrawSwatchInRect(new CGRect(0, 0, Frame.Width, Frame.Height));
			lc.Clear();
			rhs.Clear();
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			Clear();
			Rubric[] lr = Rubrics;
			if (lr == null)
				return;
			// Starts one before the first shown rubric, so if nothing fits, slider 10 reports 9.
			ModDeclare.nLastRubric = Math.Max(0, Sl.IntValue) - 1;
			int cols = Cols(), col = 0;
			// AppKit's y grows upward, so drawing starts 2 points under the top and y decreases.
			nfloat cw = Frame.Width / cols, top = Frame.Height - 2, y = top;
			string[] prev = null;
			ModDeclare.nColumnOffset = 0;
			for (long k = Math.Max(0, Sl.IntValue); k < lr.Length; k++)
			{
				Rubric r = lr[k];
				if (r == null || ModDeclare.bSuppressRubNoRem && r.oRem.Count == 0)
					continue;
				// The text starts at the first level that differs from the rubric above, so a
				// sub-rubric shows only its own node, indented by its level; a column top or a
				// search hit shows the whole path.
				int lv = 4, st = 0;
				// lv becomes the deepest non-empty node; with no nodes it is -1, and the full
				// sRubric is shown instead.
				while (lv >= 0 && (r.sNode == null || string.IsNullOrEmpty(r.sNode[lv])))
					lv--;
				// The compare stops at lv, so at least the last node is shown. Nodes Head, Pain,
				// Evening below Head, Pain, Morning give st 2 and the text "Evening".
				if (prev != null && ModDeclare.nTabCtlIndex != 5)
					while (st < lv && string.Compare(r.sNode[st], prev[st], true) == 0)
						st++;
				string t = lv < 0 ? r.sRubric : string.Join(", ", r.sNode, st, lv - st + 1);
				// Indent is 12 points per skipped level, scaled by nIndentFactor, and 4 points are
				// kept free at the column's right edge.
				nfloat x = col * cw + 14 + st * 12 * ModDeclare.nIndentFactor, right = (col + 1) * cw - 4;
				NSStringAttributes at = st == 0 ? aPri : aSec;
				// A measuring pass (draw false) that returns a negative bottom means the rubric
				// overflows. At a column top it is drawn anyway, so a rubric taller than a whole
				// column still appears.
				if (y < top && Lay(r, k, t, at, x, right, y, false) < 0)
				{
					// Past the last column, drawing stops; otherwise k-- retries the same rubric
					// at the new column's top, with prev cleared so its whole path shows.
					if (++col >= cols)
						break;
					ModDeclare.nColumnOffset = (float)(col * cw);
					y = top;
					prev = null;
					k--;
					continue;
				}
				y = Lay(r, k, t, at, x, right, y, true);
				// Index of the last rubric actually drawn.
				ModDeclare.nLastRubric = k;
				prev = r.sNode;
			}
		}

		// Lays out rubric r at y (draws and records hit areas only when draw); returns the y under it.
		protected nfloat Lay(Rubric r, long k, string t, NSStringAttributes at, nfloat x, nfloat right, nfloat y, bool draw)
		{
			// Put measures a piece and moves to a new line at xi if the piece would pass right,
			// unless the cursor is already at the line start. It draws only when draw is set and
			// returns the rect for hit testing.
			nfloat xi = x + 12, cx, cy = y;
			CGRect Put(string s, NSStringAttributes a)
			{
				CGSize z = ((NSString)s).StringSize(a);
				if (cx + z.Width > right && cx > xi)
				{
					cx = xi;
					cy -= lh;
				}
				var rc = new CGRect(cx, cy - lh, z.Width, lh);
				if (draw)
					((NSString)s).DrawInRect(rc, a);
				cx += z.Width;
				return rc;
			}
			nfloat w = ((NSString)t).StringSize(at).Width;
			CGRect rr = new CGRect(x, y - lh, w, lh);
			cx = x + w;
			// Text wider than the column wraps. With h = 3·lh, cy becomes y − 2·lh, the top of its
			// last line, and cx = right makes the next Put wrap.
			if (x + w > right)
			{
				nfloat h = ModMain.TextHeight(new NSAttributedString(t, at), right - x);
				rr = new CGRect(x, y - h, right - x, h);
				cx = right;
				cy = y - h + lh;
			}
			if (draw)
			{
				if (r.bHighlight)
				{
					NSColor.FromRgb(255, 127, 127).SetFill();
					NSBezierPath.FillRect(rr);
				}
				((NSString)t).DrawInRect(rr, at);
				lc.Add(new RubricRect(rr, k, true));
				if (ModMain2.RubricOnClipboard(r))
					ModMain.Drawtick(NSColor.Red, (int)(x - 12), (int)rr.Y);
				// Cleared on every draw so a stale arrow rect cannot be clicked; it is set again
				// below only when an arrow is drawn.
				r.rXRef = new CGRect();
			}
			if (ModDeclare.bShowRemCount)
				Put(" (" + r.oRem.Count + ")", aSec);
			if (XRefEntries(r) > 0)
			{
				CGRect xr = Put(" \u21d2", aSec);
				if (draw)
					r.rXRef = xr;
			}
			if (!ModDeclare.bShowNoRem && r.oRem.Count > 0)
			{
				Put(": ", at);
				// The chapter is lOrdRef / 1,000,000: 1701000123 gives 1701 and the file name
				// "SDA01701".
				int chap = (int)(r.lOrdRef / 1000000);
				if (chap != sdaChap)
				{
					sdaChap = chap;
					sdaHas = ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDA" + chap.ToString("00000"));
				}
				bool first = true;
				// OrderByDescending is stable, so remedies of equal grade keep their order.
				foreach (Remedy m in ModDeclare.bRemOrder ? r.oRem.OrderByDescending(o => o.ICodeRem / 10000).ToList() : r.oRem)
				{
					// first makes the ", " separator appear only between remedies that are
					// actually shown.
					if (m == null || !ModMain2.NotExcludedAuthor(m))
						continue;
					string au = Author(m, chap, sdaHas);
					if (!first)
						Put(", ", aRx[0]);
					first = false;
					// Grade = code / 10000: 2 slanted, 3 bold, 4 underlined, 5 plain colour; 3 and
					// up in capitals; anything outside 2..5 as grade 1.
					int g = Math.Clamp(m.ICodeRem / 10000, 1, 5);
					// Each drawn remedy's rect goes to rhs for MouseDown and TmrPopup_Tick.
					CGRect rc = Put(g > 2 ? m.SRem.ToUpper() : m.SRem, aRx[g - 1]);
					if (draw)
						rhs.Add(new RemedyHotSpot(rc, m, (int)k, r.lOrdRef));
					if (ModDeclare.bShowAuthors && au.Length > 0)
						Put(au == "-1" ? "\u25aa" : au, aSup);
				}
			}
			return cy - lh;
		}

		// The author shown after remedy m, "-1" for several: from IAuNum/IAuCt with an SDA file, else the source code.
		static string Author(Remedy m, int chap, bool sda)
		{
			// Without an SDA file the source code is used. With one, a single IAuNum is used for
			// source -3 or a single author in book 26. Otherwise IAuCt consecutive numbers (at
			// least one) are looked up through GetAuthor: IAuNum 120 with IAuCt 3 asks for 120,
			// 121 and 122.
			var l = new List<int>();
			if (!sda)
				l.Add(m.ICodeSrc);
			else if (m.ICodeSrc == -3 || m.IAuCt < 2 && ModDeclare.nLoadedBook == 26)
				l.Add(m.IAuNum);
			else if (m.IAuNum != -1 && (m.IAuCt > 1 || m.IAuNum < 9000))
				for (int i = 0; i < Math.Max(1, m.IAuCt); i++)
					l.Add(ModMain2.GetAuthor(m.IAuNum + i, chap));
			// Negative and excluded numbers are dropped before counting, so several candidates can
			// still yield one number or "".
			l.RemoveAll(a => a < 0 || ModDeclare.asAuthEx.Contains(a));
			return l.Count > 1 ? "-1" : l.Count == 1 ? l[0].ToString() : "";
		}

		// Number of cross references of r in tXRefData when r belongs to the loaded book.
		int XRefEntries(Rubric r)
		{
			var t = ModDeclare.tXRefData;
			// Book = lOrdRef / 100,000,000 and record = the remainder: 2612345678 is book 26,
			// record 12345678.
			if (t == null || r.lOrdRef / 100000000L != ModDeclare.nLoadedBook)
				return 0;
			if (t != xrSrc)
			{
				xrSrc = t;
				xrN = new Dictionary<long, int>();
				foreach (var x in t)
					xrN[x.nRecNo] = xrN.TryGetValue(x.nRecNo, out int c) ? c + 1 : 1;
			}
			return xrN.TryGetValue(r.lOrdRef % 100000000L, out int n) ? n : 0;
		}

		// Lists the cross references of r; Find jumps there through MainWindow.MoveXRef.
		void ShowXRef(Rubric r)
		{
			// After GetXRef, an empty aXRefPtr means there is nothing to list.
			ModMain.GetXRef(r.lOrdRef, XRefEntries(r), ref ModDeclare.tXRefData);
			if (ModDeclare.aXRefPtr.Count == 0)
				return;
			ModDeclare.dsXRL = new XRefTableViewDataSource();
			foreach (int p in ModDeclare.aXRefPtr)
			{
				// Pointers with no matching nRefNo, or with no rubric found, are left out, so list
				// positions can differ from aXRefPtr positions; NIndex keeps the tXRefData index.
				int j = ModDeclare.tXRefData.FindIndex(x => x.nRefNo == p);
				Rubric x = j < 0 ? null : ModMain.GetRepertory(ModDeclare.tXRefData[j].nSymRef + 1, ModDeclare.tXRefData[j].nChapter, true);
				if (x != null)
					ModDeclare.dsXRL.XRL.Add(new XRefList { SName = x.sRubric, NCount = x.lCrossRef, LOrdRef = x.lOrdRef, NIndex = j });
			}
			var fx = new frmXRefController();
			frmXRef w = fx.Window;
			w.Caller = this;
			w.lOrdRef = r.lOrdRef;
			w.sRubric = r.sRubric;
			w.Text = r.sRubric;
			w.trv.DataSource = ModDeclare.dsXRL;
			w.trv.Delegate = new XRefTVDelegate(ModDeclare.dsXRL);
			w.Button2.Hidden = true;
			// Modal: only an in-range selection made without bCombined moves the view, and the
			// window is closed in every case.
			NSApplication.SharedApplication.RunModalForWindow(w);
			if (!w.bCombined && w.nSelected > -1 && w.nSelected < ModDeclare.dsXRL.XRL.Count)
			{
				ModDeclare.nXRRub = ModDeclare.dsXRL.XRL[w.nSelected].LOrdRef;
				((MainWindow)Window).MoveXRef(r, w.nSelected);
			}
			w.Close();
		}

		internal void AddRubricToClipboard(Rubric r, int Index)
		{
			((MainWindow)Window).cv.AddRubricToClipboard(new List<Rubric> { r }, Index);
			// The redraw lets Lay draw the red clipboard tick beside the rubric.
			SetNeedsDisplayInRect(Frame);
		}

		public override bool AcceptsFirstResponder() => true;

		public override void KeyDown(NSEvent theEvent)
		{
			// Key codes are the macOS virtual codes named beside each case; the raw new value goes
			// to Move.
			int v = Sl.IntValue, page = ((MainWindow)Window).nBigMove;
			switch (theEvent.KeyCode)
			{
				case 125: v++; break;       // down
				case 126: v--; break;       // up
				case 121: v += page; break; // page down
				case 116: v -= page; break; // page up
				case 115: v = 0; break;     // home
				case 119: v = Last(); break; // end
				default:
					base.KeyDown(theEvent);
					return;
			}
			Move(v);
		}

		public override void ScrollWheel(NSEvent theEvent)
		{
			// The delta is truncated to int, so a delta of 0.7 does not move the view.
			Move(Sl.IntValue - (int)theEvent.ScrollingDeltaY);
		}

		protected CGPoint Pt(NSEvent e) => ConvertPointFromView(e.LocationInWindow, null);

		/// <summary>
		/// Strict comparisons mean edge points miss, and the empty rXRef rect never matches.
		/// </summary>
		protected static bool In(CGPoint p, CGRect r) => p.X > r.X && p.X < r.X + r.Width && p.Y > r.Y && p.Y < r.Y + r.Height;

		// A remedy shows its popup, a cross-reference mark opens the references, Command on a rubric opens the rubric menu.
		public override void MouseDown(NSEvent theEvent)
		{
			CGPoint p = Pt(theEvent);
			Rubric[] lr = Rubrics;
			// Remedies are tested first; a hit becomes the current hot spot and the only
			// highlighted remedy.
			foreach (RemedyHotSpot h in rhs)
			{
				if (In(p, h.R))
				{
					ModDeclare.RemHotSpot = h;
					foreach (RemedyHotSpot o in rhs)
						o.rRem.BHighLight = o == h;
					ModMain2.ShowRemData(this, EventArgs.Empty);
					return;
				}
			}
			foreach (RubricRect c in lc)
			{
				// The arrow test runs for every rubric and whatever keys are held; Command selects
				// the rubric and opens the menu, clearing other highlights unless Control is held.
				if (In(p, lr[c.NRubric].rXRef))
				{
					ShowXRef(lr[c.NRubric]);
					return;
				}
				if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask) && In(p, c.RLocation))
				{
					if (!theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask))
						foreach (Rubric r in lr)
							if (r != null)
								r.bHighlight = false;
					lr[c.NRubric].bHighlight = true;
					SetNeedsDisplayInRect(Frame);
					OpenMenu(p);
					return;
				}
			}
		}

		protected virtual void OpenMenu(CGPoint p)
		{
			var f = new RightClickMenu { owner = (MainWindow)Window, rb = Rubrics };
			f.PopUpMenu(f.ItemAt(0), p, this);
		}

		// A click toggles a rubric's highlight (Control keeps the others, Shift highlights a range).
		public override void MouseUp(NSEvent theEvent)
		{
			CGPoint p = Pt(theEvent);
			Rubric[] lr = Rubrics;
			// Command clicks are left to MouseDown.
			RubricRect hit = lc.Find(c => In(p, c.RLocation));
			if (hit == null || theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask))
				return;
			long k = hit.NRubric;
			if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ShiftKeyMask))
			{
				// The range runs from the first highlighted rubric anywhere in the list: highlight
				// 5, Shift-click 9, and 5 to 9 are highlighted.
				long a = Array.FindIndex(lr, x => x != null && x.bHighlight);
				if (a < 0)
					a = k;
				for (long i = Math.Min(a, k); i <= Math.Max(a, k); i++)
					if (lr[i] != null)
						lr[i].bHighlight = true;
			}
			else
			{
				// Toggles the clicked rubric; without Control, all other highlights are cleared
				// first.
				bool on = !lr[k].bHighlight;
				if (!theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask))
					foreach (Rubric r in lr)
						if (r != null)
							r.bHighlight = false;
				lr[k].bHighlight = on;
			}
			SetNeedsDisplayInRect(Frame);
		}

		// Drags the rubric under the mouse and the highlighted ones.
		public override void MouseDragged(NSEvent theEvent)
		{
			CGPoint p = Pt(theEvent);
			Rubric[] lr = Rubrics;
			// The unhighlighted rubric under the pointer is added separately, so no rubric appears
			// twice; each dragged rubric gets its own item carrying the same image.
			ModDeclare.dragRubric = new List<Rubric>();
			foreach (RubricRect c in lc)
				if (In(p, c.RLocation) && !lr[c.NRubric].bHighlight)
					ModDeclare.dragRubric.Add(lr[c.NRubric]);
			ModDeclare.dragRubric.AddRange(lr.Where(r => r != null && r.bHighlight));
			if (ModDeclare.dragRubric.Count == 0)
				return;
			var img = new NSImage(ModDeclare.sResPath + "images/Copy.png");
			BeginDraggingSession(ModDeclare.dragRubric.Select(r => new NSDraggingItem(img) { DraggingFrame = new CGRect(p.X, p.Y, 10, 10) }).ToArray(), theEvent, this);
		}

		public override void ViewDidEndLiveResize()
		{
			// Hides the popup; the redraw rebuilds lc and rhs at the new size.
			rpuv.Hidden = true;
			SetNeedsDisplayInRect(Frame);
		}

		// Shows the popup for the remedy set in rpuv (ShowAuthorSource) through ShowRemData.
		internal void TmrPopup_Tick()
		{
			// Falls back to the previous hot spot when rpuv's remedy is not among the ones drawn.
			ModDeclare.RemHotSpot = rhs.Find(h => h.rRem == rpuv.Rx) ?? ModDeclare.RemHotSpot;
			ModMain2.ShowRemData(this, EventArgs.Empty);
		}

		// Height the popup needs for what RemPopUpView draws, at most the view's height.
		internal float CalcWindowHeight()
		{
			try
			{
				var f = new ModDeclare.MyFont();
				ModLoadSave.LoadFontSettings("Remedy Pane Sub Font", (nfloat)ModDeclare.nFontSize[2], ref f);
				var a = ModMain.SetColorFont(f);
				// Starts at 44 and adds the remedy name, the second '|' field with "#" shown as ",
				// ", and n lines of "W". ILibCt 2 gives n = 9, IAuCt 3 gives 6, otherwise n is 2.
				nfloat w = Frame.Width / Cols() - 5, h = 44;
				string[] t = (rpuv.sTag ?? "").Split('|');
				Remedy x = rpuv.Rx;
				h += ModMain.TextHeight(new NSAttributedString(x.SRem ?? "", a), w);
				if (t.Length > 1)
					h += ModMain.TextHeight(new NSAttributedString(t[1].Replace("#", ", "), a), w);
				int n = x.ILibCt > 0 ? 1 + 4 * x.ILibCt : x.IAuCt > 0 ? 2 * x.IAuCt : 2;
				h += n * ModMain.TextHeight(new NSAttributedString("W", a), w);
				// The result is capped at the view's height.
				return (float)(h > Frame.Height ? Frame.Height : h);
			}
			catch
			{
				// Any exception, such as a null Rx, gives a height of 100.
				return 100;
			}
		}
	}
}
