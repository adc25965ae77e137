/*
 * Edits the free-text note attached to one rubric in a window built in code. The window has a text
 * field, then a top strip of Save, Delete, Cancel and Preferences buttons and a hint label.
 * AwakeFromNib takes the rubric from the window controller's lSymp, derives its chapter, makes
 * sure the shared aRNList holds that chapter's notes and shows the matching note. Save replaces or
 * appends the note in aRNList, and Delete writes the chapter file without it; both rewrite the
 * whole chapter file through WriteRepNotes and then close. Preferences picks a font through the
 * font panel and stores it under the "RepNotes" key.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using GalroVex;
using System;
using System.IO;
using static GalroVex.ModDeclare;
using static GalroVex.ModLoadSave;
using static GalroVex.ModLocal;
using static GalroVex.ModMain;
using static GalroVex.ModRepNotes;

namespace GalroVex
{
	[Register("frmRepNotes")]
	public class FrmRepNotes : AppKit.NSWindow
	{	
		
		/// <summary>
		/// Chapter derived from the rubric's lOrdRef in AwakeFromNib; WriteRepNotes uses it to name
		/// the file, so it stays 0 when lOrdRef isn't positive.
		/// </summary>
		int nChap;
		AppKit.NSTextField TextBox1 = null;
		NSFont lFont = null;
		public FrmRepNotes (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public FrmRepNotes (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Fills lFont (default size 12) before the text field below is created with it.
			LoadFontSettings("RepNotes", 12, ref lFont);

			this.Delegate = new GalroVex.FDelegate();
			this.TextBox1 = new NSTextField() { Frame = new CGRect(8, 8, 526, 320), Font = this.lFont };
			this.ContentView.AddSubview(TextBox1);

            // Placed along the top edge: Cocoa's y axis starts at the bottom, so y = height - 41
            // puts the 41-point strip at the window's top.
            NSStackView dynamicStack = new NSStackView()
            {
                AutoresizesSubviews = true,
                AutoresizingMask = AppKit.NSViewResizingMask.WidthSizable | AppKit.NSViewResizingMask.HeightSizable,
                Frame = new CGRect(0, this.ContentView.Frame.Height - 41, 518, 41)
            };
            
            var button = new NSButton() { Frame = new CGRect(0, 0, 120, 40), Title = ModLocal.GetLocalString("Save") };
            // Each button uses its default font, two points larger.
            button.Font = NSFont.FromFontName(button.Font.FontName, button.Font.PointSize + 2);
			button.Activated += Button1_Click;
            dynamicStack.AddArrangedSubview(button);

			button = new NSButton() { Frame = new CGRect(0, 0, 120, 40), Title = ModLocal.GetLocalString("Delete") };
            button.Font = NSFont.FromFontName(button.Font.FontName, button.Font.PointSize + 2);
            button.Activated += Button2_Click;
            dynamicStack.AddArrangedSubview(button);

			button = new NSButton() { Frame = new CGRect(0, 0, 120, 40), Title = ModLocal.GetLocalString("Cancel") };
            button.Font = NSFont.FromFontName(button.Font.FontName, button.Font.PointSize + 2);
            button.Activated += Button3_Click;
            dynamicStack.AddArrangedSubview(button);

			button = new NSButton() { Frame = new CGRect(0, 0, 120, 40), Title = ModLocal.GetLocalString("Preferences") };
            button.Font = NSFont.FromFontName(button.Font.FontName, button.Font.PointSize + 2);
            button.Activated += Button4_Click;
            dynamicStack.AddArrangedSubview(button);

            this.ContentView.AddSubview(dynamicStack);

  			var label = new NSTextField()
            {
				Editable = false, Bordered = false, 
                BackgroundColor = NSColor.Clear, Alignment = NSTextAlignment.Right,
                Frame = new CGRect(0, 0, 120, 40), StringValue = ModLocal.GetLocalString("Use CTRL + Enter for new line")
            };
            dynamicStack.AddArrangedSubview(label);

            this.ContentView.AddSubview(dynamicStack);
            ModMain.SetLocalText(this);

			// lSymp must already be set on the controller when the nib loads, because it is read
			// right here.
			frmRepNotesController windowCont = (frmRepNotesController) this.WindowController;

			if (windowCont.lSymp.lOrdRef > 0)
			{
				this.Title = windowCont.lSymp.sRubric;
                // Integer division by 1,000,000: an lOrdRef of 3001234 gives chapter 3.
                nChap = Convert.ToInt32((windowCont.lSymp.lOrdRef) / 1000000);
				// The note list is shared; it is loaded when empty or when it holds another
				// chapter's notes.
				if (aRNList.Count == 0 || Convert.ToInt32(((RepNotes)aRNList[0]).nRubNumber / 1000000) != nChap)
				{
                    LoadRepNotes(nChap);
				}

				for (int i = 0; i < aRNList.Count; i++)
				{
					var repNote = (RepNotes)aRNList[i];
					 
					// Only the first note with this rubric number is shown.
					if (repNote.nRubNumber == windowCont.lSymp.lOrdRef)
					{
						TextBox1.StringValue = repNote.sNotes;
						break;
					}
               	}
			}
		}
		
		void Button1_Click(object sender, EventArgs e)
		{
			frmRepNotesController windowCont = (frmRepNotesController) this.WindowController;
 
       		bool found = false;
			RepNotes newNote = new RepNotes();
             for (int i=0; i<aRNList.Count; i++)
             {
				// Both branches store the same number and text. A match replaces the entry in
				// place so the rubric keeps one slot; otherwise the note is appended.
				if (((RepNotes)aRNList[i]).nRubNumber == windowCont.lSymp.lOrdRef)
				{
					newNote.nRubNumber = windowCont.lSymp.lOrdRef;
					newNote.sNotes =TextBox1.StringValue;
					aRNList[i] = newNote;
					found = true;
					break;
				}
             }

             if (found == false)
             {
				newNote.nRubNumber = windowCont.lSymp.lOrdRef;
				newNote.sNotes = TextBox1.StringValue;
				aRNList.Add(newNote);
             }
			// Rewrites the whole chapter file with the default -1, which leaves out only a note
			// numbered -1.
			WriteRepNotes();
			this.Close();
		}
		
		void Button2_Click(object sender, EventArgs e) 
		{
			frmRepNotesController windowCont = (frmRepNotesController) this.WindowController;

			// Passing this rubric's number makes WriteRepNotes skip that note; aRNList itself
			// still holds it until the reload at the end of WriteRepNotes.
			this.WriteRepNotes(windowCont.lSymp.lOrdRef);
			this.Close();
		}
		
		void Button3_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		void Button4_Click(object sender, EventArgs e)
		{
			NSFontManager lFontMgr = new NSFontManager();
			lFontMgr.SetSelectedFont(lFont, false);
			NSFontPanel lFontPanel = lFontMgr.FontPanel(true);
			lFontPanel.Delegate = new FPanelDelegate();
			lFontPanel.MakeFirstResponder(lFontPanel);
			// Blocks until the font panel's modal session ends; only then is the chosen font read
			// back.
			NSApplication.SharedApplication.RunModalForWindow(lFontPanel);
			lFont = lFontPanel.PanelConvertFont(lFontMgr.SelectedFont);
			TextBox1.Font = lFont;
			SaveFontSettings("RepNotes", this.lFont);
			ModMain.LoadIniFile(ModDeclare.sIniFile);
		}

		void WriteRepNotes(long nRubricNumber = -1)
		{
			// With an empty list nothing is written, so an existing chapter file stays as it was.
			if (aRNList.Count > 0)
			{

				aRNList.Sort(new ClsCompare.RepNotesSort());

				FileStream aFile = null;
				BinaryWriter swr = null;

				// FileMode.Create truncates any existing file; for example, chapter 3 gives
				// Data/Notes/SYN00003.brn under sDocPath.
				aFile = new FileStream(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "Notes" + Path.DirectorySeparatorChar + "SYN" + nChap.ToString("00000") + ".brn", FileMode.Create);
				swr = new BinaryWriter(aFile, ModDeclare.fEncU);

				foreach (RepNotes repNote in aRNList)
				{

					if (repNote.nRubNumber != nRubricNumber) //used when deleting a note to not save it back in the file
					{
						// Each record is the rubric number followed by BinaryWriter's
						// length-prefixed string.
						swr.Write(repNote.nRubNumber);
						swr.Write(repNote.sNotes);
                    }
				}
				swr.Close();
				aFile.Close();

				if (nRubricNumber > -1) // deleting and saving so we want to update the rep notes
				{
					// The skipped note is still in aRNList, so the list is loaded again from the
					// file just written.
					ModRepNotes.LoadRepNotes(nChap);
				}
			
			}
		}
	}
	
}
