using Foundation;
using AppKit;

namespace GalroVex
{
	[Register ("frmClass")]
	partial class frmClass
	{
		[Outlet]
		AppKit.NSStackView STVA { get; set; }

		
		void ReleaseDesignerOutlets ()
		{
			if (STVA != null) {
				STVA.Dispose ();
				STVA = null;
			}
		}
	}
}
