using System;
using System.Collections.Generic;
using System.Data;

using AppKit;
using Foundation;
using CoreGraphics;
using CoreAnimation;
using ObjCRuntime;
using Mono.Data.Sqlite;

namespace GalroVex
{
	/// <summary>
	/// Dialog for choosing materia medica book groups and search words; AwakeFromNib builds all
	/// controls in code, so the XIB supplies only the window.
	/// </summary>
	[Register("frmMMBooks")]
	public class FrmMMBooks : NSWindow
	{
		/// <summary>
		/// Search text as built on OK; when it holds a hyphen, a second line follows with every
		/// hyphen removed.
		/// </summary>
		internal String fullsSearch;
		/// <summary>
		/// Set to true by Cancel and false by OK, so the caller can tell how the modal session
		/// ended.
		/// </summary>
		internal bool bMMCancel; //form cancel or not
		internal NSButton ChkSynonym;
		NSTableView stk1;
		NSTableView stk2;
		NSTextField Label; // label saying remedy to be used is...
		NSButton Option1; // use all books
		NSScrollView sv1, sv2;
		#region Constructors

		// Called when created from unmanaged code
		public FrmMMBooks(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public FrmMMBooks(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// OK Button
			var Command0 = new NSButton(new CGRect(220, 10, 80, 20));
			// OK and Cancel share Command0_Click, which branches on Tag: 0 is OK, 1 is Cancel.
			Command0.Tag = 0;
			Command0.Title = (ModLocal.GetLocalString("OK"));
			Command0.Activated += Command0_Click;
			ContentView.AddSubview(Command0);

			// Cancel Button
			var Command1 = new NSButton(new CGRect(300, 10, 80, 20));
			Command1.Tag = 1;
			Command1.Title = (ModLocal.GetLocalString("Cancel"));
			Command1.Activated += Command0_Click;
			ContentView.AddSubview(Command1);

			// Synonyms check box
			ChkSynonym = new NSButton(new CGRect(20, 10, 160, 20));
			ChkSynonym.Title = (ModLocal.GetLocalString("Apply synonyms"));
			ChkSynonym.SetButtonType(NSButtonType.Switch);
			ContentView.AddSubview(ChkSynonym);

			// Label to give current remedy selection
			Label = new NSTextField(new CGRect(20, 250, 360, 40));
			Label.Editable = false;
            ContentView.AddSubview(Label);

			// Group box
			var GroupView = new NSBox(new CGRect(20, 210, 360, 50));
			GroupView.Title = ("");

			// "Use all MM Books" radio
			Option1 = new NSButton(new CGRect(10, 0, 160, 30));
			Option1.Tag = 0;
			Option1.Title = (ModLocal.GetLocalString("Use all MM Books"));
			Option1.SetButtonType(NSButtonType.Radio);
			// Starting on "all books" means the book list is hidden until the second radio is
			// picked.
			Option1.IntValue = 1; // default select
			Option1.Activated += GroupClick1;
			GroupView.AddSubview(Option1);

			// Option button 2: Use books selected
			var Option2 = new NSButton(new CGRect(180, 0, 160, 30));
			Option2.Tag = 1;
			Option2.Title = (ModLocal.GetLocalString("Use selected MM Books"));
			Option2.SetButtonType(NSButtonType.Radio);
			Option2.Activated += GroupClick2;
			GroupView.AddSubview(Option2);

			ContentView.AddSubview(GroupView);

			// List box for all MM books
			var frame = new CGRect(200, 30, 180, 180);
			sv1 = new NSScrollView(frame);
			sv1.AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable);
			sv1.AutoresizesSubviews = true;
            sv1.HasVerticalScroller = true;
			sv1.HasVerticalRuler = true;
			stk1 = new NSTableView();
			sv1.DocumentView = stk1;
			ContentView.AddSubview(sv1);

			// List view of search words
			frame = new CGRect(20, 30, 180, 180);
			sv2 = new NSScrollView(frame);
			sv2.AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable);
			sv2.AutoresizesSubviews = true;
            sv2.HasVerticalScroller = true;
			sv2.HasVerticalRuler = true;
			stk2 = new NSTableView();
			sv2.DocumentView = stk2;
			ContentView.AddSubview(sv2);


			// Dataset related variables
			DataTable dt = null;
			DataView dv = null;
			string s = null;
			string w = null;
			String[] words = null;
			int i = 0;
			int n = 0;

