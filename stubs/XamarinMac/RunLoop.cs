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
		public static void Run(Func<bool> done, Func<string> waitingIn)
		{
			while (!done())
			{
				Action a = Next();
				if (a != null) { a(); continue; }
				AppKit.StandIn.WaitingForInput(waitingIn());
				lock (queue) if (queue.Count == 0 && !done()) return;
			}
		}
	}
}
