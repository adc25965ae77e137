/*
 * Builds the "Remedies Toolbar", which groups the rich text view's clipboard, undo/redo and font
 * commands. Separators split the groups, and items appear in the order they are added. The font
 * group has combo boxes rather than buttons.
 */
using Nevron.Nov.UI;
using Nevron.Nov.Text;
using Nevron.Nov.Dom;
using Nevron.Nov.Editors;

using Nevron.Nov.Presentation;

namespace GalroVex
{
	public class RemCustomToolBarBuilder : NToolBarBuilder
	{
		public RemCustomToolBarBuilder()
			: base("Remedies Toolbar")
		{
		}

		protected override void AddItems(NCommandBarItemCollection items)
		{
			items.Add(this.CreateButton(NResources.Image_Edit_Copy_png, NRichTextView.CopyCommand));
			items.Add(this.CreateButton(NResources.Image_Edit_Paste_png, NRichTextView.PasteCommand));
			items.Add(this.CreateCommandBarSeparator());

			// Undo/Redo manipulation
			items.Add(this.CreateButton(NResources.Image_Edit_Undo_png, NCommand.UndoCommand));
			items.Add(this.CreateButton(NResources.Image_Edit_Redo_png, NCommand.RedoCommand));
			items.Add(this.CreateCommandBarSeparator());

			// Font manipulation
			items.Add(this.CreateFontNameComboBox(NRichTextView.FontFamilyCommand));
			items.Add(this.CreateFontSizeComboBox(NRichTextView.FontSizeCommand));
			items.Add(this.CreateButton(NResources.Image_FontStyle_Bold_png, NRichTextView.ToggleBoldCommand));
			items.Add(this.CreateButton(NResources.Image_FontStyle_Italic_png, NRichTextView.ToggleItalicCommand));
		}
	}
}
