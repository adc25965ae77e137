/*
 * Two rotated NSView subclasses each draw one remedy name and keep its highlight state in the
 * BHighLight flag of the RCRemedy they hold. RCRemVertView belongs to the repertory chart. A plain
 * click clears every sibling's flag and toggles its own, then copies the flags into the window
 * controller's aRx list by ICodeRem and repositions and redraws the chart panes. When exactly one
 * remedy ends up highlighted, it fills TRxName from a SQLite lookup. A command-click instead
 * highlights the remedy and opens RightClickRepChMenu. RCXRemVertView does the same
 * single-selection toggling for FrmRxComp, taking its font from that form each time it draws.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;

namespace GalroVex
{
	public class RCRemVertView:NSView
	{
		/// <summary>
		/// In the three-argument constructor this is the caller's object, so setting BHighLight
		/// there changes it for every holder of that reference.
		/// </summary>
		internal RCRemedy rRem;

		public RCRemVertView():base()
		{
			rRem=new RCRemedy();
			// A quarter-turn frame rotation makes the remedy name run vertically in the column
			// header strip.
			this.FrameRotation=90;
		}
		public RCRemVertView(CGRect rect):base(rect)
		{
			rRem=new RCRemedy();
			this.FrameRotation=90;
		}

		public RCRemVertView(RCRemedy Rx,CGRect rect,bool bHighLight)
		{
			Frame=rect;
			rRem=Rx;
			rRem.BHighLight=bHighLight;
			this.FrameRotation=90;
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			// Skips drawing when the view's left edge, shifted by its parent's origin, falls left
			// of zero or more than 20 points past the grandparent's width; e.g. Frame.Left 100
			// with the parent at -150 gives -50, so nothing is drawn.
			if(Frame.Left+Superview.Frame.Left < 0 || Superview.Superview.Frame.Width < Frame.Left+Superview.Frame.Left-20)
				return;
			
			base.DrawRect(dirtyRect);
			try{
			//Fill Background with White
			NSColor.White.SetFill ();
			NSBezierPath background = new NSBezierPath ();
			background.AppendPathWithRect (Frame);
			background.Fill ();
			//Make sure Remedy text will be printed in correct color
			NSStringAttributes mysa = new NSStringAttributes(){ForegroundColor=NSColor.Black,Font=ModDeclare.RepRemFont};
			this.FrameRotation=90;
			//Fill Background in Light Blue if remedy in the rectangle is selected
			if(rRem.BHighLight)
				ModDeclare.cForeColorRight.SetFill();
			else
				NSColor.White.SetFill();
			// Fills from the view's own origin at its own size, overdrawing the white fill with
			// the highlight colour when selected.
			NSBezierPath.FillRect(new CGRect(new CGPoint(0,0),this.Frame.Size));
			//Print the Name of the remedy
			NSStringDrawing_NSString.DrawInRect(rRem.SRem,new CGRect(new CGPoint(0,2),NSStringDrawing_NSString.StringSize(rRem.SRem,mysa)),mysa);
			}
			catch(Exception ex)
			{
				string s=ex.Message;
			}
			
		}

		public override void MouseUp (NSEvent theEvent)
		{
			//highlight clicked remedy
			//deHighlight previously highlighted Remedy
			FrmRepChart frm=(FrmRepChart)Window;
			// Becomes 1 only when this view ends up highlighted; together with mRemView it decides
			// whether the remedy info is looked up below.
			int nSelectedCols=0;
			RCRemVertView mRemView = null;
			if ((theEvent.ModifierFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask) {
				// A command-click on an already highlighted remedy skips this loop, so
				// nSelectedCols stays 0 and TRxName is cleared at the end.
				if (!rRem.BHighLight) {
					// Every subview of the parent is cast to RCRemVertView, so a subview of any
					// other type would throw InvalidCastException here.
					foreach (RCRemVertView myRemView in Superview.Subviews) {
						if (this != myRemView)
							myRemView.rRem.BHighLight = false;
						else {
							myRemView.rRem.BHighLight = true;
							nSelectedCols++;
							mRemView = myRemView;
						}
						myRemView.PaintView ();
					}

				} 
				// Converts the click from window coordinates into this view; the Y value is then
				// measured from the opposite edge before the menu is placed.
				var myp = ConvertPointFromView (theEvent.LocationInWindow, frm.ContentView);
				myp.Y = Frame.Height - myp.Y;
				OpenMenu (myp);
			} else {
				foreach (RCRemVertView myRemView in Superview.Subviews) {
					if (this != myRemView) {
						myRemView.rRem.BHighLight = false;
					} else {
						myRemView.rRem.BHighLight = !myRemView.rRem.BHighLight;
						if (myRemView.rRem.BHighLight) {
							nSelectedCols++;
							mRemView = myRemView;
						}	
					}

					myRemView.PaintView ();
				}
				//update highlighted Remedies
				var frmRepChart = frm;
				// For each remedy view, finds the first aRx entry with the same ICodeRem and
				// copies its highlight flag, so other code reading aRx sees the new selection.
				foreach(RCRemVertView myRemView in this.Superview.Subviews)
				foreach(RCRemedy myRx in ((frmRepChartController)frmRepChart.WindowController).aRx)
				if (myRemView.rRem.ICodeRem==myRx.ICodeRem)
				{ 
						myRx.BHighLight=myRemView.rRem.BHighLight;
					break;
				}

				// Scrolls the remedy strip horizontally by the slider's integer value times one
				// column width (nRepRemSize + 4); e.g. slider 3 with size 16 gives x = -60.
				frmRepChart.vwRemedies.SetFrameOrigin (
					new CGPoint ((nfloat)(-((NSControl)frmRepChart.sl2).IntValue)
						* (ModDeclare.nRepRemSize + 4), frmRepChart.vwRemedies.Frame.Top)
				);
				//update Remedy- Data View
				frmRepChart.vwRemedies.SetNeedsDisplayInRect (frmRepChart.vwRemedies.Frame);
				frmRepChart.vwData.SetNeedsDisplayInRect (frmRepChart.vwData.Frame);
				//update Rubric View
				frmRepChart.vwRubrics.SetNeedsDisplayInRect (frmRepChart.vwRubrics.Frame);

				((NSView)frmRepChart.TRxName).SetFrameSize (
					new CGSize (frmRepChart.vwRubrics.Frame.Width,
						((NSView)frmRepChart.TRxName).Frame.Height));
				//call routine for slider1  - makes sure that Remedy names are adjusted accordingly in Frame
				frmRepChart.Sliderchanged (new NSSlider (), new EventArgs ());
			}
			//update Remedy Info
			if (nSelectedCols == 1 && mRemView != null) {
				//get remedy info 
				ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand ("SELECT Remedies.*, Classifications.*, [Sub Class 1].*, [Sub Class 2].*" +
					" FROM ((Remedies left join [Sub Class 2] ON [Sub Class 2].[Sub-Class 2 Ref] = Remedies.[Sub-Class 2])" +
					" left JOIN [Sub Class 1] ON [Sub Class 1].[Sub Class 1 Ref] = Remedies.[Sub-Class 1])" +
					" left JOIN Classifications ON Classifications.[Class Code] = Remedies.Classification", ModDeclare.SQLiteConnection1);
				// Loads the whole joined remedy table and then filters it in memory by
				// abbreviation.
				System.Data.DataTable SRTable = new System.Data.DataTable ("Class");
				ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter (ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill (SRTable);
				System.Data.DataView SRdv = new System.Data.DataView (SRTable);

				// Doubling single quotes keeps the RowFilter literal intact, so "a'b" becomes
				// 'a''b'; a null name filters on an empty string.
				SRdv.RowFilter= "Abbreviation='" + (mRemView.rRem.SRem ?? "").Replace ("'", "''") + "'";
				
				frm.TRxName.StringValue = SRdv.Count > 0
					? SRdv [0] ["Long_Name"] + "; " + SRdv [0] ["Common Name"] + "  "
					: "";
				return;
			} 
			// Reached when no remedy or more than one remedy is highlighted, leaving the info
			// field blank.
			frm.TRxName.StringValue = "";

		}
		internal void OpenMenu(CGPoint p)
		{
			RightClickRepChMenu mymenu=new RightClickRepChMenu();
			mymenu.owner =(FrmRepChart)Window;
			mymenu.PopUpMenu(mymenu.ItemAt(0),p,this);
		}
		public NSImage GetImage()
		{
			NSImage image=new NSImage(Frame.Size);
			image.Copy();
			return image;
		}
		public void PaintView()
		{
			NSStringAttributes mysa=new NSStringAttributes(){ForegroundColor=NSColor.Black,Font=ModDeclare.RepRemFont};
			this.FrameRotation=90;
			if(rRem.BHighLight)
				ModDeclare.cForeColorRight.SetFill();
			else
				NSColor.FromRgba((nfloat)0.9f,(nfloat)0.9f,(nfloat)0.8f, 1).SetFill();
			// Unlike DrawRect, only the rectangle the name's text occupies is shaded, not the
			// whole frame.
			NSBezierPath.FillRect(new CGRect(new CGPoint(0,0),NSStringDrawing_NSString.StringSize(rRem.SRem,mysa)));
			NSStringDrawing_NSString.DrawInRect(rRem.SRem,new CGRect(new CGPoint(0,0),NSStringDrawing_NSString.StringSize(rRem.SRem,mysa)),mysa);
		}

		public void PaintView(CGRect rect,bool Shade)
		{
			NSStringAttributes mysa=new NSStringAttributes(){ForegroundColor=NSColor.Black,Font=ModDeclare.RepRemFont,VerticalGlyphForm=NSTextLayoutOrientation.Vertical};
			if(rRem.BHighLight)
				ModDeclare.cForeColorRight.SetFill();
			else if (Shade) {
				NSColor.FromRgb(220,220,220).SetFill();
			}else
				NSColor.White.SetFill();
			NSBezierPath.FillRect(rect);
			NSStringDrawing_NSString.DrawInRect(rRem.SRem,rect,mysa);
		}
	}

	public class RCXRemVertView:NSView
	{
		internal RCRemedy rRem;
		/// <summary>
		/// Set only in DrawRect, so PaintView uses whatever font the last draw pass left here.
		/// </summary>
		NSFont RXCompRemFont;
		public RCXRemVertView():base()
		{
			rRem=new RCRemedy();
			this.FrameRotation=90;
		}
		public RCXRemVertView(CGRect rect):base(rect)
		{
			rRem=new RCRemedy();
			this.FrameRotation=90;
		}

		public RCXRemVertView(RCRemedy Rx,CGRect rect,bool bHighLight)
		{
			Frame=rect;
			rRem=Rx;
			rRem.BHighLight=bHighLight;
			this.FrameRotation=90;
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);

			FrmRxComp frm=(FrmRxComp)Window;
			// Rebuilt from the owning FrmRxComp on every draw, so font changes on the form take
			// effect at the next redraw.
			RXCompRemFont=NSFont.FromFontName(frm.localfntRem.Name, frm.localfntRem.Size);
			NSStringAttributes mysa=new NSStringAttributes(){ForegroundColor=NSColor.Black,Font=RXCompRemFont};
			this.FrameRotation=90;
			var mysr=NSStringDrawing_NSString.StringSize(rRem.SRem,mysa);
			if(rRem.BHighLight) {
				ModDeclare.cForeColorRight.SetFill();
				// Paint Highlighted Backgrounds
				NSBezierPath.FillRect (new CGRect (new CGPoint (0, 0), mysr));				
			}
			//Print the Name of the remedy
			//lower left corner of drawn remedy should be centered around item row to draw remedy underneath respective item in Rubric string
			NSStringDrawing_NSString.DrawInRect(rRem.SRem,new CGRect(new CGPoint(0,(Frame.Height-mysr.Height)/2),mysr),mysa);
		}
		public override void MouseUp (NSEvent theEvent)
		{
			foreach(RCXRemVertView myRemView in this.Superview.Subviews){
				if(this!= myRemView)
					myRemView.rRem.BHighLight=false;
				else
					myRemView.rRem.BHighLight=!myRemView.rRem.BHighLight;
				myRemView.PaintView ();
			}
			FrmRxComp frmRepChart=(FrmRxComp)Window;
			// Widens vwRemedies by one point on every click before asking all three panes to
			// redraw.
			CGSize dummy=new CGSize(frmRepChart.vwRemedies.Frame.Width+1,frmRepChart.vwRemedies.Frame.Height);
			frmRepChart.vwRemedies.SetFrameSize(dummy);
			frmRepChart.vwRemedies.SetNeedsDisplayInRect(frmRepChart.vwRemedies.Frame);
			frmRepChart.vwData.SetNeedsDisplayInRect(frmRepChart.vwData.Frame);
			frmRepChart.vwRubrics.SetNeedsDisplayInRect(frmRepChart.vwRubrics.Frame);
		}
		public void PaintView()
		{
			NSStringAttributes mysa=new NSStringAttributes(){ForegroundColor=NSColor.Black,Font=RXCompRemFont};
			if(rRem.BHighLight)
				ModDeclare.cForeColorRight.SetFill();
			else
				NSColor.FromRgba((nfloat)0.9f,(nfloat)0.9f,(nfloat)0.8f, 1).SetFill();
			//size of shading
			var sR=new CGRect(new CGPoint(0,0),NSStringDrawing_NSString.StringSize(rRem.SRem,mysa));
			// Shades the full frame, while the name is drawn only within its measured text size.
			NSBezierPath.FillRect(new CGRect(new CGPoint(0,0),this.Frame.Size));
			NSStringDrawing_NSString.DrawInRect(rRem.SRem,sR,mysa);
		}
	}
}
