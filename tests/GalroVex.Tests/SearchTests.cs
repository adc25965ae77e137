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
			foreach (var s in StandIn.Shown) o.WriteLine("shown " + s);
		}
	}
}
