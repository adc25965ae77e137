using System;
using Foundation;
using AppKit;
namespace GalroVex
{
    /// <summary>
    /// Registers the class with the Objective-C runtime so the XIB can create it by name.
    /// </summary>
    [Register("frmFamilyController")]
    public class frmFamilyController : NSWindowController
    {
        #region Constructors

        // Called when created from unmanaged code
        public frmFamilyController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public frmFamilyController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public frmFamilyController() : base("frmFamily")
        {
        }

        #endregion Constructors

        /// <summary>
        /// Beyond the base call, no setup happens here.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        #region Window behaviour

        /// <summary>
        /// Hides the base property so callers get the typed frmFamily window without casting.
        /// </summary>
        public new frmFamily Window
        {
            get { return (frmFamily)base.Window; }
        }

        #endregion Window behaviour
    }
}
