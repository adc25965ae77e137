using System;
using System.IO;
using System.Linq;
using AppKit;
using Xunit;
using Xunit.Abstractions;

namespace GalroVex.Tests
{
	public class MateriaMedicaNotesTests
	{
		readonly ITestOutputHelper o;
		public MateriaMedicaNotesTests(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Explore()
		{
			MainWindow w = Gate.Main;
			w.TabView1.SelectAt(1);
			o.WriteLine("tab " + ModDeclare.nTabCtlIndex + " rows " + w.vwBookView.RowCount);
			for (int r = 0; r < w.vwBookView.RowCount; r++)
			{
				var bc = (BookChap)w.vwBookView.ItemAtRow(r);
				o.WriteLine(r + " " + bc.Name + " " + bc.ChapCode + " " + bc.SParent + " " + (bc.MD == null ? "" : bc.MD.SBook));
			}
			var book = ModDeclare.dsMM.BookChaps.First(b => b.Name == "Sample Materia Medica");
			w.vwBookView.ExpandItem(book);
			w.vwBookView.SelectRow(w.vwBookView.RowForItem(book.Chapters[1]), false);
			o.WriteLine("mmdv2: " + string.Join("|", w.mmdv2.Content.Sections[0].Blocks.Select(b => ((Nevron.Nov.Text.NParagraph)b).Text)));
			o.WriteLine(File.ReadAllText(ModDeclare.sDocPath + "/DebugOutput.txt"));
			o.WriteLine(ModDeclare.sLastMM + " " + w.BVTitle.StringValue);
			foreach (var s in StandIn.Shown) o.WriteLine(s);
		}
	}
}
