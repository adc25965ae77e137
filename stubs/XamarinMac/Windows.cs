// Stand-in for Xamarin.Mac (AppKit): windows, panels, window controllers and window delegates, written from what GalroVex calls; it keeps state and draws nothing.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSWindow : NSResponder
	{
		public NSWindow SheetParent { get; internal set; }
		internal static readonly List<NSWindow> all = new List<NSWindow>();
		internal static NSWindow key, main;
		static nint lastNumber;
		NSView contentView;
		NSMenu menu;
		bool closing, visible;
		CGRect frame = new CGRect(0, 0, 480, 360);

		public NSWindow() { all.Add(this); WindowNumber = ++lastNumber; ContentView = new NSView(); }
		public NSWindow(IntPtr handle) : this() { }
		public NSWindow(NSCoder coder) : this() { }

		public string Title { get; set; } = "";
		public NSWindowDelegate Delegate { get; set; }
		public NSWindowController WindowController { get; set; }
		public nint WindowNumber { get; }
		public bool IsVisible { get => visible; set { if (value) OrderFront(this); else OrderOut(this); } }
		public bool IsMiniaturized { get; private set; }
		public bool IsKeyWindow => key == this;
		public bool ViewsNeedDisplay { get; set; }
		public NSColor BackgroundColor { get; set; }
		public CGSize MinSize { get; set; }
		/// <summary>
		/// Always the main screen here; AppKit gives the screen the window is on.
		/// </summary>
		public NSScreen Screen => NSScreen.MainScreen;
		public virtual bool InLiveResize => false;
		public override NSMenu Menu { get => menu ?? NSApplication.SharedApplication?.MainMenu; set => menu = value; }

		public NSView ContentView
		{
			get => contentView;
			set
			{
				contentView = value;
				if (value == null) return;
				// The content view is given the whole frame size; in AppKit it gets the content
				// rectangle, which leaves out the title bar.
				value.Frame = new CGRect(0, 0, frame.Width, frame.Height);
				value.window = this;
			}
		}

		public CGRect Frame => frame;

		public void SetFrame(CGRect frameRect, bool display)
		{
			bool resized = frameRect.Size != frame.Size;
			frame = frameRect;
			if (!resized) return;
			contentView?.SetFrameSize(frameRect.Size);
			Delegate?.DidResize(NSNotification.FromName("NSWindowDidResizeNotification", this));
		}

		public void SetFrame(CGRect frameRect, bool display, bool animate) => SetFrame(frameRect, display);

		public void MakeKeyAndOrderFront(NSObject sender)
		{
			OrderFront(sender);
			key = this;
			if (main != this && !(this is NSPanel))
			{
				main = this;
				BecomeMainWindow();
			}
		}

		public void OrderFront(NSObject sender)
		{
			IsMiniaturized = false;
			all.Remove(this);
			all.Add(this);
			if (!visible) StandIn.Show("window: " + Title);
			visible = true;
		}

		public void OrderOut(NSObject sender)
		{
			visible = false;
			LoseKey();
		}

		void LoseKey()
		{
			if (main == this) main = null;
			if (key != this) return;
			key = all.FindLast(w => w.IsVisible && w != this);
			if (main == null && !(key is NSPanel)) main = key;
		}

		public virtual void BecomeMainWindow() { }

		public virtual void PerformClose(NSObject sender)
		{
			if (Delegate == null || Delegate.WindowShouldClose(this)) Close();
		}

		public virtual void Close()
		{
			if (closing || !all.Contains(this)) return;
			closing = true;
			bool wasVisible = visible;
			Delegate?.WillClose(NSNotification.FromName("NSWindowWillCloseNotification", this));
			OrderOut(this);
			all.Remove(this);
			closing = false;
			NSApplication app = NSApplication.SharedApplication;
			if (wasVisible && app?.Delegate != null && app.Running && !all.Exists(w => w.IsVisible) && app.Delegate.ApplicationShouldTerminateAfterLastWindowClosed(app)) app.Terminate(this);
		}

		public void Miniaturize(NSObject sender) { IsMiniaturized = true; LoseKey(); }

		/// <summary>
		/// Only BecomeFirstResponder on the new responder is called; AppKit first asks the current
		/// first responder to resign and records the new one, and a null responder makes the window
		/// itself first responder.
		/// </summary>
		public bool MakeFirstResponder(NSResponder responder) => responder?.BecomeFirstResponder() ?? true;

		public void Display()
		{
			ViewsNeedDisplay = false;
			contentView?.Display();
		}
	}

	public class NSPanel : NSWindow
	{
		public NSPanel() { }
		public NSPanel(IntPtr handle) { }
		public NSPanel(NSCoder coder) { }
		public bool FloatingPanel { get; set; }
	}

	public class NSWindowController : NSResponder
	{
		NSWindow window;
		bool loading;

		public NSWindowController(IntPtr handle) { }
		public NSWindowController(NSCoder coder) { }
		public NSWindowController(string windowNibName) { WindowNibName = windowNibName; }

		public string WindowNibName { get; }

		[Export("window")]
		public NSWindow Window
		{
			get
			{
				if (window == null && WindowNibName != null && !loading)
				{
					loading = true;
					try { NibLoader.Load(WindowNibName, this); }
					finally { loading = false; }
				}
				return window;
			}
			set
			{
				window = value;
				if (value != null) value.WindowController = this;
			}
		}

		public virtual void ShowWindow(NSObject sender) => Window?.MakeKeyAndOrderFront(sender);
		public virtual void Close() => window?.Close();
	}

	public class NSWindowDelegate : NSObject
	{
		public virtual bool WindowShouldClose(NSObject sender) => true;
		public virtual void WillClose(NSNotification notification) { }
		public virtual void DidResize(NSNotification notification) { }
		public virtual void DidEndLiveResize(NSNotification notification) { }
		public virtual CGSize WillResize(NSWindow sender, CGSize toFrameSize) => toFrameSize;
		public virtual void WillBeginSheet(NSNotification notification) { }
	}
}
