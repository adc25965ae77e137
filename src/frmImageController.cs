using System;
using AppKit;
using Foundation;

namespace GalroVex
{
  #region Snipped code from  ViewController.cs
  /// <summary>
  /// Holds the paths FrmImage loads: sPicture, sSound and sMovie. They must be non-null before the
  /// window loads, because their Length is read without a null check.
  /// </summary>
  [Register("frmImageController")]
  public class frmImageController : NSWindowController
  {
      internal string sPicture;
      internal string sSound;
      internal string sMovie;
      #region Constructors
    // Called when created from unmanaged code
    public frmImageController(IntPtr handle) : base(handle)
    {
    }

    // Called when created directly from a XIB file
    [Export("initWithCoder:")]
    public frmImageController(NSCoder coder) : base(coder)
    {
    }
    
    // Call to load from the XIB/NIB file
    public frmImageController() : base("frmImage")
    {
    }
    #endregion
      
    //strongly typed view accessor
    public new FrmImage Window
    {
      get { return (FrmImage)base.Window; }
    }

      public override void AwakeFromNib()
      {
          base.AwakeFromNib();
      }

  }
  #endregion
}
