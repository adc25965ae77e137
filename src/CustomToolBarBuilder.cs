/*
 * Builds a toolbar with zoom, find and paragraph-alignment buttons, each created from a rich-text
 * view command and an image. The find, left-align and justify buttons also get handlers that act
 * on whichever of two views is current: mmdv1 while nhMyNote is shown, otherwise mmdv2. The find
 * handlers and MMFindCommandAction open an MMPopupController sheet on the main window, with its
 * rtv set to that view. The alignment handlers set that view's content alignment and store the
 * same value in ModDeclare.nMMAlignment, so the shared field holds the last alignment chosen.
 */
using Nevron.Nov.Dom;
using Nevron.Nov.UI;
using Nevron.Nov.Text;
using Nevron.Nov.Text.Commands;
using Nevron.Nov.Presentation;
using AppKit;
using System;

namespace GalroVex
{
	/// <summary>
	/// The base constructor gets the toolbar's name, and the AddItems override fills the toolbar
	/// with its buttons.
	/// </summary>
	public class CustomToolBarBuilder : NToolBarBuilder
	{
		public CustomToolBarBuilder()
		: base("MM Toolbar")
		{
		}
		
		/// <summary>
		/// Adds the items in this order: zoom in, zoom out, find, left align, justify. The two zoom
		/// buttons get no handlers here, so they do only what their commands do.
		/// </summary>
		protected override void AddItems(NCommandBarItemCollection items)
		{

			// Zoom in
			items.Add(CreateButton(NResources.Image_View_ZoomInCircle_png, NRichTextView.ZoomInCommand));
			
			// Zoom out
			items.Add(CreateButton(NResources.Image_View_ZoomOutCircle_png, NRichTextView.ZoomOutCommand));

			// Besides its command, the find button gets a Click handler that opens the sheet and a
			// KeyUp handler that does the same for one key code while Command is held.
			NButton b = CreateButton(NResources.Image_Edit_Find_png, NRichTextView.FindCommand);
			b.Click += B_Click;
			b.Enabled = true;
			b.KeyUp += B_KeyUp;
			b.Tooltip = new NTooltip("Cmd F");
			items.Add(b);

			// LEFT-ALIGN text
			NButton C = CreateButton(NResources.Image_TextAlign_Left_png, NRichTextView.ParagraphAlignLeftCommand);
			// Click, MouseUp and MouseDown all run the left-align handlers, and KeyUp runs one for
			// a single key code with Command held. Every run writes the same value, so running
			// more than once leaves the same state.
			C.Click += C_Click;
			C.MouseUp += C_MouseDown;
			C.Enabled = true;
			C.KeyUp += C_KeyUp;
			C.MouseDown += C_MouseDown;
			C.Tooltip = new NTooltip("Cmd L");
			items.Add(C);

			// JUSTIFY text
			NButton D = CreateButton(NResources.Image_TextAlign_Justify_png, NRichTextView.ParagraphAlignJustifyCommand);
			// Wired the same way as the left-align button, with Justify as the value written.
			D.Click += D_Click;
			D.MouseUp += D_MouseDown;
			D.Enabled = true;
			D.KeyUp += D_KeyUp;
			D.MouseDown += D_MouseDown;
			D.Tooltip = new NTooltip("Cmd J");
			items.Add(D);

		}

		/// <summary>
		/// Each click builds a new controller, and the view it targets depends on nhMyNote.Hidden
		/// at the moment of the click.
		/// </summary>
		void B_Click(NEventArgs arg)
		{
			MainWindow window = ModDeclare.mainWindowController.Window;
			MMPopupController cont = new MMPopupController { MW = window };
			if (window.nhMyNote.Hidden == false)
			{
				(cont.Window.rtv) = window.mmdv1;
			}
			else
			{
				(cont.Window.rtv) = window.mmdv2;
			}
			cont.ShowSheet(window);
		}

		/// <summary>
		/// The key code is cast to an integer and compared. Other keys, or this key without
		/// Command, do nothing.
		/// </summary>
		void B_KeyUp(NKeyEventArgs arg)
		{
			// look for command F
			if ((Int32)arg.Key.Code == 148 && NKeyboard.CommandPressed == true)
			{
				MainWindow window = ModDeclare.mainWindowController.Window;
				MMPopupController cont = new MMPopupController { MW = window };
				if (window.nhMyNote.Hidden == false)
				{
					(cont.Window.rtv) = window.mmdv1;
				}
				else
				{
					(cont.Window.rtv) = window.mmdv2;
				}
				cont.ShowSheet(window);
			}
		}

		/// <summary>
		/// Opens the sheet as B_Click does. The find button opens it by its Click alone, so one click
		/// gives one sheet.
		/// </summary>
		void B_MouseDown(NMouseButtonEventArgs arg)
		{
			MainWindow window = ModDeclare.mainWindowController.Window;
			MMPopupController cont = new MMPopupController { MW = window };
			if (window.nhMyNote.Hidden == false)
			{
				(cont.Window.rtv) = window.mmdv1;
			}
			else
			{
				(cont.Window.rtv) = window.mmdv2;
			}
			cont.ShowSheet(window);
		}

