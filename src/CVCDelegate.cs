/*
 * When the consultation window closes, this checks whether the visit record or its notes document
 * changed and asks a yes/no question. The visit is saved only when the first button is chosen.
 * Either way, it then re-enables a main-menu item and stops the modal session.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{

	/// <summary>
	/// Consultation window delegate, asks to save a changed visit on close
	/// </summary>

	internal class CVCDelegate : NSWindowDelegate
	{
		public override void WillClose(NSNotification notification)
		{
			NSWindow _frmCVC;
			_frmCVC = (NSWindow)notification.Object;
			frmCVConsultationController f = (frmCVConsultationController)_frmCVC.WindowController;
			nint t;
			if (f.Window.RecordChanged || f.Window.txtNotes.Document.Modified)
			{
				t = f.fM.AskMessageYN(ModLocal.GetLocalString("Current Record Changed. Do you want to save it?"), String.Empty);
				if (t == (int)NSAlertButtonReturn.First)
				{
					f.Window.SaveVisit();
				}
			}
			ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(0).Enabled = true;
			// This ends the application's modal loop, so that whoever started it with a run-modal
			// call gets control back.
			NSApplication.SharedApplication.StopModal();
		}
	}
}
