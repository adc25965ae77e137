using System;
using System.Drawing;
using System.IO;
using Foundation;
using AppKit;
using ObjCRuntime;
using Nevron.Nov.Text;
using Nevron.Nov.Text.UI;
using Nevron.Nov.UI;
using Nevron.Nov.Mac;
using AVKit;
using CoreGraphics;

namespace GalroVex
{
	public class RemedyView : NSView, INSDraggingSource
	{
        internal NRichTextView tvKey;
        internal NRichTextView tvRel;
        internal ClickImageView imView;
        internal AVPlayerView avPlayer;
        NNovWidgetHost novHost1;
        NNovWidgetHost novHost2;
        NSView tb;

        public RemedyView(CGRect rect) : base(rect)
        {            
            CGRect r = new CGRect(Frame.Left, 0, Frame.Width / 2, Frame.Height / 2);
            tvKey = new NRichTextView();
            tvKey.ContentBackgroundFill = new Nevron.Nov.Graphics.NColorFill(Nevron.Nov.Graphics.NColor.White);
            Nevron.Nov.UI.NBorder mb = new Nevron.Nov.UI.NBorder();
            mb.OuterStroke = new Nevron.Nov.Graphics.NStroke(1, Nevron.Nov.Graphics.NColor.Black);
            tvKey.Border = mb;
            tvKey.HRuler.Visibility = Nevron.Nov.UI.ENVisibility.Visible;
            tvKey.VRuler.Visibility = Nevron.Nov.UI.ENVisibility.Visible;
            tvKey.Content.Layout = Nevron.Nov.Text.ENTextLayout.WrapText;
            tvKey.KeyUp += TvKey_KeyUp;
            NRichTextCommandBarBuilder crt = new NRichTextCommandBarBuilder();
            while (crt.MenuDropDownBuilders.Count > 0) crt.MenuDropDownBuilders.RemoveAt(0);
            while (crt.ToolBarBuilders.Count > 0) crt.ToolBarBuilders.RemoveAt(0);
            RemCustomToolBarBuilder rctb = new RemCustomToolBarBuilder();
            crt.ToolBarBuilders.Insert(0, rctb);
            NWidget nb = crt.CreateUI(tvKey);
            novHost1 = new NNovWidgetHost(nb);
            novHost1.Frame = r;
            novHost1.AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable);

            AddSubview(novHost1);
            
            r = new CGRect(Frame.Left + Frame.Width / 2, Frame.Height / 2, Frame.Width / 2, Frame.Height / 2);
            tvRel = new NRichTextView();
            tvRel.HRuler.Visibility = Nevron.Nov.UI.ENVisibility.Visible;
            tvRel.VRuler.Visibility = Nevron.Nov.UI.ENVisibility.Visible;
            tvRel.Content.Layout = Nevron.Nov.Text.ENTextLayout.WrapText;
            tvRel.ContentBackgroundFill = new Nevron.Nov.Graphics.NColorFill(Nevron.Nov.Graphics.NColor.White);
            mb = new Nevron.Nov.UI.NBorder();
            mb.InnerStroke = new Nevron.Nov.Graphics.NStroke(3, Nevron.Nov.Graphics.NColor.Black);
            tvRel.Border = mb;
            tvRel.KeyUp += TvRel_KeyUp;
            crt = new NRichTextCommandBarBuilder();
            while (crt.MenuDropDownBuilders.Count > 0) crt.MenuDropDownBuilders.RemoveAt(0);
            while (crt.ToolBarBuilders.Count > 0) crt.ToolBarBuilders.RemoveAt(0);
            rctb = new RemCustomToolBarBuilder();
            crt.ToolBarBuilders.Insert(0, rctb);
            NWidget nb1 = crt.CreateUI(tvRel);
            novHost2 = new NNovWidgetHost(nb1);
            novHost2.Frame = r;
            AddSubview(novHost2);
            r = new CGRect(Frame.Left + Frame.Width / 2, Frame.Height / 2 - 24, Frame.Width / 2, 24);
            tb = new NSView(r);
            NSButton btn = new NSButton(new CGRect(0, 2, 80, 22));
            btn.Tag = 0;
            btn.Title = ModLocal.GetLocalString("Images");
            btn.BezelStyle = NSBezelStyle.ShadowlessSquare;
            btn.Activated += Lb1_Activated;
            tb.AddSubview(btn);
            btn = new NSButton(new CGRect(80, 2, 80, 22));
            btn.Tag = 1;
            btn.Title = ModLocal.GetLocalString("Audio");
            btn.BezelStyle = NSBezelStyle.ShadowlessSquare;
            btn.Activated += Lb1_Activated;
            tb.AddSubview(btn);
            btn = new NSButton(new CGRect(160, 2, 80, 22));
            btn.Tag = 2;
            btn.Title = ModLocal.GetLocalString("Video");
            btn.BezelStyle = NSBezelStyle.ShadowlessSquare;
            btn.Activated += Lb1_Activated;
            tb.AddSubview(btn);
            btn = new NSButton(new CGRect(240, 2, 80, 22));
            btn.Tag = 3;
            btn.Title = ModLocal.GetLocalString("Add/remove");
            btn.BezelStyle = NSBezelStyle.ShadowlessSquare;
            btn.Activated += Lb1_Activated;
            tb.AddSubview(btn);
            btn = new NSButton(new CGRect(320, 2, 80, 22));
            btn.Tag = 4;
            btn.Title = ModLocal.GetLocalString("Copy");
            btn.BezelStyle = NSBezelStyle.ShadowlessSquare;
            btn.Activated += Lb1_Activated;
            tb.AddSubview(btn);
            AddSubview(tb);
            r = new CGRect(0, 0, Frame.Width / 2, Frame.Height / 2 - 24);
            avPlayer = new AVPlayerView();
            avPlayer.Frame = r;
            avPlayer.AutoresizesSubviews = true;
            avPlayer.Hidden = true;
            imView = new ClickImageView();            
            imView.Frame = new CGRect(Frame.Left + Frame.Width / 2, 0, Frame.Width / 2, Frame.Height / 2 - 24);
            imView.AutoresizesSubviews = true;
            imView.AddSubview(avPlayer);
            imView.Activated += ImView_Activated;
            AddSubview(imView);
        }

