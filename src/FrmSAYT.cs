using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// Search as you type (nib frmSAYT): the rubrics of the chosen chapter of the open book that hold
	// every word typed into Text0 are listed while typing; Return or a double click shows the chosen
	// rubric in the main window.
	[Register("frmSAYT")]
	public class FrmSAYT : NSWindow
	{
		// A character typed in the book tree before the window opened; TxtDelegate puts it in front.
		internal string newtext = "";
		internal NSTextField Text0;
		NSComboBox cbBox;
		NSTableView tvRub;
		List<BookChap> lChap = new List<BookChap>();
		List<Rubric> lRub = new List<Rubric>(), lHit = new List<Rubric>();

		public FrmSAYT(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FrmSAYT(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			Title = ModLocal.GetLocalString("Find rubric");
			nfloat w = ContentView.Frame.Width - 20, h = ContentView.Frame.Height;
			cbBox = new NSComboBox(new CGRect(10, h - 34, w, 24)) { Editable = false };
			cbBox.SelectionChanged += (s, e) =>
			{
				ReadRubrics();
				TV_TextChanged(Text0, e);
			};
			Text0 = new NSTextField(new CGRect(10, h - 64, w, 24)) { Tag = 0, Delegate = new TxtDelegate() };
			NSScrollView sv = new NSScrollView(new CGRect(10, 10, w, h - 82)) { HasVerticalScroller = true };
			tvRub = new NSTableView(sv.Bounds);
			tvRub.AddColumn(new NSTableColumn("1") { Title = "Name", Width = w - 20 });
			tvRub.DoubleClick += (s, e) => OpenRubric();
			sv.DocumentView = tvRub;
			foreach (NSView v in new NSView[] { cbBox, Text0, sv })
				ContentView.AddSubview(v);
		}

		// The chapters of the open book; the open chapter is chosen.
		internal void LoadCBBox()
		{
			BookChap bc = ModMain.TVFindvalue(ModDeclare.dsRep, ModDeclare.nLoadedChapter, "ChapterCode");
			lChap = (bc?.bcParent?.Chapters ?? new List<BookChap>()).FindAll(c => c.ChapCode > -1);
			cbBox.RemoveAll();
			foreach (BookChap c in lChap)
				cbBox.Add(new NSString(c.Name));
			cbBox.SelectItem(lChap.FindIndex(c => c.ChapCode == ModDeclare.nLoadedChapter));
		}

		void ReadRubrics()
		{
			lRub = new List<Rubric>();
			if (cbBox.SelectedIndex < 0)
				return;
			Rubric[] a = null;
			ModMain.RepReader(lChap[(int)cbBox.SelectedIndex].ChapCode, ref a);
			lRub.AddRange(a.Where(r => r != null && !string.IsNullOrEmpty(r.sRubric)));
		}

		// Lists the rubrics holding every word typed (any case).
		internal void TV_TextChanged(NSTextField txt, EventArgs e)
		{
			if (cbBox.Count == 0)
				LoadCBBox();
			string[] aWord = txt.StringValue.ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			lHit = lRub.FindAll(r => aWord.All(s => r.sRubric.ToLower().Contains(s)));
			WordSource ws = new WordSource();
			ws.Wd.AddRange(lHit.Select(r => r.sRubric));
			tvRub.DataSource = ws;
			tvRub.Delegate = new WordDelegate(ws);
			tvRub.ReloadData();
			if (lHit.Count > 0)
				tvRub.SelectRow(0, false);
		}

		public override void KeyDown(NSEvent theEvent)
		{
			if (theEvent.KeyCode == 36 || theEvent.KeyCode == 76)
				OpenRubric();
			else if (theEvent.KeyCode == 53)
				Close();
			else
				base.KeyDown(theEvent);
		}

		// Shows the chosen rubric in the main window: its chapter in the tree, then the rubric itself.
		void OpenRubric()
		{
			if (tvRub.SelectedRow < 0 || tvRub.SelectedRow >= lHit.Count)
				return;
			Rubric r = lHit[(int)tvRub.SelectedRow];
			MainWindow mw = ModDeclare.mainWindowController.Window;
			BookChap nB = ModMain.TVFindvalue(ModDeclare.dsRep, (int)(r.lOrdRef / 1000000), "ChapterCode");
			if (nB != null)
			{
				mw.vwBookView.ExpandItem(nB.bcParent);
				nint nRow = mw.vwBookView.RowForItem(nB);
				if (mw.vwBookView.SelectedRow != nRow)
					mw.vwBookView.SelectRow(nRow, false);
				int i = Array.FindIndex(mw.lRubric ?? new Rubric[0], x => x != null && x.lOrdRef == r.lOrdRef);
				if (ModDeclare.bShowHier)
				{
					ModMain2.FindRubricinHierarch(r.sNode, r.sRubric);
					mw.rhv.SetNeedsDisplayInRect(mw.rhv.Frame);
				}
				else if (i > -1)
				{
					mw.sl1.IntValue = i;
					mw.sl1.ChangeSlider();
				}
			}
			Close();
		}

		public override void Close()
		{
			ClsfmDRAVIRIO.VTYPcontroller.Remove(WindowController);
			if (ModDeclare.mainWindowController?.Window?.rdv != null)
				ModDeclare.mainWindowController.Window.rdv.bSAYT = false;
			base.Close();
		}
	}
}
