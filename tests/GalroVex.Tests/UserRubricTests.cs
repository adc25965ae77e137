using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Xunit;
using Xunit.Abstractions;

namespace GalroVex.Tests
{
	public class UserRubricTests
	{
		readonly ITestOutputHelper o;
		public UserRubricTests(ITestOutputHelper o) { this.o = o; }

		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);

		static void Click(MainWindow w, string rubric)
		{
			w.rdv.Display();
			int k = Array.FindIndex(w.lRubric, r => r != null && r.sRubric == rubric);
			RubricRect c = w.rdv.lc.First(x => x.NRubric == k);
			CGPoint p = w.rdv.ConvertPointToView(new CGPoint(c.RLocation.X + 2, c.RLocation.Y + c.RLocation.Height / 2), null);
			w.rdv.MouseUp(NSEvent.MouseEvent(NSEventType.LeftMouseUp, p, 0, 0, w.WindowNumber, null, 0, 1, 1));
		}

		static NSMenuItem Edit(MainWindow w, int i) => w.Menu.ItemAt(2).Submenu.ItemAt(i);

		[Fact]
		public void Explore()
		{
			MainWindow w = Gate.Main;
			Click(w, "Anxiety; evening");
			o.WriteLine(string.Join(",", w.lRubric.Select(r => r.bHighlight)));
			StandIn.AlertAnswers.Enqueue((nint)(long)NSAlertButtonReturn.First);
			Later(() =>
			{
				var f = (FrmUserRubric)NSApplication.SharedApplication.KeyWindow;
				f.TextBox1.StringValue = "Anxiety; evening; alone";
				f.btnSaveRubric.PerformClick(null);
			});
			Edit(w, 17).Menu.PerformActionForItem(17);
			foreach (var r in w.lRubric) o.WriteLine(r == null ? "null" : r.lOrdRef + " " + r.lOrdRefAdd + " " + r.sRubric + " rem " + r.oRem.Count);
			foreach (var s in StandIn.Shown) o.WriteLine(s);
		}
	}
}
