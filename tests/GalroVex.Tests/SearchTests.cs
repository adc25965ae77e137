using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Xunit;
using Xunit.Abstractions;

namespace GalroVex.Tests
{
	public class SearchTests
	{
		readonly ITestOutputHelper o;
		public SearchTests(ITestOutputHelper o) { this.o = o; }
		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);
		static NSMenu Menu(MainWindow w, int m) => w.Menu.ItemAt(m).Submenu;
		void Try(string n, Action a) { try { a(); o.WriteLine("OK " + n); } catch (Exception e) { o.WriteLine("FAIL " + n + ": " + e); } }

		static System.Collections.Generic.IEnumerable<NSView> All(NSView v) => new[] { v }.Concat(v.Subviews.SelectMany(All));
		void DumpSrch()
		{
			foreach (var b in ModDeclare.dsSrch.BookChaps) { o.WriteLine("hit " + b.Name + " " + b.ChapCode); foreach (var c in b.Chapters) o.WriteLine("  ch " + c.Name + " " + c.ChapCode); }
		}

		[Fact]
		public void Explore()
		{
			MainWindow w = Gate.Main;
			Try("X1", () => {
				Later(() => { var f = (FrmSearch)NSApplication.SharedApplication.KeyWindow; f.Text1.StringValue = "anxiety evening"; f.btnOK.PerformClick(null); });
				Menu(w, 5).PerformActionForItem(0);
				DumpSrch();
				o.WriteLine("tab " + w.TabView1.IndexOf(w.TabView1.Selected) + " rubrics " + string.Join(" / ", w.lRubric.Select(r => r.sRubric)));
			});
			Try("X2", () => {
				Later(() => { var f = (FrmSearch)NSApplication.SharedApplication.KeyWindow; f.btnPara.PerformClick(null); f.Text1.StringValue = "alert hunted"; f.btnOK.PerformClick(null); });
				Menu(w, 5).PerformActionForItem(1);
				DumpSrch();
				o.WriteLine("tab " + w.TabView1.IndexOf(w.TabView1.Selected));
			});
			Try("X3", () => {
				Later(() => { var f = (FrmSearch)NSApplication.SharedApplication.KeyWindow; var src = (NSOutlineView)((NSScrollView)f.vwRx.Subviews[0]).DocumentView; o.WriteLine("rx tab rows " + src.RowCount);
					src.ExpandItem(src.ItemAtRow(0)); for (int i = 0; i < src.RowCount; i++) o.WriteLine(" r " + ((BookChap)src.ItemAtRow(i)).Name + " " + ((BookChap)src.ItemAtRow(i)).ChapCode);
					src.SelectRow(1, false); o.WriteLine("sel " + f.ov2.RowCount); });
				Later(() => { var f = (FrmSearch)NSApplication.SharedApplication.KeyWindow; f.btnOK.PerformClick(null); if (f.IsVisible) f.Close(); });
				Menu(w, 5).PerformActionForItem(2);
				DumpSrch();
			});
			Try("X4", () => {
				Later(() => { var f = (FrmSearch)NSApplication.SharedApplication.KeyWindow; f.Text1.StringValue = "symptom"; f.btnOK.PerformClick(null); });
				Menu(w, 5).PerformActionForItem(3);
				DumpSrch();
				o.WriteLine("tab " + w.TabView1.IndexOf(w.TabView1.Selected));
			});
			Try("X6", () => {
				Later(() => { var f = (FrmSearch)NSApplication.SharedApplication.KeyWindow; f.Text1.StringValue = "sleep"; f.btnOK.PerformClick(null); });
				Menu(w, 5).PerformActionForItem(0);
				DumpSrch();
				for (int i = 0; i < w.vwBookView.RowCount; i++) o.WriteLine(" row " + ((BookChap)w.vwBookView.ItemAtRow(i)).Name + (i == w.vwBookView.SelectedRow ? " *" : ""));
				o.WriteLine("rubrics " + string.Join(" / ", w.lRubric.Select(r => r.sRubric)));
				foreach (var b in w.tb.Subviews.OfType<NSButton>()) o.WriteLine(" tool " + b.Tag + " " + b.Title + " " + b.Hidden);
				w.tb.Subviews.OfType<NSButton>().First(b => b.Tag == 16).PerformClick(null);
				var c = ModDeclare.cClipform[0]; o.WriteLine("cb " + string.Join(" | ", c.aRubric.Select(r => r.sRubric + " (" + r.oRem?.Count + ")")));
				c.Close();
			});
			Try("X7", () => {
				ModDeclare.nTabCtlIndex = 1; w.TabView1.SelectAt(0);
				for (int i = 0; i < w.vwBookView.RowCount; i++) o.WriteLine(" row " + ((BookChap)w.vwBookView.ItemAtRow(i)).Name + (i == w.vwBookView.SelectedRow ? " *" : ""));
				Later(() => { var f = (frmQSearch)NSApplication.SharedApplication.KeyWindow; var t = f.tb.Subviews.OfType<QSEnterView>().First(); t.StringValue = "anxiety bed";
					t.KeyUp(NSEvent.KeyEvent(NSEventType.KeyUp, new CGPoint(0, 0), 0, 0, 0, null, "\r", "\r", false, 36));
					o.WriteLine("qs rows " + f.tv.RowCount); f.tv.SelectRow(0, false); f.tb.Subviews.OfType<NSButton>().First(b => b.Tag == 1).PerformClick(null); });
				Menu(w, 2).PerformActionForItem(8);
				o.WriteLine("loaded " + ModDeclare.nLoadedChapter + " sl1 " + w.sl1.IntValue + " " + w.lRubric[w.sl1.IntValue].sRubric);
			});
			Try("X8", () => {
				w.vwBookView.KeyDown(NSEvent.KeyEvent(NSEventType.KeyDown, new CGPoint(0, 0), NSEventModifierMask.ShiftKeyMask, 0, 0, null, "", "", false, 11));
				var f = (FrmSAYT)NSApplication.SharedApplication.KeyWindow;
				f.Text0.StringValue = "pain";
				f.Text0.Delegate.Changed(Foundation.NSNotification.FromName("NSControlTextDidChangeNotification", f.Text0));
				var tv = f.ContentView.Subviews.OfType<NSScrollView>().First().DocumentView as NSTableView;
				o.WriteLine("sayt rows " + tv.RowCount);
				foreach (var fi in typeof(FrmSAYT).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)) { var v = fi.GetValue(f); o.WriteLine(" f " + fi.Name + " " + (v is System.Collections.ICollection c ? "count " + c.Count : v is NSComboBox cb ? "cb " + cb.Count + " sel " + cb.SelectedIndex : "" + v)); }
				f.Close();
			});
			Try("X9", () => {
				w.TabView1.SelectAt(1);
				BookChap b = ((BookChapOutlineDataSource)w.vwBookView.DataSource).BookChaps.First(x => x.Name == "Sample Materia Medica");
				w.vwBookView.ExpandItem(b);
				w.vwBookView.SelectRow(w.vwBookView.RowForItem(b.Chapters.First(c => c.Name == "Cervus imaginarius")), false);
				o.WriteLine("tab " + ModDeclare.nTabCtlIndex);
				Menu(w, 2).PerformActionForItem(8);
				var p = (MMPopup)NSApplication.SharedApplication.KeyWindow;
				p.ContentView.Subviews.OfType<NSTextField>().First(t => t.Editable).StringValue = "hunted";
				p.ContentView.Subviews.OfType<NSButton>().First(x => x.Title == "Find").PerformClick(null);
				o.WriteLine("sel '" + w.mmdv2.Selection.GetSelectedText() + "'");
				p.ContentView.Subviews.OfType<NSButton>().First(x => x.Title == "Close").PerformClick(null);
				o.WriteLine("visible " + p.IsVisible);
				w.TabView1.SelectAt(0);
			});
			foreach (string mode in new[] { "Themes", "Connections" })
			Try("X5 " + mode, () => {
				Later(() => { var f = (FrmSearch)NSApplication.SharedApplication.KeyWindow;
					All(f.vwRep).OfType<NSButton>().First(b => b.Title == mode).PerformClick(null);
					var th = All(f.vwRep).OfType<NSOutlineView>().First(v => v.Tag == 0 && v != f.lstRepSearch && ((NSTableColumn)v.TableColumns()[0]).Title == "Themes");
					for (int i = 0; i < th.RowCount; i++) o.WriteLine(" theme " + ((BookChap)th.ItemAtRow(i)).Name + " " + ((BookChap)th.ItemAtRow(i)).ChapCode);
					th.SelectRow(0, false);
					o.WriteLine(" selected " + f.tvSelThemes.RowCount);
					f.btnOK.PerformClick(null); if (f.IsVisible) f.Close(); });
				Menu(w, 5).PerformActionForItem(0);
				DumpSrch();
				o.WriteLine("title " + w.BVTitle.StringValue + " rubrics " + string.Join(" / ", (w.lRubric ?? new Rubric[0]).Select(r => r.sRubric)));
				o.WriteLine("srchsymp " + string.Join(" / ", (ModDeclare.SrchSymp ?? new Rubric[0]).Select(r => r.sRubric)));
			});
			foreach (var s in StandIn.Shown) o.WriteLine("shown " + s);
		}
	}
}
