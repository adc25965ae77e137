// Stand-in for Nevron Open Vision resources: the stock command-bar images, named only.
using Nevron.Nov.Graphics;

namespace Nevron.Nov.Presentation
{
	public static class NResources
	{
		/// <summary>
		/// Nevron's NResources returns embedded images, but here each one is an NImage whose
		/// address is ignored.
		/// </summary>
		static NImage Image(string name) => new NImage(new NUri("resource:" + name));
		public static NImage Image_Design_Add2_png => Image("Image_Design_Add2_png");
		public static NImage Image_Design_Add_png => Image("Image_Design_Add_png");
		public static NImage Image_Edit_Copy_png => Image("Image_Edit_Copy_png");
		public static NImage Image_Edit_Erase_png => Image("Image_Edit_Erase_png");
		public static NImage Image_Edit_Find_png => Image("Image_Edit_Find_png");
		public static NImage Image_Edit_Paste_png => Image("Image_Edit_Paste_png");
		public static NImage Image_Edit_Redo_png => Image("Image_Edit_Redo_png");
		public static NImage Image_Edit_Undo_png => Image("Image_Edit_Undo_png");
		public static NImage Image_File_New_png => Image("Image_File_New_png");
		public static NImage Image_File_Open_png => Image("Image_File_Open_png");
		public static NImage Image_File_Print_png => Image("Image_File_Print_png");
		public static NImage Image_File_Save_png => Image("Image_File_Save_png");
		public static NImage Image_FontStyle_Bold_png => Image("Image_FontStyle_Bold_png");
		public static NImage Image_FontStyle_Italic_png => Image("Image_FontStyle_Italic_png");
		public static NImage Image_Insert_Image_png => Image("Image_Insert_Image_png");
		public static NImage Image_Styles_FillStyle_png => Image("Image_Styles_FillStyle_png");
		public static NImage Image_Styles_TextBackgroundFill_png => Image("Image_Styles_TextBackgroundFill_png");
		public static NImage Image_TextAlign_Justify_png => Image("Image_TextAlign_Justify_png");
		public static NImage Image_TextAlign_Left_png => Image("Image_TextAlign_Left_png");
		public static NImage Image_View_ZoomInCircle_png => Image("Image_View_ZoomInCircle_png");
		public static NImage Image_View_ZoomOutCircle_png => Image("Image_View_ZoomOutCircle_png");
	}
}
