/*
 * Builds the "Colour Toolbar", whose three buttons invoke the rich text view's text foreground
 * fill, text background fill and paste commands.
 */
using Nevron.Nov.UI;
using Nevron.Nov.Text;
using Nevron.Nov.Dom;
using Nevron.Nov.Editors;

using Nevron.Nov.Presentation;

namespace GalroVex
{
	public class CVColourCustomToolBarBuilder : NToolBarBuilder
	{
		public CVColourCustomToolBarBuilder()
			: base("Colour Toolbar")
		{
		}

		/// <summary>
		/// Buttons appear left to right in the order they are added.
		/// </summary>
		protected override void AddItems(NCommandBarItemCollection items)
		{
			items.Add(this.CreateButton(NResources.Image_Styles_FillStyle_png, NRichTextView.TextForegroundFillCommand));
			items.Add(this.CreateButton(NResources.Image_Styles_TextBackgroundFill_png, NRichTextView.TextBackgroundFillCommand));
			items.Add(this.CreateButton(NResources.Image_Edit_Paste_png, NRichTextView.PasteCommand));
		}
	}
}
