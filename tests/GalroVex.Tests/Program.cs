using System;
using AppKit;

namespace GalroVex.Tests
{
	// Entry point for the tests that must run the program in a process of its own, because the
	// program ends its process (closing the main window ends it with Environment.Exit).
	public static class Program
	{
		public static void Main(string[] args)
		{
			if (args.Length > 0 && (args[0] == "quit" || args[0] == "cmdq"))
			{
				MainWindow w = Gate.Main;
				Console.WriteLine("home: " + Gate.Home);
				w.SetFrame(new CoreGraphics.CGRect(40, 50, 1100, 720), true);
				if (args[0] == "quit")
					w.PerformClose(w);
				else
				{
					// Cmd+Q with a rubric taken to clipboard 1; No to the save prompt.
					w.lRubric[0].bHighlight = true;
					((NSButton)w.tb.Subviews[6]).PerformClick(null);
					StandIn.AlertAnswers.Enqueue(1001);
					Console.WriteLine("key: " + w.Menu.ItemAt(0).Submenu.ItemAt(0).KeyEquivalent);
					w.Menu.ItemAt(0).Submenu.PerformActionForItem(0);
				}
			}
			if (args.Length > 0 && args[0] == "login")
			{
				StartTests.SetPassword("open sesame");
				StartTests.Restart(l => { Console.WriteLine("login window"); l.bCancel.PerformClick(null); });
				Console.WriteLine("main window");
			}
		}
	}
}
