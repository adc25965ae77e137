using System;

namespace GalroVex.Tests
{
	// Entry point for the tests that must run the program in a process of its own, because the
	// program ends its process (closing the main window ends it with Environment.Exit).
	public static class Program
	{
		public static void Main(string[] args)
		{
			if (args.Length > 0 && args[0] == "quit")
			{
				MainWindow w = Gate.Main;
				Console.WriteLine("home: " + Gate.Home);
				w.SetFrame(new CoreGraphics.CGRect(40, 50, 1100, 720), true);
				w.PerformClose(w);
			}
		}
	}
}
