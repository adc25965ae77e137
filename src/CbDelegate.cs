/*
 * A combo box delegate whose two key-value change overrides only forward to the base
 * implementation, adding no behavior of their own.
 */
using AppKit;
using Foundation;

namespace GalroVex
{
	/// <summary>
	/// Combo box delegate
	/// </summary>

	public class CbDelegate : NSComboBoxDelegate
	{
		public override void DidChangeValue(string forKey)
		{
			base.DidChangeValue(forKey);
		}

		public override void DidChange(NSString forKey, NSKeyValueSetMutationKind mutationKind, NSSet objects)
		{
			base.DidChange(forKey, mutationKind, objects);
		}
	}
}
