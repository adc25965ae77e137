/*
 * Button that, on a double-click, selects the dsRx row whose Abbrev matches its title in the main
 * window's book view. It then closes its own window and every window held in cRepertForm and
 * cClipform.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
    public class FamButton : NSButton
    {
        public FamButton()
        {
        }

        public FamButton(CGRect rect) : base(rect)
        {
            SetFrameSize(new CGSize(rect.Width, rect.Height));
            RegisterForDraggedTypes(new[] { "NSFilenamesPboardType" });
        }

        public override void MouseDown(NSEvent theEvent)
        {
            base.MouseDown(theEvent);
            if (theEvent.ClickCount == 2)
            {
                MainWindow frm = ModDeclare.mainWindowController.Window;
                if (ModDeclare.nTabCtlIndex != 3) // not in book browser
                {
                    // Switches to tab 2 and binds the outline view to dsRx. Setting nTabCtlIndex
                    // to 3 makes later double-clicks skip this setup.
                    frm.TabView1.SelectAt(2);
                    frm.vwBookView.DataSource = ModDeclare.dsRx;
                    frm.vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsRx);
                    ModDeclare.nTabCtlIndex = 3;
                    frm.rdv.Hidden = true;
                    frm.rhv.Hidden = true;
                    frm.sl1.Hidden = true;
                    frm.sl1.Hidden = true;
                    frm.nhMyNote.Hidden = true;
                    frm.nhMM.Hidden = true;
                    frm.rxdv.Hidden = false;
                }
                // DSFindvalue gives -1 when no Abbrev matches; then nothing is selected and no
                // window closes.
                int nVal = ModMain.DSFindvalue(ModDeclare.dsRx, Title, "Abbrev");
                if (nVal != -1)
                {
                    frm.vwBookView.SelectRow(nVal, true);
                    frm.vwBookView.ScrollRowToVisible(nVal);
                    Window.Close();

                    // close other windows
                    foreach (var pair in ModDeclare.cRepertForm)
                    {
                        pair.Value.Window.Close();
                    }

                    foreach (var pair in ModDeclare.cClipform)
                    {
                        pair.Value.Window.Close();
                    }
                    // Redisplays the main window once the other windows are closed.
                    frm.Display();
                }
            }
        }
    }
}