        public override void KeyDown(NSEvent theEvent)
        {
            if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.AlternateKeyMask)) {
                switch (theEvent.KeyCode)
                {
                    case 8: // rx comparison
                        MainWindow mm = (MainWindow)Window;
                        mm.OpenRxComp();
                        break;
                    case 3: // search
                        mm = (MainWindow)Window;
                        mm.OpenSearch(); 
                        break;
                    case 35: // patients
                        mm = (MainWindow)Window;
                        mm.OpenPatients();
                        break;
                    case 15: // rrem
                        ModDeclare.nTabCtlIndex = 1;
                        ModDeclare.mainWindowController.Window.TabView1.SelectAt(0);
                        break;
                    case 7: // rcls           
                        ModDeclare.nTabCtlIndex = 3;
                        ModDeclare.mainWindowController.Window.TabView1.SelectAt(2);
                        break;
                    case 43: // prefs
                        ModMain2.ShowPreferences(new object(), new EventArgs()); 
                        break;
                    case 46: // mmind
                        ModDeclare.nTabCtlIndex = 2;
                        ModDeclare.mainWindowController.Window.TabView1.SelectAt(1);
                        break;
                    case 4:
                    case 5:
                    case 6:
                        break;
                    case 2: // partial
                        ModDeclare.nTabCtlIndex = 4;
                        ModDeclare.mainWindowController.Window.TabView1.SelectAt(3);
                        break;
                    case 38: // chapfind
                        ClsfmDRAVIRIO.ShowChapterFind();
                        break;
                }                
            }
        }

        private void Lb1_Activated(object sender, EventArgs e)
        {
            CGPoint p = ConvertPointFromView(((NSButton)sender).Superview.Frame.Location, this.Superview);
            p.X = ((NSButton)sender).Frame.Left + ((NSButton)sender).Superview.Superview.Frame.Left + ((NSButton)sender).Superview.Superview.Frame.Width/2;
            OpenMenu(p, (NSButton)sender);            
        }

        private void ImView_Activated(object sender, EventArgs e)
        {         
        }

        public override void ViewDidEndLiveResize()
        {
            base.ViewDidEndLiveResize();
            CGRect r = Frame;
            Subviews[0].Frame = new CGRect(0, 0, r.Width / 2, r.Height / 2);
            Subviews[1].Frame = new CGRect(r.Width / 2, r.Height / 2, r.Width / 2, r.Height / 2);
            Subviews[2].Frame = new CGRect(r.Width / 2, r.Height / 2 - 24, r.Width / 2, 24);
            Subviews[3].Frame = new CGRect(r.Width / 2, 0, r.Width / 2, r.Height / 2 - 24);
        }

        internal void OpenMenu(CGPoint p, NSButton b)
        {
            RemedyPopUpRxMulti rpu = new RemedyPopUpRxMulti();
            MainWindow mm = (MainWindow)Window;
            BookChap bcRow = (BookChap)mm.vwBookView.ItemAtRow(mm.vwBookView.SelectedRow);            
            rpu.nOwner = (int)b.Tag;
            if (bcRow != null)
            {
                string sSelector;
                bool bPopUp = false;
                // Get all audio/images/video for this chapter
                if (rpu.nOwner == 3)
                {
                    sSelector = ModLocal.GetLocalString("Add");
                    NSMenuItem mExit = new NSMenuItem(Path.GetFileNameWithoutExtension(sSelector));
                    mExit.Activated += MnuPURMMAdd_Click1;
                    mExit.Tag = rpu.nOwner;
                    mExit.ToolTip = sSelector;
                    rpu.AddItem(mExit);
                    sSelector = ModLocal.GetLocalString("Remove");
                    mExit = new NSMenuItem(Path.GetFileNameWithoutExtension(sSelector));
                    mExit.Activated += MnuPURMMDel_Click1;
                    mExit.Tag = rpu.nOwner;
                    mExit.ToolTip = sSelector;
                    rpu.AddItem(mExit);
                    bPopUp = true;
                }
                else
                {
                    // Read library also
                    sSelector = ModDeclare.sLibPath + "media" + Path.DirectorySeparatorChar;
                    string[] sFiles = System.IO.Directory.GetFiles(sSelector, "*" + bcRow.ChapCode.ToString("0000000") + ".*");
                    sSelector = "";
                    if (sFiles.GetLength(0) > 0)
                    {
                        for (int n = 0; n < sFiles.GetLength(0); n++)
                        {
                            sSelector = "";
                            if (rpu.nOwner == 0)
                            {
                                if (sFiles[n].ToLower().EndsWith("bmp") || sFiles[n].ToLower().EndsWith("dib") || sFiles[n].ToLower().EndsWith("jpg") || sFiles[n].ToLower().EndsWith("png") || sFiles[n].ToLower().EndsWith("gif")) sSelector = sFiles[n];
                            }
                            if (rpu.nOwner == 1)
                            {
                                if (sFiles[n].ToLower().EndsWith("wav") || sFiles[n].ToLower().EndsWith("mp3")) sSelector = sFiles[n];
                            }
                            if (rpu.nOwner == 2)
                            {
                                if (sFiles[n].ToLower().EndsWith("mpg") || sFiles[n].ToLower().EndsWith("avi") || sFiles[n].ToLower().EndsWith("mp4") || sFiles[n].ToLower().EndsWith("mov")) sSelector = sFiles[n];
                            }
                            if (rpu.nOwner == 3)
                            {
                                ModMain.ShowMessage(ModLocal.GetLocalString("Not yet implemented"));
                            }
                            else if (rpu.nOwner == 4)
                            {
                                NSPasteboard pp = NSPasteboard.GeneralPasteboard;
                                if (ModDeclare.mainWindowController.Window.rxdv.avPlayer.Hidden == true)
                                {
                                    pp.ClearContents();
                                    pp.WriteObjects(new NSImage[] { imView.Image });
                                }
                                else
                                {
                                    ModMain.ShowMessage(ModLocal.GetLocalString("Unable to copy media files. Select an image to copy."));
                                }
                            }
                            if (sSelector.Length > 0)
                            {
                                NSMenuItem mExit = new NSMenuItem(Path.GetFileNameWithoutExtension(sSelector));
                                mExit.Activated += rpu.MMClick;
                                mExit.Tag = rpu.nOwner;
                                mExit.ToolTip = sSelector;
                                rpu.AddItem(mExit);
                                bPopUp = true;
                            }
                        }
                    }
                    // Read the current working database also
                    if (Directory.Exists(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar))
                    {
                        sFiles = System.IO.Directory.GetFiles(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar, "*" + bcRow.ChapCode.ToString("0000000") + "*.*");
                        if (sFiles.GetLength(0) > 0)
                        {
                            for (int n = 0; n < sFiles.GetLength(0); n++)
                            {
                                sSelector = "";
                                if (rpu.nOwner == 0)
                                {
                                    if (sFiles[n].ToLower().EndsWith("bmp") || sFiles[n].ToLower().EndsWith("dib") || sFiles[n].ToLower().EndsWith("jpg") || sFiles[n].ToLower().EndsWith("png") || sFiles[n].ToLower().EndsWith("gif")) sSelector = sFiles[n];
                                }
                                if (rpu.nOwner == 1)
                                {
                                    if (sFiles[n].ToLower().EndsWith("wav") || sFiles[n].ToLower().EndsWith("mp3")) sSelector = sFiles[n];
                                }
                                if (rpu.nOwner == 2)
                                {
                                    if (sFiles[n].ToLower().EndsWith("mpg") || sFiles[n].ToLower().EndsWith("avi") || sFiles[n].ToLower().EndsWith("mp4") || sFiles[n].ToLower().EndsWith("mov")) sSelector = sFiles[n];
                                }
                                if (rpu.nOwner == 3)
                                {
                                    ModMain.ShowMessage(ModLocal.GetLocalString("Not yet implemented"));
                                }
                                else if (rpu.nOwner == 4)
                                {
                                    NSPasteboard pp = NSPasteboard.GeneralPasteboard;
                                    if (ModDeclare.mainWindowController.Window.rxdv.avPlayer.Hidden == true)
                                    {
                                        pp.ClearContents();
                                        pp.WriteObjects(new NSImage[] { imView.Image });
                                    }
                                    else
                                    {
                                        ModMain.ShowMessage(ModLocal.GetLocalString("Unable to copy media files. Select an image to copy."));
                                    }
                                }
                                if (sSelector.Length > 0)
                                {
                                    NSMenuItem mExit = new NSMenuItem(Path.GetFileNameWithoutExtension(sSelector));
                                    mExit.Activated += rpu.MMClick;
                                    mExit.Tag = rpu.nOwner;
                                    mExit.ToolTip = sSelector;
                                    rpu.AddItem(mExit);
                                    bPopUp = true;
                                }
                            }
                        }
                    }
                }
                if (bPopUp == true) rpu.PopUpMenu(rpu.ItemAt(0), p, this);
            }
        }

        internal void MnuPURMMAdd_Click1(object sender, EventArgs e)
        {
            string str;
            string sNewFile = null;
            string sFile = null;
            string sNo = null;

            int nCnt = 0;
            System.Data.DataTable da = null;
            System.Data.DataView dv = null;
            NSOpenPanel op = new NSOpenPanel();
            MainWindow mm = (MainWindow)Window;
            BookChap bcRow = (BookChap)mm.vwBookView.ItemAtRow(mm.vwBookView.SelectedRow);
            sNo = bcRow.ChapCode.ToString(); // Remedy_Number

            ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT Remedies.Remedy_Number, Abbreviation FROM Remedies;", ModDeclare.SQLiteConnection1);
            da = new System.Data.DataTable();
            ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(da);
            dv = new System.Data.DataView(da);
            dv.RowFilter = "Remedy_Number=" + sNo;

            if (!System.IO.Directory.Exists(ModDeclare.sDocPath + "media"))
                System.IO.Directory.CreateDirectory(ModDeclare.sDocPath + "media");
            op.Title = ModLocal.GetLocalString("Add multimedia");
            op.Directory = ModDeclare.sDocPath + "media";
            op.AllowedFileTypes = new string[] { "bmp","dib", "jpg", "gif", "png", "avi", "mov", "mpg", "mp3", "wav", "mp4" };
            if (op.RunModal() != 0)
            {
                sFile = op.Filename;
                if (sFile.Length > 0)
                {
                    int n = System.Convert.ToInt32(dv[0][0]);
                    sNo = n.ToString("0000000");                                          
                    str = sFile.Substring(sFile.Length-3).ToLower();
                    if (str == "bmp" || str == "dib" || str == "jpg" || str == "gif" || str == "png")
                    {
                        sNewFile = ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar + "p" + sNo + "_user." + str;
                        nCnt = 0;
                        while (System.IO.File.Exists(sNewFile))
                        {
                            nCnt++;
                            sNewFile = ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar + "p" + sNo + "_user" + nCnt.ToString() + "." + str;
                        }
                    }
                    else
                    {
                        sNewFile = ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar + "s" + sNo + "_user." + str;
                        nCnt = 0;
                        while (System.IO.File.Exists(sNewFile))
                        {
                            nCnt++;
                            sNewFile = ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar + "s" + sNo + "_user" + nCnt.ToString() + "." + str;
                        }
                    }
                    System.IO.File.Copy(sFile, sNewFile);
                    mm.LoadOVData(mm.vwBookView);
                    mm.rxdv.SetNeedsDisplayInRect(mm.rxdv.Frame);
                }
            }
            if (dv != null) dv.Dispose();
            if (da != null) da.Dispose();
            if (ModDeclare.SQLiteDataAdapter1 != null) ModDeclare.SQLiteDataAdapter1.Dispose();
            if (ModDeclare.SQLiteCommand1 != null) ModDeclare.SQLiteCommand1.Dispose();
            op.Dispose();
        }

        internal void MnuPURMMDel_Click1(object sender, EventArgs e)
        {
            MainWindow mm = (MainWindow)Window;
            BookChap bcRow = (BookChap)mm.vwBookView.ItemAtRow(mm.vwBookView.SelectedRow);
            frmMultiMediaController frmMMc = new frmMultiMediaController();
            frmMMc.nIndex = (bcRow.ChapCode);
            NSApplication.SharedApplication.RunModalForWindow(frmMMc.Window);
            frmMMc.Dispose();
            
            CleanUpTmpFiles();
            mm.LoadOVData(mm.vwBookView);
        }

        private void CleanUpTmpFiles() {
            string[] sFiles = System.IO.Directory.GetFiles(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar, "bmps*.tmp");
            int n = 0;
            try
            {
                for (n = 0; n <= sFiles.GetUpperBound(0); n++)
                {
                    System.IO.File.Delete(sFiles[n]);
                }
                sFiles = System.IO.Directory.GetFiles(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar, "bmpp*.tmp");
                for (n = 0; n <= sFiles.GetUpperBound(0); n++)
                {
                    System.IO.File.Delete(sFiles[n]);
                }
            }
            catch (Exception ee)
            {
                string strz = ee.Message;
            }

        }

        private void TvKey_KeyUp(NKeyEventArgs arg)
        {            
            ModDeclare.dirty1 = true;
        }

        private void TvRel_KeyUp(NKeyEventArgs arg)
        {
            ModDeclare.dirty2 = true;
        }

        public override bool InLiveResize
        {
            get
            {
                ((AppKit.NSView)imView).SetFrameOrigin(new CGPoint(Frame.Width / 2, 0));
                ((AppKit.NSView)imView).SetFrameSize(new CGSize(Frame.Width / 2, Frame.Height / 2 - 24));
                avPlayer.SetFrameSize(imView.Frame.Size);
                tb.SetFrameOrigin(new CGPoint(Frame.Left + Frame.Width / 2, Frame.Height / 2-24));
                tb.SetFrameSize(new CGSize(Frame.Width / 2, 24));  
                CGRect r=new CGRect (Frame.Left + Frame.Width / 2, Frame.Height / 2, Frame.Width / 2, Frame.Height / 2);
                novHost2.SetFrameOrigin(r.Location);
                novHost2.SetFrameSize(r.Size);
                r = new CGRect(Frame.Left, 0, Frame.Width / 2, Frame.Height / 2);
                novHost1.SetFrameOrigin(r.Location);
                novHost1.SetFrameSize(r.Size);
                return base.InLiveResize;
            }
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            if (this.Hidden) return;
            ModDeclare.MyFont mfont;
            ModDeclare.MyFont tfont;
            ModDeclare.MyFont wfont;
            ModDeclare.MyFont hfont;
            mfont = new ModDeclare.MyFont();
            tfont = new ModDeclare.MyFont();
            wfont = new ModDeclare.MyFont();
            hfont = new ModDeclare.MyFont();

            ModLoadSave.LoadFontSettings("Remedy Screen Font", (nfloat)ModDeclare.nFontSize[1], ref mfont);
            ModLoadSave.LoadFontSettings("Remedy Full Font", (nfloat)ModDeclare.nFontSize[1], ref tfont);
            ModLoadSave.LoadFontSettings("Remedy Common Font", (nfloat)ModDeclare.nFontSize[1], ref wfont);
            ModLoadSave.LoadFontSettings("Remedy Header Font", (nfloat)ModDeclare.nFontSize[1], ref hfont);
            
            base.DrawRect(dirtyRect);

            ModDeclare.cBackColorLeft.DrawSwatchInRect(dirtyRect);
            NSColor.Black.DrawSwatchInRect(new CGRect(dirtyRect.Width / 2 - 2, 0, 3, dirtyRect.Height));
            NSColor.Black.DrawSwatchInRect(new CGRect(0, dirtyRect.Height / 2-1, dirtyRect.Width, 2));

            DiscardCursorRects();
            System.Data.DataTable ddta = null;
            System.Data.DataTable gdta = null;
            System.Data.DataTable fdta = null;
            System.Data.DataView dv = null;
            System.Data.DataView fdv = null;
            System.Data.DataView gdv = null;
            CGPoint pBar = new CGPoint();
            int nGCnt = 0;
            int nFCnt = 0;
            int nClsCnt = 0;
            int nClass = 0;
            int nWidth;
            int nAllHeight = (int)((Frame.Height) - 5 * ModDeclare.fFont.CapHeight);
            CGRect cgr = new CGRect();
            CGSize cgs = new CGSize();
            nfloat pObjHeight = 0F;

            ddta = null;
            dv = null;
            gdta = null;
            gdv = null;
            fdta = null;
            fdv = null;
            try
            {                
                NSString ns = new NSString(ModDeclare.sRemedy);
                nWidth = System.Convert.ToInt32(Frame.Width / (nfloat)2);
                ModDeclare.arrRemedy = null;
                ModDeclare.arrRemedy = new ModDeclare.Hyper[1];
                ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Generals;", ModDeclare.SQLiteConnection1);
                gdta = new System.Data.DataTable("Gen");
                ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(gdta);
                gdv = new System.Data.DataView(gdta);
                gdv.Sort = "[Generals Code]";
                ModDeclare.SQLiteCommand1.Dispose();
                ModDeclare.SQLiteDataAdapter1.Dispose();
                ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Families;", ModDeclare.SQLiteConnection1);
                fdta = new System.Data.DataTable("Fam");
                ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(fdta);
                fdv = new System.Data.DataView(fdta);
                fdv.Sort = "[Family Code]";
                nClass = -1;

                string ss = "SELECT Remedies.*, Remedies.[Sub-Class 2] AS SCN2, Classifications.[" + ModDeclare.sClassText + "], [Sub Class 1].[" + ModDeclare.sSubClass1Name + "], [Sub Class 2].[" + ModDeclare.sSubClass2Name
                    + "] FROM ((Remedies  Left Join [Sub Class 2] on  Remedies.[Sub-Class 2]=[Sub Class 2].[Sub-Class 2 Ref]) LEFT JOIN [Sub Class 1] on  Remedies.[Sub-Class 1]=[Sub Class 1].[Sub Class 1 Ref]) Left JOIN Classifications ON Remedies.Classification=Classifications.[Class Code] ;";
                
                ModDeclare.SQLiteCommand1.Dispose();
                ModDeclare.SQLiteDataAdapter1.Dispose();
                ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand(ss, ModDeclare.SQLiteConnection1);
                
                ddta = new System.Data.DataTable("Class");
                ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(ddta);
                dv = new System.Data.DataView(ddta);
                dv.RowFilter = "Abbreviation='" + (string)ns + "'";
                NSStringAttributes sast = new NSStringAttributes();
                sast=ModMain.SetColorFontBold(mfont);
                if (dv.Count > 0)
                {
                    cgs = NSStringDrawing_NSString.StringSize(ns,sast);
                    cgr.Width = cgs.Width;
                    cgr.Height = cgs.Height;
                    cgr.Y = nAllHeight;                    
                    NSStringDrawing_NSString.DrawAtPoint(ns, new CGPoint(0, (float)nAllHeight),sast);
                    if (cgs.Height < 10) cgr.Height = 10;
                    sast = ModMain.SetColorFont(tfont);
                    sast.ForegroundColor = tfont.Colour;
                    nClass++;
                    System.Array.Resize(ref ModDeclare.arrRemedy, nClass + 1);
                    DrawRemedyInfo(nClass, dv[0], "Long_Name", (float)(nWidth * 0.05), (float)(cgr.Top - cgr.Height), sast);
                    cgr = ModDeclare.arrRemedy[nClass].Rect;
                    sast = ModMain.SetColorFont(wfont);
                    sast.ForegroundColor = wfont.Colour;
                    nClass++;
                    System.Array.Resize(ref ModDeclare.arrRemedy, nClass + 1);
                    DrawRemedyInfo(nClass, dv[0], "Common Name", (float)(nWidth * 0.05), (float)(cgr.Top - cgr.Height), sast);
                    cgr= ModDeclare.arrRemedy[nClass].Rect;
                    cgr.Y -= sast.Font.CapHeight;
                    sast = ModMain.SetColorFont(wfont);
                    sast.ForegroundColor = NSColor.Blue;
                    nClass++;
                    System.Array.Resize(ref ModDeclare.arrRemedy, nClass + 1);
                    DrawRemedyInfo(nClass, dv[0], ModDeclare.sClassText, (float)(nWidth * 0.05), (float)(cgr.Top - cgr.Height), sast);
                    AddCursorRect(ModDeclare.arrRemedy[nClass].Rect, NSCursor.PointingHandCursor);
                    cgr = ModDeclare.arrRemedy[nClass].Rect;
                    nClass++;
                    System.Array.Resize(ref ModDeclare.arrRemedy, nClass + 1);
                    DrawRemedyInfo(nClass, dv[0], ModDeclare.sSubClass1Name, (float)(nWidth * 0.1), (float)(cgr.Top - cgr.Height), sast);
                    AddCursorRect(ModDeclare.arrRemedy[nClass].Rect, NSCursor.PointingHandCursor);
                    cgr = ModDeclare.arrRemedy[nClass].Rect;
                    if (cgr.Bottom > Frame.Height / 2 - 1)
                    {
                        nClass++;
                        System.Array.Resize(ref ModDeclare.arrRemedy, nClass + 1);
                        DrawRemedyInfo(nClass, dv[0], ModDeclare.sSubClass2Name, (float)(nWidth * 0.15), (float)(cgr.Top - cgr.Height), sast);
                        AddCursorRect(ModDeclare.arrRemedy[nClass].Rect, NSCursor.PointingHandCursor);
                        cgr = ModDeclare.arrRemedy[nClass].Rect;
                    }
                    // draw fam name(s)
                    if (cgr.Bottom > Frame.Height / 2 - 1)
                    {
                        ns = (NSString)"";
                        cgr.X = (float)(nWidth * 0.05);
                        cgr.Y = cgr.Top - sast.Font.CapHeight + 2;
                        pObjHeight = cgr.Bottom;
                        cgr.Width = 0;
                        cgr.Height = 0;
                        pBar = new CGPoint((Frame.Width) * 0.20, (float)(cgr.Top - 6));
                        for (nGCnt = 1; nGCnt <= ModDeclare.nCntFamilies; nGCnt++)
                        {
                            if (!System.Convert.IsDBNull(dv[0]["Family_" + nGCnt.ToString()]))
                            {
                                nFCnt = int.Parse(dv[0]["Family_" + nGCnt.ToString()].ToString());
                                if (nFCnt > 1)
                                {
                                    nClsCnt = fdv.Find(nFCnt);
                                    if (nClsCnt > -1)
                                    {
                                        nClass++;
                                        System.Array.Resize(ref ModDeclare.arrRemedy, nClass + 1);
                                        if (cgr.Right + NSStringDrawing_NSString.StringSize((NSString)(" " + fdv[nClsCnt][ModDeclare.sFamilyText].ToString()), sast).Width > Frame.Width)
                                        {
                                            cgr.X = (float)(nWidth * 0.05);
                                            cgr.Y = cgr.Top - cgr.Height - 6;
                                            cgr.Width = 0;
                                            cgr.Height = 0;
                                        }
                                        else
                                        {
                                            if (nGCnt > 1)
                                            {
                                                cgs = NSStringDrawing_NSString.StringSize((NSString)" ", sast);
                                                cgr.Width = cgs.Width;
                                                cgr.Height = cgs.Height;
                                                NSStringDrawing_NSString.DrawInRect((NSString)" ", cgr, sast);
                                            }
                                            else
                                            {
                                                cgr.Y -= 6;
                                            }
                                        }
                                        DrawRemedyInfo(nClass, fdv[nClsCnt], ModDeclare.sFamilyText, (float)(cgr.Right), (float)(cgr.Top - cgr.Height), sast);
                                        AddCursorRect(ModDeclare.arrRemedy[nClass].Rect, NSCursor.PointingHandCursor);
                                        cgr = ModDeclare.arrRemedy[nClass].Rect;
                                        cgr.X = cgr.Left + cgr.Width;
                                        if (cgr.X > Frame.Width)
                                        {
                                            cgr.X = 0;
                                            cgr.Y = cgr.Top - cgr.Height;
                                            pObjHeight = cgr.Y;
                                        }
                                    }
                                    if (cgr.Left > pBar.X) pBar.X = (float)cgr.X + 8;
                                }
                            }
                        }
                        sast.SetUnderlineStyle(NSUnderlineStyle.Single, 0, true);
                        ns = (NSString)"";
                        cgr.X = (float)(nWidth * 0.05);
                        cgr.Y = cgr.Top - 4;
                        pObjHeight = cgr.Y;
                        cgr.Width = 0;
                        cgr.Height = 0;
                        for (nGCnt = 1; nGCnt <= ModDeclare.nCntGenerals; nGCnt++)
                        {
                            if (!System.Convert.IsDBNull(dv[0]["General_" + nGCnt.ToString()]))
                            {
                                nFCnt = int.Parse(dv[0]["General_" + nGCnt.ToString()].ToString());
                                if (nFCnt > 1)
                                {
                                    nClsCnt = gdv.Find(nFCnt);
                                    if (nClsCnt > -1)
                                    {
                                        nClass++;
                                        System.Array.Resize(ref ModDeclare.arrRemedy, nClass + 1);
                                        if (cgr.Right + NSStringDrawing_NSString.StringSize((NSString)(" " + gdv[nClsCnt][ModDeclare.sGeneralsText].ToString()), sast).Width > Frame.Width / 2)
                                        {
                                            cgr.X = (float)(nWidth * 0.05);
                                            cgr.Y = cgr.Top - cgr.Height;
                                            cgr.Width = 0;
                                            cgr.Height = 0;
                                        }
                                        else
                                        {
                                            if (nGCnt > 0)
                                            {
                                                cgs = NSStringDrawing_NSString.StringSize((NSString)" ", sast);
                                                cgr.Width = cgs.Width;
                                                cgr.Height = cgs.Height;
                                                NSStringDrawing_NSString.DrawInRect((NSString)" ", cgr, sast);
                                                cgr.Y = pObjHeight - cgr.Height;
                                            }
                                        }
                                        DrawRemedyInfo(nClass, gdv[nClsCnt], ModDeclare.sGeneralsText, (float)(cgr.Right), (float)(cgr.Top - cgr.Height), sast);
                                        cgr = ModDeclare.arrRemedy[nClass].Rect;
                                        cgr.X = cgr.Left + cgr.Width;
                                        if (cgr.X > Frame.Width)
                                        {
                                            cgr.X = 0;
                                            cgr.Y = cgr.Top - cgr.Height;
                                            pObjHeight = cgr.Y;
                                        }
                                        if (cgr.Left > pBar.X) pBar.X = (float)cgr.X + 8;
                                    }
                                }
                            }
                        }
                    }
                    sast.SetUnderlineStyle(NSUnderlineStyle.None, 0, true);
                    // Indications
                    cgr.X = (float)(nWidth * 0.05);
                    cgr.Y = cgr.Top - sast.Font.CapHeight - 6;
                    cgr.Width = 0;
                    cgr.Height = 0;
                    sast = ModMain.SetColorFont(hfont);
                    sast.ForegroundColor = hfont.Colour;
                    if (cgr.Bottom > Frame.Height / 2 - 1)
                    {
                        cgr.X = (float)(nWidth * 0.05);
                        ns = (NSString)(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode34_str) + ": ");
                        if (!System.Convert.IsDBNull(dv[0]["Size"])) ns = (NSString)ModMain.GetFieldString("Type Code", int.Parse(dv[0]["Size"].ToString()), "Sizes", ModDeclare.sSizeTypeText);
                        cgs = NSStringDrawing_NSString.StringSize(ns, sast);
                        cgr.Width = cgs.Width;
                        cgr.Height = cgs.Height;
                        NSStringDrawing_NSString.DrawInRect(ns, cgr, sast);
                        cgr.X = (float)(nWidth * 0.05);
                        cgr.Y = cgr.Top - cgr.Height;
                        ns = (NSString)(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature24_str) + ": ");
                        if (!System.Convert.IsDBNull(dv[0]["StateType"])) ns = (NSString)(ns.ToString() + ModMain.GetFieldString("StateType", int.Parse(dv[0]["StateType"].ToString()), "States", ModDeclare.sStateTypeText));
                        cgs = NSStringDrawing_NSString.StringSize(ns, sast);
                        cgr.Y = cgr.Top - cgs.Height;
                        cgr.Width = cgs.Width;
                        cgr.Height = cgs.Height;
                        NSStringDrawing_NSString.DrawInRect(ns, cgr, sast);
                        cgr.Y -= ModDeclare.fFont.XHeight;
                        string sField = "Sensation";
                        if (ModDeclare.nLangNum == 2) sField = "German Sensation";
                        if (dv[0][sField].ToString().Length > 0)
                        {
                            ns = (NSString)(ModLocal.GetLocalString("Sensation") + ":" + System.Environment.NewLine + dv[0][sField].ToString());
                            NSString nns = (NSString)(ModLocal.GetLocalString("Sensation") + ":");
                            nfloat nAdd = NSStringDrawing_NSString.StringSize(nns, sast).Height;
                            cgs = NSStringDrawing_NSString.StringSize((NSString)dv[0][sField].ToString(), sast);
                            cgs.Height = (cgs.Width * cgs.Height / (Frame.Width / 2 - pBar.X - 20)) + 3 * nAdd;
                            cgs.Width = (Frame.Width / 2 - pBar.X - 20);
                            pBar.Y -= cgs.Height;
                            CGRect cgrSens = new CGRect(pBar, cgs);
                            NSStringDrawing_NSString.DrawInRect(ns, cgrSens, sast);
                            if (cgrSens.Top < cgr.Bottom) cgr.Y = cgrSens.Top - ModDeclare.fFont.CapHeight;
                        }
                        cgr.X = (float)(nWidth * 0.05);
                        cgr.Y = cgr.Top - cgr.Height;
                        ns = (NSString)ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode33_str);
                        cgs = NSStringDrawing_NSString.StringSize(ns, sast);
                        cgr.Width = cgs.Width;
                        cgr.Height = cgs.Height;
                        NSStringDrawing_NSString.DrawInRect(ns, cgr, sast);
                        cgr.X = (float)(nWidth * 0.05);
                        cgr.Y = cgr.Top - cgr.Height;
                        cgr.Width = 10;
                        cgr.Height = 10;
                        for (int k = 5; k <= 9; k++)
                        {
                            sast.ForegroundColor = hfont.Colour;
                            if (System.Convert.ToBoolean(dv[0][k]))
                            {
                                cgr.Width = 8;
                                cgr.Height = 8;
                                NSColor.Black.SetFill();
                                NSBezierPath pth = new NSBezierPath();
                                pth.AppendPathWithOvalInRect(new CGRect(new CGPoint(cgr.Left - 4, cgr.Top + 4), cgr.Size));
                                pth.Fill();
                                sast.ForegroundColor = ModDeclare.cRepForeCol;
                                cgr.X = (float)cgr.Right;
                                ns = (NSString)ModMain.FieldNameTranslate(ddta.Columns[k].ColumnName);
                                cgs = NSStringDrawing_NSString.StringSize(ns, sast);
                                cgr.Width = cgs.Width;
                                cgr.Height = cgs.Height;
                                NSStringDrawing_NSString.DrawInRect(ns, cgr, sast);
                            }
                            else
                            {
                                cgr.Width = 8;
                                cgr.Height = 8;
                                NSColor.Red.SetFill();
                                NSBezierPath pth = new NSBezierPath();
                                pth.AppendPathWithOvalInRect(new CGRect(new CGPoint(cgr.Left - 4, cgr.Top + 4), cgr.Size));
                                pth.Stroke();
                                sast.ForegroundColor = ModDeclare.cRepForeCol;
                                cgr.X = (float)cgr.Right;
                                ns = (NSString)ModMain.FieldNameTranslate(ddta.Columns[k].ColumnName);
                                cgs = NSStringDrawing_NSString.StringSize(ns, sast);
                                cgr.Width = cgs.Width;
                                cgr.Height = cgs.Height;
                                NSStringDrawing_NSString.DrawInRect(ns, cgr, sast);
                            }
                            if ((k - 4) % 3 == 0)
                            {
                                cgr.X = (float)(nWidth * 0.05);
                                cgr.Y = cgr.Top - cgr.Height;
                            }
                            else
                            {
                                cgr.X = (nWidth / 3) * ((k - 4) % 3);
                            }
                            if (cgr.Bottom < Frame.Height / 2 - 1) break;
                        }
                    }
                }
                return;
            }
            catch (Exception ee)
            {
                string strz = ee.Message;
                return;
            }
            finally
            {
                if (dv != null) dv.Dispose();
                if (fdv != null) fdv.Dispose();
                if (gdv != null) gdv.Dispose();
                if (gdta != null) gdta.Dispose();
                if (ddta != null) ddta.Dispose();
                if (fdta != null) fdta.Dispose();
                if (ModDeclare.SQLiteDataAdapter1 != null) ModDeclare.SQLiteDataAdapter1.Dispose();
                if (ModDeclare.SQLiteCommand1 != null) ModDeclare.SQLiteCommand1.Dispose(); 
             }
        }

        internal void DrawRemedyInfo(int aCtr, System.Data.DataRowView drv, string sField, float nLeft, float nTop, NSStringAttributes StAt)
        {
            if (drv[sField] != System.DBNull.Value)
            {
                ModDeclare.arrRemedy[aCtr].hypertext = drv[sField].ToString();
            }
            else
            {
                ModDeclare.arrRemedy[aCtr].hypertext = "";
            }
            CGSize rr = NSStringDrawing_NSString.StringSize((NSString)ModDeclare.arrRemedy[aCtr].hypertext, StAt);
            CGRect cgr = new CGRect(nLeft, nTop, rr.Width, rr.Height);
            if (ModDeclare.arrRemedy[aCtr].hypertext.Length > 0)
                NSStringDrawing_NSString.DrawInRect((NSString)ModDeclare.arrRemedy[aCtr].hypertext, cgr, StAt);
            if (cgr.Top > nTop) cgr.Height = nTop;
            if (cgr.Height < rr.Height) cgr.Height = rr.Height;
            if (cgr.Height == 0) cgr.Height = StAt.Font.CapHeight;
            ModDeclare.arrRemedy[aCtr].Rect = cgr;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

        public override void MouseDown(NSEvent theEvent)
        {
            for (int n = 0; n <= ModDeclare.arrRemedy.GetUpperBound(0); n++)
            {
                if (this.IsInRect(theEvent.LocationInWindow, ModDeclare.arrRemedy[n].Rect))
                {
                    RemInfoView ff = ((MainWindow)Window).RIView;
                    string ss="";
                    string t="";
                    string u="";
                    int tr=0;
                    System.Data.DataTable dta;
                    System.Data.DataView dv;
                    if (n == 0)
                    {
                        ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT Abbreviation, [Long_Name], [Sub-Class 1], [Sub-Class 2], Family_1, Family_2 From Remedies ORDER BY Remedies.Abbreviation", ModDeclare.SQLiteConnection1);
                        dta = new System.Data.DataTable();
                        ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                        ModDeclare.SQLiteDataAdapter1.Fill(dta);
                        dv = new System.Data.DataView(dta);
                        dv.RowFilter = "[Long_Name]='" + ModDeclare.arrRemedy[n].hypertext.Replace("'", "''") + "'";
                        dv.Sort = "Abbreviation";                        
                        return;
                    }
                    else if (n == 1)
                    {
                        ss="SELECT Remedies.[Long_Name], [Common Name], Remedies.Abbreviation, Remedies.[Sub-Class 1], Remedies.[Sub-Class 2], Remedies.Family_1, Remedies.Family_2 From Remedies ";
                        ss = ss + " WHERE [Common Name]=@CommonName;";
                        t="";
                        u="Abbreviation";
                    }
                    else if (n == 2)
                    {
                        ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT [Class Code], [" + ModDeclare.sClassText + "] From Classifications", ModDeclare.SQLiteConnection1);
                        dta = new System.Data.DataTable();
                        ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                        ModDeclare.SQLiteDataAdapter1.Fill(dta);
                        dv = new System.Data.DataView(dta);
                        dv.RowFilter = "[" + ModDeclare.sClassText + "]='" + ModDeclare.arrRemedy[n].hypertext.Replace("'", "''") + "'";
                        if (dv.Count>0) tr = System.Convert.ToInt32(dv[0]["Class Code"]);                        
                        ss="SELECT Remedies.[Long_Name], Remedies.Abbreviation, Classification, Remedies.[Sub-Class 1], Remedies.[Sub-Class 2], Remedies.Family_1, Remedies.Family_2 From Remedies;";
                        t="Classification=" + tr.ToString();
                        u="Abbreviation";
                    }
                    else if (n == 3)
                    {
                        ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * From [Sub Class 1]", ModDeclare.SQLiteConnection1);
                        dta = new System.Data.DataTable();
                        ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                        ModDeclare.SQLiteDataAdapter1.Fill(dta);
                        dv = new System.Data.DataView(dta);
                        dv.RowFilter = "[" + ModDeclare.sSubClass1Name + "]='" + ModDeclare.arrRemedy[n].hypertext.Replace("'", "''") + "'";
                        if (dv.Count > 0) tr = System.Convert.ToInt32(dv[0]["Sub Class 1 Ref"]);
                        ss="SELECT Remedies.[Long_Name], Remedies.Abbreviation, Remedies.[Sub-Class 1], Remedies.Family_1, Remedies.Family_2 From Remedies;";
                        t="[Sub-Class 1]=" + tr.ToString();
                        u="Abbreviation";
                    }
                    else if (n == 4)
                    {
                        ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * From [Sub Class 2]", ModDeclare.SQLiteConnection1);
                        dta = new System.Data.DataTable();
                        ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                        ModDeclare.SQLiteDataAdapter1.Fill(dta);
                        dv = new System.Data.DataView(dta);
                        dv.RowFilter = "[" + ModDeclare.sSubClass2Name + "]='" + ModDeclare.arrRemedy[n].hypertext.Replace("'", "''") + "'";
                        if (dv.Count > 0) tr = System.Convert.ToInt32(dv[0]["Sub-Class 2 Ref"]);
                        ss="SELECT Remedies.[Long_Name], Remedies.Abbreviation, Remedies.[Sub-Class 2], Remedies.Family_1, Remedies.Family_2 From Remedies;";
                        t="[Sub-Class 2]=" + tr.ToString();
                        u="Abbreviation";
                    }
                    else if (n >= 5)
                    {
                        ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * From Families", ModDeclare.SQLiteConnection1);
                        dta = new System.Data.DataTable();
                        ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                        ModDeclare.SQLiteDataAdapter1.Fill(dta);
                        dv = new System.Data.DataView(dta);
                        dv.RowFilter = "[" + ModDeclare.sFamilyText + "]='" + ModDeclare.arrRemedy[n].hypertext.Replace("'", "''") + "'";
                        if (dv.Count > 0)
                        {
                            tr = System.Convert.ToInt32(dv[0]["Family Code"]);
                            ss = "SELECT Remedies.[Long_Name], Remedies.Abbreviation, Remedies.[Sub-Class 2], Remedies.Family_1, Remedies.Family_2, Remedies.Family_3, Remedies.Family_4 , Remedies.Family_5, Remedies.Family_6 From Remedies;";                            
                            t = "(Family_1) = " + tr.ToString() + " OR (Family_2) = " + tr.ToString() + " OR (Family_3) = " + tr.ToString() + " OR (Family_4) = " + tr.ToString() +
                                " OR (Family_5) = " + tr.ToString() + " OR (Family_6) = " + tr.ToString() + "";
                            u = "Abbreviation";                        
                        }
                        else
                        {
                            ModDeclare.SQLiteCommand1.Dispose();
                            ModDeclare.SQLiteDataAdapter1.Dispose();
                            ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * From Generals", ModDeclare.SQLiteConnection1);
                            dta = new System.Data.DataTable();
                            ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                            ModDeclare.SQLiteDataAdapter1.Fill(dta);
                            dv = new System.Data.DataView(dta);
                            dv.RowFilter = "[" + ModDeclare.sGeneralsText + "]='" + ModDeclare.arrRemedy[n].hypertext.Replace("'", "''") + "'";
                            if (dv.Count > 0) tr = System.Convert.ToInt32(dv[0]["Generals Code"]);
                            ss = "SELECT Remedies.[Long_Name], Remedies.Abbreviation, Remedies.[Sub-Class 2], Remedies.General_1, Remedies.General_2, Remedies.General_3, Remedies.General_4 , Remedies.General_5 From Remedies;";
                            t="(General_1) = " + tr.ToString() + " OR (General_2) = " + tr.ToString() + " OR (General_3) = " + tr.ToString() + " OR (General_4) = " + tr.ToString() + " OR (General_5) = " + tr.ToString() + "";
                            u="Abbreviation";                        
                        }
                    }
                    if (ModDeclare.arrRemedy[n].hypertext.Length > 0 && string.Compare(ModDeclare.arrRemedy[n].hypertext,"None",true)!=0 && string.Compare(ModDeclare.arrRemedy[n].hypertext, "Not assigned",true) != 0)
                    {                        
                        ModDeclare.SQLiteCommand1.Dispose();
                        ModDeclare.SQLiteDataAdapter1.Dispose();
                        ModDeclare.SQLiteCommand1=new Mono.Data.Sqlite.SqliteCommand(ss, ModDeclare.SQLiteConnection1);
                        if (n == 1) ModDeclare.SQLiteCommand1.Parameters.AddWithValue("@CommonName", ModDeclare.arrRemedy[n].hypertext);
                        dta = new System.Data.DataTable();
                        ModDeclare.SQLiteDataAdapter1= new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                        ModDeclare.SQLiteDataAdapter1.Fill(dta);
                        dv = new System.Data.DataView(dta);
                        dv.RowFilter = t;
                        dv.Sort = u;
                        XRefTableViewDataSource xDS = new XRefTableViewDataSource();
                        ff.tbView.DataSource = null;
                        ff.tbView.Delegate = null;
                        ff.tbView.SetNeedsDisplayInRect(ff.tbView.Frame);
                        if (dv.Count > 0)
                        {
                            for (int w = 0; w < dv.Count; w++)
                            {                                
                                if (System.Convert.ToString(dv[w]["Abbreviation"]).ToLower() != ClsfmDRAVIRIO.searchHyper.ToLower())
                                {
                                    XRefList xr = new XRefList();
                                    xr.SName = dv[w]["Abbreviation"].ToString();
                                    xr.NCount = 1;
                                    xr.LOrdRef = 0;
                                    xr.NIndex = 0;
                                    xDS.XRL.Add(xr);
                                }
                            }
                            ff.tbView.DataSource = xDS;
                            ff.tbView.Delegate = new RemInfoDelegate(xDS);
                            ff.tbView.SetNeedsDisplayInRect(ff.tbView.Frame);
                        }
                        ff.sv.Hidden = false;
                        // now look for the family or kingdom description in library
                        string sy = "";
                        if (t.Contains("Family"))
                        {
                            ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("Select * from Families", ModDeclare.SQLiteConnection1);
                            dta = new System.Data.DataTable();
                            ModDeclare.SQLiteDataAdapter1= new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                            ModDeclare.SQLiteDataAdapter1.Fill(dta);
                            dv = new System.Data.DataView(dta);
                            dv.RowFilter = "[Family Code]=" + tr.ToString();
                            if (dv.Count > 0)
                            {
                                sy = ModDeclare.sLibPath + "Families" + Path.DirectorySeparatorChar + dv[0][ModDeclare.sFamilyText].ToString() + ".rtf";                                
                                if (!File.Exists(sy)) 
                                    sy = ModDeclare.sLibPath + "Families" + Path.DirectorySeparatorChar + dv[0]["Family Text"].ToString() + ".rtf";
                            }
                        }
                        else if (t.Contains("Classification"))
                        {
                            ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("Select * from Classifications", ModDeclare.SQLiteConnection1);
                            dta = new System.Data.DataTable();
                            ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                            ModDeclare.SQLiteDataAdapter1.Fill(dta);
                            dv = new System.Data.DataView(dta);                            
                            dv.RowFilter = "[Class Code]=" + tr.ToString();
                            if (dv.Count > 0)
                            {
                                sy = ModDeclare.sLibPath + "Kingdoms" + Path.DirectorySeparatorChar + dv[0][ModDeclare.sClassText].ToString() + ".rtf";                                
                                if (!File.Exists(sy))                                 
                                    sy = ModDeclare.sLibPath + "Kingdoms" + Path.DirectorySeparatorChar + dv[0]["Class Text"].ToString() + ".rtf";
                            }
                        }
                        else if (t.Contains("Sub-Class 1"))
                        {
                            ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("Select * from [Sub Class 1]", ModDeclare.SQLiteConnection1);
                            dta = new System.Data.DataTable();
                            ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                            ModDeclare.SQLiteDataAdapter1.Fill(dta);
                            dv = new System.Data.DataView(dta);                            
                            dv.RowFilter = "[Sub Class 1 Ref]=" + tr.ToString();
                            if (dv.Count > 0)
                            {
                                sy = ModDeclare.sLibPath + "Kingdoms" + Path.DirectorySeparatorChar + dv[0][ModDeclare.sSubClass1Name].ToString() + ".rtf";                                
                                if (!File.Exists(sy))
                                    sy = ModDeclare.sLibPath + "Kingdoms" + Path.DirectorySeparatorChar + dv[0]["Sub Class 1 Name"].ToString() + ".rtf";
                            }
                        }
                        else if (t.Contains("Sub-Class 2"))
                        {
                            ModDeclare.SQLiteCommand1= new Mono.Data.Sqlite.SqliteCommand("Select * from [Sub Class 2]", ModDeclare.SQLiteConnection1);
                            dta = new System.Data.DataTable();
                            ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                            ModDeclare.SQLiteDataAdapter1.Fill(dta);
                            dv = new System.Data.DataView(dta);
                            dv.RowFilter = "[Sub-Class 2 Ref]=" + tr.ToString();
                            if (dv.Count > 0)
                            {
                                sy = ModDeclare.sLibPath + "Kingdoms" + Path.DirectorySeparatorChar + dv[0][ModDeclare.sSubClass2Name].ToString() + ".rtf";                                
                                if (!File.Exists(sy))
                                    sy = ModDeclare.sLibPath + "Kingdoms" + Path.DirectorySeparatorChar + dv[0]["Sub-Class 2 Name"].ToString() + ".rtf";
                            }
                        }
                        else if (t.Contains("General"))
                        {
                            ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("Select * from Generals", ModDeclare.SQLiteConnection1);
                            dta = new System.Data.DataTable();
                            ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                            ModDeclare.SQLiteDataAdapter1.Fill(dta);
                            dv = new System.Data.DataView(dta);
                            dv.RowFilter = "[Generals Code]=" + tr.ToString();
                            if (dv.Count > 0)
                            {
                                sy = ModDeclare.sLibPath + "States" + Path.DirectorySeparatorChar + dv[0][ModDeclare.sGeneralsText].ToString() + ".rtf";
                                if (!File.Exists(sy)) 
                                    sy = ModDeclare.sLibPath + "States" + Path.DirectorySeparatorChar + dv[0]["Generals Text"].ToString() + ".rtf";
                            }
                        }
                        if (sy.Length > 0)
                        {                            
                            ModMain2.ShowFamKingInfo(sy);
                        }
                    }
                    break;
                }
                }
		}

        private bool IsInRect(CGPoint pt, CGRect r)
        {
            CGPoint pt1 = this.ConvertPointToView(pt, this);
            nfloat d = this.Frame.Left + ((MainWindow)Window).ContentView.Subviews[0].Subviews[2].Frame.Left;
            nfloat g = ((MainWindow)Window).ContentView.Subviews[1].Frame.Height * 1;            
            if (pt1.X > d + r.Left && pt1.X < d + r.Right && pt1.Y > r.Top+g && pt1.Y < r.Bottom+g) return true;
            return false;
        }


	}
}
