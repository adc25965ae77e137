using System;
using System.Collections.Generic;
using AppKit;

namespace GalroVex
{
	internal partial class ModMain
	{
		// Repertorises clipboard clip: its chart (kept in cRepertForm under the same index) takes
		// a copy of the clipboard's rubrics and is recalculated; a chart already open keeps its
		// remedy position. A missing or empty clipboard gives the program's message.
		internal static void ShowRepertorisation(int clip, MainWindow owner)
		{
			if (!ModDeclare.cClipform.TryGetValue(clip, out FrmClipController cb) || cb.aRubric == null || cb.aRubric.Length == 0)
			{
				ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode104_str));
				return;
			}
			bool bNew = !ModDeclare.cRepertForm.TryGetValue(clip, out frmRepChartController rc);
			if (bNew)
				ModDeclare.cRepertForm[clip] = rc = new frmRepChartController(clip);
			rc.aRubric = (CBRubric[])cb.aRubric.Clone();
			int iPos = rc.Window.sl2.IntValue;
			rc.Window.PrepareRCRems(true);
			if (!bNew)
				rc.Window.sl2.IntValue = iPos;
			rc.ShowWindow(owner);
			rc.Window.Sliderchanged(rc.Window.sl2, EventArgs.Empty);
		}

		// Multi-analysis of clipboard clip; sName names the window (the clipboard's name when
		// empty).
		internal static void ShowRepertorisation2(int clip, string sName)
		{
			if (!ModDeclare.cClipform.TryGetValue(clip, out FrmClipController cb) || cb.aRubric == null || cb.aRubric.Length == 0)
			{
				ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode104_str));
				return;
			}
			ShowAnalysis(clip, cb.aRubric, string.IsNullOrEmpty(sName) ? ModDeclare.gaCBSet[clip].Username : sName);
		}

		// Multi-analysis of the rubrics of all clipboards together, each rubric once; its chart
		// has index -1.
		internal static void ShowRepertorisation3()
		{
			List<CBRubric> l = new List<CBRubric>();
			foreach (KeyValuePair<int, FrmClipController> kv in ModDeclare.cClipform)
				foreach (CBRubric r in kv.Value.aRubric ?? new CBRubric[0])
					if (r != null && !l.Exists(x => x.lOrdRef == r.lOrdRef))
						l.Add(r);
			if (l.Count == 0)
			{
				ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode104_str));
				return;
			}
			ShowAnalysis(-1, l.ToArray(), ModLocal.GetLocalString("MultiCB Analysis"));
		}

		static void ShowAnalysis(int clip, CBRubric[] aRub, string sName)
		{
			string sKey = clip.ToString() + ":" + sName;
			if (!ModDeclare.cRepAnForm.TryGetValue(sKey, out frmRepAnalyseController c))
				ModDeclare.cRepAnForm[sKey] = c = new frmRepAnalyseController();
			FrmRepAnalyse w = c.Window;
			w.clipindex = clip;
			w.lRubric = (CBRubric[])aRub.Clone();
			w.Title = ModLocal.GetLocalString("Multianalysis") + " - " + sName;
			w.LoadData();
			c.ShowWindow(ModDeclare.mainWindowController?.Window);
		}

		// Shows the materia medica of the remedy in lngPos[0]: the books that hold it (all
		// materia medica books without bFilter) in the main window's search list, as the materia
		// medica result of a search (nTabCtlIndex 6).
		internal static void MatMedLink(bool bFilter)
		{
			MainWindow w = ModDeclare.mainWindowController.Window;
			ClsfmDRAVIRIO.LoadBooks(6, bFilter);
			w.TabView1.SelectAt(4);
			ModDeclare.nTabCtlIndex = 6;
			ModDeclare.srchIndex = 2;
			ModDeclare.bRpMMFilter = bFilter;
			w.vwBookView.DataSource = ModDeclare.dsSrch6;
			w.vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsSrch6);
			w.vwBookView.ReloadData();
			w.MakeKeyAndOrderFront(w);
		}
	}
}
