/*
 * Builds the "Patients Toolbar", which holds only the rich text view's print and save buttons.
 */
using Nevron.Nov.UI;
using Nevron.Nov.Text;
using Nevron.Nov.Dom;
using Nevron.Nov.Editors;

using Nevron.Nov.Presentation;

namespace GalroVex
{
	public class CVMainToolBarBuilder : NToolBarBuilder
	{
		public CVMainToolBarBuilder()
			: base("Patients Toolbar")
		{
		}

		protected override void AddItems(NCommandBarItemCollection items)
		{
			// Document manipulation
			items.Add(this.CreateButton(NResources.Image_File_Print_png, NRichTextView.PrintCommand));
			// Save follows print because items appear in the order they are added.
			items.Add(this.CreateButton(NResources.Image_File_Save_png, NRichTextView.SaveCommand));
		}
	}
}
