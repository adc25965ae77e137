using Foundation;
using System;

namespace GalroVex
{
	[Register("frmSearchController")]
	public class frmSearchController : AppKit.NSWindowController
	{
		#region Constructors
		public frmSearchController (IntPtr handle) : base(handle)
		{

		}
		[Export("initWithCoder:")]
		public frmSearchController (Foundation.NSCoder coder) : base(coder) {
		}

		public frmSearchController () : base("frmSearch")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		#endregion

		//strongly typed window accessor
		public new FrmSearch Window {
			get {
				return (FrmSearch)base.Window;
			}
		}
	}
}
