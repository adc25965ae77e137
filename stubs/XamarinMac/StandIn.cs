// Stand-in for Xamarin.Mac: what only tests use (answers for modal alerts and panels, what was shown, the wait for input).
using System;
using System.Collections.Generic;

namespace AppKit
{
	public static class StandIn
	{
		public static readonly Queue<nint> AlertAnswers = new Queue<nint>();
		public static readonly Queue<string> PanelAnswers = new Queue<string>();
		// Item chosen in the next popped-up menu, by title; " > " leads into a submenu ("Multimedia > Show").
		public static readonly Queue<string> MenuAnswers = new Queue<string>();
		public static readonly List<string> Shown = new List<string>();
		public static Action<string> WaitingForInput = title =>
		{
			Show("waiting for input in window '" + title + "'");
			Environment.Exit(0);
		};

		internal static void Show(string line)
		{
			lock (Shown) Shown.Add(line);
			Console.WriteLine(line);
		}
	}
}
