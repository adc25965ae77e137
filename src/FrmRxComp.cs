/*
 * Builds a remedy comparison window. LoadRx reads the rubrics of the chosen chapters and keeps
 * those that hold enough of the named remedies. It fills l_aRSSymp, the remedy-by-rubric grid
 * l_aRSRem, and the totals of each remedy in aRx. RsOrganize reorders the remedy columns, keeping
 * the grid and aRx in step, and lays the panes out; PrepareRCRems then adds one heading per
 * remedy. Both end in Sliderchanged, which moves the heading and count strips by sl2 and redraws
 * the panes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// Remedy comparison: rubrics down the left, one column per remedy, grades in vwData.
	[Register("FrmRxComp")]
	public class FrmRxComp : NSWindow
	{
		internal RCYRxSlider sl1;
		internal RCXRxSlider sl2;
		internal ModDeclare.MyFont localfntRep, localfntRem;
		internal CBRubric[] l_aRSSymp;
		internal Remedy[,] l_aRSRem;
		internal NSView vwRemedies;
		internal RxCompDataView vwData;
		internal RxCompRubricView vwRubrics;
		internal RCSettingsView vwSettings;
		internal nfloat nPrintHeight;
		internal List<RCRemedy> aRx;
		RxCompRemedyView vwCounts;
		NSView pnlRx, pnlRub, pnlData;
		int nOrder;

		public FrmRxComp(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FrmRxComp(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			ModLoadSave.LoadFontSettings("Rx Compare Rubric Font", ModDeclare.nRCSF, ref localfntRep);
			ModLoadSave.LoadFontSettings("Rx Compare Remedy Font", ModDeclare.nRCRxF, ref localfntRem);
			vwSettings = new RCSettingsView(new CGRect(0, 0, 300, 170)) { bRepChart = false, AutoresizingMask = NSViewResizingMask.MinYMargin };
			vwSettings.mnu1.Hidden = vwSettings.mnu3.Hidden = vwSettings.mnu4.Hidden = true;
			foreach (NSMenuItem mi in vwSettings.d2.Items)
				mi.Activated += (s, e) => { nOrder = (int)((NSMenuItem)s).Tag; RsOrganize(); PrepareRCRems(); };
			pnlRx = new NSView() { AutoresizingMask = NSViewResizingMask.MinYMargin | NSViewResizingMask.WidthSizable };
			pnlRx.AddSubview(vwRemedies = new NSView());
			pnlRx.AddSubview(vwCounts = new RxCompRemedyView());
			pnlRub = new NSView() { AutoresizingMask = NSViewResizingMask.HeightSizable };
			pnlRub.AddSubview(vwRubrics = new RxCompRubricView() { AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable });
			pnlData = new NSView() { AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable };
			pnlData.AddSubview(vwData = new RxCompDataView() { AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable });
			sl1 = new RCYRxSlider() { MaxValue = 0, MinValue = 0, AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.MinXMargin };
			sl2 = new RCXRxSlider() { MaxValue = 0, MinValue = 0, AutoresizingMask = NSViewResizingMask.WidthSizable };
			sl1.Activated += (s, e) => Sliderchanged(sl1, e);
			sl2.Activated += (s, e) => Sliderchanged(sl2, e);
			foreach (NSView v in new NSView[] { vwSettings, pnlRx, pnlRub, pnlData, sl1, sl2 })
				ContentView.AddSubview(v);
			ModMain.SetLocalText(this);
			MakeFirstResponder(vwRubrics);
		}

		// Keeps each rubric of the chosen chapters holding at least nRxCompCount of the remedies.
		internal void LoadRx(List<string> asRem, List<BookChap> aChap, bool bSort)
		{
			// The required count is capped at the number of remedies; for example, a setting of 5
			// with 3 remedies requires all 3.
			int nRem = asRem.Count, nMin = Math.Min(ModDeclare.nRxCompCount, nRem);
			List<CBRubric> lRub = new List<CBRubric>();
			List<Remedy[]> lRow = new List<Remedy[]>();
			foreach (BookChap ch in aChap)
			{
				Rubric[] aRub = new Rubric[0];
				Remedy[] aRem = new Remedy[0];
				ModMain.RepReader(ch.ChapCode, ref aRub);
				ModMain.RemReader(ch.ChapCode, ref aRem, false);
				foreach (Rubric r in aRub)
				{
					if (r == null)
						continue;
					Remedy[] row = new Remedy[nRem];
					// j is the rubric's first entry in the chapter's remedy array. Up to lCrossRef
					// entries follow, and reading stops at the array's end.
					int n = 0, j = r.iNumRem / ModDeclare.RemedyFileSize;
					for (int i = 0; i < r.lCrossRef && i + j < aRem.Length; i++)
					{
						Remedy rx = aRem[i + j];
						if (string.IsNullOrEmpty(rx.SRem))
							continue;
						// Every named entry is added to the rubric's oRem, whether or not it is
						// one of the compared remedies.
						r.oRem.Add(rx);
						// Names match case-insensitively. Only the first entry of a remedy fills
						// its slot and counts, so a repeated entry does not raise n.
						int k = asRem.FindIndex(s => string.Compare(s, rx.SRem, true) == 0);
						if (k > -1 && row[k] == null)
						{
							row[k] = rx;
							n++;
						}
					}
					// n > 0 drops rubrics that hold none of the remedies, even when nMin is 0.
					if (n >= nMin && n > 0)
					{
						lRub.Add(new CBRubric(r, lRub.Count) { Book = ch.SParent, Chapter = ch.Name });
						lRow.Add(row);
					}
				}
			}
			l_aRSSymp = lRub.ToArray();
			l_aRSRem = new Remedy[nRem, lRub.Count];
			aRx = new List<RCRemedy>();
			for (int k = 0; k < nRem; k++)
			{
				RCRemedy rx = new RCRemedy() { SRem = asRem[k] };
				for (int j = 0; j < lRow.Count; j++)
				{
					// The kept rows are turned into columns here, so l_aRSRem[k, j] is remedy k in
					// rubric j. The grade is ICodeRem / 10000; for example, 30042 is grade 3.
					Remedy m = l_aRSRem[k, j] = lRow[j][k];
					if (m == null)
						continue;
					rx.Count++;
					rx.SumGrade += m.ICodeRem / 10000;
					if (m.ICodeRem / 10000 > rx.Maxgrade)
						rx.Maxgrade = m.ICodeRem / 10000;
				}
				aRx.Add(rx);
			}
			// With -1, RsOrganize keeps the remedies in the order given and leaves the Order menu
			// untouched.
			nOrder = bSort ? 0 : -1;
			Title += ": " + string.Join(", ", aRx.Select(x => x.SRem));
			RsOrganize();
			PrepareRCRems();
		}

		// Orders the remedy columns as the Order menu says and lays the views out again.
		internal void RsOrganize()
		{
			if (l_aRSSymp == null)
				return;
			int nRub = l_aRSSymp.Length, nRem = aRx.Count;
			if (nOrder >= 0)
			{
				IComparer<RCRemedy> cmp = new IComparer<RCRemedy>[] { new PolSort0(), new PolSort1(), new PolSort2(), new PolSort3() }[nOrder];
				// idx[k] is the old position of the remedy placed k-th. OrderBy is stable, so
				// remedies that compare equal keep their order.
				int[] idx = Enumerable.Range(0, nRem).OrderBy(k => aRx[k], cmp).ToArray();
				// Copying the old grid through idx keeps its rows aligned with the reordered aRx.
				Remedy[,] b = l_aRSRem;
				l_aRSRem = new Remedy[nRem, nRub];
				for (int k = 0; k < nRem; k++)
					for (int j = 0; j < nRub; j++)
						l_aRSRem[k, j] = b[idx[k], j];
				aRx = idx.Select(k => aRx[k]).ToList();
				vwSettings.SetDDValue(1, nOrder, 0);
			}
			// sl1 runs from 0 down to minus the last rubric index; sl2 runs from 0 to the last
			// remedy index. With no rubrics or remedies the range is 0 to 0.
			sl1.MinValue = -Math.Max(0, nRub - 1);
			sl2.MaxValue = Math.Max(0, nRem - 1);
			// The left column is 40% of the width but at least 200, the top band is 170, the
			// sliders are 16 thick, and the count strip is three rubric-font sizes plus 8. A width
			// of 1000 gives a left column of 400 and a remedy area of 584.
			double w = ContentView.Frame.Width, h = ContentView.Frame.Height, l = Math.Max(200, w * 0.4), t = 170, s = 16, c = localfntRep.Size * 3 + 8;
			vwSettings.Frame = new CGRect(0, h - t, l, t);
			pnlRx.Frame = new CGRect(l, h - t, w - l - s, t);
			// The strip keeps its X, which is the scroll offset, and keeps its width when that is
			// wider than the visible area.
			vwRemedies.Frame = new CGRect(vwRemedies.Frame.X, c, Math.Max(w - l - s, vwRemedies.Frame.Width), t - c);
			vwCounts.Frame = new CGRect(vwRemedies.Frame.X, 0, vwRemedies.Frame.Width, c);
			pnlRub.Frame = new CGRect(0, s, l, h - t - s);
			vwRubrics.Frame = new CGRect(0, 0, l, h - t - s);
			pnlData.Frame = new CGRect(l, s, w - l - s, h - t - s);
			vwData.Frame = new CGRect(0, 0, w - l - s, h - t - s);
			sl1.Frame = new CGRect(w - s, s, s, h - t - s);
			sl2.Frame = new CGRect(l, 0, w - l - s, s);
			Sliderchanged(sl1, EventArgs.Empty);
		}

		// Puts each remedy's name up as a column heading.
		internal void PrepareRCRems()
		{
			if (aRx == null)
				return;
			// The shared column width only grows, to fit "999" in the rubric font.
			nfloat nW = new NSString("999").StringSize(new NSStringAttributes() { Font = NSFont.FromFontName(localfntRep.Name, localfntRep.Size) }).Width;
			if (nW > ModDeclare.nRCRemSize)
				ModDeclare.nRCRemSize = nW;
			// Each column takes the width plus 4, so heading k starts at 4 + k * p.
			nfloat p = ModDeclare.nRCRemSize + 4;
			foreach (NSView v in vwRemedies.Subviews)
				v.RemoveFromSuperview();
			for (int k = 0; k < aRx.Count; k++)
				vwRemedies.AddSubview(new RCXRemVertView(aRx[k], new CGRect(4 + k * p, 0, p, vwRemedies.Frame.Height), aRx[k].BHighLight));
			// The strip is at least as wide as pnlRx, so it always fills the visible band.
			vwRemedies.SetFrameSize(new CGSize(NMax(pnlRx.Frame.Width, 4 + aRx.Count * p), vwRemedies.Frame.Height));
			vwCounts.SetFrameSize(new CGSize(vwRemedies.Frame.Width, vwCounts.Frame.Height));
			Sliderchanged(sl2, EventArgs.Empty);
		}

		static nfloat NMax(nfloat a, nfloat b) => a > b ? a : b;

		internal void Sliderchanged(NSSlider sender, EventArgs e)
		{
			// Positive values are pulled back to 0, because rubric offsets run from 0 downwards.
			if (sl1.IntValue > 0)
				sl1.IntValue = 0;
			// For example, sl2 at 2 with a column width of 30 shifts both strips 68 points left.
			nfloat x = -sl2.IntValue * (ModDeclare.nRCRemSize + 4);
			vwRemedies.SetFrameOrigin(new CGPoint(x, vwRemedies.Frame.Y));
			vwCounts.SetFrameOrigin(new CGPoint(x, 0));
			foreach (NSView v in new NSView[] { vwRubrics, vwData, vwRemedies, vwCounts })
				v.SetNeedsDisplayInRect(v.Bounds);
		}
	}
}
