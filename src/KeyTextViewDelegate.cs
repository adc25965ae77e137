/*
 * Sets the shared dirty1 flag as soon as editing begins in the text view this delegate serves.
 */
using AppKit;
using Foundation;

namespace GalroVex
{
	public class KeyTextViewDelegate : NSTextViewDelegate
	{

		#region Constructors

		public KeyTextViewDelegate()
		{
		}
		#endregion

		public override void TextDidBeginEditing(NSNotification notification)
		{
			ModDeclare.dirty1 = true;
		}
	}
}
