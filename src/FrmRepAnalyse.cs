using System;
using System.Collections;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// Multi-analysis of frmRepAnalyseController (nib frmRepAnalyse): six rankings of the remedies
	// of lRubric, drawn as bars by RAPanel under the titles of raHdrPanel; Vscr scrolls them (0
	// down to minus the last index). A click on a column opens the chart of clipindex so ranked.
	[Register("FrmRepAnalyse")]
	public class FrmRepAnalyse : NSWindow
	{
		internal struct SortData
		{
			internal string sname;
			internal int nTot, nTotR, nWeight, nIncidence, nExpert, nElim, nCount;
		}

		internal int clipindex;
		internal CBRubric[] lRubric;
		internal NSSlider Vscr;
		internal SortData[] aTot, aTotRub, aWeight, aIncidence, aExpert, aElim;
		RAPanel pnl;
		raHdrPanel hdr;

		public FrmRepAnalyse(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FrmRepAnalyse(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			Delegate = new RADelegate();
			ModLoadSave.LoadFontSettings("Repertory Analysis", 12, ref ModDeclare.fRepAnFont);
			CGRect c = ContentView.Frame;
			hdr = new raHdrPanel { Frame = new CGRect(0, c.Height - 24, c.Width - 18, 24), AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin };
			pnl = new RAPanel { Frame = new CGRect(0, 0, c.Width - 18, c.Height - 24), AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable };
			Vscr = new NSSlider(new CGRect(c.Width - 18, 0, 18, c.Height - 24)) { AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.HeightSizable, MinValue = 0, MaxValue = 0 };
			Vscr.Activated += (s, e) => pnl.SetNeedsDisplayInRect(pnl.Bounds);
			ContentView.AddSubview(hdr);
			ContentView.AddSubview(pnl);
			ContentView.AddSubview(Vscr);
			ModMain.SetLocalText(this);
		}

		// Ranks the remedies of lRubric by each total of FrmRepChart.RemTotals (no filters); an
		// empty ranking is left null.
		internal void LoadData()
		{
			Dictionary<int, Remedy> dRem = new Dictionary<int, Remedy>();
			List<SortData> l = new List<SortData>();
			foreach (KeyValuePair<int, double[]> kv in FrmRepChart.RemTotals(lRubric, null, dRem))
			{
				double[] t = kv.Value;
				l.Add(new SortData { sname = dRem[kv.Key].SRem, nCount = (int)t[0], nTotR = (int)t[0], nTot = (int)t[1], nWeight = (int)t[2], nIncidence = (int)Math.Round(t[3]), nExpert = (int)Math.Round(t[4]), nElim = (int)t[5] });
			}
			aTot = Ranked(l, new TotalComparer());
			aTotRub = Ranked(l, new TotalRComparer());
			aWeight = Ranked(l, new WeightComparer());
			aIncidence = Ranked(l, new IncidenceComparer());
			aExpert = Ranked(l, new ExpertComparer());
			aElim = Ranked(l, new ElimComparer());
			Vscr.MinValue = -Math.Max(0, l.Count - 1);
			Vscr.IntValue = 0;
			hdr.SetNeedsDisplayInRect(hdr.Bounds);
			pnl.SetNeedsDisplayInRect(pnl.Bounds);
		}

		static SortData[] Ranked(List<SortData> l, IComparer c)
		{
			if (l.Count == 0)
				return null;
			SortData[] a = l.ToArray();
			Array.Sort(a, c);
			return a;
		}
	}
}
