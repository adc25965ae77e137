/*
 * Declares the FrmCopy window, which only runs the base nib wake-up, and the controller that loads
 * it from the FrmCopy nib and returns it typed as FrmCopy.
 */
using AppKit;
using Foundation;
using System;

namespace GalroVex
{
    [Register("FrmCopy")]
    public class FrmCopy : NSWindow
    {
        public FrmCopy(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public FrmCopy(NSCoder coder) : base(coder)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
    }

    [Register("FrmCopyController")]
    public class FrmCopyController : NSWindowController
    {
        public FrmCopyController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public FrmCopyController(NSCoder coder) : base(coder)
        {
        }

        public FrmCopyController() : base("FrmCopy")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        /// <summary>
        /// The cast throws if the window loaded from the nib is not an FrmCopy.
        /// </summary>
        public new FrmCopy Window => (FrmCopy) base.Window;
    }
}
