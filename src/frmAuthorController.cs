using System;
using AppKit;
using Foundation;
using GalroVex;

namespace GalroVex
{
	/// <summary>
	/// Controller that loads the frmAuthor window from the frmAuthor nib.
	/// </summary>
	[Register("frmAuthorController")]
	public class frmAuthorController : NSWindowController
	{
		#region Constructors

		// Called when created from unmanaged code
		public frmAuthorController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public frmAuthorController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public frmAuthorController () : base ("frmAuthor")
		{
		}
		
		#endregion
		
		//strongly typed window accessor
		public new frmAuthor Window {
			// The cast fails if the nib's window is not a frmAuthor.
			get { return (frmAuthor)base.Window; }
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

	}
}
