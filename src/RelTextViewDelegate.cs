/*
 * Sets the shared dirty2 flag when editing begins in its text view, kept separate from dirty1.
 */
using AppKit;
using Foundation;

namespace GalroVex
{
	public class RelTextViewDelegate : NSTextViewDelegate
	{

		#region Constructors

		public RelTextViewDelegate()
		{
		}
		#endregion

		public override void TextDidBeginEditing(NSNotification notification)
		{
			ModDeclare.dirty2 = true;
		}
	}
}
