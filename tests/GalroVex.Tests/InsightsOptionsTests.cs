using System;
using System.Linq;
using AppKit;
using Nevron.Nov.Mac;
using Nevron.Nov.UI;
using Xunit;
using Xunit.Abstractions;

namespace GalroVex.Tests
{
	public class InsightsOptionsTests
	{
		readonly ITestOutputHelper o;
		public InsightsOptionsTests(ITestOutputHelper o) { this.o = o; }

		static NSMenuItem Item(int m, int i) => NSApplication.SharedApplication.MainMenu.ItemAt(0).Menu.ItemAt(m).Submenu.ItemAt(i);
		static void Perform(int m, int i) => Item(m, i).Menu.PerformActionForItem(i);
		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);

		static NListBox[] Lists(NSWindow w) => w.ContentView.Subviews.OfType<NNovWidgetHost>().Select(h => (NListBox)h.Widget).ToArray();
		static string[] Texts(NListBox l) => l.Items.Select(i => i.Text).ToArray();

		[Fact]
		public void InsightsListTheRemediesOfAStateAndAFamily()
		{
			_ = Gate.Main;
			string[] shown = null;
			int n = StandIn.Shown.Count;
			Later(() =>
			{
				FrmInsight w = NSApplication.SharedApplication.Windows.OfType<FrmInsight>().Last();
				NListBox[] l = Lists(w);
				l[0].Selection.SingleSelect(l[0].Items.First(i => i.Text == "Acute"));
				l[1].Selection.SingleSelect(l[1].Items.First(i => i.Text == "Meadow theme"));
				shown = Texts(l[2]);
				l[2].Selection.SingleSelect(l[2].Items.First(i => i.Text == "Gamm"));
				w.Close();
			});
			Perform(6, 1);
			foreach (var s in StandIn.Shown.Skip(n)) o.WriteLine(s);
			Assert.Equal(new[] { "Alph", "Gamm", "Iota" }, shown);
			var w0 = Gate.Main;
			o.WriteLine(ModDeclare.nTabCtlIndex + " " + w0.TabView1.Selected?.Label + " rows " + w0.vwBookView.RowCount);
			foreach (var b in ModDeclare.dsSrch6.BookChaps) { o.WriteLine("book " + b.Name); foreach (var c in b.Chapters) o.WriteLine("  ch " + c.Name); }
		}
	}
}
