/*
 * Provides a find panel shown as a sheet over a rich text view: a text field and buttons search
 * the view's document forward or backward, highlight every match in red, or clear those
 * highlights. Controls are built in code once the nib wakes, and rtv must be assigned by the owner
 * before any search runs. Forward and backward searches share one stored match range, so each
 * continues from the last hit in either direction. Return in the field runs a forward search, and
 * key code 53, or Command with key code 13, ends the sheet from the panel or the field.
 */
using System;

using CoreGraphics;
using AppKit;
using Foundation;
using Nevron.Nov.Graphics;
using Nevron.Nov.Host.XamarinMac;
using Nevron.Nov.Text;
using Nevron.Nov.UI;

namespace GalroVex
{
	[Register("MMPopup")]
	public class MMPopup : NSPanel
	{
		FindTextField m_FindTextBox;

		/// <summary>
		/// Text view that every search and highlight acts on; nothing here assigns it, so callers
		/// must set it before the panel is used.
		/// </summary>
		internal NRichTextView rtv;

		/// <summary>
		/// Last match, kept across clicks so Find, Find next and Find previous resume from it
		/// instead of restarting.
		/// </summary>
		NRangeI m_FoundRange = NRangeI.Zero;

		#region Constructors

		// Called when created from unmanaged code
		public MMPopup (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public MMPopup (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Positions are measured down from Frame.Height, so the layout follows whatever height
			// the nib gives the panel.
			NSButton bFind0 = new NSButton (new CGRect (200, Frame.Height - 72, 160, 24)) {
				Title = ModLocal.GetLocalString ("Find"),
				BezelStyle = NSBezelStyle.Rounded
			};
			// Find and Find next share one handler, and each search continues from the last match, so
			// both behave identically.
			bFind0.Activated += FindButton_Click;
			ContentView.AddSubview (bFind0);

			m_FindTextBox = new FindTextField (new CGRect (40, Frame.Height - 72, 160, 24)) {
				Owner = this,
				StringValue = ""
			};
			ContentView.AddSubview (m_FindTextBox);

			NSButton bFindNext0 = new NSButton (new CGRect (200, Frame.Height - 96, 160, 24)) {
				Title = ModLocal.GetLocalString ("Find next"),
				BezelStyle = NSBezelStyle.Rounded
			};
			bFindNext0.Activated += FindButton_Click;
			ContentView.AddSubview (bFindNext0);

			NSButton bFindPrev0 = new NSButton (new CGRect (200, Frame.Height - 120, 160, 24)) {
				Title = ModLocal.GetLocalString ("Find previous"),
				BezelStyle = NSBezelStyle.Rounded
			};
			bFindPrev0.Activated += FindPrevious_Click;
			ContentView.AddSubview (bFindPrev0);

			NSButton bFindAll = new NSButton (new CGRect (200, Frame.Height - 96, 160, 24)) {
				Title = ModLocal.GetLocalString ("Find and highlight all"),
				BezelStyle = NSBezelStyle.Rounded
			};
			bFindAll.Activated += FindAllButton_Click;

			NSButton bClearHighlight = new NSButton (new CGRect (200, Frame.Height - 120, 160, 24))
			{
				Title = ModLocal.GetLocalString ("Clear Highlight"),
				BezelStyle = NSBezelStyle.Rounded
			};
			bClearHighlight.Activated += OnClearHighlightButtonClick;

			NSButton bCancel0 = new NSButton (new CGRect (320, 32, 60, 24)) {
				Title = ModLocal.GetLocalString ("Close"),
				BezelStyle = NSBezelStyle.Rounded
			};
			bCancel0.Activated += BCancel_Activated;
			ContentView.AddSubview (bCancel0);

			ModMain.SetLocalText (this);
		}

		void BCancel_Activated (object sender, EventArgs e)
		{
			NSApplication.SharedApplication.EndSheet (this);
			Close ();
		}

		internal void FindButton_Click (object sender, EventArgs e)
		{
			// Search continues from the previous match rather than the document start.
			NRichTextDocument doc = rtv.Content;
			NFindSettings fs = new NFindSettings() { FindWhat = m_FindTextBox.StringValue,
				SearchDirection = ENSearchDirection.Forward };
			// FindNext reads m_FoundRange as its starting point and writes the new match back into
			// it, which is why the field is passed by ref.
			doc.FindNext (fs, ref m_FoundRange);

			rtv.Selection.SelectRange(m_FoundRange);
			// Moving the caret to the selection and then ensuring it is visible scrolls the match
			// into view.
			rtv.Selection.MoveCaretTo (rtv.Selection.Position, true);
			rtv.EnsureCaretVisible ();
		}

		internal void FindPrevious_Click (object sender, EventArgs e)
		{
			NRichTextDocument doc = rtv.Content;
			NFindSettings fs = new NFindSettings()
			{
				FindWhat = m_FindTextBox.StringValue,
				SearchDirection = ENSearchDirection.Backward
			};
			// Uses the same shared range as the forward search, so switching direction steps back
			// from the current match.
			doc.FindNext(fs, ref m_FoundRange);

			rtv.Selection.SelectRange(m_FoundRange);
			rtv.Selection.MoveCaretTo(rtv.Selection.Position, true);
			rtv.EnsureCaretVisible();
		}

		void FindAllButton_Click(object sender, EventArgs e)
		{
			// A fresh local range starting at NRangeI.Zero means highlighting all neither uses nor
			// changes m_FoundRange.
			NRangeI foundRange = NRangeI.Zero;
			NRichTextDocument doc = rtv.Content;
			NFindSettings fs = new NFindSettings()
			{
				FindWhat = m_FindTextBox.StringValue,
				SearchDirection = ENSearchDirection.Forward
			};
			// Loops until FindNext reports no further match; each hit is selected first so the red
			// fill applies to just its inlines.
			while (doc.FindNext(fs, ref foundRange))
			{
				rtv.Selection.SelectRange(foundRange);
				rtv.Selection.SetHighlightFillToSelectedInlines(new NColorFill(ENNamedColor.Red));
			}
			rtv.Selection.MoveCaret(ENCaretMoveDirection.DocumentEnd, false);
		}

		void OnClearHighlightButtonClick(object sender, EventArgs e)
		{
			NBlock block = rtv.EditingRoot;
			// Only inlines receive the highlight fill set by the find-all loop, so other range
			// elements are skipped and only the local fill value is removed.
			block.VisitRanges(delegate(NRangeTextElement range)
			{
				NInline inline = range as NInline;
				if (inline != null)
				{
					inline.ClearLocalValue(NTextElement.HighlightFillProperty);
				}
			});
		}

		public override void KeyDown (NSEvent theEvent)
		{
			if (theEvent.KeyCode == 53 || (theEvent.ModifierFlags.HasFlag (NSEventModifierMask.CommandKeyMask) && theEvent.KeyCode == 13)) {
				// EndSheet ends the sheet session before Close hides the panel, the same pair used
				// by the Close button and the field.
				NSApplication.SharedApplication.EndSheet (this);
				Close ();
			} else {
				base.KeyDown (theEvent);
			}
		}
	}

	class FindTextField : NSTextField
	{
		internal MMPopup Owner;

		public FindTextField (CGRect rect) : base (rect)
		{
		}

		public override void KeyUp (NSEvent theEvent)
		{
			// Owner must already be set, as AwakeFromNib does, or this throws on Return.
			if (theEvent.KeyCode == 36 || theEvent.KeyCode == 76) { //return
				Owner.FindButton_Click (new object (), new EventArgs ());
			} else if (theEvent.KeyCode == 53 || (theEvent.ModifierFlags.HasFlag (NSEventModifierMask.CommandKeyMask) && theEvent.KeyCode == 13)) {
				NSApplication.SharedApplication.EndSheet (Owner);
				Owner.Close ();
			} else {
				base.KeyUp (theEvent);
			}
		}
	}
}
