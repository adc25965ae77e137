using System;
using AppKit;
using Foundation;

namespace GalroVex
{
  #region  Snipped code from  ViewController.cs
  /// <summary>
  /// Carries nIndex, the record whose media FrmMultiMedia lists; it must be set before the window
  /// loads, since LoadListview reads it in AwakeFromNib.
  /// </summary>
  [Register("frmMultiMediaController")]
  public class frmMultiMediaController : NSWindowController
  {
    /// <summary>
    /// Stays 0 unless set; a value of -1 or less shows an empty list.
    /// </summary>
    internal int nIndex = 0;
      
    #region Constructors
    // Called when created from unmanaged code
    public frmMultiMediaController(IntPtr handle) : base(handle)
    {
    }
    
    // Called when created directly from a XIB file
    [Export("initWithCoder:")]
    public frmMultiMediaController(NSCoder coder) : base(coder)
    {
    }
    
    // Call to load from the XIB/NIB file
    public frmMultiMediaController() : base("frmMultiMedia")
    {
    }
    #endregion
      
    //strongly typed view accessor
    public new FrmMultiMedia Window
    {
      get { return (FrmMultiMedia)base.Window; }
    }
      
      public override void AwakeFromNib()
      {
        base.AwakeFromNib();
      }
  }
  #endregion
}
