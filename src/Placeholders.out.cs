using Foundation;

// Empty placeholders that stand beside the windows they name (frmCVPreview.cs, FrmWebBrowser.cs),
// under names that differ only in case; they stay out of the build.
namespace GalroVex
{
	[Register("frmCVPreview")]
	public class frmCVPreview
	{
		public frmCVPreview()
		{
		}
	}

	[Register("frmCVPreviewController")]
	public class frmCVPreviewController
	{
		public frmCVPreviewController()
		{
		}
	}

    [Register("FrmWebBrowserController")]
    public class FrmWebBrowserController
	{
		public FrmWebBrowserController()
		{
						
		}
		
	}
}
