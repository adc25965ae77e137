/*
 * Checks localised strings for language numbers 1 and 2, the round trip of values written to an
 * ini file and read back, and the empty result of loading an unreadable ini together with an
 * unreadable default. It also checks writing to the program's log. Each test that changes the
 * language or loads another ini puts the original back afterwards.
 */
using System.Globalization;
using System.IO;
using Xunit;

namespace GalroVex.Tests
{
	public class LocalisationSettingsTests
	{
		[Fact]
		public void PhrasesAndMessageIdsComeBackInTheCurrentLanguage()
		{
			_ = Gate.Main;
			int lang = ModDeclare.nLangNum;
			try
			{
				// Language 1 gives the English text and language 2 the German text, for both a
				// string id and a phrase.
				ModDeclare.nLangNum = 1;
				Assert.Equal("Sizes", ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode35_str));
				Assert.Equal("Repertories", ModLocal.GetLocalString("Repertories"));
				ModDeclare.nLangNum = 2;
				Assert.Equal("Größen", ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode35_str));
				Assert.Equal("Repertorien", ModLocal.GetLocalString("Repertories"));
				Assert.Equal("Abbrechen", ModLocal.GetLocalString("Cancel"));
				// An unknown phrase comes back unchanged. A second argument names the language to
				// translate into, so Repertorien with 1 gives Repertories.
				Assert.Equal("No such phrase here", ModLocal.GetLocalString("No such phrase here"));
				Assert.Equal("Repertories", ModLocal.GetLocalString("Repertorien", 1));
			}
			finally
			{
				ModDeclare.nLangNum = lang;
			}
		}

		[Fact]
		public void SettingsWrittenToTheIniAreReadBackAfterLoadingIt()
		{
			_ = Gate.Main;
			string ini = Path.Combine(Gate.Home, "settings-test.ini");
			ModMain.SetStringValue("Settings", "Current Case", "/tmp/case one.cdt", ini);
			ModMain.SetIntValue("Settings", "Language", 2, ini);
			ModMain.SetStringValue("Settings", "MM Font Size", "1.5", ini);
			// With the loaded settings cleared, the default 0 comes back before any file is
			// loaded.
			ModDeclare.tIniData.Clear();
			Assert.Equal(0, ModMain.GetIntValue("Language", 0));

			ModMain.LoadIniFile(ini);
			// Keys match whatever their case: Current case finds Current Case, and language finds
			// Language.
			Assert.Equal("/tmp/case one.cdt", ModMain.GetStringValue("Current case"));
			Assert.Equal(2, ModMain.GetIntValue("language", 0));
			Assert.Equal("none", ModMain.GetStringValue("Missing key", "none"));
			// A "." decimal is read as one under a "," culture too.
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				Assert.Equal(1.5f, ModMain.GetFloatValue("MM Font Size", 14));
			}
			finally { CultureInfo.CurrentCulture = culture; }
			// Reloads the program's own ini so that later tests see its settings.
			ModMain.LoadIniFile(ModDeclare.sIniFile);
		}

		[Fact]
		public void AnUnreadableIniWithAnUnreadableDefaultLeavesTheSettingsEmpty()
		{
			_ = Gate.Main;
			string ini = Path.Combine(Gate.Home, "broken.ini"), def = ModDeclare.sDocPath + "VisionDefault.ini";
			try
			{
				File.WriteAllText(ini, "not an ini");
				File.WriteAllText(def, "not an ini either");
				ModMain.LoadIniFile(ini);
				// When both the ini and VisionDefault.ini fail to parse, no settings are loaded at
				// all.
				Assert.Empty(ModDeclare.tIniData);
			}
			finally
			{
				File.Delete(ini);
				File.Delete(def);
				ModMain.LoadIniFile(ModDeclare.sIniFile);
			}
		}

		[Fact]
		public void WriteLogWritesToTheProgramsLog()
		{
			_ = Gate.Main;
			ModMain2.WriteLog("a line for the log", "LocalisationSettingsTests");
			// Opened with FileShare.ReadWrite so that the read is not refused while the log is
			// still open for writing elsewhere.
			using var f = new FileStream(ModDeclare.sDocPath + "Isislog.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			string log = new StreamReader(f).ReadToEnd();
			Assert.Contains("a line for the log", log);
			Assert.Contains("LocalisationSettingsTests", log);
		}
	}
}
