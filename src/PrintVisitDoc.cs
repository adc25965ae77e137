/*
 * An NSView that prints one visit. It reports a page range of nPages pages and resizes its frame
 * to the current print job's paper size. In DrawRect it builds a text block from the consultation
 * window's fields (patient, date, time, measurements, up to three remedies with potency and
 * frequency, and other prescriptions). That block is drawn, and then the whole notes text is drawn
 * in a rectangle shifted by the block's measured height. All drawing reads the window passed to
 * the constructor.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;
using Nevron.Nov.Text;
using Nevron.Nov.UI;

namespace GalroVex
{
	///<summary>
	///A View class which can print a visit document
	///</summary>
	internal class PrintVisitDoc : NSView
	{
		frmCVConsultation f;
		/// <summary>
		/// This is the page count reported to the print system; nothing here changes it from 1.
		/// </summary>
		int nPages = 1;

		public PrintVisitDoc()
		{
		}

		public PrintVisitDoc(frmCVConsultation aF)
		{
			f = aF;
		}

		public override void Print(Foundation.NSObject sender)
		{
			base.Print(sender);
		}

		public override bool KnowsPageRange(ref Foundation.NSRange aRange)
		{
			// Method should return YES if the receiver can return a specific range of
			//		pages to be printed, see NSPrintInfo’s margins and paper size for the physical size of each page.
			aRange = new Foundation.NSRange(1, nPages);
			return true;
		}

		public override CGRect RectForPage(nint pageNumber)
		{
			NSPrintOperation op = NSPrintOperation.CurrentOperation;

			// The frame is matched to the paper size before printing. The returned rectangle
			// always starts at the origin, whatever pageNumber is asked for.
			if (Frame.Size != op.PrintInfo.PaperSize)
			{
				SetFrameSize(op.PrintInfo.PaperSize);
			}
			return new CGRect(new CGPoint(0, 0), op.PrintInfo.PaperSize);
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			// Drawing code here.
			NSStringAttributes attrs;

			attrs = new NSStringAttributes()
			{
				Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12.0f)
			};

            CGRect r;
            r = dirtyRect;

            long cid;
            // TryParse leaves cid at 0 when the field is not a number.
            long.TryParse(f.txtCID.StringValue, out cid);
            ModGlobal.FillDataView("Select * from Consultation where [unique id]=" + cid, f.db);
            NSString nstr;
			System.Text.StringBuilder sb;
            sb = new System.Text.StringBuilder();
            sb.Append(f.textName.StringValue + Environment.NewLine);
            sb.Append("#" + f.txtPID.StringValue + Environment.NewLine);
            sb.Append(ModLocal.GetLocalString("Visit") + Environment.NewLine);
            // The date comes from one control and the time from another; each is converted to
            // local time before formatting.
            sb.Append(((DateTime)f.UcDateCtl1.DateValue).ToLocalTime().ToShortDateString() + Environment.NewLine);
            sb.Append(((DateTime)f.DateTimePicker2.DateValue).ToLocalTime().ToShortTimeString() + Environment.NewLine);
            sb.Append(ModLocal.GetLocalString("Setting") + ":" + Environment.NewLine);
			sb.Append(f.cmbSetting.StringValue + Environment.NewLine);
			sb.Append(ModLocal.GetLocalString("Height") + ":" + Environment.NewLine);
			sb.Append(f.txtHeight.StringValue + Environment.NewLine);
			sb.Append(ModLocal.GetLocalString("Weight") + ":" + Environment.NewLine);
			sb.Append(f.txtWeight.StringValue + Environment.NewLine);
			sb.Append(ModLocal.GetLocalString("B/P") + ":" + Environment.NewLine);
			sb.Append(f.txtBloodPressure.StringValue + Environment.NewLine);
			sb.Append(ModLocal.GetLocalString("Wellbeing") + ":" + Environment.NewLine);
			sb.Append(f.cmbWellbeing.StringValue + Environment.NewLine);
			sb.Append(ModLocal.GetLocalString("Confidence") + ":" + Environment.NewLine);
			sb.Append(f.cmbConfidence.StringValue + Environment.NewLine);
			sb.Append(ModLocal.GetLocalString("Prescription") + ":" + Environment.NewLine);

			BookChap bc;
			// A SelectedRow of -1 means no remedy is chosen, so no name line is added. The first
			// remedy's potency and frequency lines are appended even when empty, while the second
			// and third are added only when non-empty.
			if (f.cmbRxPrescribed.SelectedRow > -1)
			{
				bc = (BookChap)f.cmbRxPrescribed.ItemAtRow(f.cmbRxPrescribed.SelectedRow);
				sb.Append(bc.Name + Environment.NewLine);
			}
			sb.Append(f.cmbPotency.StringValue + Environment.NewLine);
			sb.Append(f.cmbFrequency.StringValue + Environment.NewLine);
			if (f.cmbRx2.SelectedRow > -1)
			{
				bc = (BookChap)f.cmbRx2.ItemAtRow(f.cmbRx2.SelectedRow);
				sb.Append(bc.Name + Environment.NewLine);
			}
			if (f.cmbPot2.StringValue.Length > 0)
				sb.Append(f.cmbPot2.StringValue + Environment.NewLine);
			if (f.cmbFre2.StringValue.Length > 0)
				sb.Append(f.cmbFre2.StringValue + Environment.NewLine);
			if (f.cmbRx3.SelectedRow > -1)
			{
				bc = (BookChap)f.cmbRx3.ItemAtRow(f.cmbRx3.SelectedRow);
				sb.Append(bc.Name + Environment.NewLine);
			}
			if (f.cmbPot3.StringValue.Length > 0)
				sb.Append(f.cmbPot3.StringValue + Environment.NewLine);
			if (f.cmbFre3.StringValue.Length > 0)
				sb.Append(f.cmbFre3.StringValue + Environment.NewLine);
			sb.Append(ModLocal.GetLocalString("Other") + ":" + Environment.NewLine);
			sb.Append(f.txtOtherRx.StringValue + Environment.NewLine);
			nstr = new NSString(sb.ToString());
            //Get the selection
			Nevron.Nov.Text.NSelection s = f.txtNotes.EditingRoot.Selection;
			//Select the whole text
			s.SelectAll();

			if (nstr.Length > 0)
			{
				NSStringDrawing_NSString.DrawInRect(nstr, r, attrs);
			}

			// draw notes. take notes from txtNotes
			r.Y -= ModMain.TextHeight(new NSAttributedString(nstr.ToString(), attrs), r.Width);
			NSStringDrawing_NSString.DrawInRect((NSString)s.GetSelectedText(), r, attrs);
		}

		/// <summary>
		/// This draws the given text in a 48-point bold system font in green at point (40, 40).
		/// </summary>
		private void _PrintText(string sText)
		{
            NSColor green;
            NSFont font;
            NSObject[] objects;
            NSObject[] keys;
            NSDictionary attributes;
            

            green = NSColor.Green;
			font = NSFont.BoldSystemFontOfSize(48.0f);
			objects = new NSObject[2] { font, green };
			keys = new NSObject[2] { NSStringAttributeKey.Font, NSStringAttributeKey.ForegroundColor };
			attributes = NSDictionary.FromObjectsAndKeys(objects, keys);

			NSString text = new NSString(sText);
			NSStringDrawing_NSString.DrawAtPoint(text, new CGPoint(40, 40), attributes);
		}
	}
}
