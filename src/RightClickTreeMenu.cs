/*
 * Builds a context menu for the main window's book outline. Close book collapses the first
 * expanded row, and Order books is wired straight to ModMain2.ShowRepOrder.
 */
using AppKit;
using System;

using EventArgs = System.EventArgs;

namespace GalroVex
{
	public class RightClickTreeMenu : NSMenu
	{
		// constructor

		internal MainWindow owner;

		public RightClickTreeMenu() : base()
		{
			var A = new NSMenuItem(ModLocal.GetLocalString("Close book"));
			A.Activated += A_Activated;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("Order books"));
			A.Activated += ModMain2.ShowRepOrder;
			AddItem(A);
		}

		void Initialize()
		{
		}

		// methods

		void A_Activated(object sender, EventArgs e)
		{
			// get selected volume

			for (var r = 0; r < owner.vwBookView.RowCount; r++)
			{
				// Rows are scanned from the top and only the first expanded item is collapsed, so
				// repeated use closes books one at a time.
				var bc = (BookChap)owner.vwBookView.ItemAtRow(r);
				if (owner.vwBookView.IsItemExpanded(bc))
				{
					owner.vwBookView.CollapseItem(bc);
					return;
				}
			}
		}

	}
}
