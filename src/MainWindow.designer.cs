using System;
using System.Threading;
using Nevron.Nov.Host.Mac;
using Nevron.Nov.Graphics.Builders;
using Nevron.Nov.Graphics;
using Nevron.Nov.Text;
using AppKit;
using Foundation;
using ObjCRuntime;
using Nevron.Nov;
using Nevron.Nov.Data;
using Nevron.Nov.Data.Integration;
using Nevron.Nov.Formats;
using Nevron.Nov.IO;
using Nevron.Nov.Text.Formats;
using Nevron.Nov.UI;
using Nevron.Nov.UI.Command;
using Nevron.Nov.UI.Dialog;
using Nevron.Nov.UI.Edit;
using Nevron.Nov.UI.List;
using Mono.Data.Sqlite;
using System.Threading;
using System.Collections.Generic;

using CoreGraphics;
using Nevron.Nov.Mac;
using Nevron.Nov.Dom;
using System.Drawing;
using Nevron.Nov.Text.Html;
using Nevron.Nov.Text.UI;
using Nevron.Nov.Xml;
using Nevron.Nov.Dom.Xml;
using Nevron.Nov.Xml.Xsl;
using System.Drawing.Imaging;
using Nevron.Nov.Data.Transform;


namespace GalroVex
{
public partial class MainWindow : NSWindow
	{
private void LoadMainForm()
                        {
			int nLoadCount = 0;
			
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			string sw = "Main Window";
			
			CGRect wRect = ModMain.GetRectValue(sw, Screen.Frame.ToString());
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			if (wRect.Width + wRect.Left > Screen.Frame.Width || wRect.Height + wRect.Top > Screen.Frame.Height || wRect.X < 0 || wRect.Y < 0 )
			{
				wRect = new CGRect((Screen.Frame.Width - wRect.Width) / 2, (Screen.Frame.Height - wRect.Height) / 2, wRect.Width, wRect.Height);
			    }
			
			SetFrame(wRect, true);
			
			ModMain2.LoadColourThemes();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ViewsNeedDisplay = true;
			 cv = new ClipBdView(ContentView.Subviews[0].Subviews[1].Frame);
			cv.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			cv.RegisterForDraggedTypes(new string[] { "NSFilenamesPboardType" });
			
			ContentView.Subviews[0].Subviews[1].AddSubview(cv);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			TabView1 = new NSTabView() { Frame = ContentView.Subviews[0].Subviews[0].Frame, AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable };
			TabView1.Bounds = new CGRect(0,  ContentView.Subviews[0].Subviews[0].Frame.Height - 33 , ContentView.Subviews[0].Subviews[0].Frame.Width, ContentView.Subviews[0].Subviews[0].Frame.Height); 
			NSTabViewItem  tbi = new NSTabViewItem() { Label = ModLocal.GetLocalString("Rep") };
			TabView1.Add(tbi);
			tbi = new NSTabViewItem() { Label = ModLocal.GetLocalString("MM") };
			TabView1.Add(tbi);
			tbi = new NSTabViewItem() { Label = ModLocal.GetLocalString("Rx") };
			TabView1.Add(tbi);
			tbi = new NSTabViewItem() { Label = ModLocal.GetLocalString("Dict") };
			TabView1.Add(tbi);
			tbi = new NSTabViewItem() { Label = ModLocal.GetLocalString("Search") };
			TabView1.Add(tbi);
			TabView1.Delegate = new MainTabViewDelegate();
			ContentView.Subviews[0].Subviews[0].AddSubview(TabView1);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			CGRect rect = ContentView.Subviews[0].Subviews[0].Frame;
			rect.Height -= 33;
			NSScrollView scrollView = new NSScrollView(rect);
 
			scrollView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable; 
			scrollView.AutoresizesSubviews = true;
		        scrollView.HasVerticalScroller = true;				
			scrollView.HasVerticalRuler = false;
			scrollView.AutohidesScrollers = false;

			
			ContentView.Subviews[0].Subviews[0].AddSubview(scrollView);
			nfloat bookFont = (nfloat)fntExplorer.Size;
			vwBookView = new BookListView()
			{
				AllowsMultipleSelection = false,
				IndentationPerLevel = 20f,
				IndentationMarkerFollowsCell = true,
				SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.SourceList,
			
				AutoresizesOutlineColumn = true, // Autosize the automatic disclosure column

				Font = NSFont.FromFontName(fntExplorer.Name, bookFont),
				ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.FirstColumnOnly,
			};
			vwBookView.RegisterForDraggedTypes(new string[] {NSPasteboard.NSTiffType});

			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			NSTableColumn nstc = new NSTableColumn("Book")
			{
				Editable = false,
				Title = ModLocal.GetLocalString("Book"),
				MinWidth = ContentView.Subviews[0].Subviews[0].Frame.Width
			};
			NSTableColumn nsc = nstc;

			nsc.HeaderCell.Title = ModLocal.GetLocalString("Book");
			vwBookView.AddColumn(nsc);

			// Use the book column as the outline table column
			vwBookView.OutlineTableColumn = nsc;
			vwBookView.HeaderView = null;
			scrollView.DocumentView = vwBookView;
			
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ModMain2.LoadTabNames(this);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			rect = ContentView.Subviews[1].Frame;
			cp = new ColorPanel(rect);
			cp.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			cp.AutoresizesSubviews = true;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ContentView.Subviews[1].AddSubview(cp);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            BtnFont = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Font") };
			BtnFont.Image = new NSImage(ModDeclare.sResPath + "images/Tree.Font.48.png");
			BtnFont.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnFont.Activated +=new EventHandler(BtnFont_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnFont);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnOrder = new NSButton(new CGRect(30, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Order") };
			BtnOrder.Image = new NSImage(ModDeclare.sResPath + "images/TreeOrder.png");
			BtnOrder.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnOrder.Activated +=new EventHandler(BtnOrder_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnOrder);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnClose = new NSButton(new CGRect(60, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Close") };
			BtnClose.Image = new NSImage(ModDeclare.sResPath + "images/TreeClose.png");
			BtnClose.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnClose.Activated +=new EventHandler(BtnClose_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnClose);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnAddBook = new NSButton(new CGRect(90, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Add") };
			BtnAddBook.Image = new NSImage(ModDeclare.sResPath + "images/MyNotesTreeAddBook.png");
			BtnAddBook.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnAddBook.Activated +=new EventHandler(BtnAddBook_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnAddBook);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRemoveBook = new NSButton(new CGRect(120, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Remove") };
			BtnRemoveBook.Image = new NSImage(ModDeclare.sResPath + "images/MyNotesTreeRemoveBook.png");
			BtnRemoveBook.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRemoveBook.Activated +=new EventHandler(BtnRemoveBook_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnRemoveBook);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRename = new NSButton(new CGRect(150, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Rename") };
			BtnRename.Image = new NSImage(ModDeclare.sResPath + "images/MyNotesRename.png");
			BtnRename.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRename.Activated +=new EventHandler(BtnRename_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnRename);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnSort = new NSButton(new CGRect(180, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Sort") };
			BtnSort.Image = new NSImage(ModDeclare.sResPath + "images/MyNotesSort.png");
			BtnSort.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnSort.Activated +=new EventHandler(BtnSort_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnSort);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			rect.X = ContentView.Subviews[0].Subviews[0].Frame.Width;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			rect.Width = ContentView.Subviews[0].Subviews[0].Frame.Width;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			rect.Height -= 2;
			BVTitle = new NSTextField(rect);
			BVTitle.AutoresizingMask = NSViewResizingMask.HeightSizable;
			BVTitle.AutoresizesSubviews = true;
			BVTitle.Editable = false; 
		    BVTitle.Font = NSFont.FromFontName ( ModDeclare.fFont.FontName, 14);
			BVTitle.BackgroundColor = NSColor.FromRgb(248,242,243);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ContentView.Subviews[1].AddSubview(BVTitle);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnAllRx = new NSButton(new CGRect(BVTitle.Frame.Right, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Show all rx") };
			BtnAllRx.Image = new NSImage(ModDeclare.sResPath + "images/RxTreeAllRx.48.png");
			BtnAllRx.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnAllRx.Activated +=new EventHandler(BtnAllRx_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnAllRx);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRxImages = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Show all rx with images") };
			BtnRxImages.Image = new NSImage(ModDeclare.sResPath + "images/RxTreeImages.48.png");
			BtnRxImages.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRxImages.Activated +=new EventHandler(BtnRxImages_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnRxImages);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRxAudio = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Show all rx with audio") };
			BtnRxAudio.Image = new NSImage(ModDeclare.sResPath + "images/RxTreeAudios.48.png");
			BtnRxAudio.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRxAudio.Activated +=new EventHandler(BtnRxAudio_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnRxAudio);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRxFam = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Show all families") };
			BtnRxFam.Image = new NSImage(ModDeclare.sResPath + "Families48.png");
			BtnRxFam.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnRxFam.Activated +=new EventHandler(BtnRxFam_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnRxFam);

                        nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
                        nfloat rrp = ContentView.Subviews[0].Subviews[2].Frame.Right;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			Btn1Col = new NSButton(new CGRect(rrp - 120, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("1 Column") };
			Btn1Col.Image = new NSImage(ModDeclare.sResPath + "images/Columns1.48.png");
			Btn1Col.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			Btn1Col.Activated +=new EventHandler(Btn1Col_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(Btn1Col);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			Btn2Col= new NSButton(new CGRect(rrp - 90, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("2 column") };
			Btn2Col.Image =new NSImage(ModDeclare.sResPath + "images/Columns2.48.png");
			Btn2Col.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			Btn2Col.Activated +=new EventHandler(Btn2Col_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(Btn2Col);

			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			btnDecFont = new NSButton(new CGRect(rrp - 60, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Decrease font") };
			btnDecFont.Image = new NSImage(ModDeclare.sResPath + "images/DecreaseFonts.48.png");
			btnDecFont.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			btnDecFont.Activated +=new EventHandler(BtnDecFont_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(btnDecFont);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnIncFont = new NSButton(new CGRect(rrp - 30, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Increase font") };
			BtnIncFont.Image = new NSImage(ModDeclare.sResPath + "images/IncreaseFonts.48.png");
			BtnIncFont.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnIncFont.Activated +=new EventHandler(BtnIncFont_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnIncFont);

			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnDecind = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip =  ModLocal.GetLocalString("Decrease indent") };
			BtnDecind.Image = new NSImage(ModDeclare.sResPath + "images/Ident.Decr.48.png");
			BtnDecind.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnDecind.Activated +=new EventHandler(BtnDecind_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnDecind);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnIncInd = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Increase indent") };
			BtnIncInd.Image = new NSImage(ModDeclare.sResPath + "images/Ident.Inc.48.png");
			BtnIncInd.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnIncInd.Activated +=new EventHandler(BtnIncInd_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnIncInd);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnOrderByGrade = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Order rx by grade") };
			BtnOrderByGrade.Image = new NSImage(ModDeclare.sResPath + "images/RxByGrade.png");
			BtnOrderByGrade.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnOrderByGrade.Activated +=new EventHandler(BtnOrderByGrade_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnOrderByGrade);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnDisplayRx = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Display all rx for selected rubric") };
			BtnDisplayRx.Image = new NSImage(ModDeclare.sResPath + "images/RxForRubric.png");
			BtnDisplayRx.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnDisplayRx.Activated +=new EventHandler(BtnDisplayRx_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnDisplayRx);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnNormal = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Normal") };
			BtnNormal.Image = new NSImage(ModDeclare.sResPath + "images/MMNormalView.48.png");
			BtnNormal.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnNormal.Activated +=new EventHandler(BtnNormal_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnNormal);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnPage = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Page") };
			BtnPage.Image = new NSImage(ModDeclare.sResPath + "images/MMPageView.48.png");
			BtnPage.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnPage.Activated +=new EventHandler(BtnPage_Activated);
			cp.AddSubview(BtnPage);
			BtnMMFont = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Font change") };
			BtnMMFont.Image = new NSImage(ModDeclare.sResPath + "images/ChangeFont.png");
			BtnMMFont.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnMMFont.Activated +=new EventHandler(BtnMMFont_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnMMFont);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnOriginal = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("Original format") };
			BtnOriginal.Image = new NSImage(ModDeclare.sResPath + "images/OriginalFormat.png");
			BtnOriginal.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnOriginal.Activated +=new EventHandler(BtnOriginal_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnOriginal);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnUserFormat = new NSButton(new CGRect(0, 0, 32, 32)) { BezelStyle = NSBezelStyle.RegularSquare, Bordered = false, ToolTip = ModLocal.GetLocalString("User format") };
			BtnUserFormat.Image = new NSImage(ModDeclare.sResPath + "images/MMBrowseOriginalFormatUndo.48.png");
			BtnUserFormat.ImageScaling = NSImageScale.ProportionallyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			BtnUserFormat.Activated +=new EventHandler(BtnUserFormat_Activated);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			cp.AddSubview(BtnUserFormat);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			sl1 = new VisionSlider(new CGRect(ContentView.Subviews[0].Subviews[2].Frame.Width - 16, 0, 16, ContentView.Subviews[0].Subviews[2].Frame.Height)) { AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.HeightSizable };
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			sl1.MinValue = 0;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			sl1.MaxValue = 100;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			sl2 = new VisionSlider(sl1.Frame) { AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.HeightSizable, Hidden=true };
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			sl2.MinValue = 0;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			sl2.MaxValue = 100;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			rect = new CGRect(0, 0, ContentView.Subviews[0].Subviews[2].Frame.Width - 20, ContentView.Subviews[0].Subviews[2].Frame.Height);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			rhv = new HierView(rect) { Hidden=true, AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable, AutoresizesSubviews = true};
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			rdv = new RepDisplayView(rect) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable, AutoresizesSubviews = true};
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			rect = new CGRect(0, 0, ContentView.Subviews[0].Subviews[2].Frame.Width, ContentView.Subviews[0].Subviews[2].Frame.Height);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			pnlQRep = new QRepView(rect) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable, AutoresizesSubviews = true, Hidden = true };
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			nZoom = ModMain.GetFloatValue("MM Zoom", 1);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			if(nZoom.CompareTo(0) == 0)
			{
				nZoom = 1;
			    }
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ModDeclare.nMMAlignment =  (ENAlign)ModMain.GetIntValue("MM Alignment",0);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1 = new NRichTextView();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv1.HRuler.Visibility = ENVisibility.Visible;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv1.VRuler.Visibility = ENVisibility.Visible;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv1.ReadOnly = false;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ChangeMMView(mmdv1);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Content.FontName = ModDeclare.sDefaultFont;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Content.FontSize = 14f;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Content.ZoomFactor = nZoom;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv1.MouseUp += Mmdv_MouseUp;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv1.KeyUp += Mmdv1_KeyUp;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv1.Content.Changed += Mmdv1_Changed1;
            nLoadCount += 1;
            ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Document.Changed += Mmdv1_Changed1;
            nLoadCount += 1;
            ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv1.KeyDown += Mmdv_KeyDown;
			
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Document.ModifiedChanged += Mmdv1_Changed1;
			#region
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Changed += Mmdv1_Changed4;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
			NRichTextCommandBarBuilder newBuilder = new NRichTextCommandBarBuilder();
			while(newBuilder.MenuDropDownBuilders.Count > 0)
	 {
                    newBuilder.MenuDropDownBuilders.RemoveAt(0);
            }
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			newBuilder.ToolBarBuilders.RemoveAt(0);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			MyNotesToolBarBuilder ptoolbar = new MyNotesToolBarBuilder();
			newBuilder.ToolBarBuilders.Insert(0, ptoolbar);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			newBuilder.ToolBarBuilders.Remove("Mail Merge");
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			newBuilder.ToolBarBuilders.Remove("Block");
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			newBuilder.ToolBarBuilders.Remove("Table");
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			NWidget widget = newBuilder.CreateUI(mmdv1);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			nhMyNote = new Nevron.Nov.Mac.NNovWidgetHost(widget);
			nhMyNote.Frame = new CGRect(rdv.Frame.Left, 0, rdv.Frame.Width + 20, rdv.Frame.Height);
			nhMyNote.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			nhMyNote.Hidden = true;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Commander.Add(new MyNotesToolBarBuilder.NewCommandAction());
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Commander.Add(new MyNotesToolBarBuilder.RemoveCommandAction());
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Commander.Add(new MyNotesToolBarBuilder.ImportCommandAction());
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            mmdv1.Commander.Add(new MyNotesToolBarBuilder.NewChapCommandAction());
			#endregion
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv2 = new NRichTextView();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv2.HRuler.Visibility = ENVisibility.Hidden;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			mmdv2.VRuler.Visibility = ENVisibility.Hidden;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ChangeMMView(mmdv2);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            mmdv2.Content.FontName = ModDeclare.sDefaultFont;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            mmdv2.Content.FontSize = 14f;
			
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            mmdv2.Content.ZoomFactor = nZoom;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            mmdv2.ReadOnly = true;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
		    mmdv2.MouseUp += Mmdv_MouseUp;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
		    mmdv2.KeyDown += Mmdv_KeyDown;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            NColor htc = ModLoadSave.LoadColour( (NSString)"MM heading colour", NColor.White);
            nLoadCount += 1;
            ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
            
			ModMain2.FillBackColour(mmdv1, htc);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            ModMain2.FillBackColour(mmdv2, htc);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
			NRichTextCommandBarBuilder builder = new NRichTextCommandBarBuilder();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
                builder.MenuDropDownBuilders.Clear();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
                builder.ToolBarBuilders.Clear();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
				CustomToolBarBuilder ptoolbar2 = new CustomToolBarBuilder();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
                builder.ToolBarBuilders.Insert(0, ptoolbar2);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
                NWidget widget2 = builder.CreateUI(mmdv2);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
			nhMM = new Nevron.Nov.Mac.NNovWidgetHost(widget2);
			nhMM.Frame = new CGRect(rdv.Frame.Left, 0, rdv.Frame.Width + 20, rdv.Frame.Height);
			nhMM.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			nhMM.Hidden = true;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			NCommandAction cmd = mmdv2.Commander.GetCommandAction(NRichTextView.FindCommand);
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
			mmdv2.Commander.Remove(cmd);
			
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			rxdv = new RemedyView(new CGRect(rdv.Frame.Left, 0, rdv.Frame.Width + 20, rdv.Frame.Height)) { Hidden=true, AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable, AutoresizesSubviews = true};
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());			ContentView.Subviews[0].Subviews[2].AddSubview(rdv);
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
ContentView.Subviews[0].Subviews[2].AddSubview(rhv);
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
ContentView.Subviews[0].Subviews[2].AddSubview(pnlQRep);
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
ContentView.Subviews[0].Subviews[2].AddSubview(nhMyNote);
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
ContentView.Subviews[0].Subviews[2].AddSubview(nhMM);
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
ContentView.Subviews[0].Subviews[2].AddSubview(rxdv);
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
ContentView.Subviews[0].Subviews[2].AddSubview(sl1);
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
ContentView.Subviews[0].Subviews[2].AddSubview(sl2);

nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
RIView	= new RemInfoView(new CGRect(0, 0, ContentView.Subviews[0].Subviews[3].Frame.Width, ContentView.Subviews[0].Subviews[3].Frame.Height)) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable, AutoresizesSubviews = true };
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
ContentView.Subviews[0].Subviews[3].AddSubview(RIView);
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());


			int ni = 0;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
	

			Thread onThread = new Thread( new ThreadStart(ModMain.LoadPrimaryRepInd));
			onThread.IsBackground = true;
			onThread.Priority = ThreadPriority.Lowest;

			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());

onThread.Start();

			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			LoadDatabase();
nLoadCount += 1;
ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ModDeclare.sLastRep  = ModMain.GetStringValue("Repertory","");
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ModDeclare.sLastMM = ModMain.GetStringValue("MateriaMedica","");
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			if(ModDeclare.sLastRep.Length > 0)
			{
				string[] s = ModDeclare.sLastRep.Split(':');
				for(int i = 0; i < vwBookView.RowCount; ++i)
				{
					BookChap bc = (BookChap)vwBookView.ItemAtRow((nint)i);
					if((string.Compare(bc.Name,s[0],true) == 0) && (vwBookView.IsExpandable(bc)))
						{
							vwBookView.ExpandItem(bc);
							if(s.GetLength(0) == 2)
							{
								for(int j = i; j < vwBookView.RowCount; ++j)
								{
									bc = (BookChap)vwBookView.ItemAtRow((nint)j);
									if(string.Compare(bc.Name,s[1],true) == 0)
									{
										if(vwBookView.IsExpandable(bc))
										{
											vwBookView.ExpandItem(bc);
										}
										else
										{
											vwBookView.SelectRow(vwBookView.RowForItem(bc),true);
											vwBookView.ScrollRowToVisible( vwBookView.RowCount - 1);

											if(bc.bcParent != null)
												vwBookView.ScrollRowToVisible(vwBookView.RowForItem(bc.bcParent));
											else
												vwBookView.ScrollRowToVisible(vwBookView.RowForItem(bc));

											string[] sa = ModMain.GetStringValue("Repertory Last Position","0:0").Split(':');
											ModDeclare.VscrValue[1].Listindex = Convert.ToInt32(sa[0]);
											if(sa.GetUpperBound(0) > 0)
											{
												ModDeclare.VscrValue[1].ScrollPosn = Convert.ToInt32(sa[1]);
											}
											if(ModDeclare.bShowHier)
											{
												sl2.IntValue = ModDeclare.VscrValue[1].ScrollPosn;
											}
											else
											{
												sl1.IntValue = ModDeclare.VscrValue[1].ScrollPosn;
											}
											ModDeclare.mainWindowController.Window.sl1.ChangeSlider();
										}
									}
								}
							}
						}
				}
			}
			else
			{
				for(int i = 0; i < vwBookView.RowCount; ++i)
				{
					BookChap bc = (BookChap)vwBookView.ItemAtRow((nint)i);
					if(vwBookView.IsExpandable(bc))
					{
						vwBookView.ExpandItem(bc);
						bc =  (BookChap)vwBookView.ItemAtRow((nint)(i + 1));
						vwBookView.SelectRow(vwBookView.RowForItem(bc),true);
						vwBookView.ScrollRowToVisible(vwBookView.RowForItem(bc));
						break;
					}			
				}
			}

			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ModDeclare.bShowNoRem = ModMain.GetBoolValue("Show Remedies","false");
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ModDeclare.MyFont sf = new ModDeclare.MyFont();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ModLoadSave.LoadFontSettings("Symptom Font", (nfloat)ModDeclare.nFontSize[0], ref sf);
			ni = 0;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());

			while (ni <= 5) 
			{
				fRxFont[ni] = ModMain.SetColorFont( sf);
				fRxFont1[ni] = ModMain.SetColorFont( sf);
				fRxFont2[ni] = ModMain.SetColorFont( sf);

				nLoadCount += 1;
				ModMain2.WriteLog("Main window, Line 2","load controls n of 5" + nLoadCount.ToString());
				
                ni += 1;
			}
			rhv.Hidden = !ModDeclare.bShowHier;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            Btn1Col.Enabled = !ModDeclare.bShowHier;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            Btn2Col.Enabled = !ModDeclare.bShowHier;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            BtnIncInd.Enabled = !ModDeclare.bShowHier;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            BtnDecind.Enabled = !ModDeclare.bShowHier;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
            if(ModDeclare.bShowHier)
			{
				pnlQRep.Hidden = ModDeclare.bShowHier;
				rdv.Hidden = ModDeclare.bShowHier;
				sl1.Hidden = ModDeclare.bShowHier;
			}
			else
			{
				
                pnlQRep.Hidden = ModDeclare.nLoadedChapter != 1701;
				rdv.Hidden = ModDeclare.nLoadedChapter == 1701;
				sl1.Hidden = ModDeclare.nLoadedChapter == 1701;
				rdv.ViewDidEndLiveResize();
				sl1.ViewDidEndLiveResize();
				if(pnlQRep.Hidden == false)
				{
					pnlQRep.ViewDidEndLiveResize();
				}
			}
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			sl2.Hidden = !ModDeclare.bShowHier;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ArrangeStatusBar();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			ModDeclare.bRTBEdit = false;
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			CreateToolbar();
			nLoadCount += 1;
			ModMain2.WriteLog("Main window, Line 2","load controls " + nLoadCount.ToString());
			
		}
}
}
