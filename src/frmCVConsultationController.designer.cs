using System;
using Foundation;
using AppKit;
using Nevron.Nov.Text;
using Nevron.Nov.Text.Formats;
using Nevron.Nov.UI;
using Nevron.Nov.Widgets;
using Nevron.Nov.Mac;

namespace GalroVex
{
	public partial class frmCVConsultationController
	{
		/// <summary>
		/// Binds the Copy button's action selector from the window's interface file to the
		/// controller's partial handler.
		/// </summary>
		[Action("BtnCopyActivated:")]
		partial void BtnCopyActivated(Foundation.NSObject sender);
	}
}
