/*
 * Window controller that loads the FrmBCFind nib and holds the chapter count the window sizes its
 * grid from.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
    [Register("FrmBCFindController")]
    public class FrmBCFindController : NSWindowController
    {
        /// <summary>
        /// FrmBCFind's constructors and AwakeFromNib read this value, so it must be set before
        /// Window is first loaded.
        /// </summary>
        internal int nCount;

        public FrmBCFindController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public FrmBCFindController(NSCoder coder) : base(coder)
        {
        }

        public FrmBCFindController() : base("FrmBCFind")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        public new FrmBCFind Window => (FrmBCFind) base.Window;
    }
}
