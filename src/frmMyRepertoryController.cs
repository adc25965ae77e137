using System;
using Foundation;
using AppKit;
using Mono.Data.Sqlite;
using CoreAnimation;
namespace GalroVex
{
    /// <summary>
    /// The Objective-C runtime and the interface file refer to this class by this registered name,
    /// so renaming it here breaks loading of the window.
    /// </summary>
    [Register("frmMyRepertoryController")]
    public class frmMyRepertoryController : NSWindowController
    {
        internal string sSource;
        internal bool bEdit;
        internal int ClipIndex;
        #region Constructors

        // Called when created from unmanaged code
        public frmMyRepertoryController(nint handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public frmMyRepertoryController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public frmMyRepertoryController() : base("frmMyRepertory")
        {
        }

        #endregion

        public override void AwakeFromNib()
        {
            // Keep the base call first so outlets are connected before any setup added below.
            base.AwakeFromNib();
        }

        //strongly typed window accessor
        public frmMyRepertory Window
        {
            get
            {
                // The cast throws if the loaded window is not a frmMyRepertory instance.
                return (frmMyRepertory)base.Window;
            }
        }
    }

}
