using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

		static void Rx(MainWindow w, string abbr)
		{
			for (int i = 0; i < w.vwBookView.RowCount; i++)
				if (((BookChap)w.vwBookView.ItemAtRow(i)).Name == abbr) { w.vwBookView.SelectRow(i, false); return; }
			throw new Exception("no remedy " + abbr);
		}
		static NSButton Field(MainWindow w, string name) => (NSButton)typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(w);

		[Fact]
		public void Explore()
		{
			MainWindow w = Gate.Main;
			Menu(w, 3).PerformActionForItem(2);
			Try("Rx2", () => {
				Rx(w, "Alph");
				w.rxdv.tvKey.Content.Sections[0].Blocks.Add(new NParagraph("My own note"));
				var d = (Nevron.Nov.Function<Nevron.Nov.UI.NKeyEventArgs>)typeof(Nevron.Nov.UI.NWidget).GetField("KeyUp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w.rxdv.tvKey);
				d(new Nevron.Nov.UI.NKeyEventArgs(default));
				o.WriteLine("dirty " + ModDeclare.dirty1);
				Rx(w, "Borf");
				o.WriteLine("files " + string.Join(",", Directory.GetFiles(ModDeclare.sDocPath + "My Keynotes")));
				Rx(w, "Alph");
				o.WriteLine("key " + Text(w.rxdv.tvKey));
			});
			Try("Rx3", () => { Field(w, "BtnRxImages").PerformClick(null); o.WriteLine("rows " + w.vwBookView.RowCount + " " + ((BookChap)w.vwBookView.ItemAtRow(0)).Name); Field(w, "BtnAllRx").PerformClick(null); o.WriteLine("rows " + w.vwBookView.RowCount); });
			Try("Rx4", () => { Rx(w, "Alph"); o.WriteLine("img " + (w.rxdv.imView.Image != null)); w.rxdv.imView.Image = null; StandIn.MenuAnswers.Enqueue("p0000001"); ((NSButton)w.rxdv.tb.Subviews[0]).PerformClick(null); o.WriteLine("img " + (w.rxdv.imView.Image != null)); });
			Try("Rx5", () => {
				Rx(w, "Cerv"); string f = Path.Combine(Gate.Home, "pic.png"); File.Copy(Path.Combine(ModDeclare.sLibPath, "media", "p0000001.png"), f, true);
				StandIn.PanelAnswers.Enqueue(f); StandIn.MenuAnswers.Enqueue("Add"); ((NSButton)w.rxdv.tb.Subviews[3]).PerformClick(null);
				o.WriteLine("files " + string.Join(",", Directory.GetFiles(ModDeclare.sDocPath + "media")) + " img " + (w.rxdv.imView.Image != null));
				StandIn.AlertAnswers.Enqueue((nint)(long)NSAlertButtonReturn.First);
				Later(() => { var k = (FrmMultiMedia)NSApplication.SharedApplication.KeyWindow; o.WriteLine("tiles " + k.sv.Subviews.Length); var t = k.sv.Subviews[0]; t.MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, t.ConvertPointToView(new CGPoint(5, 5), null), 0, 0, k.WindowNumber, null, 0, 1, 1));
					((NSButton)k.ContentView.Subviews[0]).PerformClick(null); ((NSButton)k.ContentView.Subviews[1]).PerformClick(null); });
				StandIn.MenuAnswers.Enqueue("Remove"); ((NSButton)w.rxdv.tb.Subviews[3]).PerformClick(null);
				o.WriteLine("files " + string.Join(",", Directory.GetFiles(ModDeclare.sDocPath + "media")) + " img " + (w.rxdv.imView.Image != null));
			});
			Menu(w, 3).PerformActionForItem(0);
			foreach (var s in StandIn.Shown) o.WriteLine("shown " + s);
		}
	}
}
