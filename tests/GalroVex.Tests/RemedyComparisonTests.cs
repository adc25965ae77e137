using System;
using System.IO;
using System.Linq;
using AppKit;
using Xunit;

namespace GalroVex.Tests
{
	public class RemedyComparisonTests
	{
		// Opens a fresh remedy picker from the main toolbar's "Rx Comp"; on Dispose closes the picker and
		// the comparisons, and gives back the previous comparisons, the ini file and the picker kept before.
		sealed class Picker : IDisposable
		{
			readonly frmRxSearchController old = ModDeclare.rxsc;
			readonly string[] prev = ModDeclare.asRxCompare.ToArray();
			readonly string ini = File.Exists(ModDeclare.sIniFile) ? File.ReadAllText(ModDeclare.sIniFile) : null;
			internal readonly FrmRxSearch f;

			internal Picker()
			{
				ModDeclare.rxsc = null;
				Gate.Main.tb.Subviews.OfType<NSButton>().First(b => b.Tag == 5).PerformClick(null);
				f = ModDeclare.rxsc.Window;
				StandIn.Shown.Clear();
			}

			internal NSOutlineView Tree(int tag) => f.ContentView.Subviews.OfType<NSScrollView>().Select(s => s.DocumentView).OfType<NSOutlineView>().First(v => v.Tag == tag);

			internal void Pick(int tag, params string[] names)
			{
				NSOutlineView ov = Tree(tag);
				for (int i = 0; i < ov.RowCount; i++)
					ov.ExpandItem(ov.ItemAtRow(i));
				foreach (string n in names)
					for (int i = 0; i < ov.RowCount; i++)
						if (((BookChap)ov.ItemAtRow(i)).Name == n)
							ov.SelectRow(i, false);
			}

			internal string Chosen => string.Join(",", f.dsRemSel.BookChaps.Select(b => b.Name));

			internal FrmRxComp Compare(bool bSort = false)
			{
				f.chkSort.IntValue = bSort ? 1 : 0;
				f.ContentView.Subviews.OfType<NSButton>().First(b => b.Title == "Compare").PerformClick(null);
				return NSApplication.SharedApplication.KeyWindow as FrmRxComp;
			}

			public void Dispose()
			{
				foreach (NSWindow w in NSApplication.SharedApplication.Windows.OfType<FrmRxComp>().ToArray())
					w.Close();
				f.Close();
				ModDeclare.rxsc = old;
				ModDeclare.asRxCompare.Clear();
				ModDeclare.asRxCompare.AddRange(prev);
				if (ini == null)
					File.Delete(ModDeclare.sIniFile);
				else
					File.WriteAllText(ModDeclare.sIniFile, ini);
			}
		}

		// Remedy columns in order, then each rubric with its grades ("-" where the remedy is absent).
		static string Table(FrmRxComp c) => string.Join(" ", c.vwRemedies.Subviews.Cast<RCXRemVertView>().Select(v => v.rRem.SRem)) + " | " +
			string.Join(" | ", c.l_aRSSymp.Select((r, j) => r.sRubric + ": " + string.Join(" ", Enumerable.Range(0, c.aRx.Count).Select(k => c.l_aRSRem[k, j] == null ? "-" : (c.l_aRSRem[k, j].ICodeRem / 10000).ToString()))));

