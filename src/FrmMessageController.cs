using System;
using System.Linq;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace GalroVex
{
	[Register ("FrmMessageController")]
	public class FrmMessageController : NSWindowController
	{
		internal bool IsAdded;
		internal string sKeyName = "";
		
		// Called when created from unmanaged code
		public FrmMessageController (IntPtr handle) : base (handle)
		{
		}
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FrmMessageController (NSCoder coder) : base (coder)
		{
		}
		// Call to load from the XIB/NIB file
		public FrmMessageController () : base ("FrmMessage")
		{
		}
		
		/// <summary>
		/// The label is filled from sKeyName, so a caller has to set sKeyName before the nib is
		/// loaded; otherwise the label shows an empty string.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			Window.label1.Value = sKeyName;
		}
		
		/// <summary>
		/// Hides the base property so callers reach the typed buttons and label without casting.
		/// </summary>
		public new FrmMessage Window {
			get { return (FrmMessage) base.Window; }
		}
	}
}
