/*
 * Collection view that fills its whole bounds with the ModDeclare.cBackColorLeft swatch on every
 * draw, and requests a full-frame repaint whenever its live-resize state is read, so the
 * background keeps up while resizing.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using UserNotifications;

namespace GalroVex
{
    public class CVPanel : NSCollectionView
    {

        public CVPanel(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public CVPanel(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        public CVPanel(CGRect rect)
        {
			SetFrameSize(new CGSize(rect.Width,rect.Height));
        }

        void Initialize()
        {
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(Bounds);
			// Fills Bounds rather than dirtyRect, so even a partial redraw repaints the entire
			// background.
			ModDeclare.cBackColorLeft.DrawSwatchInRect(Bounds);
        }
        public override bool InLiveResize
        {
            get
            {

                SetNeedsDisplayInRect(Frame);
                return base.InLiveResize;
            }
        }
    }
}
