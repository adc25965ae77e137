/*
 * Window that shows rich text in a scrolling text view and closes on Escape or Command-W.
 * AwakeFromNib builds a scroll view and an rtfView, both sized to the content view and resizing
 * with it, with the text view as the scroll view's document.
 */
using AppKit;
using Foundation;
using System;
using CoreGraphics;

namespace GalroVex
{
    [Register("FrmRubric")]
    public class FrmRubric : NSWindow
    {
        internal rtfView RichTextView;

        public FrmRubric(IntPtr handle) : base(handle)
        {
        }

        public FrmRubric() : base()
        {
        }


        [Export("initWithCoder:")]
        public FrmRubric(NSCoder coder) : base(coder)
        {
        }

        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            CGRect cgSize = ContentView.Frame;
            NSScrollView scv = new NSScrollView(cgSize)
            {
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                AutoresizesSubviews = true,
                HasVerticalScroller = true,
                HasVerticalRuler = true,
                AutohidesScrollers = false
            };

            RichTextView = new rtfView
            {
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                Frame = cgSize
            };

            ContentView.AddSubview(scv);

            scv.DocumentView = RichTextView;
        }

        /// <summary>
        /// Closes on Escape or Command-W; every other key is ignored.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            if (theEvent.KeyCode == (int) NSKey.Escape ||
                (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask) &&
                 theEvent.KeyCode == (int) NSKey.W))
            {
                Close();
            }
        }
    }


    /// <summary>
    /// Text view that handles only the same close keys; because base.KeyDown is never called, every
    /// other key press is dropped and no text can be typed.
    /// </summary>
    public class rtfView : NSTextView
    {
        public override void KeyDown(NSEvent theEvent)
        {
            if (theEvent.KeyCode == (int) NSKey.Escape ||
                (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask) &&
                 theEvent.KeyCode == (int) NSKey.W))
            {
                Window.Close();
            }
        }
    }
}
