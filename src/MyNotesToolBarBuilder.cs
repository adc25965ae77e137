/*
 * Defines four custom commands with keyboard shortcuts and builds the "My Notes Toolbar" from them
 * and from built-in rich text view commands. The nested action classes each pair one custom
 * command, through GetCommand, with a handler: ModMain2's chapter, notes and delete methods, or
 * MyNotesFunctions.ImportMyNotes. Each action creates its schema once in a static constructor,
 * with NTextCommandActionSchema as parent. Each Execute ignores its target and parameter.
 */
using System;

using Nevron.Nov.UI;
using Nevron.Nov.Text;
using Nevron.Nov.Dom;
using Nevron.Nov.Editors;
using Nevron.Nov.Text.Commands;
using Nevron.Nov.Presentation;

namespace GalroVex
{
	public class MyNotesToolBarBuilder : NToolBarBuilder
	{
		/// <summary>
		/// Shortcut keys are set here; they avoid the usual cut and copy keys.
		/// </summary>
		public readonly static NCommand NewCommand = NCommand.Create(typeof(NRibbonButton), "New", "New", new NShortcut(ENKeyCode.N, ENModifierKeys.Control));
		public readonly static NCommand RemoveCommand = NCommand.Create(typeof(NRibbonButton), "Removebook", "Remove book", new NShortcut(ENKeyCode.X, ENModifierKeys.Control | ENModifierKeys.Shift));
        public readonly static NCommand ImportCommand = NCommand.Create(typeof(NRibbonButton), "Import", "Import", new NShortcut(ENKeyCode.I, ENModifierKeys.Control));
		public readonly static NCommand NewChapCommand = NCommand.Create(typeof(NRibbonButton), "NewChapCommand", "New Chapter", new NShortcut(ENKeyCode.C, ENModifierKeys.Control | ENModifierKeys.Shift));

		public MyNotesToolBarBuilder()
			: base("My Notes Toolbar")
		{
		}

		/// <summary>
		/// Separators split the buttons into three groups: file and book actions, undo/redo, and
		/// find.
		/// </summary>
		protected override void AddItems(NCommandBarItemCollection items)
		{
			items.Add(this.CreateButton(NResources.Image_File_New_png, NewCommand));
			items.Add(this.CreateButton(NResources.Image_Design_Add_png, NewChapCommand));
			// The open-file image is paired with the view's insert image command, so this button
			// inserts an image rather than opening a file.
			items.Add(this.CreateButton(NResources.Image_File_Open_png, NRichTextView.InsertImageCommand));
			items.Add(this.CreateButton(NResources.Image_Design_Add2_png, ImportCommand));
            items.Add(this.CreateButton(NResources.Image_Edit_Erase_png, RemoveCommand));
			items.Add(this.CreateButton(NResources.Image_File_Save_png, NRichTextView.SaveCommand));
			items.Add(this.CreateButton(NResources.Image_File_Print_png, NRichTextView.PrintCommand));
			items.Add(this.CreateCommandBarSeparator());

			// Undo/Redo manipulation
			items.Add(this.CreateButton(NResources.Image_Edit_Undo_png, NCommand.UndoCommand));
			items.Add(this.CreateButton(NResources.Image_Edit_Redo_png, NCommand.RedoCommand));
			items.Add(this.CreateCommandBarSeparator());

			// Find manipulation
			items.Add(this.CreateButton(NResources.Image_Edit_Find_png, NRichTextView.FindCommand));
		}
        /// <summary>
        /// Action for NewChapCommand; running it adds a chapter through ModMain2.AddNewMyNChap.
        /// </summary>
        public class NewChapCommandAction : NTextCommandAction
        {
            #region Static

            public static readonly NSchema CustomCommandActionSchema;

            static NewChapCommandAction()
            {
                // Each action class needs its own schema, built from its own type, while sharing
                // the text command action parent.
                CustomCommandActionSchema = NSchema.Create(typeof(NewChapCommandAction), NTextCommandActionSchema);
            }

            #endregion

            #region Overrides

            /// <summary>
            /// Returns the same static command instance the toolbar button is built with, which
            /// pairs this action with that button and its shortcut.
            /// </summary>
            public override NCommand GetCommand()
            {
                return NewChapCommand;
            }

            public override void Execute(NNode target, object parameter)
            {
                // The handler has an event-handler signature, so it gets a fresh placeholder
                // sender and empty arguments; it cannot see target or parameter.
                ModMain2.AddNewMyNChap(new Object(), new EventArgs());
            }

            #endregion
        }
		/// <summary>
		/// Action for NewCommand (Ctrl+N); it creates notes through ModMain2.AddNewMyNotes.
		/// </summary>
		public class NewCommandAction : NTextCommandAction
		{
			#region Static

			public static readonly NSchema CustomCommandActionSchema;

			static NewCommandAction()
			{
				CustomCommandActionSchema = NSchema.Create(typeof(NewCommandAction), NTextCommandActionSchema);
			}

			#endregion

			#region Overrides

			public override NCommand GetCommand()
			{
				return NewCommand;
			}

			public override void Execute(NNode target, object parameter)
            { 
				ModMain2.AddNewMyNotes(new Object(), new EventArgs());
			}

			#endregion
		}
		/// <summary>
		/// Action for ImportCommand; it runs the open-panel import into the main window's view.
		/// </summary>
		public class ImportCommandAction : NTextCommandAction
		{
			#region Static

			public static readonly NSchema CustomCommandActionSchema;

			static ImportCommandAction()
			{
                CustomCommandActionSchema = NSchema.Create(typeof(ImportCommandAction), NTextCommandActionSchema);
			}

			#endregion

			#region Overrides

			public override NCommand GetCommand()
			{
                return ImportCommand;
			}

			public override void Execute(NNode target, object parameter)
			{
                MyNotesFunctions.ImportMyNotes();
			}

			#endregion
		}
        /// <summary>
        /// Action for RemoveCommand (Ctrl+Shift+X); it calls ModMain2.DeleteMyNotes.
        /// </summary>
        public class RemoveCommandAction : NTextCommandAction
        {
            #region Static

            public static readonly NSchema CustomCommandActionSchema;

            static RemoveCommandAction()
            {
                CustomCommandActionSchema = NSchema.Create(typeof(RemoveCommandAction), NTextCommandActionSchema);
            }

            #endregion

            #region Overrides

            public override NCommand GetCommand()
            {
                return RemoveCommand;
            }

            public override void Execute(NNode target, object parameter)
            {
				ModMain2.DeleteMyNotes(new Object(), new EventArgs());
            }

            #endregion
        }
    }
}
