using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Nevron.Nov.Text;
using Xunit;
using Xunit.Abstractions;

namespace GalroVex.Tests
{
	public class BrowsingTests
	{
		readonly ITestOutputHelper o;
		public BrowsingTests(ITestOutputHelper o) { this.o = o; }
		static NSEvent Key(ushort code, NSEventModifierMask m = 0, string ch = "") => NSEvent.KeyEvent(NSEventType.KeyDown, new CGPoint(0, 0), m, 0, 0, null, ch, ch, false, code);
		static NSButton Tool(MainWindow w, int tag) => w.tb.Subviews.OfType<NSButton>().First(b => b.Tag == tag);

		static void Open(MainWindow w, int chap)
		{
			for (int i = 0; i < w.vwBookView.RowCount; i++)
				if (((BookChap)w.vwBookView.ItemAtRow(i)).ChapCode == chap) { w.vwBookView.SelectRow(i, false); return; }
			throw new Exception("no chapter " + chap);
		}

		void Dump(RepDisplayView v, MainWindow w)
		{
			v.Display();
			foreach (var c in v.lc) o.WriteLine("lc " + c.NRubric + " " + w.lRubric[c.NRubric].sRubric + " " + c.RLocation + " x " + w.lRubric[c.NRubric].rXRef);
			foreach (var h in v.rhs) o.WriteLine("rhs " + h.nCtr + " " + h.rRem.SRem + " " + h.rRem.ICodeRem + " " + h.R);
		}

		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);
		static void Mouse(NSView v, CGRect r, NSEventType t = NSEventType.LeftMouseDown, NSEventModifierMask m = 0)
		{
			CGPoint p = v.ConvertPointToView(new CGPoint(r.X + r.Width / 2, r.Y + r.Height / 2), null);
			var e = NSEvent.MouseEvent(t, p, m, 0, v.Window.WindowNumber, null, 0, 1, 1);
			if (t == NSEventType.LeftMouseDown) v.MouseDown(e); else v.MouseUp(e);
		}

		static NSMenu Menu(MainWindow w, int m) => w.Menu.ItemAt(0).Menu.ItemAt(m).Submenu;

		void Try(string n, Action a) { try { a(); o.WriteLine("OK " + n); } catch (Exception e) { o.WriteLine("FAIL " + n + ": " + e); } }
		string Hl(MainWindow w) => string.Join(",", w.lRubric.Select(r => r.bHighlight ? 1 : 0));

		static string Text(NRichTextView v) => string.Join("\n", v.Content.Sections.SelectMany(s => s.Blocks).OfType<NParagraph>().Select(p => p.Text));

		[Fact]
		public void Explore()
		{
			MainWindow w = Gate.Main;
			Menu(w, 3).PerformActionForItem(2);
			Try("Rx1", () => {
				w.vwBookView.SelectRow(2, false);
				o.WriteLine("sRemedy " + ModDeclare.sRemedy + " key: " + Text(w.rxdv.tvKey) + " rel: " + Text(w.rxdv.tvRel) + " img " + (w.rxdv.imView.Image != null) + " frame " + w.rxdv.Frame + " hidden " + w.rxdv.Hidden);
				w.rxdv.Display();
				for (int i = 0; i < ModDeclare.arrRemedy.Length; i++) o.WriteLine("link " + i + " " + ModDeclare.arrRemedy[i].hypertext + " " + ModDeclare.arrRemedy[i].Rect);
				o.WriteLine("cv0 " + w.ContentView.Subviews[0] + " " + w.ContentView.Subviews[0].Subviews[2] + " " + w.ContentView.Subviews[0].Subviews[2].Frame + " cv1 " + w.ContentView.Subviews[1] + w.ContentView.Subviews[1].Frame);
				for (NSView v = w.rxdv; v != null; v = v.Superview) o.WriteLine("  up " + v.GetType().Name + " " + v.Frame);
			});
			Try("Rx6", () => {
				var r = ModDeclare.arrRemedy[ModDeclare.arrRemedy.Length - 1].Rect;
				CGPoint p = w.rxdv.ConvertPointToView(new CGPoint(r.X + 2, r.Y + 2), null);
				w.rxdv.MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, p, 0, 0, w.WindowNumber, null, 0, 1, 1));
				o.WriteLine("sv " + w.RIView.sv.Hidden + " rows " + w.RIView.tbView.RowCount);
			});
			Menu(w, 3).PerformActionForItem(0);
			foreach (var s in StandIn.Shown) o.WriteLine("shown " + s);
		}
	}
}
