using System;
using System.Collections.Generic;
using AppKit;

namespace GalroVex
{
	// Context menu of My Notes in the book tree; items at the indexes in anOff are disabled
	// (0 and 4 act on a book, 1 and 5 on a chapter).
	public class MyNotesMenu : NSMenu
	{
		public MyNotesMenu(List<int> anOff) : base()
		{
			string[] asTitle = { "New book", "New chapter", "Rename", "Sort", "Delete book", "Delete chapter" };
			EventHandler[] aAction = { ModMain2.AddNewMyNotes, ModMain2.AddNewMyNChap, ModMain2.RenameMyNotes, ModMain2.ReloadMyNotes,
				ModMain2.DeleteMyNotes, ModMain2.DeleteMyNotes };
			for (int i = 0; i < asTitle.Length; i++)
			{
				var A = new NSMenuItem(ModLocal.GetLocalString(asTitle[i])) { Enabled = !anOff.Contains(i) };
				A.Activated += aAction[i];
				AddItem(A);
			}
		}
	}

	// Context menu of the materia medica books in the book tree.
	public class MatMedMenu : NSMenu
	{
		public MatMedMenu() : base()
		{
			var A = new NSMenuItem(ModLocal.GetLocalString("Close book"));
			A.Activated += ModMain.Collapse;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("Order books"));
			A.Activated += ModDeclare.nTabCtlIndex == 2 ? ModMain2.ShowMMOrder : ModMain2.ShowMMSrchOrder;
			AddItem(A);
		}
	}
}
