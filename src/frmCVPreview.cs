/*
 * Pairs a controller, which loads the FrmCVPreview nib, with the preview window it opens. Once
 * loaded from the nib, the window gives itself a PatFrmDelegate and passes itself to
 * ModMain.SetLocalText.
 */
using System;

using AppKit;
using Foundation;
using CoreGraphics;


namespace GalroVex
{

	public class FrmCVPreviewController : NSWindowController
	{
		public FrmCVPreviewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public FrmCVPreviewController (NSCoder coder) : base (coder)
		{
		}

		public FrmCVPreviewController () : base ("FrmCVPreview")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

		}

		/// <summary>
		/// Hides the base Window so callers get an FrmCVPreview; the cast throws if the nib holds
		/// another window class.
		/// </summary>
		new public FrmCVPreview Window {
			get { return (FrmCVPreview)base.Window; }
		}

	}



	public class FrmCVPreview : NSWindow {
		public FrmCVPreview (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public FrmCVPreview (NSCoder coder) : base (coder)
		{
			
		}

		#region "Windows Form Designer generated code "
		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
			Delegate = new PatFrmDelegate ();
			ModMain.SetLocalText(this);
		}
		#endregion
	} }
