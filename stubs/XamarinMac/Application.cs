// Stand-in for Xamarin.Mac (AppKit): written from what GalroVex calls; it keeps state and draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSApplication : NSResponder
	{
		class ModalSession { public nint? Code; }
		readonly Stack<ModalSession> modals = new Stack<ModalSession>();
		bool inMain, launching, terminated;

		// The last window closing ends the program only once it has finished launching and no modal session is open.
		internal bool Running => !launching && modals.Count == 0;

		public static NSApplication SharedApplication { get; } = new NSApplication();
		public static void Init() { }
		NSApplication() { }

		public NSApplicationDelegate Delegate { get; set; }
		public NSMenu MainMenu { get; set; }
		public NSWindow KeyWindow => NSWindow.key;
		public NSWindow MainWindow => NSWindow.main;
		public NSWindow[] Windows => NSWindow.all.ToArray();

		public static void Main(string[] args)
		{
			NSApplication app = SharedApplication;
			app.terminated = false;
			List<NSObject> top = NibLoader.Load("MainMenu", app);
			app.Delegate ??= top.OfType<NSApplicationDelegate>().FirstOrDefault();
			app.MainMenu ??= top.OfType<NSMenu>().FirstOrDefault();
			app.inMain = true;
			try
			{
				app.launching = true;
				try { app.Delegate?.DidFinishLaunching(NSNotification.FromName("NSApplicationDidFinishLaunchingNotification", app)); }
				finally { app.launching = false; }
				RunLoop.Run(() => app.terminated, () => app.KeyWindow ?? app.MainWindow);
			}
			finally { app.inMain = false; }
		}

		[Export("terminate:")]
		public void Terminate(NSObject sender)
		{
			if (Delegate != null && Delegate.ApplicationShouldTerminate(this) == NSApplicationTerminateReply.Cancel) return;
			terminated = true;
		}

		public nint RunModalForWindow(NSWindow window)
		{
			var s = new ModalSession();
			modals.Push(s);
			try
			{
				window.MakeKeyAndOrderFront(this);
				RunLoop.Run(() => s.Code != null || inMain && terminated, () => window);
			}
			finally { modals.Pop(); }
			return s.Code ?? (nint)(long)NSModalResponse.Abort;
		}

		public void StopModalWithCode(nint code) { if (modals.Count > 0) modals.Peek().Code ??= code; }
		public void StopModal() => StopModalWithCode((nint)(long)NSModalResponse.Stop);

		public void BeginSheet(NSWindow sheet, NSWindow docWindow) { sheet.SheetParent = docWindow; sheet.MakeKeyAndOrderFront(this); }
		public void EndSheet(NSWindow sheet) => sheet.SheetParent = null;
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching(NSNotification notification) { }
		public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) => NSApplicationTerminateReply.Now;
		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => false;
	}

	public enum NSApplicationTerminateReply : ulong { Cancel = 0, Now = 1 }

	public class NSScreen : NSObject
	{
		public static NSScreen MainScreen { get; } = new NSScreen();
		public static NSScreen[] Screens => new[] { MainScreen };
		/// <summary>
		/// Always 1440 by 900 at the origin, and Screens holds only this one screen, while AppKit
		/// reports the real displays.
		/// </summary>
		public CGRect Frame => new CGRect(0, 0, 1440, 900);
	}

	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();
		/// <summary>
		/// Only records the URL and reports success; AppKit asks the system to open it.
		/// </summary>
		public bool OpenUrl(NSUrl url)
		{
			StandIn.Show("open url: " + url);
			return true;
		}
	}

	public class NSPasteboard : NSObject
	{
		public const string NSTiffType = "NeXT TIFF v4.0 pasteboard type";
		public static NSPasteboard GeneralPasteboard { get; } = new NSPasteboard();
		readonly List<NSObject> items = new List<NSObject>();
		/// <summary>
		/// Returns 0 every time, where AppKit returns the pasteboard's change count.
		/// </summary>
		public nint ClearContents() { items.Clear(); return 0; }
		public bool WriteObjects(NSObject[] objects) { items.AddRange(objects); return true; }
		/// <summary>
		/// The type argument is ignored: the first string written since the last clear is returned,
		/// or null if there is none.
		/// </summary>
		public string GetStringForType(string dataType) => items.OfType<NSString>().Select(s => (string)s).FirstOrDefault();
	}

	public class NSAlert : NSObject
	{
		int buttons;
		public string MessageText { get; set; } = "";
		public string InformativeText { get; set; } = "";
		public NSButton AddButton(string title)
		{
			return new NSButton { Title = title, Tag = 1000 + buttons++ };
		}
		/// <summary>
		/// No alert is shown: the answer is the next queued value, else 1000, the code of the first
		/// button; the button from AddButton is not kept.
		/// </summary>
		public nint RunModal()
		{
			StandIn.Show("alert: " + MessageText + " | " + InformativeText);
			return StandIn.AlertAnswers.Count > 0 ? StandIn.AlertAnswers.Dequeue() : 1000;
		}
	}

	public enum NSAlertButtonReturn : long { First = 1000, Second = 1001, Third = 1002 }
	public enum NSModalResponse : long { Cancel = 0, OK = 1, Stop = -1000, Abort = -1001 }

	public class NSSavePanel : NSPanel
	{
		public NSSavePanel() { }
		public NSUrl DirectoryUrl { get; set; }
		public string Directory { get => DirectoryUrl?.Path; set => DirectoryUrl = new NSUrl(value, true); }
		public string NameFieldStringValue { get; set; } = "";
		public string[] AllowedFileTypes { get; set; }
		public NSUrl Url { get; private set; }
		public string Filename => Url?.Path ?? "";

		public nint RunModal()
		{
			string answer = StandIn.PanelAnswers.Count > 0 ? StandIn.PanelAnswers.Dequeue() : null;
			StandIn.Show((this is NSOpenPanel ? "open panel: " : "save panel: ") + Title + " -> " + (answer ?? "Cancel"));
			if (string.IsNullOrEmpty(answer)) return (nint)(long)NSModalResponse.Cancel;
			Url = NSUrl.FromFilename(answer);
			bool folder = this is NSOpenPanel o && o.CanChooseDirectories && !o.CanChooseFiles;
			DirectoryUrl = NSUrl.FromFilename(folder ? answer : Path.GetDirectoryName(answer));
			if (!folder) NameFieldStringValue = Path.GetFileName(answer);
			return (nint)(long)NSModalResponse.OK;
		}

		public void BeginSheet(NSWindow window, Action<nint> onComplete)
		{
			nint result = RunModal();
			RunLoop.Post(() => onComplete(result));
		}
	}

	public class NSOpenPanel : NSSavePanel
	{
		public bool CanChooseFiles { get; set; } = true;
		public bool CanChooseDirectories { get; set; }
		public bool AllowsMultipleSelection { get; set; }
		public NSUrl[] Urls => Url == null ? new NSUrl[0] : new[] { Url };
	}

	public class NSPrintInfo : NSObject
	{
		public NSPrintingOrientation Orientation { get; set; }
		public CGSize PaperSize { get; set; } = new CGSize(612, 792);
		public nfloat LeftMargin { get; set; } = 72;
		public nfloat RightMargin { get; set; } = 72;
		public nfloat TopMargin { get; set; } = 90;
		public nfloat BottomMargin { get; set; } = 90;
	}

	public class NSPrintOperation : NSObject
	{
		NSView view;
		public static NSPrintOperation CurrentOperation { get; private set; }
		public NSPrintInfo PrintInfo { get; set; } = new NSPrintInfo();
		public static NSPrintOperation FromView(NSView view) => new NSPrintOperation { view = view };

		public bool RunOperation()
		{
			StandIn.Show("print: " + view.GetType().Name);
			NSPrintOperation outer = CurrentOperation;
			CurrentOperation = this;
			try
			{
				var range = new NSRange(1, 0);
				if (view.KnowsPageRange(ref range))
					for (nint p = range.Location; p < range.Location + range.Length; p++) view.DrawRect(view.RectForPage(p));
				else view.DrawRect(view.Bounds);
			}
			finally { CurrentOperation = outer; }
			return true;
		}
	}

	public class NSPrinter : NSObject
	{
		/// <summary>
		/// A fixed single name, not the installed printers that AppKit lists.
		/// </summary>
		public static string[] PrinterNames => new[] { "Stand-in Printer" };
	}

	public class NSPageLayout : NSObject
	{
		public nint RunModalWithPrintInfo(NSPrintInfo printInfo)
		{
			StandIn.Show("page layout");
			return 1;
		}
	}

	public enum NSPrintingOrientation : ulong { Portrait = 0, Landscape = 1 }
}