			// Any exception during setup is swallowed, leaving a partly filled dialog rather than
			// failing to open.
			try
			{
				// Check for local language and change menu accordingly
				ModMain.SetLocalText(this);

				// List of MMType values and select whether MM books are to be used or not
				ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT DISTINCT MMType FROM Books WHERE [Book Type]='Materia Medica';", ModDeclare.SQLiteConnection1);

				dt = new DataTable(("MMType"));
				ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(dt);

				// List of current materia medica selected
				dv = new DataView(dt);
				if (dv.Count > 0)
				{
					n = dv.Count;

					// Set the height of the view
					stk1.Frame = new CGRect(stk1.Frame.Location, new CGSize(stk1.Frame.Width, n * 20));

					// List all materia medica
					for (i = 0; i < dv.Count; i++)
					{
						// retrieve the material medica
						s = ModMain.NulltoBlank(dv[i][0]);
						// A blank or null MMType is shown as "Others"; the OK handler turns
						// "Others" back into a match on empty or null MMType.
						if (s.Length == 0)
						{
							s = "Others";
						}

						// Create the new view
						frame = new CGRect(0, i * 20, stk1.Frame.Width-10, 20);
						var chkBook = new NSButton(frame);
						chkBook.Alignment = NSTextAlignment.Left;
						chkBook.Title = (s);
						chkBook.SetButtonType(NSButtonType.Switch);
						// Every book group starts ticked.
						chkBook.IntValue = 1;
						stk1.AddSubview(chkBook);
					}
				}

				// The shared command and adapter in ModDeclare are disposed here but keep their
				// references until the next query replaces them.
				dv?.Dispose();
				dt?.Dispose();
				ModDeclare.SQLiteDataAdapter1?.Dispose();
				ModDeclare.SQLiteCommand1?.Dispose();

				// Load surplus words
				var sSearch1 = new List<String>();
				ModMain.LoadNoise(ref sSearch1);

				// Generate list of terms to drop
				words = ((frmMMBooksController)WindowController).sSearch.Split(" ".ToCharArray());
				// Split on single spaces, so runs of spaces yield empty entries; these are skipped
				// in the loop below.
				n = words.GetUpperBound(0) + 1;

				// Set the height of the view
				stk2.Frame = new CGRect(stk2.Frame.Location, new CGSize(stk2.Frame.Width, n * 20));


				// List of words
				int nIndex = -1;
				for (i = 0; i <= words.GetUpperBound(0); i++)
				{
					w = words[i];

					if (w.Length == 0)
					{
						continue;
					}
					// Trims leading characters that fail the letter pattern; the Length check
					// stops Substring(0, 1) from running on an empty string. Example: "(fever,"
					// becomes "fever" once the trailing trim below has run.
					while (ModMain.StrNotLike(w.Substring(0, 1), ModDeclare.sAllLetters))
					{
						w = w.Substring(1);
						if (w.Length == 0)
						{
							break;
						}
					}

					if (w.Length > 0)
					{
						while (ModMain.StrNotLike(w.Substring(w.Length - 1, 1), ModDeclare.sAllLetters))
						{
							w = w.Substring(0, w.Length - 1);
							if (w.Length == 0)
							{
								break;
							}
						}
					}

					// A word is dropped if it is empty after trimming or appears in the noise
					// list; the match uses IndexOf, so it is case-sensitive.
					if ((w.Length > 0) && (sSearch1.IndexOf(w) < 0))
					{
						// Create new button
						nIndex = nIndex + 1;
						frame = new CGRect(0, nIndex * 20, stk2.Frame.Width-10, 20);
						var Button1 = new NSButton(frame);
						Button1.Alignment = NSTextAlignment.Left;
						Button1.Title = (w);
						Button1.SetButtonType(NSButtonType.Switch);
						Button1.IntValue = 1;
						Button1.Activated += ChangeLabel;
						stk2.AddSubview(Button1);
					}
				}
				// The noise list is only needed while the rows are built.
				sSearch1.Clear();

				// Check box for synonym
				ModDeclare.bSynMM = ModMain.GetBoolValue("Synonym MM", "true");
				if (ModDeclare.bSynMM == true)
				{
					ChkSynonym.IntValue = 1;
				}
				else
				{
					ChkSynonym.IntValue = 0;
				}

				//Show or hide scrollview for materia medica
				sv1.Hidden = (Option1.IntValue == 1);

				// Show current selection on Label
				Labelrefresh();

			}
			catch (Exception ex)
			{
				String dummy = ex.Message;
			}

			ModMain.SetLocalText(this);
		}

