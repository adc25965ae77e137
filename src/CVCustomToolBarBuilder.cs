/*
 * Builds the "Visits Toolbar", whose buttons invoke the rich text view's print, copy, paste and
 * insert image commands.
 */
using Nevron.Nov.UI;
using Nevron.Nov.Text;
using Nevron.Nov.Dom;
using Nevron.Nov.Editors;

using Nevron.Nov.Presentation;

namespace GalroVex
{
	public class CVCustomToolBarBuilder : NToolBarBuilder
	{
		public CVCustomToolBarBuilder()
			: base("Visits Toolbar")
		{
		}

		/// <summary>
		/// There are no separators, so all four buttons form one group, in the order they are
		/// added.
		/// </summary>
		protected override void AddItems(NCommandBarItemCollection items)
		{
			items.Add(this.CreateButton(NResources.Image_File_Print_png, NRichTextView.PrintCommand));
			items.Add(this.CreateButton(NResources.Image_Edit_Copy_png, NRichTextView.CopyCommand));
			items.Add(this.CreateButton(NResources.Image_Edit_Paste_png, NRichTextView.PasteCommand));
			items.Add(this.CreateButton(NResources.Image_Insert_Image_png, NRichTextView.InsertImageCommand));
		}
	}
}
