/*
 * Checks start-up, the activation window, the main window's content and menu wiring, and shutdown.
 * The first test and OwnProcess start a separate dotnet process and judge it only by its printed
 * output, exit code and the files it leaves, because those runs end their process. The other tests
 * work in-process on the window that Gate.Main yields. SetPassword and Restart queue an action on
 * the main thread before the call that opens a waiting window, so that the action runs while the
 * call waits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using AppKit;
using Xunit;

namespace GalroVex.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheStartOnAFreshHomeStopsAtTheActivationWindow()
		{
			// A new folder named from a GUID means nothing an earlier run wrote can be found
			// there.
			string home = Path.Combine(Path.GetTempPath(), "galrovex-start-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GalroVex.dll")) { RedirectStandardOutput = true, UseShellExecute = false };
			// HOME and TMPDIR both point into the fresh folder, so the per-user files checked
			// below under Library and Documents are created there and not in the real home.
			psi.Environment["HOME"] = home;
			psi.Environment["TMPDIR"] = home;
			psi.Environment["GALROVEX_BUNDLE"] = Path.Combine(home, "GalroVex.app");
			// The bundle is copied into the fresh home, and GALROVEX_BUNDLE names that copy rather
			// than the one beside the test binaries.
			Gate.Copy(Path.Combine(AppContext.BaseDirectory, "GalroVex.app"), Path.Combine(home, "GalroVex.app"));
			using Process p = Process.Start(psi);
			// ReadToEnd returns only once the child closes its output, so the whole log is in hand
			// before the exit is checked; the 60-second wait then fails the test if the child
			// hangs.
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(60000));
			Assert.Contains("window: Activation", output);
			Assert.Contains("Vision is not yet activated on this computer", output);
			Assert.Contains("waiting for input in window 'Activation'", output);
			Assert.True(File.Exists(home + "/Library/Application Support/Vision/dravirio.db"));
			// After the first start, either the ini file or at least its Documents folder must
			// exist.
			Assert.True(File.Exists(home + "/Documents/Vision/Vision.ini") || Directory.Exists(home + "/Documents/Vision"));
		}

		[Fact]
		public void TheActivationWindowRefusesAKeyAndKeepsContinueOff()
		{
			// The value is discarded, so the main window is read here only for the work that
			// reading it does before the trial window is built.
			_ = Gate.Main;
			var trial = new TestTrialController();
			TestTrial w = trial.Window;
			// Buttons are keyed by their titles; ToDictionary throws if two buttons share a title.
			var buttons = w.ContentView.Subviews.OfType<NSButton>().ToDictionary(b => b.Title);
			Assert.False(buttons["Continue"].Enabled);
			// The key goes into the first editable text field; Activate must answer it with the
			// valid-key alert and leave Continue disabled.
			w.ContentView.Subviews.OfType<NSTextField>().First(t => t.Editable).StringValue = "AAAA-BBBB-CCCC";
			StandIn.Shown.Clear();
			buttons["Activate"].PerformClick(null);
			Assert.Contains(StandIn.Shown, l => l.StartsWith("alert: Please enter a valid Product Key below"));
			Assert.False(buttons["Continue"].Enabled);
			StandIn.Shown.Clear();
			buttons["Buy"].PerformClick(null);
			// The link buttons sit one level below the content view's subviews, which is why
			// SelectMany is needed.
			foreach (URLButton link in w.ContentView.Subviews.SelectMany(v => v.Subviews).OfType<URLButton>())
				link.PerformClick(null);
			// Each click records an open url line in click order: the buy link read from the
			// Settings section of VisionWeb.ini, then the mail link, then the web link.
			Assert.Equal(new[] { "open url: " + ModMain.GetStringValue("Settings", "Buylink", "", ModDeclare.sResPath + "VisionWeb.ini"), "open url: mailto:support@draleza.example", "open url: http://www.draleza.example" }, StandIn.Shown);
			w.Close();
		}

		[Fact]
		public void BehindTheGateTheMainWindowHasItsBooksToolbarAndClipboardBar()
		{
			MainWindow w = Gate.Main;
			Assert.True(w.IsVisible);
			Assert.Contains("Combined", ModDeclare.dsRep.BookChaps.Select(b => b.Name));
			Assert.True(w.vwBookView.RowCount > 0);
			Assert.NotEmpty(w.tb.Subviews.OfType<NSButton>());
			Assert.NotNull(w.cv.Superview);
		}

		[Fact]
		public void EveryMenuItemTheAppDelegateWiresHasItsHandler()
		{
			NSMenu menu = Gate.Main.Menu;
			// Activated is a private instance field of NSMenuItem, read by reflection; a non-null
			// value means a handler is attached to the item.
			FieldInfo activated = typeof(NSMenuItem).GetField("Activated", BindingFlags.Instance | BindingFlags.NonPublic);
			// Each pair is a top-level menu index and an item index within its submenu. The
			// indices count separators and hidden items, so a pair that lands on a separator fails
			// the first check.
			int[][] wired = {
				new[] { 1, 0 }, new[] { 1, 1 }, new[] { 1, 2 }, new[] { 1, 3 }, new[] { 1, 9 }, new[] { 1, 11 }, new[] { 1, 12 },
				new[] { 2, 0 }, new[] { 2, 1 }, new[] { 2, 5 }, new[] { 2, 8 }, new[] { 2, 12 }, new[] { 2, 13 }, new[] { 2, 14 }, new[] { 2, 17 }, new[] { 2, 18 }, new[] { 2, 21 }, new[] { 2, 23 },
				new[] { 3, 0 }, new[] { 3, 1 }, new[] { 3, 2 }, new[] { 3, 3 },
				new[] { 4, 4 }, new[] { 4, 8 }, new[] { 4, 9 }, new[] { 4, 11 }, new[] { 4, 12 }, new[] { 4, 13 }, new[] { 4, 14 }, new[] { 4, 16 },
				new[] { 5, 0 }, new[] { 5, 1 }, new[] { 5, 2 }, new[] { 5, 3 }, new[] { 5, 5 }, new[] { 5, 6 },
				new[] { 6, 0 }, new[] { 6, 1 }, new[] { 6, 2 }, new[] { 6, 3 },
				new[] { 8, 1 }, new[] { 8, 2 }, new[] { 8, 3 }, new[] { 8, 4 }, new[] { 8, 5 }, new[] { 8, 8 }, new[] { 8, 9 }, new[] { 8, 10 }, new[] { 8, 12 } };
			foreach (int[] at in wired)
			{
				NSMenuItem item = menu.ItemAt(at[0]).Submenu.ItemAt(at[1]);
				Assert.False(item.IsSeparatorItem, $"menu {at[0]} item {at[1]} is a separator");
				Assert.True(activated.GetValue(item) != null, $"menu {at[0]} item {at[1]} ({item.Title}) has no handler");
			}
			Assert.True(menu.ItemAt(2).Submenu.ItemAt(2).Hidden);
			Assert.True(menu.ItemAt(8).Submenu.ItemAt(7).Hidden);
		}

		// Help > Password stores the start-up password (an empty one takes it away).
		internal static void SetPassword(string password)
		{
			// The password is written into both label1 and label3 of the last visible frmPassword,
			// and then OK is pressed. This is queued first because the menu action below opens
			// that window and waits on it.
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
			{
				frmPassword p = NSApplication.SharedApplication.Windows.OfType<frmPassword>().Last(w => w.IsVisible);
				p.label1.StringValue = p.label3.StringValue = password;
				p.bOK.PerformClick(null);
			});
			Gate.Main.Menu.ItemAt(8).Submenu.PerformActionForItem(10);
		}

		// The program ends without a save and starts again; atLogin acts in the login window. An
		// autosaved case that other tests left is not offered.
		internal static void Restart(Action<frmLogin> atLogin)
		{
			if (File.Exists(ModDeclare.TempSaveDir + ModDeclare.sTempFile))
				File.Delete(ModDeclare.TempSaveDir + ModDeclare.sTempFile);
			// atLogin is queued before Gate.Restart so that it runs on the login window the
			// restart shows, picked as the last visible frmLogin.
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() => atLogin(NSApplication.SharedApplication.Windows.OfType<frmLogin>().Last(l => l.IsVisible)));
			Gate.Restart();
		}

		// Runs the test program in a process of its own (Program.cs), as the program ends its process.
		static (string output, int code) OwnProcess(string mode)
		{
			// The test assembly itself is started with the mode as its only argument, and both
			// output streams are captured.
			var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GalroVex.Tests.dll") + " " + mode) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			using Process p = Process.Start(psi);
			// Standard output is read to its end before standard error, and the two are joined
			// into one string for the asserts.
			string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
			Assert.True(p.WaitForExit(60000));
			return (output, p.ExitCode);
		}

		[Fact]
		public void CancellingTheStartUpPasswordEndsTheProgram()
		{
			(string output, int code) = OwnProcess("login");
			// Exit code 1, together with the login line and no main window line, shows the
			// cancelled password ended the run before the main window opened.
			Assert.Equal(1, code);
			Assert.Contains("login window", output);
			Assert.DoesNotContain("main window", output);
		}

		[Fact]
		public void CommandQAsksToSaveTheChangedCaseThenClosesTheMainWindowAndEnds()
		{
			(string output, _) = OwnProcess("cmdq");
			Assert.Contains("key: q", output);
			Assert.Contains("| Save Current Case", output);
			// The child prints a line starting with "home: "; Substring(6) drops that
			// six-character prefix, and Trim removes any trailing carriage return or spaces.
			string home = output.Split('\n').First(l => l.StartsWith("home: ")).Substring(6).Trim();
			Assert.Equal("{X=40,Y=50,Width=1100,Height=720}", new IniFileReader(home + "/Documents/Vision/Vision.ini").GetIniValue("Settings", "Main Window"));
		}

		[Fact]
		public void ClosingTheMainWindowWritesItsLayoutToTheIniAndEnds()
		{
			(string output, _) = OwnProcess("quit");
			string home = output.Split('\n').First(l => l.StartsWith("home: ")).Substring(6).Trim();
			var ini = new IniFileReader(home + "/Documents/Vision/Vision.ini");
			Assert.Equal("{X=40,Y=50,Width=1100,Height=720}", ini.GetIniValue("Settings", "Main Window"));
		}
	}
}
