using Foundation;
using AppKit;

namespace GalroVex
{
	// This is a base class for your subclass of NSWindowController. Do not modify this file.
	[Register ("frmClassController")]
	public partial class frmClassController : NSWindowController
	{
	}
}
