using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// Repertorisation chart of frmRepChartController (nib frmRepChart): settings and rubrics on
	// the left, remedy names with their totals and the grade grid on the right. sl1 scrolls the
	// rubrics (0 down to minus the last index), sl2 the remedies (first column shown).
	[Register("FrmRepChart")]
	public class FrmRepChart : NSWindow
	{
		internal struct UndoItem
		{
			internal CBRubric rubric;
			internal int nLoc;
		}

		internal RCSettingsView vwSettings;
		internal RCYSlider sl1;
		internal RCXSlider sl2;
		internal RCRemedyView vwRemedies;
		internal RCDataView vwData;
		internal RCRubricView vwRubrics;
		internal NSTextField TRxName;
		internal CVPanel tb;
		// y of the rows of rubric count, total, polarity difference and kingdom, bottom up.
		internal nfloat[] rDisplay = new nfloat[4];
		internal bool bBgHShow;
		// Analysis (0 totality, 1 weighted, 2 incidence, 3 expert, 4 eliminating, 5 polarity),
		// order of the remedies (0 rubrics, 1 grades, 2 alphabetical, 3 rubrics and alpha) and
		// the filter chosen last.
		internal int nRepCombo1, nRepCombo2, nRepCombo3;
		internal nfloat nTopHeight = 200;
		internal nfloat nPrintHeight;
		internal List<ModDeclare.ClassArray> asClass = new List<ModDeclare.ClassArray>();
		internal List<ModDeclare.PerData> asPer = new List<ModDeclare.PerData>();
		internal List<RxHyperLink> aHS = new List<RxHyperLink>();
		internal List<UndoItem> OUndo = new List<UndoItem>();
		List<string> asFamily = new List<string>(), asFreq = new List<string>(), asMiasm = new List<string>(), asState = new List<string>(), asGeneral = new List<string>();
		// Presentation: remedies grouped by 1 family, 2 kingdom, 3 family theme, 4 miasm.
		int nPresent;
		NSView pnlLeft, pnlRight;
		// Per undo item: whether it was a delete (the rubrics became fewer), as nLoc 0 is both
		// the delete and the substitution of the first rubric.
		List<bool> lUndoDel = new List<bool>();
		int nRubs;

		public FrmRepChart(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FrmRepChart(NSCoder coder) : base(coder)
		{
		}

		frmRepChartController Ctl => (frmRepChartController)WindowController;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			pnlLeft = new NSView(new CGRect(0, 0, 460, 400)) { AutoresizingMask = NSViewResizingMask.HeightSizable };
			pnlRight = new NSView(new CGRect(460, 0, 400, 400)) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable };
			ContentView.AddSubview(pnlLeft);
			ContentView.AddSubview(pnlRight);
			vwSettings = new RCSettingsView(new CGRect(0, 200, 460, 200)) { AutoresizingMask = NSViewResizingMask.MinYMargin };
			vwRubrics = new RCRubricView(new CGRect(0, 8, 460, 192)) { AutoresizingMask = NSViewResizingMask.HeightSizable };
			TRxName = new NSTextField(new CGRect(0, 0, 460, 18)) { Editable = false, Bordered = false };
			pnlLeft.AddSubview(vwSettings);
			pnlLeft.AddSubview(vwRubrics);
			pnlLeft.AddSubview(TRxName);
			vwRemedies = new RCRemedyView(new CGRect(0, 200, 400, 200)) { AutoresizingMask = NSViewResizingMask.MinYMargin };
			vwData = new RCDataView(new CGRect(0, 18, 382, 182)) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable };
			sl1 = new RCYSlider(new CGRect(382, 18, 18, 182)) { AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.HeightSizable, MinValue = 0, MaxValue = 0 };
			sl2 = new RCXSlider(new CGRect(0, 0, 382, 18)) { AutoresizingMask = NSViewResizingMask.WidthSizable, MinValue = 0, MaxValue = 0 };
			sl1.Activated += Sliderchanged;
			sl2.Activated += Sliderchanged;
			foreach (NSView v in new NSView[] { vwRemedies, vwData, sl1, sl2 })
				pnlRight.AddSubview(v);

			// The chart's toolbar sits in the top band of the settings. The code reaches only Undo,
			// item 7 (RCRubricView.ReplaceRubric enables it there); what items 0 to 6 were is not known.
			tb = new CVPanel(new CGRect(0, 0, 460, 30));
			NSButton bUndo = new NSButton(new CGRect(2, 3, 55, 24)) { Title = ModLocal.GetLocalString("Undo"), BezelStyle = NSBezelStyle.RoundRect, Enabled = false };
			bUndo.Activated += UndoClick;
			for (int i = 0; i < 7; i++)
				tb.AddSubview(new NSView(new CGRect()));
			tb.AddSubview(bUndo);
			vwSettings.AddSubview(tb);

			DropDownMenu[] ad = { vwSettings.d1, vwSettings.d2, vwSettings.d3, vwSettings.d4 };
			EventHandler[] ah = { (s, e) => { nRepCombo1 = (int)((NSMenuItem)s).Tag; PrepareRCRems(false); },
				(s, e) => { nRepCombo2 = (int)((NSMenuItem)s).Tag; PrepareRCRems(false); },
				FilterChosen, (s, e) => { nPresent = (int)((NSMenuItem)s).Tag; PrepareRCRems(false); } };
			for (int i = 0; i < ad.Length; i++)
				foreach (NSMenuItem mi in ad[i].Items)
					mi.Activated += ah[i];
			ModMain.SetLocalText(this);
		}

		// Totals of every remedy over the rubrics with a weight, by remedy number: 0 rubric count,
		// 1 grade total, 2 weighted (grade x rubric weight), 3 incidence (grade per 100 remedies
		// of the rubric), 4 expert, 5 eliminating (the grade total of the remedies that are in
		// every rubric marked eliminative, else 0), 6 polarity difference (grade less the grade in
		// the rubric's polar opposite), 7 top grade. The expert score multiplies each grade by the rubric weight
		// times the Weighting and SRP ("Strange") factors (nothing marks a rubric strange), by
		// Significance for grades of 3 and more, by Causative or Eliminative for so marked
		// rubrics, and the total by the factor of the remedy's size (Sizes: Polychrest, Frequent,
		// Infrequent, Small, Tiny).
		// hsKeep, when set, holds the remedy numbers that pass the chart's filters.
		internal static Dictionary<int, double[]> RemTotals(CBRubric[] aRub, HashSet<int> hsKeep, Dictionary<int, Remedy> dRem)
		{
			Dictionary<int, double[]> d = new Dictionary<int, double[]>();
			HashSet<int> hsElim = null;
			foreach (CBRubric r in aRub ?? new CBRubric[0])
			{
				if (r == null || r.Weight <= 0 || r.oRem == null)
					continue;
				HashSet<int> hs = new HashSet<int>();
				foreach (Remedy x in r.oRem)
				{
					int n = x.ICodeRem % 10000, g = x.ICodeRem / 10000;
					if (hsKeep != null && !hsKeep.Contains(n))
						continue;
					hs.Add(n);
					if (!d.TryGetValue(n, out double[] t))
					{
						d[n] = t = new double[8];
						dRem[n] = x;
					}
					double s = g * r.Weight * ModDeclare.g_sngExpWt * ModDeclare.g_sngExpSRP;
					if (g >= 3)
						s *= ModDeclare.g_sngExpSig;
					if (r.Caus)
						s *= ModDeclare.g_sngExpCaus;
					if (r.Elim)
						s *= ModDeclare.g_sngExpElim;
					t[0]++;
					t[1] += g;
					t[7] = Math.Max(t[7], g);
					t[2] += g * r.Weight;
					t[3] += 100.0 * g / r.oRem.Count;
					t[4] += s;
					if (r.oPol != null)
						t[6] += g - (r.oPol.oRem.Find(p => p.ICodeRem % 10000 == n)?.ICodeRem ?? 0) / 10000;
				}
				if (r.Elim)
				{
					if (hsElim == null)
						hsElim = hs;
					else
						hsElim.IntersectWith(hs);
				}
			}
			Dictionary<int, int> dSize = new Dictionary<int, int>();
			if (d.Count > 0)
				foreach (DataRowView rv in ModGlobal.FillDataView("SELECT Remedy_Number, Size FROM Remedies", ModDeclare.SQLiteConnection1))
					dSize[ModMain.NulltoZero(rv[0])] = ModMain.NulltoZero(rv[1]);
			nfloat[] aSize = { 1, ModDeclare.g_sngSizePolychrest, ModDeclare.g_sngSizeFrequent, ModDeclare.g_sngSizeInfrequent, ModDeclare.g_sngSizeSmall, ModDeclare.g_sngSizeTiny };
			foreach (KeyValuePair<int, double[]> kv in d)
			{
				if (hsElim == null || hsElim.Contains(kv.Key))
					kv.Value[5] = kv.Value[1];
				if (dSize.TryGetValue(kv.Key, out int n) && n > 0 && n < aSize.Length)
					kv.Value[4] *= aSize[n];
			}
			return d;
		}

		// Recalculates the chart from the controller's rubrics: the remedies that pass the
		// filters with their totals for the chosen analysis, sorted by the chosen order (grouped
		// by the presentation), the grid of grades, the remedy names and the slider ranges.
		// bReset starts both sliders and the rubric data afresh.
		internal void PrepareRCRems(bool bReset)
		{
			frmRepChartController wc = Ctl;
			if (wc.aRubric == null)
				wc.aRubric = FindRubrics(wc.Index);
			for (int i = lUndoDel.Count; i < OUndo.Count; i++)
				lUndoDel.Add(wc.aRubric.Length < nRubs);
			nRubs = wc.aRubric.Length;
			if (bReset || wc.asRepXRefData.Count != wc.aRubric.Length)
				PrepareRCRubrics(false);
			if (bReset)
			{
				sl1.IntValue = 0;
				sl2.IntValue = 0;
			}
			bBgHShow = nRepCombo1 == 5;
			HashSet<int> hsLit = new HashSet<int>();
			foreach (RCRemedy x in wc.aRx)
				if (x.BHighLight)
					hsLit.Add(x.ICodeRem % 10000);
			Dictionary<int, Remedy> dRem = new Dictionary<int, Remedy>();
			int nCol = new[] { 1, 2, 3, 4, 5, 1 }[Math.Min(Math.Max(nRepCombo1, 0), 5)];
			wc.aRx = new List<RCRemedy>();
			foreach (KeyValuePair<int, double[]> kv in RemTotals(wc.aRubric, FilterRems(), dRem))
			{
				double t = kv.Value[nCol];
				if (nCol == 5 && t == 0)
					continue;
				wc.aRx.Add(new RCRemedy(dRem[kv.Key]) { Count = (int)kv.Value[0], SumGrade = (int)Math.Round(t), Maxgrade = (nfloat)kv.Value[7], Pol = (int)kv.Value[6], BHighLight = hsLit.Contains(kv.Key) });
			}
			IComparer<RCRemedy> c = nRepCombo2 switch
			{
				1 => bBgHShow ? new PolSortBgH() : new PolSort1(),
				2 => new PolSort2(),
				3 => new PolSort3(),
				_ => new PolSort0()
			};
			Dictionary<int, int> dGroup = Groups();
			wc.aRx.Sort((x, y) =>
			{
				int n = dGroup == null ? 0 : Group(dGroup, x).CompareTo(Group(dGroup, y));
				return n != 0 ? n : c.Compare(x, y);
			});

			Dictionary<int, int> dIdx = new Dictionary<int, int>();
			for (int i = 0; i < wc.aRx.Count; i++)
				dIdx[wc.aRx[i].ICodeRem % 10000] = i;
			wc.arRems = new Remedy[wc.aRx.Count, wc.aRubric.Length];
			for (int j = 0; j < wc.aRubric.Length; j++)
				if (wc.aRubric[j] != null && wc.aRubric[j].oRem != null)
					foreach (Remedy x in wc.aRubric[j].oRem)
						if (dIdx.TryGetValue(x.ICodeRem % 10000, out int i))
							wc.arRems[i, j] = x;

			foreach (NSView v in vwRemedies.Subviews)
				v.RemoveFromSuperview();
			for (int i = 0; i < wc.aRx.Count; i++)
				vwRemedies.AddSubview(new RCRemVertView(wc.aRx[i], new CGRect(), wc.aRx[i].BHighLight));
			sl1.MinValue = -Math.Max(0, wc.aRubric.Length - 1);
			sl1.MaxValue = 0;
			sl2.MaxValue = Math.Max(0, wc.aRx.Count - 1);
			TRxName.StringValue = "";
			if (wc.Index >= 0 && wc.Index < ModDeclare.gaCBSet.Length)
				Title = ModLocal.GetLocalString("Repertorisation") + " - " + ModDeclare.gaCBSet[wc.Index].Username;

			int[] anFilter = FilterCounts();
			int nFilter = 0;
			for (int i = 1; i < anFilter.Length; i++)
			{
				vwSettings.d3.ItemAt(i).State = anFilter[i] > 0 ? NSCellStateValue.On : NSCellStateValue.Off;
				nFilter += anFilter[i];
			}
			vwSettings.SetDDValue(0, Math.Min(Math.Max(nRepCombo1, 0), 5), 0);
			vwSettings.SetDDValue(1, Math.Min(Math.Max(nRepCombo2, 0), 3), 0);
			vwSettings.SetDDValue(2, 0, nFilter);
			vwSettings.SetDDValue(3, nPresent, 0);
			((NSButton)tb.Subviews[7]).Enabled = OUndo.Count > 0;
			ResizeRubricPane();
			Sliderchanged(sl2, EventArgs.Empty);
		}

		// Prepares the rubric side: each rubric's count of cross references (the marks
		// RCRubricView draws and opens), and the widths of the panes. bRems recalculates the
		// remedies too.
		internal void PrepareRCRubrics(bool bRems)
		{
			frmRepChartController wc = Ctl;
			if (wc.aRubric == null)
				wc.aRubric = FindRubrics(wc.Index);
			Dictionary<int, List<ModDeclare.XRefData>> dBook = new Dictionary<int, List<ModDeclare.XRefData>>();
			wc.asRepXRefData = new List<ModDeclare.XRefData>();
			foreach (CBRubric r in wc.aRubric)
			{
				int n = 0;
				if (r != null)
				{
					int nBook = (int)(r.lOrdRef / 100000000);
					if (!dBook.TryGetValue(nBook, out List<ModDeclare.XRefData> l))
					{
						ModMain.LoadXRef(nBook, ref l);
						dBook[nBook] = l;
					}
					n = l.FindAll(x => x.nRecNo == r.lOrdRef % 100000000).Count;
				}
				wc.asRepXRefData.Add(new ModDeclare.XRefData { nEntries = n });
			}
			wc.asRepList.Clear();
			if (bRems)
				PrepareRCRems(false);
			else
				ResizeRubricPane();
			vwRubrics.SetNeedsDisplayInRect(vwRubrics.Bounds);
		}

		// The rubrics of an analysis window of this index, else of its clipboard.
		static CBRubric[] FindRubrics(int nIndex)
		{
			CBRubric[] a = null;
			foreach (KeyValuePair<string, frmRepAnalyseController> kv in ModDeclare.cRepAnForm)
				if (kv.Value.Window.clipindex == nIndex)
					a = kv.Value.Window.lRubric;
			if (a == null && ModDeclare.cClipform.ContainsKey(nIndex))
				a = ModDeclare.cClipform[nIndex].aRubric;
			return (CBRubric[])(a ?? new CBRubric[0]).Clone();
		}

		// Lays the panes out for the rubric font: the left pane is as wide as the longest rubric
		// (at least the settings' 460, at most 60% of the window), the top band holds the
		// settings and the remedy names above the rows of totals.
		internal void ResizeRubricPane()
		{
			frmRepChartController wc = Ctl;
			nfloat fs = wc.localfntRep.Size > 0 ? wc.localfntRep.Size : 12;
			nfloat rowH = fs + 6;
			for (int i = 0; i < 4; i++)
				rDisplay[i] = 4 + (3 - i) * rowH;
			nTopHeight = (nfloat)Math.Max(fs * 2 + 170, 4 * rowH + 110);
			NSStringAttributes a = new NSStringAttributes { Font = NSFont.FromFontName(wc.localfntRep.Name, fs) };
			double wL = 460;
			foreach (CBRubric r in wc.aRubric ?? new CBRubric[0])
				if (r != null)
					wL = Math.Max(wL, ((NSString)(r.Book + ", " + r.Chapter + ", " + r.sRubric + " (000)")).StringSize(a).Width + 30);
			CGRect c = ContentView.Frame;
			wL = Math.Max(Math.Min(wL, c.Width * 0.6), 100);
			nfloat y = c.Height - nTopHeight, wR = c.Width - (nfloat)wL, w = ModDeclare.nRepRemSize + 4;
			pnlLeft.Frame = new CGRect(0, 0, wL, c.Height);
			pnlRight.Frame = new CGRect(wL, 0, wR, c.Height);
			vwSettings.Frame = new CGRect(0, y, wL, nTopHeight);
			tb.Frame = new CGRect(0, nTopHeight - 30, wL, 30);
			vwRubrics.Frame = new CGRect(0, 8, wL, y - 8);
			TRxName.Frame = new CGRect(0, 0, wL, 18);
			vwRemedies.Frame = new CGRect(-sl2.IntValue * w, y, Math.Max(wR, vwRemedies.Subviews.Length * w + 4), nTopHeight);
			for (int i = 0; i < vwRemedies.Subviews.Length; i++)
				vwRemedies.Subviews[i].Frame = new CGRect(i * w, 4 + 4 * rowH, w, nTopHeight - 4 - 4 * rowH);
			vwData.Frame = new CGRect(0, 18, wR - 18, y - 18);
			sl1.Frame = new CGRect(wR - 18, 18, 18, y - 18);
			sl2.Frame = new CGRect(0, 0, wR - 18, 18);
			vwSettings.ViewDidEndLiveResize();
		}

		// Follows the sliders: the remedy names move with sl2, and the panes redraw from the
		// first rubric (-sl1) and the first remedy (sl2).
		internal void Sliderchanged(object sender, EventArgs e)
		{
			if (sl1.IntValue > 0)
				sl1.IntValue = 0;
			vwRemedies.SetFrameOrigin(new CGPoint(-sl2.IntValue * (ModDeclare.nRepRemSize + 4), vwRemedies.Frame.Y));
			foreach (NSView v in new NSView[] { vwSettings, vwRemedies, vwData, vwRubrics })
				v.SetNeedsDisplayInRect(v.Bounds);
		}

		// Copies the chart as tab-separated text to the OS clipboard: the remedies with their
		// counts and totals, then each rubric with the remedies' grades. Rubrics of books that do
		// not allow copying are left out.
		internal void CopyRCToCB()
		{
			frmRepChartController wc = Ctl;
			if (wc.aRubric == null || wc.arRems == null)
				return;
			HashSet<string> hsNoCopy = new HashSet<string>();
			foreach (DataRowView rv in ModGlobal.FillDataView("SELECT [Book Name] FROM Books WHERE [Copyable?] = 0", ModDeclare.SQLiteConnection1))
				hsNoCopy.Add(ModMain.NulltoBlank(rv[0]));
			StringBuilder sb = new StringBuilder(Title + Environment.NewLine + vwSettings.mnu1.Title + "; " + vwSettings.mnu2.Title + "; " + vwSettings.mnu3.Title + Environment.NewLine);
			sb.AppendLine(ModLocal.GetLocalString("Remedy") + "\t" + string.Join("\t", wc.aRx.ConvertAll(x => x.SRem)));
			sb.AppendLine(ModLocal.GetLocalString("Count of Rubrics") + "\t" + string.Join("\t", wc.aRx.ConvertAll(x => x.Count.ToString())));
			sb.AppendLine(vwSettings.mnu1.Title + "\t" + string.Join("\t", wc.aRx.ConvertAll(x => x.SumGrade.ToString())));
			if (bBgHShow)
				sb.AppendLine(ModLocal.GetLocalString("Difference") + "\t" + string.Join("\t", wc.aRx.ConvertAll(x => x.Pol.ToString())));
			int nCopied = 0;
			for (int j = 0; j < wc.aRubric.Length; j++)
			{
				CBRubric r = wc.aRubric[j];
				if (r == null || hsNoCopy.Contains(r.Book ?? ""))
					continue;
				sb.Append(ModMain.ApplyBoennFilter(r.sRubric) + " (" + r.oRem.Count + ")");
				for (int i = 0; i < wc.aRx.Count; i++)
					sb.Append("\t" + (wc.arRems[i, j] == null ? "" : (wc.arRems[i, j].ICodeRem / 10000).ToString()));
				sb.AppendLine();
				nCopied++;
			}
			NSPasteboard pb = NSPasteboard.GeneralPasteboard;
			pb.ClearContents();
			pb.WriteObjects(new NSString[] { (NSString)sb.ToString() });
			ModMain.ShowMessage(nCopied.ToString() + " " + ModLocal.GetLocalString("Rubrics have been copied"));
		}

		internal void ShowPrint(object sender, EventArgs e)
		{
			NSPrintOperation op = NSPrintOperation.FromView(new PrintRepChDoc(this));
			op.PrintInfo = new NSPrintInfo { Orientation = NSPrintingOrientation.Landscape };
			op.RunOperation();
		}

		// Shows the kingdom colours below the point (window coordinates); a click on the legend
		// removes it.
		internal void ShowLegend(CGPoint p)
		{
			foreach (NSView v in ContentView.Subviews)
				if (v is LegendView)
					v.RemoveFromSuperview();
			ContentView.AddSubview(new LegendView(new CGRect(p.X, Math.Max(0, p.Y - 176), 130, 176)));
		}

		// Takes back the last delete (nLoc minus the place) or substitution (nLoc the place) and
		// gives the clipboards of this chart the same rubrics.
		void UndoClick(object sender, EventArgs e)
		{
			frmRepChartController wc = Ctl;
			if (OUndo.Count == 0)
				return;
			UndoItem u = OUndo[OUndo.Count - 1];
			OUndo.RemoveAt(OUndo.Count - 1);
			bool bDel = u.nLoc < 0 || lUndoDel.Count > OUndo.Count && lUndoDel[OUndo.Count];
			if (lUndoDel.Count > OUndo.Count)
				lUndoDel.RemoveRange(OUndo.Count, lUndoDel.Count - OUndo.Count);
			List<CBRubric> l = new List<CBRubric>(wc.aRubric);
			if (!bDel && u.nLoc < l.Count)
				l[u.nLoc] = u.rubric;
			else
				l.Insert(Math.Min(Math.Abs(u.nLoc), l.Count), u.rubric);
			wc.aRubric = l.ToArray();
			foreach (KeyValuePair<int, FrmClipController> kv in ModDeclare.cClipform)
				if (kv.Value.Index == wc.Index)
				{
					kv.Value.aRubric = (CBRubric[])wc.aRubric.Clone();
					kv.Value.Window.cv.SetNeedsDisplayInRect(kv.Value.Window.cv.Frame);
					kv.Value.Window.cbdv.SetNeedsDisplayInRect(kv.Value.Window.cbdv.Frame);
				}
			PrepareRCRubrics(true);
		}

		// A filter of the Filters menu: None clears them all; the others open their window
		// modally and take its choice (Kingdoms frmClass, Periodic FrmPT, the rest FrmFrequency).
		void FilterChosen(object sender, EventArgs e)
		{
			nRepCombo3 = (int)((NSMenuItem)sender).Tag;
			switch (nRepCombo3)
			{
				case 0:
					asClass.Clear();
					asPer.Clear();
					foreach (List<string> l in new[] { asFamily, asFreq, asMiasm, asState, asGeneral })
						l.Clear();
					break;
				case 1:
					frmClassController fc = new frmClassController();
					fc.Window.fRep = this;
					fc.Window.LoadData();
					NSApplication.SharedApplication.RunModalForWindow(fc.Window);
					break;
				case 3:
					frmPTController fp = new frmPTController();
					fp.Window.frc = this;
					fp.Window.m = (NSMenuItem)sender;
					fp.Window.lPer = new List<ModDeclare.PerData>(asPer);
					NSApplication.SharedApplication.RunModalForWindow(fp.Window);
					break;
				default:
					ModLocal.ELocGuruStringID[] aId = { ModLocal.ELocGuruStringID.Feature20_str, ModLocal.ELocGuruStringID.HardCode35_str, ModLocal.ELocGuruStringID.Hardcode82_str, ModLocal.ELocGuruStringID.Feature24_str, ModLocal.ELocGuruStringID.Feature25_str };
					List<string>[] al = { asFamily, asFreq, asMiasm, asState, asGeneral };
					int k = nRepCombo3 == 2 ? 0 : nRepCombo3 - 3;
					frmFrequencyController ff = new frmFrequencyController { fRep = this, clipindex = Ctl.Index, strSource = ModLocal.LocGetStr(aId[k]), sCurrent = new List<string>(al[k]) };
					NSApplication.SharedApplication.RunModalForWindow(ff.Window);
					List<string> lNew = new[] { ff.asFamily, ff.asFreq, ff.asMiasm, ff.asState, ff.asGeneral }[k];
					if (lNew != null)
					{
						al[k].Clear();
						al[k].AddRange(lNew);
					}
					break;
			}
			PrepareRCRems(false);
		}

		int[] FilterCounts()
		{
			return new[] { 0, asClass.Count, asFamily.Count, asPer.Count, asFreq.Count, asMiasm.Count, asState.Count, asGeneral.Count };
		}

		// Numbers of the remedies that pass every filter set (a remedy passes a filter when it
		// has any of its entries); null when none is set.
		HashSet<int> FilterRems()
		{
			if (Array.TrueForAll(FilterCounts(), n => n == 0))
				return null;
			HashSet<int> hsFam = Codes("Families", "Family Code", ModDeclare.sFamilyText, asFamily), hsGen = Codes("Generals", "Generals Code", ModDeclare.sGeneralsText, asGeneral);
			HashSet<int> hsSize = Codes("Sizes", "Type Code", ModDeclare.sSizeTypeText, asFreq), hsState = Codes("States", "StateType", ModDeclare.sStateTypeText, asState);
			HashSet<int> hsPer = PerFamilies(), hs = new HashSet<int>();
			foreach (DataRowView r in ModGlobal.FillDataView("SELECT * FROM Remedies", ModDeclare.SQLiteConnection1))
			{
				if (asClass.Count > 0 && !asClass.Exists(c => c.key == "Key" + r["Classification"] || c.key == "SC1key" + r["Sub-Class 1"] || c.key == "SC2key" + r["Sub-Class 2"]))
					continue;
				if (asFamily.Count > 0 && !Has(r, "Family_", 6, hsFam) || asPer.Count > 0 && !Has(r, "Family_", 6, hsPer))
					continue;
				if (asGeneral.Count > 0 && !Has(r, "General_", 5, hsGen) && !(ModDeclare.bShowUnclassed && !Has(r, "General_", 5, null)))
					continue;
				if (asFreq.Count > 0 && !hsSize.Contains(ModMain.NulltoZero(r["Size"])) || asState.Count > 0 && !hsState.Contains(ModMain.NulltoZero(r["StateType"])))
					continue;
				if (asMiasm.Count > 0 && !asMiasm.Exists(m => r.Row.Table.Columns.Contains(m) && ModMain.NulltoZero(r[m]) != 0))
					continue;
				hs.Add(ModMain.NulltoZero(r["Remedy_Number"]));
			}
			return hs;
		}

		// Codes of the rows of a table whose text (in the language's column) is chosen.
		static HashSet<int> Codes(string sTable, string sKey, string sText, List<string> asSel)
		{
			HashSet<int> hs = new HashSet<int>();
			if (asSel.Count > 0)
				foreach (DataRowView r in ModGlobal.FillDataView("SELECT * FROM [" + sTable + "]", ModDeclare.SQLiteConnection1))
					if (asSel.Contains(ModMain.NulltoBlank(r[sText])))
						hs.Add(ModMain.NulltoZero(r[sKey]));
			return hs;
		}

		// True when one of the columns sCol1..sColn holds a code of hs (any code when hs is null).
		static bool Has(DataRowView r, string sCol, int n, HashSet<int> hs)
		{
			for (int i = 1; i <= n; i++)
			{
				int c = ModMain.NulltoZero(r[sCol + i]);
				if (c > 0 && (hs == null || hs.Contains(c)))
					return true;
			}
			return false;
		}

		// Family codes of the periodic table choice; a whole series or stage stands for the
		// families of its elements.
		HashSet<int> PerFamilies()
		{
			HashSet<int> hs = new HashSet<int>();
			PTImage pt = null;
			foreach (ModDeclare.PerData p in asPer)
			{
				if (p.X >= 0 && p.Y >= 0)
				{
					hs.Add(p.nFamilyCode);
					continue;
				}
				pt ??= new PTImage(new CGRect());
				for (int i = 0; i < pt.Element.GetLength(0); i++)
					for (int j = 0; j < pt.Element.GetLength(1); j++)
						if ((p.X < 0 || i == p.X) && (p.Y < 0 || j == p.Y) && pt.Element[i, j].nNum > 0 && pt.dv.Find(pt.Element[i, j].nNum) is int k && k > -1)
							hs.Add(ModMain.NulltoZero(pt.dv[k]["Family Code"]));
			}
			return hs;
		}

		// The presentation's group of every remedy number, null for the plain chart.
		Dictionary<int, int> Groups()
		{
			if (nPresent <= 0)
				return null;
			Dictionary<int, int> d = new Dictionary<int, int>();
			string[] asMiasmCol = { "Psoric", "Sycotic", "Syphilitic", "Tubercular", "Cancerous" };
			foreach (DataRowView r in ModGlobal.FillDataView("SELECT * FROM Remedies", ModDeclare.SQLiteConnection1))
			{
				int g = nPresent switch
				{
					1 => ModMain.NulltoZero(r["Family_1"]),
					2 => ModMain.NulltoZero(r["Classification"]),
					3 => ModMain.NulltoZero(r["FamilyTheme"]),
					_ => Array.FindIndex(asMiasmCol, m => ModMain.NulltoZero(r[m]) != 0) + 1
				};
				d[ModMain.NulltoZero(r["Remedy_Number"])] = g;
			}
			return d;
		}

		// Remedies without a group come last.
		static int Group(Dictionary<int, int> d, RCRemedy x)
		{
			return d.TryGetValue(x.ICodeRem % 10000, out int g) && g > 0 ? g : int.MaxValue;
		}
	}
}
