/*
 * Loads the frmRepAnalyse nib and exposes its window as FrmRepAnalyse, so callers reach clipindex,
 * lRubric and LoadData without casting.
 */
using System;

using Foundation;
using AppKit;


namespace GalroVex
{
    [Register("frmRepAnalyseController")]
    public class frmRepAnalyseController : NSWindowController
    {
        #region Constructors

        public frmRepAnalyseController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public frmRepAnalyseController(NSCoder coder) : base(coder)
        {
        }

        public frmRepAnalyseController() : base("frmRepAnalyse")
        {
        }
        #endregion
        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
        /// <summary>
        /// Hides the base Window property; the cast throws an InvalidCastException if the nib's
        /// window is of another class.
        /// </summary>
        public new FrmRepAnalyse Window
        {
            get { return (FrmRepAnalyse)base.Window; }
        }
        #endregion
    }
}
