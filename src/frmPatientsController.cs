/*
 * Drives a patient-record window and its printout. The controller loads the "frmPatients" nib and
 * exposes its window typed as FrmPatients. PatFrmDelegate guards closing: when the form reports
 * unsaved changes it asks a three-way question and then saves, discards or keeps the window open,
 * and when the window does close it stops the application's modal loop. PrintPatientDoc is a view
 * that holds the form; during a print operation it sizes itself to the paper and draws, as one
 * page, the form's field values, three diagnoses, the notes and the selected patient's visit list.
 */
using System;
using System.Data;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name, so the nib can refer to
	/// it.
	/// </summary>
	[Register("frmPatientsController")]
	public class frmPatientsController : NSWindowController
	{
        #region Constructors

		// Called when created from unmanaged code
		public frmPatientsController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public frmPatientsController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public frmPatientsController () : base ("frmPatients")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		#endregion

		//strongly typed window accessor
		public new FrmPatients Window
		{
			// Hides the base property; the cast assumes the nib's window is a FrmPatients and
			// throws InvalidCastException if it is another window class.
			get { return (FrmPatients)base.Window; }
		}
	}

	class PatFrmDelegate : NSWindowDelegate {
		public override bool WindowShouldClose (Foundation.NSObject sender)
		{
			// The sender is cast without a check, so this delegate must only be attached to a
			// FrmPatients window.
			FrmPatients frm = (FrmPatients)sender;
			if (frm.RecordChanged) {
				nint result = GalroVex.ModMain.AskYNC( GalroVex.ModLocal.GetLocalString("Do you want to save your changes?") , GalroVex.ModLocal.GetLocalString("Patients"));
				// The first button means save and close, and the second means close without
				// saving; any other return keeps the window open.
				if(result == (int)NSAlertButtonReturn.First)
				{
					// Saves before returning true, so the close goes ahead only after SaveRecord
					// has run.
					frm.SaveRecord();
					return true;
				}
				else if(result == (int)NSAlertButtonReturn.Second)
				{
					return true;
				}
				else
				{
					return false;
				}
			} else {
				return true;
			}
		}
		
		public override void WillClose (Foundation.NSNotification notification)
		{
			// Ends the application's current modal loop, so control returns to the code that
			// started it once the window is gone.
			NSApplication.SharedApplication.StopModal();
		}

	}

	class PrintPatientDoc : NSView
	{
        /// <summary>
        /// DrawRect reads the form's controls through this field, so a view printed with it unset
        /// fails on the first field; set it with the form constructor.
        /// </summary>
        FrmPatients f;
        /// <summary>
        /// Stays at one page; KnowsPageRange reports the range from it.
        /// </summary>
        int nPages = 1;

        public PrintPatientDoc() { }

        public PrintPatientDoc(FrmPatients aF)
        {
            f = aF;
        }

        public override void Print(Foundation.NSObject sender)
        {
            base.Print(sender);
        }
		public override bool KnowsPageRange (ref NSRange aRange)
		{
			
			// Location 1 with length nPages gives page 1 only; returning true tells AppKit the
			// view paginates itself, so it asks RectForPage for each page.
			aRange = new NSRange (1, nPages);
			return true;
		}
		
		public override CGRect RectForPage (nint pageNumber)
		{
            var pInfo = NSPrintOperation.CurrentOperation;
			
			// Matching the frame to the paper makes the page rectangle below cover the whole view.
			if (Frame.Size != pInfo.PrintInfo.PaperSize) {
				SetFrameSize (pInfo.PrintInfo.PaperSize);
			} 
			return new CGRect (new CGPoint ((float)0.0, (float)0.0), pInfo.PrintInfo.PaperSize);
		}
		
		public override void DrawRect (CGRect dirtyRect)
		{
            NSPrintOperation pInfo = NSPrintOperation.CurrentOperation;
			
			// Repeated here because every drawing position below is derived from the frame's size.
			if (Frame.Size != pInfo.PrintInfo.PaperSize) {
				SetFrameSize (pInfo.PrintInfo.PaperSize);
			}
			
			base.DrawRect (dirtyRect);
			
			// Paints the dirty area white before any text is drawn on it.
			NSColor.White.SetFill();
			NSBezierPath path = new NSBezierPath ();
			path.AppendPathWithRect (dirtyRect);
			path.Fill ();

             
            int nRow = 0;
            string sText = "";
            NSStringAttributes stringAttributes = new NSStringAttributes();
            NSStringAttributes stringAttributes1 = new NSStringAttributes();
            nfloat fDrawX, fDrawY, fWidth, fHeight, fFontSize = 0;
            CGRect drawRect = new CGRect();
            NSColor.Black.SetStroke();

            // Body text uses the app's default font at 12 points; stringAttributes1 takes the
            // 14-point bold font for the section headings.
            NSFont font = NSFont.FromFontName(ModDeclare.sDefaultFont, 12);
            NSFont fontBold = NSFont.FromFontName("HelveticaNeue-Bold", 14);
            stringAttributes.Font = font;
            stringAttributes1.Font = fontBold;

             CGSize strSize;
             try
            {                
                // These are 20-point margins, with fDrawY counted down from the top. AppKit's y
                // axis grows upward, so each rect's y is fHeight minus the running offset. On
                // 612x792 paper with the frame at the origin, fHeight is 752, and the title rect
                // sits at y 732 with height 24.
                fDrawX = Frame.Left + 20;
                fDrawY = Frame.Top + 20;
                fHeight = Frame.Height - 40;
                fWidth = Frame.Width - 40;
                fFontSize = font.PointSize;

                // Only the title line is underlined; underlining is switched off again after it is
                // drawn.
                stringAttributes.SetUnderlineStyle(NSUnderlineStyle.Single, 0, false);

                sText = "Vision - " + GalroVex.ModLocal.GetLocalString("Patient Information");
                drawRect = new CGRect(fDrawX, fHeight - fDrawY, fWidth, fFontSize * 2);
                ((NSString)sText).DrawInRect(drawRect, stringAttributes);
                // Moves below the title by two body lines, which is 24 at 12 points.
                fDrawY += fFontSize * 2;
                fontBold = NSFont.FromFontName("HelveticaNeue-Bold", 12);
                stringAttributes.SetUnderlineStyle(NSUnderlineStyle.None, 0, false);
                string sText2 = "";

                // Draws 16 rows. The label takes the left 15% of the width and the value the next
                // 50%. Rows are one font size apart, although each box is two lines tall.
                for (nRow = 0; nRow < 16; nRow ++)
                {
                    switch (nRow)
                    {
                        case 0: sText = ModLocal.GetLocalString("ID");
                            sText2 = f.txtID.StringValue;
                            break;

                        case 1: sText = ModLocal.GetLocalString("First name");
                            sText2 = f.txtFirstName.StringValue;
                            break;

                        case 2: sText = ModLocal.GetLocalString("Last name");
                            sText2 = f.txtLastName.StringValue;
                            break;

                        case 3: sText = ModLocal.GetLocalString("Title");
                            sText2 = f.txtOtherName.StringValue;
                            break;

                        case 4: sText = ModLocal.GetLocalString("Address");
                            sText2 = f.txtAddressLine1.StringValue;
                            break;

                        // Has no label, so the second address line prints under the first.
                        case 5: sText = "";
                            sText2 = f.txtAddressLine2.StringValue;
                            break;

                        case 6: sText = ModLocal.GetLocalString("City");
                            sText2 = f.txtCity.StringValue;
                            break;

                        case 7: sText = ModLocal.GetLocalString("Postcode");
                            sText2 = f.txtzip.StringValue;
                            break;

                        case 8: sText = ModLocal.GetLocalString("Country");
                            sText2 = f.txtCountry.StringValue;
                            break;

                        case 9: sText = ModLocal.GetLocalString("Phone");
                            sText2 = f.txtPhone.StringValue;
                            break;

                        case 10: sText = ModLocal.GetLocalString("Mobile/Cell");
                            sText2 = f.txtMobile.StringValue;
                            break;

                        case 11: sText = ModLocal.GetLocalString("Email");
                            sText2 = f.txtEmail.StringValue;
                            break;

                        case 12: sText = ModLocal.GetLocalString("Gender");
                            sText2 = f.cmbSex.StringValue;
                            break;

                        case 13: sText = ModLocal.GetLocalString("Date of Birth");
                            // DateValue is an NSDate; the explicit cast to DateTime yields a UTC
                            // value, so it is converted to local time before printing the short date.
                            sText2 = ((DateTime)f.UcDate1.DateValue).ToLocalTime().ToShortDateString();
                            break;

                        case 14: sText = ModLocal.GetLocalString("Number");
                            sText2 = f.txtSSID.StringValue;
                            break;

                        case 15: sText = ModLocal.GetLocalString("Occupation");
                            sText2 = f.txtOccupation.StringValue;
                            break;

                    }
                    // For row 3 on the page above, y is 752 - (44 + 36) = 672.
                    drawRect = new CGRect(fDrawX, fHeight  - (fDrawY + fFontSize * nRow), (float)(fWidth * 0.15), fFontSize * 2);
                    ((NSString)sText).DrawInRect(drawRect, stringAttributes);
                    drawRect = new CGRect((float)(fDrawX + fWidth * 0.15), fHeight  - (fDrawY + fFontSize * nRow), (float)(fWidth * 0.5), fFontSize * 2);
                    ((NSString)sText2).DrawInRect(drawRect, stringAttributes);
                    
                }

                // The loop leaves nRow at 16, so at 12 points the diagnoses start 192 below the
                // field block's top.
                nfloat fConstY = fFontSize * nRow;
                // print Diag 1
                drawRect = new CGRect(fDrawX, fHeight - (fDrawY + fConstY), (float)(fWidth * 0.8), fFontSize * 2);
                ((NSString)ModLocal.GetLocalString("Diagnosis")).DrawInRect(drawRect, stringAttributes);
                // Each diagnosis is indented by 5% of the width and given a box five lines tall.
                drawRect = new CGRect((float)(fDrawX + fWidth * 0.05), fHeight - (fDrawY + fConstY + fFontSize * 5), (float)(fWidth * 0.5), fFontSize * 5);
                sText = "1. " + f.txtDiag1.StringValue;
                ((NSString)sText).DrawInRect(drawRect, stringAttributes);

                strSize = ((NSString)sText).StringSize(stringAttributes);
                // Estimates the height used by dividing the text width by 80% of the usable width,
                // adding 0.8, truncating and adding one line. A 500-wide string with fWidth 572
                // gives 500/457.6 + 0.8 = 1.89, which truncates to 1, so two line heights are
                // added.
                double nHeight = 0.8 + (double)(strSize.Width / (nfloat)(fWidth * 0.8));
                fConstY += (nfloat)(Math.Truncate(nHeight) + 1) * strSize.Height;

                // print Diag 2
                drawRect = new CGRect(fDrawX, fHeight - (fDrawY + fConstY), (float)(fWidth * 0.8), fFontSize * 2);
                ((NSString)"").DrawInRect(drawRect, stringAttributes);

                // The second diagnosis uses the same layout and height estimate as the first.
                sText = "2. " + f.txtDiag2.StringValue;
                drawRect = new CGRect((float)(fDrawX + fWidth * 0.05), fHeight - (fDrawY + fConstY + fFontSize * 5), (float)(fWidth * 0.5), fFontSize * 5);
                ((NSString)sText).DrawInRect(drawRect, stringAttributes);

                strSize = ((NSString)sText).StringSize(stringAttributes);
                nHeight = 0.8 + (double)(strSize.Width / (nfloat)(fWidth * 0.8));
                fConstY += (nfloat)(Math.Truncate(nHeight) + 1) * strSize.Height;

                // print Diag 3
                drawRect = new CGRect(fDrawX, fHeight - (fDrawY + fConstY), (float)(fWidth * 0.85), fFontSize * 2);
                ((NSString)"").DrawInRect(drawRect, stringAttributes);
                // The third diagnosis uses the same pattern again.
                sText = "3. " + f.txtDiag3.StringValue;
                drawRect = new CGRect((float)(fDrawX + fWidth * 0.05), fHeight - (fDrawY + fConstY + fFontSize * 5), (float)(fWidth * 0.5), fFontSize * 5);
                ((NSString)sText).DrawInRect(drawRect, stringAttributes);

                strSize = ((NSString)sText).StringSize(stringAttributes);
                nHeight = 0.8 + (double)(strSize.Width / (nfloat)(fWidth * 0.8));
                fConstY += (nfloat)(Math.Truncate(nHeight) + 1) * strSize.Height;

                // Adds one line of spacing when the three diagnoses added no height at all.
                if (fConstY == fFontSize * nRow)
                    fConstY += fFontSize;

                //print Notes
                drawRect = new CGRect(fDrawX, fHeight - (fDrawY + fConstY + fFontSize * 2), fWidth, fFontSize * 2);
                ((NSString)ModLocal.GetLocalString("Notes")).DrawInRect(drawRect, stringAttributes1);
                // After the bold heading, the notes start one line lower. DrawAtPoint uses only
                // the rect's origin and does not wrap the text.
                fConstY += fFontSize;
                drawRect = new CGRect(fDrawX, fHeight - (fDrawY + fConstY + fFontSize * 2), fWidth, fHeight  - fConstY);
                ((NSString)f.txtNotes.StringValue).DrawAtPoint(drawRect.Location, stringAttributes);

                // Leaves a line and a half of space before the visit list.
                fConstY += (nfloat)(fFontSize * 1.5);
                // Looks up visits for the patient at the list's selected row. With no selection
                // SelectedRow is -1, so a row must be selected before printing.
                var vTable = ModGlobal.GetConsultationsDesc(f.dsNames.Patients[(int)f.lvPatient.SelectedRow].ID);
                // The heading is printed only when at least one visit exists.
                if (vTable.Count > 0)
                {
                    drawRect = new CGRect(fDrawX, fHeight - (fDrawY + fConstY + fFontSize * 2), fWidth, fFontSize * 2);
                    ((NSString)ModLocal.GetLocalString("Visits")).DrawInRect(drawRect, stringAttributes1);
                }
                foreach (DataRowView row in vTable)
                {
                    try
                    {
                        // Each visit prints one body line below the one before it.
                        fConstY += fFontSize;
                        drawRect = new CGRect(fDrawX, fHeight - (fDrawY + fConstY + fFontSize * 2), fWidth, fHeight - fConstY);
                        var sDate = "";
                        var sTime = "";

                        // A database null is DBNull rather than null, and its ToString gives an
                        // empty string, so a missing value prints as blank.
                        if (row["Date"] != null)
                        {
                            sDate = row["Date"].ToString();
                        }
                        if (row["Time"] != null)
                        {
                            sTime = row["Time"].ToString();
                        }
                        ((NSString)(sDate + ", " + sTime)).DrawAtPoint(drawRect.Location, stringAttributes);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one visit row is caught here, so the remaining rows still
                        // print.
                        var z = ex.Message;
                    }
                }

            } finally {
                // Runs even if drawing throws, so the fonts created above are always disposed.
                font.Dispose();
                fontBold.Dispose();
			}
		}
		
		/// <summary>
		/// Draws the given text at point (40, 40) in a 48-point bold green system font.
		/// </summary>
		private void _PrintText (string sText)
		{
			NSColor theColor = NSColor.Green;
			NSFont requiredFont = NSFont.BoldSystemFontOfSize(48.0f);
			NSObject[] theObjects = { requiredFont , theColor }; 
			NSObject[] theKeys = { NSStringAttributeKey.Font, NSStringAttributeKey.ForegroundColor };
			
			// Pairs objects with keys by position: the font with the Font key and the colour with
			// the ForegroundColor key.
			NSDictionary attrsDictionary = NSDictionary.FromObjectsAndKeys( theObjects, theKeys );
			
			new NSString(sText).DrawAtPoint(new CGPoint((float)40.0,(float)40.0),attrsDictionary);
		}
	}

}
