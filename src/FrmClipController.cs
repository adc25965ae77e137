/*
 * Keeps one clipboard window's rubric list and binds its toolbar buttons, by position, to actions
 * on that list. Deletes and undos go through SetRubrics, which stores the new array, redraws this
 * window and the main window, and refreshes any chart of the same Index when auto-repertorisation
 * is on. SetRubrics then flags the clipboards as changed and saves the temporary file. aSeen is
 * reset by ShowWindow and SetRubrics, so an array put in aRubric from outside differs from it by
 * reference and UndoAction can return to it.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// Controller of one clipboard window, kept in ModDeclare.cClipform under its Index.
	[Register("FrmClipController")]
	public class FrmClipController : NSWindowController
	{
		/// <summary>
		/// Key into ModDeclare.gaCBSet, also matched against the Index of chart controllers.
		/// </summary>
		internal int Index;
		internal CBRubric[] aRubric = new CBRubric[0];
		/// <summary>
		/// Three fonts, read by Preferences at indexes 0 to 2.
		/// </summary>
		internal ModDeclare.MyFont[] fntClipStd = new ModDeclare.MyFont[3];
		internal bool bShowDetail = true, bShowInfo = true;
		internal int nPrintFrom, nPrintTo;
		internal string Drawremedies_sRub;
		// aUndo: the list before the last delete. aSeen: the list as this controller last left it
		// or showed it; a list changed from outside since then (a paste) is undone back to it.
		CBRubric[] aUndo, aSeen;

		[Outlet]
		internal NSButton BUndo { get; set; }

		public FrmClipController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FrmClipController(NSCoder coder) : base(coder)
		{
		}

		public FrmClipController(int i) : base("frmClip")
		{
			Index = i;
			// Starts as the same empty array, so undo sees no outside change yet.
			aSeen = aRubric;
		}

		public new frmClip Window
		{
			get { return (frmClip)base.Window; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			frmClip w = Window;
			w.bShowClipNoRem = ModDeclare.gaCBSet[Index].bShowClipNoRem;
			EventHandler[] acts = {
				(s, e) => SelectAll(), (s, e) => SelectNone(), (s, e) => DeleteRubric(), (s, e) => UndoAction(),
				(s, e) => ModMain2.CopyToWClipboard(this), ModMain2.Paste, (s, e) => w.cbdv.OpenMenu(new CGPoint(0, w.cbdv.Frame.Height)),
				(s, e) => Print(), (s, e) => Preferences(),
				(s, e) => ModMain.ShowRepertorisation(Index, ModDeclare.mainWindowController.Window),
				ModMain2.OpenSearchRep, ModMain2.OpenRxComp, ModMain2.DragBackToRubric, (s, e) => Close(), (s, e) => ShowHide(false) };
			// The handlers go to the toolbar subviews by index, so the order of acts must match
			// the subview order; subview 14 is the button ShowHide retitles.
			for (int i = 0; i < acts.Length; i++)
				((NSButton)w.tb.Subviews[i]).Activated += acts[i];
			// With true, only the title is set from the stored flag.
			ShowHide(true);
		}

		public override void ShowWindow(NSObject sender)
		{
			// A list assigned before the window is shown counts as seen, not as an outside change.
			aSeen = aRubric;
			base.ShowWindow(sender);
		}

		internal void SelectAll()
		{
			Highlight(true);
		}

		internal void SelectNone()
		{
			Highlight(false);
		}

		void Highlight(bool b)
		{
			foreach (CBRubric r in aRubric ?? new CBRubric[0])
				if (r != null)
					r.bHighlight = b;
			Window.cbdv.SetNeedsDisplayInRect(Window.cbdv.Frame);
		}

		// Removes the highlighted rubrics; UndoAction brings them back.
		internal void DeleteRubric()
		{
			// Returns early when nothing is highlighted, which leaves aUndo untouched.
			if (aRubric == null || !Array.Exists(aRubric, r => r != null && r.bHighlight))
				return;
			aUndo = aRubric;
			SetRubrics(Array.FindAll(aRubric, r => r != null && !r.bHighlight));
		}

		// One step back: an outside change (a paste), else the last delete.
		internal void UndoAction()
		{
			// The test is by reference. After a paste replaces aRubric, aSeen still holds the old
			// array, so that array comes back; otherwise the list from before the last delete
			// does.
			CBRubric[] prev = aRubric != aSeen ? aSeen : aUndo;
			// Cleared before SetRubrics so that it disables the button: only one step back.
			aUndo = null;
			if (prev != null)
				SetRubrics(prev);
			if (BUndo != null)
				BUndo.Enabled = false;
		}

		void SetRubrics(CBRubric[] a)
		{
			aRubric = aSeen = a;
			if (BUndo != null)
				BUndo.Enabled = aUndo != null;
			frmClip w = Window;
			// The slider runs from 0 down to minus the last index. For 5 rubrics MinValue is -4;
			// for an empty array GetUpperBound is -1 and Max gives 0. The next line clamps the
			// current position into range.
			w.sl1.MinValue = -Math.Max(a.GetUpperBound(0), 0);
			if (w.sl1.IntValue < w.sl1.MinValue)
				w.sl1.IntValue = (int)w.sl1.MinValue;
			w.cbdv.SetNeedsDisplayInRect(w.cbdv.Frame);
			w.cv.SetNeedsDisplayInRect(w.cv.Frame);
			ModMain.CheckTickedRubrics();
			MainWindow mw = ModDeclare.mainWindowController.Window;
			mw.cv.SetNeedsDisplayInRect(mw.cv.Frame);
			mw.rdv.SetNeedsDisplayInRect(mw.rdv.Frame);
			mw.rhv.SetNeedsDisplayInRect(mw.rhv.Frame);
			if (ModDeclare.bAutoRepert)
				foreach (KeyValuePair<int, frmRepChartController> kv in ModDeclare.cRepertForm)
					if (kv.Value.Index == Index)
					{
						// An empty list leaves the chart's rubrics as they were, but the chart
						// still recalculates.
						if (a.Length > 0)
							kv.Value.aRubric = a;
						kv.Value.Window.PrepareRCRems(true);
					}
			ModDeclare.bChangedClipboards = true;
			ModDeclare.bSaveCheck = true;
			ModMain2.SaveTempFile();
		}

		// The button names what a click does: "Show" while the remedies are hidden.
		void ShowHide(bool bTitleOnly)
		{
			frmClip w = Window;
			if (!bTitleOnly)
			{
				// Stored back into gaCBSet so the choice outlives this window.
				w.bShowClipNoRem = !w.bShowClipNoRem;
				ModDeclare.gaCBSet[Index].bShowClipNoRem = w.bShowClipNoRem;
				w.cbdv.SetNeedsDisplayInRect(w.cbdv.Frame);
			}
			((NSButton)w.tb.Subviews[14]).Title = ModLocal.GetLocalString(w.bShowClipNoRem ? "Show" : "Hide");
		}

		// The settings sheet opens on this clipboard's name, fonts and marks; its fields are left
		// for the opener to fill.
		void Preferences()
		{
			ClipLoginSheetController c = new ClipLoginSheetController();
			ClipLoginSheet s = c.Window;
			s.tName.StringValue = Window.Title;
			NSComboBox[] fp = { s.fp1, s.fp2, s.fp3 };
			NSStepper[] fs = { s.fs1, s.fs2, s.fs3 };
			NSTextField[] ft = { s.ft1, s.ft2, s.ft3 };
			for (int i = 0; i < 3; i++)
			{
				fp[i].Add(ModDeclare.StdFontList.ToArray());
				fp[i].StringValue = fntClipStd[i].Name;
				fs[i].DoubleValue = fntClipStd[i].Size;
				ft[i].StringValue = fntClipStd[i].Size.ToString();
			}
			s.chb4.IntValue = Window.bShowClipNoRem ? 1 : 0;
			s.chbDef.IntValue = ModDeclare.nDefaultCB.Contains(Index) ? 1 : 0;
			c.ShowSheet(Window);
		}

		void Print()
		{
			if (aRubric == null || aRubric.Length == 0)
				return;
			nPrintFrom = 0;
			// Sets the range to the whole list, 0 to the last index.
			nPrintTo = aRubric.GetUpperBound(0);
			NSPrintInfo pInfo = new NSPrintInfo() { Orientation = NSPrintingOrientation.Portrait };
			NSPrintOperation op = NSPrintOperation.FromView(new PrintClipDoc(this, pInfo));
			op.PrintInfo = pInfo;
			op.RunOperation();
		}
	}
}
