using System.Linq;
using AppKit;
using Xunit;
using Xunit.Abstractions;
namespace GalroVex.Tests
{
	public class ZzT6Scratch
	{
		readonly ITestOutputHelper o;
		public ZzT6Scratch(ITestOutputHelper o) { this.o = o; }
		[Fact]
		public void Probe()
		{
			var w = Gate.Main;
			w.lRubric[0].bHighlight = true;
			((NSButton)w.tb.Subviews[6]).PerformClick(null);
			var c = ModDeclare.cClipform[0];
			c.ShowWindow(w);
			o.WriteLine("noRem " + c.Window.bShowClipNoRem + " set " + ModDeclare.gaCBSet[0].bShowClipNoRem + " sym " + (ModDeclare.aSymptom == null));
			c.Window.cbdv.Display();
			o.WriteLine("lc " + c.Window.cbdv.lc.Count + " rhs " + c.Window.cbdv.rhs.Count + " frame " + c.Window.cbdv.Frame + " sl " + c.Window.sl1.IntValue);
			foreach (var r in c.Window.cbdv.lc) o.WriteLine(r.NRubric + " " + r.OnRubric + " " + r.RLocation);
		}
	}
}