		/// <summary>
		/// Changes the alignment only on the Content of the view that is shown. It then records the
		/// value in ModDeclare.nMMAlignment whichever view was changed.
		/// </summary>
		void C_Click(NEventArgs arg)
		{
			MainWindow window = ModDeclare.mainWindowController.Window;
			if (window.nhMyNote.Hidden == false)
			{
				window.mmdv1.Content.HorizontalAlignment = ENAlign.Left;
			}
			else
			{
				window.mmdv2.Content.HorizontalAlignment = ENAlign.Left;
			}
			ModDeclare.nMMAlignment = ENAlign.Left;
		}

		void C_KeyUp(NKeyEventArgs arg)
		{
			// look for command L
			if ((Int32)arg.Key.Code == 154 && NKeyboard.CommandPressed == true)
			{
				MainWindow window = ModDeclare.mainWindowController.Window;
				if (window.nhMyNote.Hidden == false)
				{
					window.mmdv1.Content.HorizontalAlignment = ENAlign.Left;
				}
				else
				{
					window.mmdv2.Content.HorizontalAlignment = ENAlign.Left;
				}
				ModDeclare.nMMAlignment = ENAlign.Left;
			}
		}

		void C_MouseDown(NMouseButtonEventArgs arg)
		{
			MainWindow window = ModDeclare.mainWindowController.Window;
			if (window.nhMyNote.Hidden == false)
			{
				window.mmdv1.Content.HorizontalAlignment = ENAlign.Left;
			}
			else
			{
				window.mmdv2.Content.HorizontalAlignment = ENAlign.Left;
			}
			ModDeclare.nMMAlignment = ENAlign.Left;
		}

		/// <summary>
		/// Works like C_Click but writes ENAlign.Justify.
		/// </summary>
		void D_Click(NEventArgs arg)
		{
			MainWindow window = ModDeclare.mainWindowController.Window;
			if (window.nhMyNote.Hidden == false)
			{
				window.mmdv1.Content.HorizontalAlignment = ENAlign.Justify;
			}
			else
			{
				window.mmdv2.Content.HorizontalAlignment = ENAlign.Justify;
			}
			ModDeclare.nMMAlignment = ENAlign.Justify;
		}

		void D_KeyUp(NKeyEventArgs arg)
		{
			// look for command J
			if ((Int32)arg.Key.Code == 152 && NKeyboard.CommandPressed == true)
			{
				MainWindow window = ModDeclare.mainWindowController.Window;
				if (window.nhMyNote.Hidden == false)
				{
					window.mmdv1.Content.HorizontalAlignment = ENAlign.Justify;
				}
				else
				{
					window.mmdv2.Content.HorizontalAlignment = ENAlign.Justify;
				}
				ModDeclare.nMMAlignment = ENAlign.Justify;
			}
		}

		void D_MouseDown(NMouseButtonEventArgs arg)
		{
			MainWindow window = ModDeclare.mainWindowController.Window;
			if (window.nhMyNote.Hidden == false)
			{
				window.mmdv1.Content.HorizontalAlignment = ENAlign.Justify;
			}
			else
			{
				window.mmdv2.Content.HorizontalAlignment = ENAlign.Justify;
			}
			ModDeclare.nMMAlignment = ENAlign.Justify;
		}

        /// <summary>
        /// A static command named MMFindCommand, with the text "Find" and a Control+F shortcut,
        /// whose owner type is NRibbonButton.
        /// </summary>
        public static readonly NCommand MMFindCommand = NCommand.Create(
            typeof(NRibbonButton),
            "MMFindCommand",
            "Find",
            new NShortcut(ENKeyCode.F, ENModifierKeys.Control, true));
		
        public class MMFindCommandAction : NTextCommandAction
        {
            /// <summary>
            /// Schema for this action type, derived from NTextCommandActionSchema.
            /// </summary>
            public static readonly NSchema CustomCommandActionSchema = NSchema.Create(
                typeof(MMFindCommandAction), NTextCommandActionSchema);

            /// <summary>Initializes a new instance of the <see cref="MMFindCommandAction" /> class.</summary>
            public MMFindCommandAction()
            {
            }

            /// <summary>
            /// Ties this action to MMFindCommand.
            /// </summary>
            public override NCommand GetCommand()
            {
                return MMFindCommand;
            }

            // Opens the find sheet for the visible note view
            public override void Execute(NNode target, object parameter)
            {
                // Picks the target view and opens the sheet in the same way as B_Click. The target
                // and parameter arguments are not used.
                MainWindow window = ModDeclare.mainWindowController.Window;
				MMPopupController cont = new MMPopupController { MW = window };
				if (window.nhMyNote.Hidden == false)
				{
					(cont.Window.rtv) = window.mmdv1;
				}
				else
				{
					(cont.Window.rtv) = window.mmdv2;
				}
				cont.ShowSheet(window);
            }
            
        }

	}

}
