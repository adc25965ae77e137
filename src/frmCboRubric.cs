/*
 * Builds a modal dialog in code that asks for rubric text and three groups of options, then hands
 * back the text and a grade choice through fields. AwakeFromNib creates every control on the
 * window's content view. The three GroupClick handlers keep each radio group to one choice by
 * clearing the siblings of the clicked button, which they tell apart by Tag. OKclick copies the
 * text into strRubric and the grade group into nGrade, cancelclick blanks strRubric, and both end
 * the modal session before closing the window.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using CoreAnimation;
using Mono.Data.Sqlite;
using ObjCRuntime;

namespace GalroVex
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name, so a nib can name it as
	/// the window's class.
	/// </summary>
	[Register("frmCboRubric")]
	public class frmCboRubric : NSWindow
	{
		/// <summary>
		/// Grade choice set by OKclick: 0 for making all grades 1, 1 for the highest grade, and 2
		/// for the lowest or when neither of the first two is on.
		/// </summary>
		internal int nGrade;
		internal NSTextView txtRubric;
		internal NSButton optAllRemedy;
		internal NSButton optCommonRx; // list only common remedies in all rubrics
		internal NSBox bx1;
		internal NSBox bx2;
		internal NSBox bx3;
		internal NSBox bx4;
		internal NSButton chkGrade1;
		internal NSButton chkGrade2;
		internal NSButton chkGrade3;
		internal NSButton chkGrade4;
		internal NSButton chkGrade5;
		internal NSButton optGrade1; // make all the reference grade to 1
		internal NSButton optHigh; // Select the highest grade
		internal NSButton optLow; // Select the lowest grade
		internal NSButton Option4; // Use currently displayed remedies only
		internal NSButton Option5; // Use current book only
		internal NSButton Option6; // Use all remedies in all books
		/// <summary>
		/// Starts empty, and cancelclick resets it to empty, so a caller that reads it after Cancel
		/// gets an empty string.
		/// </summary>
		internal string strRubric = "";

		#region Constructors

		public frmCboRubric() : base()
		{
		}

		// Called when created from unmanaged code
		public frmCboRubric(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public frmCboRubric(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Runs once the window is loaded from the nib, and every control is made here in code.
		/// AppKit puts the origin at the bottom left, so the text view at y 436 sits at the top and
		/// the boxes stack downward: bx1 at 360, bx2 at 260, bx4 at 170 and bx3 at 50.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Text box for rubrics
			var frame = new CGRect(10, 436, 300, 40);
			txtRubric = new NSTextView(frame);
			ContentView.AddSubview(txtRubric);

			// Group the two rubric types
			frame = new CGRect(10, 360, 300, 70);
			bx1 = new NSBox(frame);
			bx1.Title = (ModLocal.GetLocalString("Remedy"));

			// all remedy
			optAllRemedy = new NSButton(new CGRect(10, 20, 280, 24));
			optAllRemedy.SetButtonType(NSButtonType.Radio);
			optAllRemedy.Title = (ModLocal.GetLocalString("Include all remedies"));
			// The first radio of each group starts on, so the defaults are all remedies, all
			// grades made 1, and displayed remedies only.
			optAllRemedy.IntValue = 1;
			optAllRemedy.Tag = 0;
			optAllRemedy.Activated += GroupClick1;

			// list only remedies seen in all rubrics
			optCommonRx = new NSButton(new CGRect(10, 0, 280, 24));
			optCommonRx.SetButtonType(NSButtonType.Radio);
			optCommonRx.Title = ModLocal.GetLocalString("Include only remedies in all rubrics");
			optCommonRx.Tag = 1;
			optCommonRx.Activated += GroupClick1;

			bx1.AddSubview(optAllRemedy);
			bx1.AddSubview(optCommonRx);
			ContentView.AddSubview(bx1);

			// Group box 2
			frame = new CGRect(10, 260, 300, 90);
			bx2 = new NSBox(frame);
			bx2.Title = ModLocal.GetLocalString("Grade");

			// Option button 1: make all the reference grade to 1
			optGrade1 = new NSButton(new CGRect(10, 40, 280, 24));
			optGrade1.SetButtonType(NSButtonType.Radio);
			optGrade1.Title = (ModLocal.GetLocalString("Make all grades 1"));
			optGrade1.IntValue = 1; // default is check
			optGrade1.Tag = 0;
			optGrade1.Activated += GroupClick2;

			// Option2 button 2: Select the highest grade
			optHigh = new NSButton(new CGRect(10, 20, 280, 24));
			optHigh.SetButtonType(NSButtonType.Radio);
			optHigh.Title = (ModLocal.GetLocalString("Choose highest remedy grade"));
			optHigh.Tag = 1;
			optHigh.Activated += GroupClick2;

			// Option3 button 3: Select the lowest grade
			optLow = new NSButton(new CGRect(10, 0, 280, 24));
			optLow.SetButtonType(NSButtonType.Radio);
			optLow.Title = (ModLocal.GetLocalString("Choose lowest remedy grade"));
			optLow.Tag = 2;
			optLow.Activated += GroupClick2;

			bx2.AddSubview(optGrade1);
			bx2.AddSubview(optHigh);
			bx2.AddSubview(optLow);
			ContentView.AddSubview(bx2);


			// Group box 3
			frame = new CGRect(10, 50, 300, 90);
			bx3 = new NSBox(frame);
			bx3.Title = (ModLocal.GetLocalString("Including"));

			// Option button 4: Use currently displayed remedies only
			Option4 = new NSButton(new CGRect(10, 40, 280, 24));
			Option4.SetButtonType(NSButtonType.Radio);
			Option4.Title = (ModLocal.GetLocalString("Only include currently displayed remedies"));
			Option4.IntValue = 1; // default is check
			Option4.Tag = 0;
			Option4.Activated += GroupClick3;

			// Option5 button 5: Use current book only
			Option5 = new NSButton(new CGRect(10, 20, 280, 24));
			Option5.SetButtonType(NSButtonType.Radio);
			Option5.Title = (ModLocal.GetLocalString("Use remedies from the current book only"));
			Option5.Tag = 1;
			Option5.Activated += GroupClick3;

			Option6 = new NSButton(new CGRect(10, 0, 280, 24));
			Option6.SetButtonType(NSButtonType.Radio);
			Option6.Title = (ModLocal.GetLocalString("Use all remedies in all books"));
			Option6.Tag = 2;
			Option6.Activated += GroupClick3;

			bx3.AddSubview(Option4);
			bx3.AddSubview(Option5);
			bx3.AddSubview(Option6);
			ContentView.AddSubview(bx3);

			// Group box 4
			frame = new CGRect(10, 170, 300, 90);
			bx4 = new NSBox(frame);
			bx4.Title = (ModLocal.GetLocalString("Include"));

			// chkGrade1: grade 1
			chkGrade1 = new NSButton(new CGRect(10, 40, 100, 24));
			chkGrade1.SetButtonType(NSButtonType.Switch);
			chkGrade1.Title = (ModLocal.GetLocalString("Grade 1"));
			// Every grade check box starts ticked; these are switches, not radios, so no handler
			// keeps them exclusive.
			chkGrade1.IntValue = 1;
			chkGrade1.Tag = 0;
			bx4.AddSubview(chkGrade1);

			chkGrade2 = new NSButton(new CGRect(10, 20, 100, 24));
			chkGrade2.SetButtonType(NSButtonType.Switch);
			chkGrade2.Title = (ModLocal.GetLocalString("Grade 2"));
			chkGrade2.IntValue = 1;
			chkGrade2.Tag = 1;
			bx4.AddSubview(chkGrade2);

			chkGrade3 = new NSButton(new CGRect(10, 0, 100, 24));
			chkGrade3.SetButtonType(NSButtonType.Switch);
			chkGrade3.Title = (ModLocal.GetLocalString("Grade 3"));
			chkGrade3.IntValue = 1;
			chkGrade3.Tag = 1;
			bx4.AddSubview(chkGrade3);

			chkGrade4 = new NSButton(new CGRect(110, 40, 100, 24));
			chkGrade4.SetButtonType(NSButtonType.Switch);
			chkGrade4.Title = (ModLocal.GetLocalString("Grade 4"));
			chkGrade4.IntValue = 1;
			chkGrade4.Tag = 1;
			bx4.AddSubview(chkGrade4);

			chkGrade5 = new NSButton(new CGRect(110, 20, 100, 24));
			chkGrade5.SetButtonType(NSButtonType.Switch);
			chkGrade5.Title = (ModLocal.GetLocalString("Grade 5"));
			chkGrade5.IntValue = 1;
			chkGrade5.Tag = 1;
			bx4.AddSubview(chkGrade5);

			ContentView.AddSubview(bx4);

			// Buttons for rubrics
			var c1 = new NSView(new CGRect(new CGPoint(0, 0), new CGSize(ContentView.Frame.Width, 24))) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable, AutoresizesSubviews = true };
			var Button1 = new NSButton(new CGRect(c1.Frame.Width - 200, 0, 100, 24)) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable, AutoresizesSubviews = true, Title = ModLocal.GetLocalString("OK") };
			Button1.Activated += (object a, EventArgs b) => OKclick(Button1, new EventArgs());
			c1.AddSubview(Button1);

			var Button0 = new NSButton(new CGRect(c1.Frame.Width - 100, 0, 100, 24)) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable, AutoresizesSubviews = true, Title = ModLocal.GetLocalString("Cancel") };
			Button0.Activated += (object a, EventArgs b) => cancelclick(Button1, new EventArgs());
			c1.AddSubview(Button0);
			
			ContentView.AddSubview(c1);

			ModMain.SetLocalText(this);
		}

		/// <summary>
		/// Keeps the remedy pair exclusive: Tag 0 (optAllRemedy) clears optCommonRx, and any other
		/// tag clears optAllRemedy. The clicked button is left as AppKit set it.
		/// </summary>
		void GroupClick1(Object sender, EventArgs e)
		{
			if (((NSButton)sender).Tag == 0)
			{
				optCommonRx.IntValue = 0;
			}
			else
			{
				optAllRemedy.IntValue = 0;
			}
		}
		
		/// <summary>
		/// Uses the same pattern for three radios, where the clicked Tag picks which two siblings
		/// are cleared. For example, clicking optLow (Tag 2) falls to the else branch and clears
		/// optGrade1 and optHigh.
		/// </summary>
		void GroupClick2(Object sender, EventArgs e)
		{
			var button = (NSButton)sender;
			if (button.Tag == 0)
			{
				// first option was selected
				optHigh.IntValue = 0;
				optLow.IntValue = 0;
			}
			else if (button.Tag == 1)
			{
				// second option was selected
				optGrade1.IntValue = 0;
				optLow.IntValue = 0;
			}
			else
			{
				// third option
				optGrade1.IntValue = 0;
				optHigh.IntValue = 0;
			}
		}
		
		/// <summary>
		/// Tags 0, 1 and 2 match Option4, Option5 and Option6; any tag other than 0 or 1 is handled
		/// as Option6's.
		/// </summary>
		void GroupClick3(Object sender, EventArgs e)
		{
			var button = (NSButton)sender;
			if (button.Tag == 0)
			{
				Option5.IntValue = 0;
				Option6.IntValue = 0;
			}
			else if (button.Tag == 1)
			{
				Option4.IntValue = 0;
				Option6.IntValue = 0;
			}
			else
			{
				Option4.IntValue = 0;
				Option5.IntValue = 0;
			}
		}
		
		/// <summary>
		/// StopModal ends the application's modal session before the window closes, and the caller
		/// then sees an empty strRubric.
		/// </summary>
		void cancelclick(Object sender, EventArgs e)
		{
			strRubric = "";
			NSApplication.SharedApplication.StopModal();
			Close();
		}
		
		void OKclick(Object sender, EventArgs e)
		{
			// The text is taken exactly as typed, with no trimming.
			strRubric = txtRubric.Value;
			// The checks run in order, so the first radio found on wins. If neither optGrade1 nor
			// optHigh is on, nGrade falls to 2 even when optLow is off too.
			if (optGrade1.IntValue == 1)
			{
				nGrade = 0;
			}
			else if (optHigh.IntValue == 1)
			{
				nGrade = 1;
			}
			else
			{
				nGrade = 2;
			}
			
			NSApplication.SharedApplication.StopModal();
			Close();
		}
		#endregion
	}
}
