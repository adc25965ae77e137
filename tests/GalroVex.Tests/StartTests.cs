using System.Linq;
using AppKit;
using Xunit;

namespace GalroVex.Tests
{
	public class StartTests
	{
		[Fact]
		public void BehindTheGateTheMainWindowListsTheSampleBooks()
		{
			MainWindow w = Gate.Main;
			Assert.True(w.IsVisible);
			Assert.NotNull(w.vwBookView);
			var books = ModDeclare.dsRep.BookChaps.Select(b => b.Name).ToList();
			Assert.Contains("Combined", books);
		}
	}
}
