/*
 * Edits one rubric of chapter 38. AwakeFromNib builds every control in code: a rubric text field,
 * a table of all remedies, a table of selected remedies with a grade column, a grade stepper and
 * field, and Cancel and Save buttons. frmMyRepertory_Load must run after AwakeFromNib, because it
 * binds data to the tables created there. SourceRubric picks the starting rubric from the
 * clipboard form, the search tab or the main window. BtnSave_Click reads chapter 38, adds or
 * replaces the rubric, appends the selected remedies, and writes both files back.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// My Repertory editor: one rubric and its graded remedies, saved into chapter 38; nIndex -1 is a new rubric.
	[Register("frmMyRepertory")]
	public class frmMyRepertory : NSWindow
	{
		/// <summary>
		/// Index into the source rubric array. When it is negative, SourceRubric returns null. Save
		/// replaces an existing record only when it is above 0.
		/// </summary>
		internal int nIndex = -1;
		internal NSTextField txtRubric, tfGrade;
		internal NSStepper stGrade;
		/// <summary>
		/// Holds every remedy, each with grade 1.
		/// </summary>
		internal XRefTableViewDataSource dsSrcRemedy = new XRefTableViewDataSource();
		/// <summary>
		/// Holds the chosen remedies; NCount is the grade shown in the second column.
		/// </summary>
		internal XRefTableViewDataSource dsSelRemedy = new XRefTableViewDataSource();
		internal NSTableView lstSrcRemedy, lstSelRemedy;

		public frmMyRepertory (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public frmMyRepertory (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Delegate = new FDelegate ();
			nfloat w = Frame.Width, h = Frame.Height;
			txtRubric = new NSTextField (new CGRect (10, h - 40, w - 20, 24)) { Editable = true };
			ContentView.AddSubview (txtRubric);
			lstSrcRemedy = AddList (new CGRect (10, 50, 220, h - 100), ModLocal.GetLocalString("Remedy"), null);
			lstSelRemedy = AddList (new CGRect (w - 230, 50, 220, h - 100), ModLocal.GetLocalString("Selected remedy"), ModLocal.GetLocalString("Grade"));

			stGrade = new NSStepper (new CGRect (250, h / 2, 20, 24)) { MinValue = 1, MaxValue = 5, IntValue = 1, Enabled = false };
			stGrade.Activated += (s, e) => SetGrade (stGrade.IntValue);
			ContentView.AddSubview (stGrade);
			tfGrade = new NSTextField (new CGRect (275, h / 2, 40, 24)) { IntValue = 1, Enabled = false };
			tfGrade.Activated += (s, e) => SetGrade (tfGrade.IntValue);
			ContentView.AddSubview (tfGrade);
			AddButton (new CGRect (w - 230, 12, 105, 24), "Cancel", (s, e) => Close ());
			AddButton (new CGRect (w - 115, 12, 105, 24), "Save", BtnSave_Click);
			Title = ModLocal.GetLocalString("My Repertory");
		}

		NSTableView AddList (CGRect rc, string sCol1, string sCol2)
		{
			NSScrollView sv = new NSScrollView (rc) { HasVerticalScroller = true };
			NSTableView tv = new NSTableView (rc);
			// With a grade column, the first column gives up 68 points: 60 for that column plus
			// spacing.
			tv.AddColumn (new NSTableColumn ("1") { Title = sCol1, Width = sCol2 == null ? rc.Width - 8 : rc.Width - 68 });
			if (sCol2 != null)
				tv.AddColumn (new NSTableColumn ("2") { Title = sCol2, Width = 60 });
			sv.DocumentView = tv;
			ContentView.AddSubview (sv);
			return tv;
		}

		void AddButton (CGRect rc, string sTitle, EventHandler click)
		{
			NSButton b = new NSButton (rc) { BezelStyle = NSBezelStyle.Rounded, Title = ModLocal.GetLocalString(sTitle) };
			b.Activated += click;
			ContentView.AddSubview (b);
		}

		void SetGrade (int nGrade)
		{
			// Out-of-range input is pulled back into 1 to 5 in both controls, so typing 9 shows 5.
			nGrade = Math.Clamp (nGrade, 1, 5);
			stGrade.IntValue = nGrade;
			tfGrade.IntValue = nGrade;
			// With no row selected, only the two controls change.
			if (lstSelRemedy.SelectedRow < 0) return;
			dsSelRemedy.XRL [(int)lstSelRemedy.SelectedRow].NCount = nGrade;
			lstSelRemedy.ReloadData ();
		}

		// The rubric the dialog was opened on, as ShowMyRepertory picked it.
		Rubric SourceRubric ()
		{
			// The cast runs before the nIndex test, so the window must belong to a
			// frmMyRepertoryController even for a new rubric.
			frmMyRepertoryController c = (frmMyRepertoryController)WindowController;
			if (nIndex < 0) return null;
			// For the clipboard form, the rubric comes from the cClipform entry whose Index
			// matches ClipIndex, or null if none matches.
			if (c.sSource == "frmClip") {
				foreach (var kv in ModDeclare.cClipform)
					if (kv.Value.Index == c.ClipIndex) return kv.Value.aRubric [nIndex];
				return null;
			}
			// Tab 5 reads the search results; every other tab reads the main window's rubric list.
			Rubric[] a = ModDeclare.nTabCtlIndex == 5 ? ModDeclare.SrchSymp : ModDeclare.mainWindowController.Window.lRubric;
			return nIndex < a.Length ? a [nIndex] : null;
		}

		// Lists all remedies and, as selected, the source rubric's remedies with their grades.
		internal void frmMyRepertory_Load ()
		{
			dsSrcRemedy.XRL.Clear ();
			foreach (var kv in ModDeclare.aRem)
				dsSrcRemedy.XRL.Add (new XRefList { SName = kv.Value, NCount = 1, LOrdRef = Convert.ToInt64 (kv.Key), NIndex = -1 });
			dsSrcRemedy.XRL.Sort (new XRLSorter ());
			dsSelRemedy.XRL.Clear ();
			Rubric r = SourceRubric ();
			if (r != null && r.oRem != null) {
				foreach (Remedy rx in r.oRem)
					if (rx != null && rx.SRem.Length > 0)
						dsSelRemedy.XRL.Add (new XRefList { SName = rx.SRem, NCount = Math.Max (1, rx.ICodeRem / 10000), LOrdRef = rx.ICodeRem % 10000, NIndex = rx.ICodeSrc });
				dsSelRemedy.XRL.Sort (new XRLSorter ());
			}
			lstSrcRemedy.DataSource = dsSrcRemedy;
			lstSrcRemedy.Delegate = new MyRepRemSrcDelegate (dsSrcRemedy);
			lstSelRemedy.DataSource = dsSelRemedy;
			lstSelRemedy.Delegate = new MyRepRemSelDelegate (dsSelRemedy);
		}

		// Adds the rubric to chapter 38 (in edit mode replaces record nIndex) and rewrites the chapter.
		void BtnSave_Click (object sender, EventArgs e)
		{
			string sText = txtRubric.StringValue.Trim ();
			if (sText.Length == 0) {
				ModMain.ShowMessage (ModLocal.GetLocalString("No rubric selected."));
				return;
			}
			Rubric[] aSym = new Rubric[0];
			Remedy[] aRx = new Remedy[0];
			ModMain.RepReader (38, ref aSym);
			ModMain.RemReader (38, ref aRx, true);
			// An empty chapter gets one null slot, so a new rubric lands at index 1.
			if (aSym.Length == 0)
				aSym = new Rubric[1];
			Rubric r;
			if (((frmMyRepertoryController)WindowController).bEdit && nIndex > 0 && nIndex < aSym.Length && aSym [nIndex] != null) {
				r = aSym [nIndex];
			} else {
				Rubric src = SourceRubric ();
				// A new record copies the source rubric, or starts blank when there is none.
				r = src != null ? new Rubric (src) : new Rubric ();
				Array.Resize (ref aSym, aSym.Length + 1);
				aSym [aSym.Length - 1] = r;
			}
			r.sRubric = sText;
			// Stores the remedy count read before this save times eight (12 remedies give 96), and
			// then the number of remedies this rubric adds.
			r.iNumRem = aRx.Length * 8;
			r.lCrossRef = dsSelRemedy.XRL.Count;
			List<Remedy> lRx = new List<Remedy> (aRx);
			foreach (XRefList x in dsSelRemedy.XRL)
				lRx.Add (new Remedy (x.NCount * 10000 + (int)x.LOrdRef, x.NIndex));
			ModSort.MoveToEndRub2 (aSym, 1);
			ModMain.Write38Data (38, aSym);
			ModMain.Write38Rem (38, lRx.ToArray ());
			Close ();
		}
	}
}
