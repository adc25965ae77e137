// Stand-in for Xamarin.Mac (AppKit): responder, view and container views, written from what GalroVex calls; it keeps state and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSResponder : NSObject
	{
		public NSResponder() { }
		public NSResponder(IntPtr handle) : base(handle) { }
		public NSResponder(NSCoder coder) : base(coder) { }
		public virtual NSResponder NextResponder { get; set; }
		public virtual NSMenu Menu { get; set; }
		public virtual bool AcceptsFirstResponder() => false;
		public virtual bool BecomeFirstResponder() => true;
		public virtual bool ResignFirstResponder() => true;
		public virtual void KeyDown(NSEvent theEvent) => NextResponder?.KeyDown(theEvent);
		public virtual void KeyUp(NSEvent theEvent) => NextResponder?.KeyUp(theEvent);
		public virtual void MouseDown(NSEvent theEvent) => NextResponder?.MouseDown(theEvent);
		public virtual void MouseUp(NSEvent theEvent) => NextResponder?.MouseUp(theEvent);
		public virtual void MouseDragged(NSEvent theEvent) => NextResponder?.MouseDragged(theEvent);
		public virtual void MouseMoved(NSEvent theEvent) => NextResponder?.MouseMoved(theEvent);
		public virtual void MouseEntered(NSEvent theEvent) => NextResponder?.MouseEntered(theEvent);
		public virtual void MouseExited(NSEvent theEvent) => NextResponder?.MouseExited(theEvent);
		public virtual void ScrollWheel(NSEvent theEvent) => NextResponder?.ScrollWheel(theEvent);
	}

	[Flags]
	public enum NSViewResizingMask : ulong { NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32 }

	public class NSView : NSResponder
	{
		readonly List<NSView> subviews = new List<NSView>();
		CGRect frame;
		CGRect? bounds;
		internal NSWindow window;
		public NSView() { }
		public NSView(CGRect frameRect) { frame = frameRect; }
		public NSView(IntPtr handle) : base(handle) { }
		public NSView(NSCoder coder) : base(coder) { }
		public virtual CGRect Frame { get => frame; set => frame = value; }
		public virtual CGRect Bounds { get => bounds ?? new CGRect(0, 0, frame.Width, frame.Height); set => bounds = value; }
		public virtual void SetFrameOrigin(CGPoint newOrigin) => Frame = new CGRect(newOrigin, Frame.Size);
		public virtual void SetFrameSize(CGSize newSize) => Frame = new CGRect(Frame.Location, newSize);
		public virtual NSView[] Subviews => subviews.ToArray();
		public NSView Superview { get; private set; }
		public virtual NSWindow Window => window ?? Superview?.Window;
		public override NSResponder NextResponder { get => base.NextResponder ?? (NSResponder)Superview ?? window; set => base.NextResponder = value; }
		public virtual void AddSubview(NSView aView)
		{
			aView.RemoveFromSuperview();
			subviews.Add(aView);
			aView.Superview = this;
			aView.ViewDidMoveToSuperview();
		}
		public virtual void RemoveFromSuperview()
		{
			Superview?.subviews.Remove(this);
			Superview = null;
		}
		public virtual void ViewDidMoveToSuperview() { }
		public virtual bool Hidden { get; set; }
		public virtual nint Tag { get; set; }
		public virtual string ToolTip { get; set; }
		public virtual string Identifier { get; set; }
		public virtual NSViewResizingMask AutoresizingMask { get; set; }
		public virtual bool AutoresizesSubviews { get; set; } = true;
		public virtual bool WantsLayer { get; set; }
		public virtual bool IsFlipped => false;
		/// <summary>
		/// Always false in this stub; in AppKit it is true while the user is resizing the window
		/// live.
		/// </summary>
		public virtual bool InLiveResize => false;
		public virtual void ViewDidEndLiveResize() { }
		public virtual void ResizeWithOldSuperviewSize(CGSize oldSize) { }
		public virtual void UpdateTrackingAreas() { }
		public virtual bool AcceptsFirstMouse(NSEvent theEvent) => false;
		public virtual bool IsMouseInRect(CGPoint aPoint, CGRect aRect) => aRect.Contains(aPoint);
		public virtual bool NeedsDisplay { get; set; }
		public virtual void SetNeedsDisplayInRect(CGRect invalidRect) => NeedsDisplay = true;
		public void SetNeedsDisplay() => NeedsDisplay = true;
		public nfloat FrameRotation { get; set; }
		public void RemoveAllToolTips() => ToolTip = null;
		/// <summary>
		/// Both do nothing in this stub, whereas AppKit makes the view the current drawing
		/// destination and then restores the previous one.
		/// </summary>
		public void LockFocus() { }
		public void UnlockFocus() { }
		public virtual void DrawRect(CGRect dirtyRect) { }
		public virtual void Display()
		{
			NeedsDisplay = false;
			DrawRect(Bounds);
			foreach (NSView v in subviews.ToArray())
				if (!v.Hidden)
					v.Display();
		}
		CGPoint ToSuperview(CGPoint p)
		{
			CGRect b = Bounds;
			nfloat y = p.Y - b.Y;
			if (IsFlipped != (Superview?.IsFlipped ?? false))
				y = b.Height - y;
			return new CGPoint(Frame.X + p.X - b.X, Frame.Y + y);
		}
		CGPoint FromWindow(CGPoint p)
		{
			if (Superview == null)
				return p;
			p = Superview.FromWindow(p);
			CGRect b = Bounds;
			nfloat y = p.Y - Frame.Y;
			if (IsFlipped != Superview.IsFlipped)
				y = b.Height - y;
			return new CGPoint(p.X - Frame.X + b.X, y + b.Y);
		}
		public CGPoint ConvertPointToView(CGPoint aPoint, NSView aView)
		{
			for (NSView v = this; v.Superview != null; v = v.Superview)
				aPoint = v.ToSuperview(aPoint);
			return aView == null ? aPoint : aView.FromWindow(aPoint);
		}
		public CGPoint ConvertPointFromView(CGPoint aPoint, NSView aView) => FromWindow(aView == null ? aPoint : aView.ConvertPointToView(aPoint, null));
		/// <summary>
		/// Cursor rects are not recorded in this stub, so the cursor never changes over them,
		/// unlike AppKit.
		/// </summary>
		public void AddCursorRect(CGRect aRect, NSCursor cursor) { }
		public void DiscardCursorRects() { }
		/// <summary>
		/// Registers nothing in this stub, so no drag is ever delivered to a view, unlike AppKit.
		/// </summary>
		public virtual void RegisterForDraggedTypes(string[] newTypes) { }
		public virtual NSDragOperation DraggingEntered(NSDraggingInfo sender) => NSDragOperation.None;
		public virtual NSDragOperation DraggingUpdated(NSDraggingInfo sender) => NSDragOperation.None;
		public virtual void DraggingExited(NSDraggingInfo sender) { }
		public virtual void DraggingEnded(NSDraggingInfo sender) { }
		/// <summary>
		/// Gives null in this stub, whereas AppKit starts the drag and returns its session.
		/// </summary>
		public virtual NSDraggingSession BeginDraggingSession(NSDraggingItem[] items, NSEvent evnt, INSDraggingSource source) => null;
		public virtual void Print(NSObject sender) => NSPrintOperation.FromView(this).RunOperation();
		public virtual bool KnowsPageRange(ref NSRange aRange) => false;
		public virtual CGRect RectForPage(nint pageNumber) => Bounds;
		public virtual void BeginDocument() { }
	}

	public class NSClipView : NSView
	{
		public NSClipView(CGRect frameRect) : base(frameRect) { }
		public NSView DocumentView { get => Subviews.FirstOrDefault(); set { foreach (NSView v in Subviews) v.RemoveFromSuperview(); if (value != null) AddSubview(value); } }
	}

	public enum NSScrollerStyle : long { Legacy = 0 }
	public enum NSBorderType : ulong { BezelBorder = 2 }

	public class NSScroller : NSControl
	{
		public NSScroller() { }
	}

	public class NSScrollView : NSView
	{
		NSClipView contentView;
		public NSScrollView(CGRect frameRect) : base(frameRect) { ContentView = new NSClipView(new CGRect(0, 0, frameRect.Width, frameRect.Height)); }
		public override CGRect Frame { get => base.Frame; set { base.Frame = value; contentView?.SetFrameSize(value.Size); } }
		public NSClipView ContentView
		{
			get => contentView;
			set { NSView doc = contentView?.DocumentView; contentView?.RemoveFromSuperview(); contentView = value; AddSubview(value); if (doc != null && value.DocumentView == null) value.DocumentView = doc; }
		}
		public NSView DocumentView { get => contentView.DocumentView; set => contentView.DocumentView = value; }
		public bool HasVerticalScroller { get; set; }
		public bool HasHorizontalScroller { get; set; }
		public bool HasVerticalRuler { get; set; }
		public bool HasHorizontalRuler { get; set; }
		public bool AutohidesScrollers { get; set; }
		public NSBorderType BorderType { get; set; }
		public NSScrollerStyle ScrollerStyle { get; set; }
		public NSColor BackgroundColor { get; set; }
		public NSScroller VerticalScroller { get; set; } = new NSScroller();
	}

	public class NSBox : NSView
	{
		public NSBox() { }
		public NSBox(CGRect frameRect) : base(frameRect) { }
		public string Title { get; set; } = "Title";
	}

	public class NSTabViewItem : NSObject
	{
		NSView view;
		public NSTabViewItem() { }
		public string Label { get; set; } = "";
		public NSColor Color { get; set; }
		public NSTabView TabView { get; internal set; }
		public NSView View
		{
			get => view;
			set { bool shown = view != null && view.Superview == TabView && TabView != null; view?.RemoveFromSuperview(); view = value; if (shown && value != null) TabView.AddSubview(value); }
		}
	}

	public class NSTabViewDelegate : NSObject
	{
		public virtual bool ShouldSelectTabViewItem(NSTabView tabView, NSTabViewItem item) => true;
		public virtual void DidSelect(NSTabView tabView, NSTabViewItem item) { }
	}

	public class NSTabView : NSView
	{
		readonly List<NSTabViewItem> items = new List<NSTabViewItem>();
		public NSTabView() { }
		public NSTabView(CGRect frameRect) : base(frameRect) { }
		public NSTabViewDelegate Delegate { get; set; }
		public NSTabViewItem[] Items => items.ToArray();
		public NSTabViewItem Selected { get; private set; }
		public nint IndexOf(NSTabViewItem tabViewItem) => items.IndexOf(tabViewItem);
		public NSTabViewItem Item(nint index) => items[(int)index];
		public void Add(NSTabViewItem tabViewItem) => Insert(tabViewItem, items.Count);
		public void Insert(NSTabViewItem tabViewItem, nint index)
		{
			items.Insert((int)index, tabViewItem);
			tabViewItem.TabView = this;
			if (Selected == null)
				Select(tabViewItem);
		}
		public void Select(NSTabViewItem tabViewItem)
		{
			if (tabViewItem == Selected || !items.Contains(tabViewItem) || !(Delegate?.ShouldSelectTabViewItem(this, tabViewItem) ?? true))
				return;
			Selected?.View?.RemoveFromSuperview();
			Selected = tabViewItem;
			if (tabViewItem.View != null)
				AddSubview(tabViewItem.View);
			Delegate?.DidSelect(this, tabViewItem);
		}
		public void SelectAt(nint index) => Select(items[(int)index]);
		public void SelectFirst(NSObject sender) { if (items.Count > 0) Select(items[0]); }
		public void SelectLast(NSObject sender) { if (items.Count > 0) Select(items[items.Count - 1]); }
	}

	public enum NSStackViewGravity : long { Leading = 1 }

	public class NSStackView : NSView
	{
		public NSStackView() { }
		/// <summary>
		/// The gravity argument is ignored and the view is only added as a plain subview; AppKit
		/// places it in the area for that gravity and lays it out.
		/// </summary>
		public void AddView(NSView view, NSStackViewGravity gravity) => AddSubview(view);
		public void AddArrangedSubview(NSView view) => AddSubview(view);
	}

	public class NSCollectionView : NSView
	{
		public NSCollectionView() { }
		public NSCollectionView(CGRect frameRect) : base(frameRect) { }
		public NSCollectionView(IntPtr handle) : base(handle) { }
		public NSCollectionView(NSCoder coder) : base(coder) { }
		public nint MaxNumberOfRows { get; set; }
	}

	public class NSAppearance : NSObject
	{
		public static NSAppearance CurrentAppearance { get; set; } = new NSAppearance { Name = "NSAppearanceNameAqua" };
		public string Name { get; private set; }
	}

	public class NSCursor : NSObject
	{
		public static NSCursor PointingHandCursor { get; } = new NSCursor();
	}
}