		/// <summary>
		/// Rebuilds the label from the search words currently ticked; it walks every subview of
		/// stk2 as an NSButton, so only word buttons may be added there.
		/// </summary>
		internal void Labelrefresh()
		{
			// show the remedy being selected
			string sMessage = "";
			NSButton Option1;
			if (((frmMMBooksController)WindowController).sAbb.Length > 0)
			{
				sMessage = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.hardcode179_str) + " " + ((frmMMBooksController)WindowController).sAbb + " " + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode180_str) + Environment.NewLine;
				for (int i = 0; i <= stk2.Subviews.GetUpperBound(0); i++)
				{
					Option1 = (NSButton)stk2.Subviews[i];
					if (Option1.IntValue == 1)
					{
						sMessage = sMessage + Option1.Title + " ";
					}
				}
			}
			else
			{
				sMessage = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.hardcode179_str) + " ";

				for (int i = 0; i <= stk2.Subviews.GetUpperBound(0); i++)
				{
					Option1 = (NSButton)stk2.Subviews[i];
					if (Option1.IntValue == 1)
					{
						sMessage = sMessage + Option1.Title + " ";
					}
				}
			}
			Label.StringValue = sMessage;
		}

		internal void Command0_Click(Object sender, EventArgs e)
		{
			// OK and Cancel
			NSButton button = (NSButton)sender;
			// The same handler serves OK and Cancel, so the sender's Tag decides which branch
			// runs.
			short buttonTag = Convert.ToInt16(button.Tag);

			short i = 0;

			switch (buttonTag)
			{
				case 0: // OK
					// An empty sMMFilter means no book filter: all books are used.
					if (Option1.IntValue == 1)
					{
						// use all books
						ModDeclare.sMMFilter = "";
					}
					else
					{
						// use selected books only
						ModDeclare.sMMFilter = "";

						// For each materia medica selected, create a statement like MMType=Boericke...
						for (i = 0; i <= stk1.Subviews.GetUpperBound(0); i++)
						{
							NSButton option = (NSButton)stk1.Subviews[i];
							if (option.IntValue == 1)
							{
								// build SQlite filter
								if (ModDeclare.sMMFilter.Length > 0)
								{
									ModDeclare.sMMFilter += " OR ";
								}
								// "Others" stands for a blank MMType, so it matches both empty
								// strings and NULL.
								if ((option.Title).Length == 0 || option.Title == "Others")
								{
									ModDeclare.sMMFilter += "MMType='' OR MMType IS NULL";
								}
								else
								{
									// Single quotes inside the title are doubled, as a DataView filter
									// quotes strings. Example: a title containing a single ' is written as ''.
									ModDeclare.sMMFilter = ModDeclare.sMMFilter + "MMType='" + option.Title.Replace("'", "''") + "'";
								}
							}
						}
					}

					// Generate the final search key
					((frmMMBooksController)WindowController).sSearch = "";
					fullsSearch = "";

					// selected the words in the list box
					for (i = 0; i <= stk2.Subviews.GetUpperBound(0); i++)
					{
						NSButton option = (NSButton)stk2.Subviews[i];
						if (option.IntValue == 1)
						{
							if (((frmMMBooksController)WindowController).sSearch.Length > 0)
							{
								((frmMMBooksController)WindowController).sSearch = ((frmMMBooksController)WindowController).sSearch + " ";
							}

							string text = option.Title;
							((frmMMBooksController)WindowController).sSearch = ((frmMMBooksController)WindowController).sSearch + text;
						}
					}

					// strip all hyphens and put as a second search
					fullsSearch = ((frmMMBooksController)WindowController).sSearch;
					if (fullsSearch.IndexOf("-", StringComparison.CurrentCultureIgnoreCase) > -1)
					{
						// Example: "sore-throat" becomes "sore-throat" + NewLine + "sorethroat",
						// so both spellings can be searched.
						fullsSearch = fullsSearch + Environment.NewLine + fullsSearch.Replace("-", "");
					}

					// close
					bMMCancel = false;
					NSApplication.SharedApplication.StopModal();
					break;

				case 1: // Cancel
					// Cancel clears the book filter but leaves sSearch as it was passed in.
					ModDeclare.sMMFilter = "";
					bMMCancel = true;
					NSApplication.SharedApplication.StopModal();
					break;

			}
		}
		
		/// <summary>
		/// Only hides the list; the radio group's exclusivity is handled by AppKit, since both
		/// radios share the NSBox as their superview.
		/// </summary>
		void GroupClick1(object sender, EventArgs e)
		{
			// Group box 1 click1
			if(((NSButton)sender).IntValue == 1)
			{
				sv1.Hidden = true;
			}
		}
		
		void GroupClick2(object sender, EventArgs e)
		{
			// Group box 1 click 2
			if(((NSButton)sender).IntValue == 1)
			{
				sv1.Hidden = false;
			}
		}
		
		void ChangeLabel(object sender, EventArgs e)
		{
			Labelrefresh();
		}
		#endregion
	}
}
