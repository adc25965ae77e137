// Stand-in for the Cocoa run loop: a queue of work run by NSApplication.Main and RunModalForWindow.
using System;
using System.Collections.Generic;

namespace Foundation
{
	internal static class RunLoop
	{
		static readonly Queue<Action> queue = new Queue<Action>();

		public static void Post(Action action) { lock (queue) queue.Enqueue(action); }

		static Action Next() { lock (queue) return queue.Count > 0 ? queue.Dequeue() : null; }

		// Runs queued work until done() holds. With nothing queued it reports the wait for input,
		// and stops when that report came back with nothing to do.
		public static void Run(Func<bool> done, Func<AppKit.NSWindow> waitingIn)
		{
			while (!done())
			{
				Action a = Next();
				if (a != null) { a(); continue; }
				AppKit.NSWindow w = waitingIn();
				if (w?.ContentView != null) ShowTexts(w.ContentView);
				AppKit.StandIn.WaitingForInput(w?.Title);
				lock (queue) if (queue.Count == 0 && !done()) return;
			}
		}

		// What the waiting window shows: the text of its visible labels.
		static void ShowTexts(AppKit.NSView v)
		{
			if (v.Hidden) return;
			if (v is AppKit.NSTextField t && !t.Editable && !string.IsNullOrEmpty(t.StringValue)) AppKit.StandIn.Show("text: " + t.StringValue);
			foreach (AppKit.NSView s in v.Subviews) ShowTexts(s);
		}
	}
}
