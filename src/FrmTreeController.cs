/*
 * Window controller that loads the FrmTree nib by name and returns its window typed as FrmTree.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
    [Register("FrmTreeController")]
    public class FrmTreeController : NSWindowController
    {
        public FrmTreeController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public FrmTreeController(NSCoder coder) : base(coder)
        {
        }

        public FrmTreeController() : base("FrmTree")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        /// <summary>
        /// The cast throws if the window loaded from the nib is not an FrmTree.
        /// </summary>
        public new FrmTree Window => (FrmTree)base.Window;
    }
}
