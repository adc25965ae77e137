using System.IO;
using System.Linq;
using GalroVex;
using Xunit;

namespace GalroVex.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void IniValueSavedUnderOneCaseIsReadBackAfterReopening()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
			var ini = new IniFileReader(path);
			ini.SetIniValue("Settings", "Main Window", "10,20,800,600");
			ini.SetIniValue("settings", "MAIN WINDOW", "0,0,1000,700");
			ini.XmlDoc.Save(path);

			var again = new IniFileReader(path);
			Assert.Equal("0,0,1000,700", again.GetIniValue("SETTINGS", "main window"));
			Assert.Equal(new[] { "main window=0,0,1000,700" }, again.AllItemsInSection("Settings").ToArray());
			Assert.Null(again.GetIniValue("Settings", "Language"));
			File.Delete(path);
		}
	}
}
