/*
 * Serves as the macOS application delegate. On launch it creates the main window controller and
 * stores it in ModDeclare.mainWindowController, then shows, localizes and redraws the window, and
 * wires the menu items by position to handlers in ModMain, ModMain2 and the window. On quit it
 * reads that same static, so quitting relies on launch having set it, and may offer to save the
 * case before closing the window. The state it shares lives in ModDeclare statics, and closing the
 * last window also ends the program.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
        public AppDelegate()
        {
        }

        /// <summary>
        /// Returning true means that closing the only window starts termination, which then passes
        /// through ApplicationShouldTerminate below.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            return true;
        }

        /// <summary>
        /// Offers to save only when there is a temp file, at least one clip entry and the save
        /// check flag is set. Cancel keeps the program running; any exception while asking or
        /// saving is swallowed and the quit goes on.
        /// </summary>
        public override NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender)
        {
            // The window is fetched before the try block, so it is still available to be closed
            // after any exception inside the block has been swallowed.
            MainWindow mainWindow = ModDeclare.mainWindowController.Window;
            try
            {
                // The Yes/No/Cancel prompt is shown only when all three checks pass. 1000 is the
                // first button's response and saves; 1002 (the third button) cancels the quit;
                // any other answer quits without saving.
                if (ModDeclare.sTempFile.Length > 0 && ModDeclare.cClipform.Count > 0 && ModDeclare.bSaveCheck)
                {
                    var answer = ModMain.AskYNC(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode86_str), ModLocal.GetLocalString("Save Current Case"));
                    if (answer == (int)NSAlertButtonReturn.Third)
                    {
                        return NSApplicationTerminateReply.Cancel;
                    }
                    if (answer == (int)NSAlertButtonReturn.First)
                    {
                        // A known file name is saved to directly; without one an empty name is
                        // passed and only the last SaveCase flag differs between the two calls.
                        if (ModDeclare.SaveFileName != null)
                        {
                            mainWindow.SaveCase(false, ModDeclare.SaveFileName, true, false);
                        }
                        else
                        {
                            mainWindow.SaveCase(false, "", true, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Unless the prompt was cancelled, the window is closed and Now returned.
            mainWindow.Close();
            return NSApplicationTerminateReply.Now;
        }

        //Returns the item of a submenu of the application menu bar
        static NSMenuItem MenuItem(NSMenu mainMenu, int menuIndex, int itemIndex)
        {
            // ItemAt(0).Menu is the menu that owns the first top-level item, so menuIndex picks a
            // top-level entry and itemIndex an entry of its submenu, both zero-based; for example
            // MenuItem(mainMenu, 1, 3) is the fourth entry of the second top-level menu.
            return mainMenu.ItemAt(0).Menu.ItemAt(menuIndex).Submenu.ItemAt(itemIndex);
        }

        public override void DidFinishLaunching(NSNotification notification)
        {
            ModMain2.WriteLog("AppDelegate, Line 1", "Start");
            // The chained assignment fills the shared static that ApplicationShouldTerminate later
            // reads, and also gives a local handle for the rest of the setup.
            MainWindowController controller = ModDeclare.mainWindowController = new MainWindowController();
            controller.Window.MakeKeyAndOrderFront(this);
            ModMain2.WriteLog("AppDelegate, Line 2", "Window loaded");
            // Menu texts are localized before any handlers are attached, and the attaching below
            // relies on positions, not on titles.
            ModMain.SetLocalText(controller.Window.Menu);
            controller.Window.ViewsNeedDisplay = true;
            controller.Window.rdv.SetNeedsDisplayInRect(controller.Window.rdv.Frame);
            // The QRep panel is recalculated and redrawn only when it is visible, so a hidden
            // panel is left untouched at startup.
            if (!controller.Window.pnlQRep.Hidden)
            {
                ModMain.ReCalculateQRep();
                controller.Window.pnlQRep.SetNeedsDisplayInRect(controller.Window.pnlQRep.Frame);
            }

            // Every handler below is bound by fixed indexes, so inserting, removing or reordering
            // an item in the menu layout shifts which action each item runs.
            NSMenu mainMenu = controller.Window.Menu;

            //File menu
            MenuItem(mainMenu, 1, 0).Activated += ModMain2.NewCase;
            MenuItem(mainMenu, 1, 1).Activated += controller.Window.OpenCase;
            MenuItem(mainMenu, 1, 2).Activated += controller.Window.Save;
            MenuItem(mainMenu, 1, 3).Activated += controller.Window.SaveAs;
            MenuItem(mainMenu, 1, 9).Activated += controller.Window.Print;
            MenuItem(mainMenu, 1, 11).Activated += controller.Window.Backup;
            MenuItem(mainMenu, 1, 12).Activated += controller.Window.Restore;

            //Edit menu
            MenuItem(mainMenu, 2, 0).Activated += ModMain2.Undo;
            MenuItem(mainMenu, 2, 1).Activated += ModMain2.Copy;
            ModMain2.WriteLog("AppDelegate, Line 3", "Copy menu");
            // Hiding an item keeps it in the menu, so the indexes of the items after it stay the
            // same.
            MenuItem(mainMenu, 2, 2).Hidden = true;
            MenuItem(mainMenu, 2, 3).Hidden = true;
            MenuItem(mainMenu, 2, 4).Hidden = true;
            MenuItem(mainMenu, 2, 5).Activated += ModMain2.Paste;
            MenuItem(mainMenu, 2, 6).Hidden = true;
            MenuItem(mainMenu, 2, 7).Hidden = true;
            MenuItem(mainMenu, 2, 8).Activated += ModMain2.Find;
            MenuItem(mainMenu, 2, 12).Activated += controller.Window.ShowAuthorSource;
            // Items 17 and 18 are shown only when bNewfeatures is set, yet their handlers are
            // attached below either way.
            MenuItem(mainMenu, 2, 17).Hidden = !ModDeclare.bNewfeatures;
            MenuItem(mainMenu, 2, 18).Hidden = !ModDeclare.bNewfeatures;
            // Both of these items run the same handler, just as items 4 and 12 of the View menu
            // both run Collapse.
            MenuItem(mainMenu, 2, 13).Activated += ModMain2.ShowMyRepertory;
            MenuItem(mainMenu, 2, 14).Activated += ModMain2.ShowMyRepertory;
            MenuItem(mainMenu, 2, 17).Activated += ModMain2.AddUserRubric;
            MenuItem(mainMenu, 2, 18).Activated += ModMain2.EditUserRubric;
            MenuItem(mainMenu, 2, 21).Activated += ModMain2.AddEditDelete;
            MenuItem(mainMenu, 2, 23).Activated += ModMain2.Delete;

            //Browse menu
            MenuItem(mainMenu, 3, 0).Activated += ModMain2.OpenBrowseRep;
            MenuItem(mainMenu, 3, 1).Activated += ModMain2.OpenBrowseMM;
            MenuItem(mainMenu, 3, 2).Activated += ModMain2.OpenBrowseRx;
            MenuItem(mainMenu, 3, 3).Activated += ModMain2.OpenBrowseDict;

            //View menu
            MenuItem(mainMenu, 4, 4).Activated += ModMain.Collapse;
            MenuItem(mainMenu, 4, 8).Activated += controller.Window.ShowHide;
            MenuItem(mainMenu, 4, 9).Activated += ModMain2.ShowRemedies;
            MenuItem(mainMenu, 4, 11).Activated += ModMain2.ShowRepOrder;
            MenuItem(mainMenu, 4, 12).Activated += ModMain.Collapse;
            MenuItem(mainMenu, 4, 13).Activated += ModMain2.DragBackToRubric;
            MenuItem(mainMenu, 4, 14).Activated += ModMain2.ShowAuthor;
            MenuItem(mainMenu, 4, 15).Hidden = true;
            MenuItem(mainMenu, 4, 16).Activated += ModMain2.ShowMMOrder;

            //Search menu
            MenuItem(mainMenu, 5, 0).Activated += ModMain2.OpenSearchRep;
            MenuItem(mainMenu, 5, 1).Activated += ModMain2.OpenSearchMM;
            MenuItem(mainMenu, 5, 2).Activated += ModMain2.OpenSearchRx;
            MenuItem(mainMenu, 5, 3).Activated += ModMain2.OpenSearchDict;
            MenuItem(mainMenu, 5, 5).Activated += ModMain2.OpenRxComp;
            MenuItem(mainMenu, 5, 6).Activated += ModMain2.OpenPV;

            //Tools menu
            MenuItem(mainMenu, 6, 0).Activated += controller.Window.Repertorize_Click;
            MenuItem(mainMenu, 6, 1).Activated += ModMain2.ShowInsights;
            MenuItem(mainMenu, 6, 2).Activated += ModMain2.ShowThemes;
            MenuItem(mainMenu, 6, 3).Activated += ModMain2.ShowPreferences;

            //Help menu
            MenuItem(mainMenu, 8, 1).Activated += ModMain2.OpenWebsite;
            MenuItem(mainMenu, 8, 2).Activated += ModMain2.OpenKeyShortcuts;
            MenuItem(mainMenu, 8, 3).Activated += ModMain2.BuyWebsite;
            MenuItem(mainMenu, 8, 4).Activated += ModMain2.RegisterWebsite;
            MenuItem(mainMenu, 8, 5).Activated += ModMain2.ReadLatest;
            MenuItem(mainMenu, 8, 7).Hidden = true;
            MenuItem(mainMenu, 8, 8).Activated += ModMain2.RefreshLicence;
            MenuItem(mainMenu, 8, 9).Activated += ModMain2.Deactivate;
            MenuItem(mainMenu, 8, 10).Activated += ModMain2.Password;
            MenuItem(mainMenu, 8, 12).Activated += ModMain2.OpenAbout;
            ModMain2.WriteLog("AppDelegate, Line 4", "Open menu");

            ModMain2.WriteLog("AppDelegate, Line 5", "Sl resize");
            if (controller != null)
            {
                controller.Window.sl1.ViewDidEndLiveResize();
                controller.Window.sl1.ViewDidEndLiveResize();
            }
            ModMain2.WriteLog("AppDelegate, Line 6", "Resize");
            ModMain2.ResizeWindow();
            // bLoading is cleared only after the window, the menu bindings and the resize are
            // done.
            ModDeclare.bLoading = false;
        }
    }
}
