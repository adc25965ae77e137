/*
 * A modal window showing a PTImage view with Filter, Cancel, Clear and Info buttons, all handled
 * by Command1_Click. lPer holds the working selection. Filter copies it into frc.asPer, updates
 * the "Periodic" menu check and the filter menu title, rebuilds the chart rubrics and redraws four
 * chart views. Cancel closes without copying, Clear empties lPer, and Info opens an RTF
 * description for exactly one selected item. frc and m must be set before a click, and closing the
 * window stops the modal session through FptDelegate.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Mono.Data.Sqlite;
using System.Data;
using System.Collections.Generic;


namespace GalroVex {
    public partial class FrmPT : NSWindow {
		#region Constructors

		// Called when created from unmanaged code
		public FrmPT () {
		}
		
		// Called when created from unmanaged code
		public FrmPT (IntPtr handle) : base (handle) {
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FrmPT (NSCoder coder) : base (coder) {
		}
		#endregion


		/// <summary>
		/// Chart window whose asPer list and views the Filter button updates.
		/// </summary>
		internal FrmRepChart frc;
		/// <summary>
		/// Menu item whose owning menu is scanned for checked items after filtering.
		/// </summary>
		internal NSMenuItem m;
		private PTImage imv;

        /// <summary>
        /// Working selection, copied to frc.asPer only on Filter, so Cancel discards it.
        /// </summary>
        internal List<ModDeclare.PerData> lPer = new List<ModDeclare.PerData>();

        public override void AwakeFromNib()
        {
            Delegate = new FptDelegate();
            base.AwakeFromNib();
            ModMain.SetLocalText(this);
            // The image view is 1000 by 536 points, and the buttons below sit 4 points to its
            // right.
            imv = new PTImage(new CGRect(ContentView.Frame.Left, ContentView.Frame.Top + 10, 1000, 536));
            ContentView.AddSubview(imv);
            NSButton Command1 = new NSButton(new CGRect(imv.Frame.Width + 4, 320, 80, 24)) { Tag = 0, Title = ModLocal.GetLocalString("Filter") };
            ContentView.AddSubview(Command1);
            Command1.Activated += Command1_Click;
            NSButton Command2 = new NSButton(new CGRect(imv.Frame.Width + 4, 290, 80, 24)) { Tag = 1, Title = ModLocal.GetLocalString("Cancel") };
            ContentView.AddSubview(Command2);
            Command2.Activated += Command1_Click;
            NSButton Command3 = new NSButton(new CGRect(imv.Frame.Width + 4, 260, 80, 24)) { Tag = 2, Title = ModLocal.GetLocalString("Clear") };
            ContentView.AddSubview(Command3);
            Command3.Activated += Command1_Click;
            NSButton Command4 = new NSButton(new CGRect(imv.Frame.Width + 4, 230, 80, 24)) { Tag = 3, Title = ModLocal.GetLocalString("Info") };
            ContentView.AddSubview(Command4);
            Command4.Activated += Command1_Click;
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            // The tooltip shows the mouse event's text description.
            ContentView.ToolTip = theEvent.ToString();
        }

        internal void Command1_Click(object sender, EventArgs e) {
			// Tag 0 is Filter, 1 Cancel, 2 Clear and 3 Info.
			nint nIndex = ((NSButton)sender).Tag;
			int i = 0;

			if (nIndex == 0) {
				// Clearing and re-adding keeps frc.asPer as its own list object, so a later Clear
				// that replaces lPer does not reach it.
				frc.asPer.Clear();
                foreach (ModDeclare.PerData pd in lPer)
                {
					frc.asPer.Add(pd);
				}
				// Close fires FptDelegate.WillClose, but this method keeps running and finishes
				// the menu and redraw work below.
				Close();

                // Periodic menu
                if (frc.asPer.Count == 0) {
                    // Only an empty selection unchecks "Periodic"; a non-empty one leaves its
                    // state as it is.
                    m.Menu.ItemWithTitle(ModLocal.GetLocalString("Periodic")).State = NSCellStateValue.Off;
                }

                // Changing Filter Settings
                int nTemp = 0;
                // Counts checked items across the whole menu that contains m. With two items on,
                // nTemp is 2 and the title reads "Filtered"; with none it reads "None".
                foreach (NSMenuItem mi in m.Menu.Items) {
                    if (mi.State == NSCellStateValue.On) {
                        nTemp += 1;
                    }
                }
                frc.vwSettings.mnu3.Title = nTemp == 0 ? ModLocal.GetLocalString("None") : ModLocal.GetLocalString("Filtered");

                frc.PrepareRCRubrics(true);

                // The settings, remedies, data and rubrics views are redrawn so they reflect the
                // rebuilt rubrics.
                frc.vwSettings.SetNeedsDisplayInRect(frc.vwSettings.Frame);
                frc.vwRemedies.SetNeedsDisplayInRect(frc.vwRemedies.Frame);
                frc.vwData.SetNeedsDisplayInRect(frc.vwData.Frame);
                frc.vwRubrics.SetNeedsDisplayInRect(frc.vwRubrics.Frame);

			} 
			else if (nIndex == 1) 
			{
				Close();
			} 
			else if (nIndex == 2) 
			{
                // Clear touches only the working list; frc.asPer keeps its contents until Filter
                // is pressed.
                lPer = new List<ModDeclare.PerData>();
				imv.SetNeedsDisplayInRect(imv.Frame);
			} 
			else if (nIndex == 3) 
			{
				string sFullPath = "";
				// Info acts only when exactly one item is selected. X and Y both at least 0 point
				// to a grid element, which means a family. X below 0 means a sub class 2 item, and
				// otherwise Y below 0 means sub class 1. An empty Str matches no branch.
				if (lPer.Count == 1) {
                    // This is a family member
                    if (lPer[0].X >= 0 && lPer[0].Y >= 0 && lPer[0].Str.Length > 0)
                    {
                        // The check against the Element array's bounds keeps the index in range
                        // before the lookup.
                        if (lPer[0].X <= imv.Element.GetUpperBound(0) && lPer[0].Y <= imv.Element.GetUpperBound(1))
                        {
                            // Find looks up the row by the view's sort key and returns -1 when
                            // there is no match.
                            i = imv.dv.Find(imv.Element[lPer[0].X, lPer[0].Y].nNum);
                            if (i > -1 && imv.dv[i]["Family Code"] != null)
                            {
                                // The family's RTF file name comes from the column named by
                                // ModDeclare.sFamilyText. If that file is missing, the "Family
                                // Text" column is used instead.
                                DataView dvFamily = ModGlobal.FillDataView("Select * from Families where [Family Code]=" + Convert.ToInt32(imv.dv[i]["Family Code"]).ToString() + ";", ModDeclare.SQLiteConnection1);
                                sFullPath = ModDeclare.sLibPath + "Families" + System.IO.Path.DirectorySeparatorChar + dvFamily[0][ModDeclare.sFamilyText].ToString() + ".rtf";
                                if (!System.IO.File.Exists(sFullPath)) {
                                    sFullPath = ModDeclare.sLibPath + "Families" + System.IO.Path.DirectorySeparatorChar + dvFamily[0]["Family Text"].ToString() + ".rtf";
                                }
                            }
                        }
                    }
                    // this is a sub class 2 item
                    else if (lPer[0].X < 0 && lPer[0].Str.Length > 0)
                    {
                        // The file name is the English form of Str, looked up under "Sub Class 2",
                        // in the Kingdoms folder.
                        sFullPath = ModDeclare.sLibPath + "Kingdoms" + System.IO.Path.DirectorySeparatorChar + ModMain2.GetEnglishString(lPer[0].Str, "Sub Class 2") + ".rtf";
                        if (!System.IO.File.Exists(sFullPath)) {
                            sFullPath = ModDeclare.sLibPath + "Kingdoms" + System.IO.Path.DirectorySeparatorChar + ModMain2.GetEnglishString(lPer[0].Str, "Sub Class 2") + ".rtf";
                        }
                    }
                    // is a sub class 1 item
                    else if (lPer[0].Y < 0 && lPer[0].Str.Length > 0)
                    {
                        sFullPath = ModDeclare.sLibPath + "Kingdoms" + System.IO.Path.DirectorySeparatorChar + ModMain2.GetEnglishString(lPer[0].Str, "Sub Class 1") + ".rtf";
                        if (!System.IO.File.Exists(sFullPath)) {
                            sFullPath = ModDeclare.sLibPath + "Kingdoms" + System.IO.Path.DirectorySeparatorChar + ModMain2.GetEnglishString(lPer[0].Str, "Sub Class 1") + ".rtf";
                        }
                    }
                    // Nothing is shown when no branch built a path.
                    if (sFullPath.Length > 0)
                    {
                        ModMain2.ShowFamKingInfo(sFullPath, this);
                    }
                }
			}

			// Runs after every button, including after Close.
			imv.SetNeedsDisplayInRect(imv.Frame);
			
		}
	}

	/// <summary>
	/// Every close of this window stops the application's modal loop.
	/// </summary>
	internal class FptDelegate :NSWindowDelegate
	{
		public override void WillClose(Foundation.NSNotification notification)
		{
            NSApplication.SharedApplication.StopModal();
		}
	}
}
