/*
 * Menu subclass whose constructor and private Initialize method are both empty.
 */
using AppKit;

namespace GalroVex
{
	public class DropDownMenu : NSMenu
	{
		private void Initialize ()
		{
			
		}
		
		public DropDownMenu ()
		{

		}

	}
}
