using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	/// <summary>
	/// Remedy comparison: the rubrics holding the chosen remedies down the left (vwRubrics), one
	/// column per remedy (names in vwRemedies, counts below them) and the grades in vwData.
	/// l_aRSRem[remedy, rubric] is the remedy's entry in that rubric, or null. sl1 scrolls the
	/// rubrics (0 down to minus the last index), sl2 the remedy columns.
	/// </summary>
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
				mi.Activated += (s, e) => { nOrder = (int)((NSMenuItem)s).Tag; RsOrganize(); };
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

		/// <summary>
		/// Reads the chosen chapters and keeps each rubric that holds at least nRxCompCount of the
		/// remedies (all of them when fewer are chosen). bSort puts the remedies found most often
		/// first; otherwise they keep the order chosen.
		/// </summary>
		internal void LoadRx(List<string> asRem, List<BookChap> aChap, bool bSort)
		{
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
					int n = 0, j = r.iNumRem / ModDeclare.RemedyFileSize;
					for (int i = 0; i < r.lCrossRef && i + j < aRem.Length; i++)
					{
						Remedy rx = aRem[i + j];
						if (string.IsNullOrEmpty(rx.SRem))
							continue;
						r.oRem.Add(rx);
						int k = asRem.FindIndex(s => string.Compare(s, rx.SRem, true) == 0);
						if (k > -1 && row[k] == null)
						{
							row[k] = rx;
							n++;
						}
					}
					if (n >= nMin && n > 0)
					{
						lRub.Add(new CBRubric(r, lRub.Count) { Book = ch.SParent, Chapter = ch.Name });
						lRow.Add(row);
					}
				}
			}
			int[] aCnt = Enumerable.Range(0, nRem).Select(k => lRow.Count(w => w[k] != null)).ToArray();
			int[] aSum = Enumerable.Range(0, nRem).Select(k => lRow.Sum(w => w[k] == null ? 0 : w[k].ICodeRem / 10000)).ToArray();
			int[] aOrd = Enumerable.Range(0, nRem).ToArray();
			if (bSort)
				aOrd = aOrd.OrderByDescending(k => aCnt[k]).ThenByDescending(k => aSum[k]).ToArray();
			l_aRSSymp = lRub.ToArray();
			l_aRSRem = new Remedy[nRem, lRub.Count];
			aRx = new List<RCRemedy>();
			for (int p = 0; p < nRem; p++)
			{
				for (int j = 0; j < lRow.Count; j++)
					l_aRSRem[p, j] = lRow[j][aOrd[p]];
				aRx.Add(new RCRemedy() { SRem = asRem[aOrd[p]] });
			}
			Title += ": " + string.Join(", ", aRx.Select(x => x.SRem));
			RsOrganize();
			PrepareRCRems();
		}

		/// <summary>
		/// Puts the rubrics in the order of the Order menu (0 repertory, 1 grades, 2 alphabetical,
		/// 3 chapter then alphabetical), sets the sliders' ranges and lays the views out again,
		/// for example after a font change.
		/// </summary>
		internal void RsOrganize()
		{
			if (l_aRSSymp == null)
				return;
			int nRub = l_aRSSymp.Length, nRem = l_aRSRem.GetLength(0);
			CBRubric[] a = l_aRSSymp;
			Remedy[,] b = l_aRSRem;
			Func<int, int> grade = j => Enumerable.Range(0, nRem).Sum(k => b[k, j] == null ? 0 : b[k, j].ICodeRem / 10000);
			Func<int, string> text = j => a[j].sRubric ?? "";
			IOrderedEnumerable<int> q = Enumerable.Range(0, nRub).OrderBy(j => 0);
			if (nOrder == 1)
				q = q.ThenByDescending(grade);
			else if (nOrder == 2)
				q = q.ThenBy(text, StringComparer.CurrentCultureIgnoreCase);
			else if (nOrder == 3)
				q = q.ThenBy(j => a[j].lOrdRef / 1000000).ThenBy(text, StringComparer.CurrentCultureIgnoreCase);
			int[] idx = q.ThenBy(j => a[j].Counter).ToArray();
			l_aRSSymp = idx.Select(j => a[j]).ToArray();
			l_aRSRem = new Remedy[nRem, nRub];
			for (int i = 0; i < nRub; i++)
				for (int k = 0; k < nRem; k++)
					l_aRSRem[k, i] = b[k, idx[i]];
			vwSettings.SetDDValue(1, nOrder, 0);
			sl1.MinValue = -Math.Max(0, nRub - 1);
			sl2.MaxValue = Math.Max(0, nRem - 1);
			double w = ContentView.Frame.Width, h = ContentView.Frame.Height, l = Math.Max(200, w * 0.4), t = 170, s = 16, c = localfntRep.Size * 3 + 8;
			vwSettings.Frame = new CGRect(0, h - t, l, t);
			pnlRx.Frame = new CGRect(l, h - t, w - l - s, t);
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

		/// <summary>
		/// Counts each remedy's rubrics and grades and puts its name up as a column heading.
		/// Columns are nRCRemSize + 4 wide, widened to fit three digits in the rubric font.
		/// </summary>
		internal void PrepareRCRems()
		{
			if (aRx == null)
				return;
			nfloat nW = new NSString("999").StringSize(new NSStringAttributes() { Font = NSFont.FromFontName(localfntRep.Name, localfntRep.Size) }).Width;
			if (nW > ModDeclare.nRCRemSize)
				ModDeclare.nRCRemSize = nW;
			nfloat p = ModDeclare.nRCRemSize + 4;
			foreach (NSView v in vwRemedies.Subviews)
				v.RemoveFromSuperview();
			for (int k = 0; k < aRx.Count; k++)
			{
				RCRemedy rx = aRx[k];
				rx.Count = rx.SumGrade = 0;
				rx.Maxgrade = 0;
				for (int j = 0; j < l_aRSRem.GetLength(1); j++)
				{
					if (l_aRSRem[k, j] == null)
						continue;
					int g = l_aRSRem[k, j].ICodeRem / 10000;
					rx.Count++;
					rx.SumGrade += g;
					if (g > rx.Maxgrade)
						rx.Maxgrade = g;
				}
				vwRemedies.AddSubview(new RCXRemVertView(rx, new CGRect(4 + k * p, 0, p, vwRemedies.Frame.Height), rx.BHighLight));
			}
			vwRemedies.SetFrameSize(new CGSize(NMax(pnlRx.Frame.Width, 4 + aRx.Count * p), vwRemedies.Frame.Height));
			vwCounts.SetFrameSize(new CGSize(vwRemedies.Frame.Width, vwCounts.Frame.Height));
			Sliderchanged(sl2, EventArgs.Empty);
		}

		static nfloat NMax(nfloat a, nfloat b) => a > b ? a : b;

		/// <summary>
		/// Follows either slider: the remedy headings move with sl2 and every view is redrawn.
		/// </summary>
		internal void Sliderchanged(NSSlider sender, EventArgs e)
		{
			if (sl1.IntValue > 0)
				sl1.IntValue = 0;
			nfloat x = -sl2.IntValue * (ModDeclare.nRCRemSize + 4);
			vwRemedies.SetFrameOrigin(new CGPoint(x, vwRemedies.Frame.Y));
			vwCounts.SetFrameOrigin(new CGPoint(x, 0));
			foreach (NSView v in new NSView[] { vwRubrics, vwData, vwRemedies, vwCounts })
				v.SetNeedsDisplayInRect(v.Bounds);
		}
	}
}
