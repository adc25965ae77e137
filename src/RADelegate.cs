/*
 * Saves the repertory analysis font under its settings name when the window that FrmRepAnalyse
 * gives this delegate closes.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace GalroVex
{
	class RADelegate : NSWindowDelegate
    {
        public override void WillClose(NSNotification notification)
        {
            ModLoadSave.SaveFontSettings("Repertory Analysis", ModDeclare.fRepAnFont);
        }
    }
}
