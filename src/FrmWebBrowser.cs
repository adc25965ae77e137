/*
 * A window whose content view is filled by one NSTextView, plus a controller that loads it from
 * the "frmWebBrowser" nib and exposes it typed. Callers reach the text view through WebBrowser1
 * once the window has loaded.
 */
using System;
using Foundation;
using AppKit;

namespace GalroVex
{
	[Register("frmWebBrowser")]
	public class frmWebBrowser : AppKit.NSWindow
	{

        /// <summary>
        /// Created in AwakeFromNib, so null until the window is loaded.
        /// </summary>
        internal NSTextView WebBrowser1;
		
		public frmWebBrowser (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public frmWebBrowser (NSCoder coder) : base (coder)
		{
		}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
			this.Delegate = new GalroVex.FDelegate();

            // Create a placeholder for the web control and place it where we want
            WebBrowser1 = new NSTextView(this.ContentView.Frame);

            // Sized to the content view's frame at load time; no resizing mask is set on it.
            this.ContentView.AddSubview(WebBrowser1);

        }
	}

    public class frmWebBrowserController : NSWindowController
    {
        public frmWebBrowserController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public frmWebBrowserController(NSCoder coder) : base(coder)
        {
        }

        public frmWebBrowserController() : base("frmWebBrowser")
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        public new frmWebBrowser Window
        {
            get { return (frmWebBrowser)base.Window; }
        }

    }

}