		// The hit boxes of the rubrics the comparison's rubric list drew last.
		static System.Collections.Generic.List<RubricRect> Rects(FrmRxComp c) => (System.Collections.Generic.List<RubricRect>)typeof(RxCompRubricView).GetField("l", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(c.vwRubrics);

		[Fact]
		public void ComparesTwoRemediesOverAChapter()
		{
			using Picker p = new Picker();
			p.Pick(5, "Cerv", "Echo");
			// A click on empty space of the list deselects its row.
			p.Tree(5).DeselectAll(null);
			p.Pick(0, "Mind");
			p.Tree(0).DeselectAll(null);
			FrmRxComp c = p.Compare();
			Assert.NotNull(c);
			Assert.Equal("Cerv Echo | Anxiety: 1 2 | Restlessness: 3 2", Table(c));
		}

		// Command-click on a compared rubric, then Multimedia: the window shows the rubric's picture.
		[Fact]
		public void TheMultimediaOfAComparedRubricShowsItsPicture()
		{
			using Picker p = new Picker();
			p.Pick(5, "Fulg");
			p.Pick(0, "Sleep");
			FrmRxComp c = p.Compare();
			c.Display();
			RubricRect r = Rects(c).Single(x => c.l_aRSSymp[x.NRubric].sRubric == "Sleeplessness; after midnight");
			NSImage shown = null;
			StandIn.MenuAnswers.Enqueue("Multimedia");
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() => { FrmImage i = NSApplication.SharedApplication.Windows.OfType<FrmImage>().Last(w => w.IsVisible); shown = i.imgRemedy.Image; i.Close(); });
			c.vwRubrics.MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, new CoreGraphics.CGPoint(r.RLocation.X + r.RLocation.Width / 2, r.RLocation.Y + r.RLocation.Height / 2), NSEventModifierMask.CommandKeyMask, 0, 0, null, 0, 1, 1));
			Assert.NotNull(shown);
		}

		[Fact]
		public void ControlClickAddsAComparedRubricToTheHighlightedOnes()
		{
			using Picker p = new Picker();
			p.Pick(5, "Kapp", "Fulg", "Borf", "Alph");
			p.Pick(0, "Mind", "Head");
			FrmRxComp c = p.Compare();
			c.Display();
			var l = Rects(c);
			void Click(int n, NSEventModifierMask m)
			{
				CoreGraphics.CGRect r = l.First(x => x.NRubric == n).RLocation;
				c.vwRubrics.MouseUp(NSEvent.MouseEvent(NSEventType.LeftMouseUp, new CoreGraphics.CGPoint(r.X + r.Width / 2, r.Y + r.Height / 2), m, 0, 0, null, 0, 1, 1));
			}
			Click(0, 0);
			Click(2, NSEventModifierMask.ControlKeyMask);
			Assert.Equal(new[] { true, false, true }, c.l_aRSSymp.Select(r => r.bHighlight));
			Click(1, 0);
			Assert.Equal(new[] { false, true, false }, c.l_aRSSymp.Select(r => r.bHighlight));
		}

		[Fact]
		public void OrderMenuResortsTheRemedyColumns()
		{
			using Picker p = new Picker();
			p.Pick(5, "Kapp", "Fulg", "Borf", "Alph");
			p.Pick(0, "Mind", "Head");
			FrmRxComp c = p.Compare();
			Assert.Equal("Kapp Fulg Borf Alph | Anxiety: - - 2 3 | Anxiety; morning: - 1 3 - | Pain: 1 2 3 2", Table(c));
			StandIn.MenuAnswers.Enqueue("Alphabetical");
			c.vwSettings.mnu2.PerformClick(null);
			Assert.Equal("Alph Borf Fulg Kapp | Anxiety: 3 2 - - | Anxiety; morning: - 3 1 - | Pain: 2 3 2 1", Table(c));
			StandIn.MenuAnswers.Enqueue("Grades");
			c.vwSettings.mnu2.PerformClick(null);
			Assert.Equal("Grades", c.vwSettings.mnu2.Title);
			Assert.Equal("Borf Alph Fulg Kapp | Anxiety: 2 3 - - | Anxiety; morning: 3 - 1 - | Pain: 3 2 2 1", Table(c));
		}

		// "Sort results" puts the remedies in the first order of the Order menu: most rubrics first.
		[Fact]
		public void SortResultsPutsTheRemedyInMostRubricsFirst()
		{
			using Picker p = new Picker();
			p.Pick(5, "Kapp", "Fulg", "Borf", "Alph");
			p.Pick(0, "Mind", "Head");
			FrmRxComp c = p.Compare(true);
			Assert.Equal("Rubrics", c.vwSettings.mnu2.Title);
			Assert.Equal("Borf Alph Fulg Kapp", Table(c).Split(" | ")[0]);
		}

		[Fact]
		public void NoRemedyChosenComparesNothing()
		{
			using Picker p = new Picker();
			p.Pick(0, "Mind");
			p.Compare();
			Assert.Empty(NSApplication.SharedApplication.Windows.OfType<FrmRxComp>());
			Assert.Empty(StandIn.Shown);
		}

		// Closing the picker keeps the choice first among the previous comparisons; when the picker
		// comes up again, picking it there chooses its remedies again.
		[Fact]
		public void ClosingKeepsTheChoiceAmongPreviousComparisons()
		{
			using Picker p = new Picker();
			p.Pick(5, "Iota", "Gamm");
			p.f.Close();
			Assert.Equal("iota;gamm", ModDeclare.asRxCompare[0]);
			Gate.Main.tb.Subviews.OfType<NSButton>().First(b => b.Tag == 5).PerformClick(null);
			Assert.True(p.f.IsVisible);
			p.Tree(6).SelectRow(0, false);
			p.Tree(6).SelectRow(0, false);
			Assert.Equal("", p.Chosen);
			p.Pick(2, "iota;gamm");
			Assert.Equal("iota,gamm", p.Chosen);
		}

		// A category adds its remedies; choosing it among the chosen categories takes them out again.
		[Fact]
		public void CategoryAddsAndRemovesItsRemedies()
		{
			using Picker p = new Picker();
			p.Pick(3, "Plants");
			Assert.Equal("Alph,Delt,Gamm", p.Chosen);
			p.Pick(3, "Shore family");
			Assert.Equal("Alph,Delt,Gamm,Cerv,Echo,Heli,Iota", p.Chosen);
			p.Tree(4).SelectRow(0, false);
			Assert.Equal("Cerv,Echo,Heli,Iota", p.Chosen);
			Assert.Equal(1, p.Tree(4).RowCount);
		}
	}
}
