using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Xunit;
using Xunit.Abstractions;

namespace GalroVex.Tests
{
	public class ClipboardCaseTests
	{
		readonly ITestOutputHelper o;
		public ClipboardCaseTests(ITestOutputHelper o) { this.o = o; }

		static NSEvent Key(ushort code, NSEventModifierMask m = 0, string ch = "") => NSEvent.KeyEvent(NSEventType.KeyDown, CGPoint.Empty, m, 0, 0, null, ch, ch, false, code);

		static NSMenu Menu(MainWindow w, int m) => w.Menu.ItemAt(0).Menu.ItemAt(m).Submenu;

		[Fact]
		public void Explore()
		{
			MainWindow w = Gate.Main;
			StandIn.Shown.Clear();
			w.lRubric[0].bHighlight = true; w.lRubric[4].bHighlight = true;
			((NSButton)w.tb.Subviews[6]).PerformClick(null);
			var c = ModDeclare.cClipform[0];
			o.WriteLine("cb0: " + string.Join(" / ", c.aRubric.Select(r => r.sRubric + "|" + r.Book + "|" + r.Chapter + "|" + r.oRem.Count)));
			((NSButton)w.tb.Subviews[6]).PerformClick(null);
			o.WriteLine("cb0 again: " + c.aRubric.Length + " changed " + ModDeclare.bChangedClipboards + " savecheck " + ModDeclare.bSaveCheck + " tmp " + File.Exists(ModDeclare.TempSaveDir + ModDeclare.sTempFile));
			c.ShowWindow(w);
			o.WriteLine("visible " + c.Window.IsVisible + " title " + c.Window.Title);
			c.Window.cbdv.KeyDown(Key(0, NSEventModifierMask.CommandKeyMask));
			o.WriteLine("hl " + string.Join(",", c.aRubric.Select(r => r.bHighlight)));
			c.Window.cbdv.KeyDown(Key(20)); c.Window.cbdv.KeyDown(Key(14));
			o.WriteLine("w " + string.Join(",", c.aRubric.Select(r => r.Weight + "" + r.Elim)));
			StandIn.PanelAnswers.Enqueue(Path.Combine(Gate.Home, "case1.cdt"));
			Menu(w, 1).PerformActionForItem(2);
			foreach (var s in StandIn.Shown) o.WriteLine("shown " + s);
		}
	}
}
