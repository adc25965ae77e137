using Foundation;
using AppKit;

namespace GalroVex
{
	// This is a base class for your subclass of NSWindowController. Do not modify this file.
	[Register ("frmChartController")]
	public partial class frmChartController : NSWindowController
	{
	}
}
