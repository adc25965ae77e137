using Foundation;
using AppKit;

namespace GalroVex
{
	[Register ("frmPT")]
	partial class FrmPT
	{
	}
}
