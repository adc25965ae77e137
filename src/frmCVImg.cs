using System;

using Foundation;
using AppKit;
using CoreGraphics;

namespace GalroVex
{
  #region Snipped code from  Designer.cs
  /// <summary>
  /// Window that shows one picture in Image1; the image view is built in code in both constructors,
  /// not taken from the nib.
  /// </summary>
  [Register("frmCVImg")]
  public class frmCVImg : NSWindow
  {
    internal NSImageView Image1 = default(NSImageView);

    #region Constructors
    // Called when created from unmanaged code
    public frmCVImg(IntPtr handle) : base(handle)
    {
      // The view starts at the window's frame size and resizes with the window.
      Image1 = new NSImageView(this.Frame) {
        AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
      };
      this.ContentView.AddSubview(Image1);
    }
    
    // Called when created directly from a XIB file
    [Export("initWithCoder:")]
    public frmCVImg(NSCoder coder) : base(coder)
    {
      // Unlike the handle constructor, this view gets no autoresizing mask, so it keeps its first
      // size when the window resizes.
      Image1 = new NSImageView(this.Frame);

      this.ContentView.AddSubview(Image1);

    }
    #endregion

    public override void AwakeFromNib()
    {
      base.AwakeFromNib();
      // Replaces whatever delegate the nib set, so window events go to FDelegate.
      base.Delegate = new FDelegate();
    }

  }
  #endregion

  #region Snipped code from  ViewController.cs
  [Register("frmCVImgController")]
  public class frmCVImgController : NSWindowController
  {
    #region Constructors
    // Called when created from unmanaged code
    public frmCVImgController(IntPtr handle) : base(handle)
    {
    }
    
    // Called when created directly from a XIB file
    [Export("initWithCoder:")]
    public frmCVImgController(NSCoder coder) : base(coder)
    {
    }
    
    // Call to load from the XIB/NIB file
    public frmCVImgController() : base("frmCVImg")
    {
    }
    #endregion

    //strongly typed view accessor
    public new frmCVImg Window
    {
      // Throws InvalidCastException if the loaded window is not a frmCVImg.
      get { return (frmCVImg)base.Window; }
    }

    public override void AwakeFromNib()
    {
      base.AwakeFromNib();
    }

  }
  #endregion
}
