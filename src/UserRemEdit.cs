/*
 * Edits the grade and author of one remedy entry for a parent rubric form, and is shown as a
 * sheet. AwakeFromNib builds the controls in code and fills the author combo from the Authors &
 * Books table plus the user author list. Save finds the remedy number from the parent's selection
 * or from Label1's abbreviation, stores the result in alRemedies through Savenewremedy, then
 * merges that list into the parent's. Remedy codes pack the grade as ICodeRem / 10000 and the
 * remedy number as ICodeRem % 10000. Cancel reloads the parent's list, and Revert only resets the
 * controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Data;
using Foundation;
using AppKit;

namespace GalroVex
{
	[Register("UserRemEdit")]
	public class UserRemEdit : NSPanel
	{
		#region  Controls
		internal NSTextField TextBox1;
		internal NSTextField Label1;
		internal NSTextField tfGrade;
		internal NSComboBox CbAuthor;
		internal NSStepper NUD1;
		internal NSButton bRevert;
		#endregion

		/// <summary>
		/// Chooses where Save reads the selected remedy: false means the parent's ListView1, and
		/// true means LBRemedies, or LBUserRem if LBRemedies has no selection.
		/// </summary>
		internal bool bNew = false;
		/// <summary>
		/// Revert does anything only while this is greater than -1, and it starts at 0.
		/// </summary>
		internal long nIndex = 0L;
		/// <summary>
		/// Authors &amp; Books rows shared by AwakeFromNib, Save and Savenewremedy. DataView.Find
		/// searches on the current Sort column, so callers set Sort to "Author Name" before each
		/// name lookup.
		/// </summary>
		DataView dva;

		/// <summary>
		/// Parent form whose lists, selections and remedy collection this panel reads and updates;
		/// it must be set before any button is used.
		/// </summary>
		internal FrmUserRubric FParent;

		/// <summary>
		/// Remedies edited in this panel. Save merges them into FParent.alRemedies, and an entry is
		/// added there only if that list does not already contain it.
		/// </summary>
		internal List<Remedy> alRemedies = new  List<Remedy>();
		
		#region  Constructors

		// Called when created from unmanaged code
		public UserRemEdit (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public UserRemEdit (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib();
			// Buttons and fields are created here rather than in the nib; CbAuthor is later given
			// TextBox1's frame, so it sits over the text box.
			bRevert = new NSButton(new CoreGraphics.CGRect(0, 20, 100, 24)) {
				Title = ModLocal.GetLocalString("Revert"),
			};
			bRevert.Activated += Button3Click;

			base.ContentView.AddSubview(bRevert);
			NSButton w1 = new NSButton(new CoreGraphics.CGRect(100, 20, 100, 24)) {
				Title = ModLocal.GetLocalString("Save"),
			};
			w1.Activated += Button1Click;
			base.ContentView.AddSubview(w1);
			NSButton wCancel = new NSButton(new CoreGraphics.CGRect(200, 20, 100, 24)) {
				Title = ModLocal.GetLocalString("Cancel"),
			};
			wCancel.Activated += Button2Click;
			base.ContentView.AddSubview(wCancel);

			NSTextField w3 = new NSTextField() {
				Frame = new CoreGraphics.CGRect(0, 170, 200, 30),
				Alignment = NSTextAlignment.Center,
				Bordered = false,
				BackgroundColor = NSColor.Clear,
				Editable = false,
				StringValue = "",
			};
			Label1 = w3;
			base.ContentView.AddSubview(Label1);
				
			NSTextField w4 = new NSTextField() {
				Frame = new CoreGraphics.CGRect(0, 140, 60, 24),
				StringValue = ModLocal.GetLocalString("Author"),
				Editable = false,
				BackgroundColor = NSColor.Clear,
				Bordered = false,
			};
			base.ContentView.AddSubview(w4);

			TextBox1 = new NSTextField(new CoreGraphics.CGRect(60, 140, 240, 30));
			base.ContentView.AddSubview(TextBox1);
			NSTextField w7 = new NSTextField() {
				Frame = new CoreGraphics.CGRect(0 , 64, 150 , 24 ),
				StringValue = ModLocal.GetLocalString("Grade"),
				Editable = false,
				BackgroundColor = NSColor.Clear,
				Bordered = false,
			};
			base.ContentView.AddSubview(w7);
			// Grades run from 1 to 5 in steps of 1. That keeps grade * 10000 above the remedy
			// number, for example grade 3 with remedy 42 gives 30042.
			NUD1 = new NSStepper(new CoreGraphics.CGRect(200, 58, 40, 40)) {
				MaxValue = 5,
				MinValue = 1,
				Increment = 1,
				IntValue = 1,
			};
			base.ContentView.AddSubview(NUD1);

			// Shows the stepper's value. It is set once from the stepper here and then refreshed
			// only by NUD1_Activated.
			NSTextField w9 = new NSTextField() {
				Frame = new CoreGraphics.CGRect(176, 64, 24, 24),
				StringValue = NUD1.StringValue,
				Editable = false,
			};
			tfGrade = w9;
			base.ContentView.AddSubview(tfGrade);

			NSComboBox w11 = new NSComboBox() {
				Frame = TextBox1.Frame,
			};
			CbAuthor = w11;
			base.ContentView.AddSubview(CbAuthor);
			
			ModMain.SetLocalText(this);
			int i = 0;
			
			// Names come from the database first and then from the user's authors. After the final
			// sort a name present in both sources appears twice in the combo.
			ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * From [Authors & Books];", ModDeclare.SQLiteConnection1);
			DataTable y = new DataTable();
			ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(y);
			dva = new DataView(y);
			dva.Sort = "Author Name";
			List<string> l = new List<string>();
			
			for (i = 0; i < dva.Count; i++) {
				if  (!(Convert.IsDBNull(dva[i]["Author name"]))) {
					l.Add(dva[i]["Author name"].ToString());
				}
			}
			// Loads the user author array on first use; it may still be null afterwards, so the
			// next check guards the loop.
			if (ModUser.aUAuth == null) {
				ModUser.ReadUserAuthors();
			}
			if (ModUser.aUAuth != null) {
				for (i = 0; i <= ModUser.aUAuth.GetUpperBound(0); i++) {
					if (ModUser.aUAuth[i].sName != null) {
						l.Add(ModUser.aUAuth[i].sName);
					}
				}
			}
			l.Sort();
			for (i = 0; i < l.Count; i++) {
				CbAuthor.Add((NSString) l[i]);
			}
			
			y.Dispose();
			NUD1.Activated += NUD1_Activated;
		}
		

		/// <summary>
		/// Save handler. It updates the grade of the selected remedy in place, builds a new Remedy
		/// with author fields, stores it through Savenewremedy and then closes the sheet.
		/// </summary>
		void Button1Click(object sender, EventArgs e)
		{
			int index = 0;
			int irem = 0;
			string sRem = "";
			
			if (!bNew) {
				if (FParent.ListView1.SelectedRows.Count > 0) {
					Remedy rm = (Remedy) FParent.lv.Rx[(int) FParent.ListView1.SelectedRow];
					// The grade is replaced but the remedy number is kept, e.g. 20042 with the
					// stepper at 4 becomes 40042.
					irem = rm.ICodeRem % 10000;
					rm.ICodeRem = NUD1.IntValue * 10000 + irem;
					sRem = rm.SRem;
				}
			} else if (FParent.LBRemedies.SelectedRows.Count > 0) {
				Remedy rm = (Remedy) FParent.lb1.Rx[(int) FParent.LBRemedies.SelectedRow];
				irem = rm.ICodeRem % 10000;
				rm.ICodeRem = NUD1.IntValue * 10000 + irem;
				sRem = rm.SRem;
			} else if (FParent.LBUserRem.SelectedRows.Count > 0) {
				Remedy rm = (Remedy) FParent.lb2.Rx[(int) FParent.LBUserRem.SelectedRow];
				irem = rm.ICodeRem % 10000;
				rm.ICodeRem = NUD1.IntValue * 10000 + irem;
				sRem = rm.SRem;
			} 
			Remedy ua = new Remedy();
			ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * From Remedies;", ModDeclare.SQLiteConnection1);
			DataTable d = new DataTable();
			ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(d);
			DataView dva1 = new DataView(d);
			dva1.Sort = "Abbreviation";

			// If Label1 matches a Remedies abbreviation, that row's Remedy_Number wins and SRem
			// stays unset for Savenewremedy to fill. Otherwise the number and name from the
			// selected remedy are used, both 0 and "" if nothing was selected. Grade 1 is stored
			// here and Savenewremedy applies the stepper's grade.
			index = dva1.Find(Label1.StringValue);
			if (index > -1) {
				irem = Convert.ToInt32(dva1[index]["Remedy_Number"]);
				ua.ICodeRem = 10000 + irem;
				ua.ICodeSrc = -1;
			} else {
				ua.ICodeRem = 10000 + irem;
				ua.ICodeSrc = -1;
				ua.SRem = sRem;
			}

			dva.Sort = "Author Name";
			index = dva.Find(CbAuthor.StringValue);
			// In version-2 mode the author goes to IAuNum with ICodeSrc -3; otherwise the author
			// number itself goes into ICodeSrc.
			if (index > -1) {
				if (ModDeclare.bVersion2) {
					ua.IAuNum = Convert.ToInt32(dva[index]["Author Number"]);
					ua.IAuCt = 1;
					ua.ICodeSrc = -3;
				} else {
					ua.ICodeSrc = Convert.ToInt32(dva[index]["Author Number"]);
				}
			} else {
				if (ModUser.aUAuth != null) {
					// BinarySearch needs the array ordered as AuthorFinder compares, so it is
					// sorted first; the sort reorders the shared ModUser.aUAuth array.
					System.Array.Sort(ModUser.aUAuth, new AuthorSorter());
					index = System.Array.BinarySearch(ModUser.aUAuth, CbAuthor.StringValue, new AuthorFinder());
					if (index > -1) {
						if (ModDeclare.bVersion2) {
							ua.IAuNum = ModUser.aUAuth[index].nAuthNo;
							ua.IAuCt = 1;
							ua.ICodeSrc = -3;
						} else {
							ua.ICodeSrc = ModUser.aUAuth[index].nAuthNo;
						}
					}
				} else {
					if (ModDeclare.bVersion2) {
						ua.IAuNum = -1;
						ua.IAuCt = 0;
						ua.ICodeSrc = -3;
					} else {
						ua.ICodeSrc = -1;
					}
				}
			}
			
			// Savenewremedy must run first so that alRemedies holds the new entry before the
			// parent reloads its list view from it.
			Savenewremedy(ua);
			FParent.LoadListview(alRemedies);
			foreach ( Remedy r1 in alRemedies) {
				if (!FParent.alRemedies.Contains(r1)) {
					FParent.alRemedies.Add(r1);
				}
			}
			if (FParent.LBRemedies.SelectedRow > - 1) {
				FParent.LBRemedies.DeselectRow(FParent.LBRemedies.SelectedRow);
			}
			if (FParent.LBUserRem.SelectedRow > - 1) {

			FParent.LBUserRem.DeselectRow(FParent.LBUserRem.SelectedRow);
			}
			if (FParent.LBUserAuth.SelectedRow > - 1) {

				FParent.LBUserAuth.DeselectRow(FParent.LBUserAuth.SelectedRow);
			}
			NSApplication.SharedApplication.EndSheet(this);
			this.Close();
		}
		/// <summary>
		/// Cancel handler. It closes the sheet, reloads the parent's list from its own collection,
		/// clears the three list selections and marks the parent as changed.
		/// </summary>
		void Button2Click(object sender, EventArgs e)
		{

			NSApplication.SharedApplication.EndSheet(this);
			this.Close();
			FParent.LoadListview(FParent.alRemedies);
			FParent.LBRemedies.SelectRow(-1, false);
			FParent.LBUserRem.SelectRow(-1, false);
			FParent.LBUserAuth.SelectRow(-1, false);
			FParent.bChanged = true;
		}
		/// <summary>
		/// Revert handler. It finds the rubric remedy whose table name matches Label1 without
		/// regard to case, and restores its grade and, outside version-2 mode, its author.
		/// </summary>
		void Button3Click(object sender, EventArgs e)
		{
		
		Remedy myrem;
			
			int i = 0;
			int index = 0;
			
			ClsCompare.RLFinder rlfinder = new ClsCompare.RLFinder();
			// on revert find remedy
			if (nIndex > - 1) {
				for (i = 0; i < FParent.aRub.oRem.Count; i++) {
					myrem = (Remedy) FParent.aRub.oRem [i];
					// RemedyTable.BinarySearch relies on the table being ordered for RLFinder;
					// Savenewremedy re-sorts it with RLSorter after each save.
					if (string.Compare(Label1.StringValue, ((ModDeclare.RemedyList) ModDeclare.RemedyTable[ModDeclare.RemedyTable.BinarySearch(myrem.ICodeRem % 10000, (System.Collections.IComparer) rlfinder)]).sRem, true) == 0) {
						NUD1.IntValue = myrem.ICodeRem / 10000;
						// In version-2 mode the author is not carried in ICodeSrc, so only the
						// grade is restored.
						if (ModDeclare.bVersion2) {
							break;
						}
						ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT [Author Number], [Author Name] From [Authors & Books];", ModDeclare.SQLiteConnection1);
						DataTable d = new DataTable();
						ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
						ModDeclare.SQLiteDataAdapter1.Fill(d);
						DataView dva2 = new DataView(d);
						dva2.Sort = "Author Number";
						
						// Here ICodeSrc holds an author number, so the search goes through a view
						// sorted by Author Number rather than through dva.
						index = dva2.Find(myrem.ICodeSrc);
						if (index > -1) {
							CbAuthor.StringValue = ModMain.NulltoBlank(dva2[index]["Author Name"]);
						}
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Shows the stepper's value in tfGrade each time the user clicks the stepper.
		/// </summary>
		void NUD1_Activated(object sender, EventArgs e)
		{
			tfGrade.IntValue = NUD1.IntValue;
		}
		/// <summary>
		/// Puts ua's remedy number with the stepper's grade into alRemedies, sets its author
		/// fields, and offers to add an unknown author. It then re-sorts RemedyTable, fills missing
		/// names from user remedies and sorts alRemedies alphabetically.
		/// </summary>
		void Savenewremedy(Remedy ua)
		{
			int index = 0;
			int n = 0;
			
			int irem = ua.ICodeRem % 10000;
			// An author is offered for adding only if the name is in neither the database nor the
			// user list. Answering yes opens the user author sheet with the name filled in.
			if (CbAuthor.StringValue.Length > 0) {
				bool bAdd = false;
				dva.Sort = "Author Name";
				index = dva.Find(CbAuthor.StringValue);
				if (index == -1) {
					if (ModUser.aUAuth != null) {
						System.Array.Sort(ModUser.aUAuth, new AuthorSorter());
						index = System.Array.BinarySearch(ModUser.aUAuth, CbAuthor.StringValue, new AuthorFinder());
						bAdd = (index < 0);
					} else {
						bAdd = true;
					}
				}
				if (bAdd) {
					if (ModMain.AskYN(CbAuthor.StringValue + Environment.NewLine + ModLocal.GetLocalString("Do you want to add this name to the Authors list?"), ModLocal.GetLocalString("Author list")) == (int)NSAlertButtonReturn.First) {
						UserAuthorController w = new UserAuthorController();
						w.Window.bAdd = true;
						w.Window.TextBox1.StringValue = CbAuthor.StringValue;
						w.ShowSheet(this);
						
					}
				}
			}
			
			// Entries are matched on remedy number alone (code % 10000), so a saved remedy
			// replaces an older grade of the same remedy rather than being added twice.
			index = - 1;
			if (alRemedies != null) {
				for (n = 0; n < alRemedies.Count ; n++) {
					if (alRemedies[n].ICodeRem % 10000 == irem) {
						index = n;
						break;
					}
				}
				if (index > -1) {
					alRemedies[index].ICodeRem = Convert.ToInt32(NUD1.IntValue * 10000 + irem);
				}else{
					alRemedies.Add(new Remedy(Convert.ToInt32(NUD1.IntValue * 10000 + irem), -1));
					index = alRemedies.Count - 1;
					if (string.IsNullOrEmpty(alRemedies[index].SRem))
					{
						alRemedies[index].SRem = ua.SRem;
					}
				}
			} else {
				alRemedies.Add(new Remedy(Convert.ToInt32(NUD1.IntValue * 10000 + irem), -1));
				index = alRemedies.Count - 1;
				if (string.IsNullOrEmpty(alRemedies[index].SRem))
				{
					alRemedies[index].SRem = ua.SRem;
				}
			}
			// If the name is in neither author source, the fields fall back to IAuNum -1 and
			// ICodeSrc -3 in version-2 mode, or ICodeSrc -1 otherwise.
			dva.Sort = "Author Name";
			n = dva.Find(CbAuthor.StringValue);
			if (n > - 1) {
				if (ModDeclare.bVersion2) {
					alRemedies[index].IAuNum = Convert.ToInt32(dva[n]["Author Number"]);
					alRemedies[index].IAuCt = 1;
					alRemedies[index].ICodeSrc = -3;
				}else{
					alRemedies[index].ICodeSrc = Convert.ToInt32(dva[n]["Author Number"]);
				}
			}else{
				if (ModUser.aUAuth != null) {
					System.Array.Sort(ModUser.aUAuth, new AuthorSorter());
					n = System.Array.BinarySearch(ModUser.aUAuth, CbAuthor.StringValue, new AuthorFinder());
					if (n > - 1) {
						if (ModDeclare.bVersion2) {
							alRemedies[index].IAuNum = ModUser.aUAuth[n].nAuthNo;
							alRemedies[index].IAuCt = 1;
							alRemedies[index].ICodeSrc = -3;
						}else{
							alRemedies[index].ICodeSrc = ModUser.aUAuth[n].nAuthNo;
						}
					}else{
						if (ModDeclare.bVersion2) {
							alRemedies[index].IAuNum = -1;
							alRemedies[index].IAuCt = 0;
							alRemedies[index].ICodeSrc = -3;
						}else{
							alRemedies[index].ICodeSrc = -1;
						}
					}
				}else{
					if (ModDeclare.bVersion2) {
						alRemedies[index].IAuNum = -1;
						alRemedies[index].IAuCt = 0;
						alRemedies[index].ICodeSrc = -3;
					}else{
						alRemedies[index].ICodeSrc = -1;
					}
				}
			}
			// Second pass: the entry now exists, so it is found again and gets the same grade and
			// author. The one difference is the version-2 case of an author missing from a loaded
			// user list, which sets ICodeSrc to -2.
			index = - 1;
			if (alRemedies != null) {
				for (n = 0; n < alRemedies.Count ; n++) {
					if (alRemedies[n].ICodeRem % 10000 == irem) {
						index = n;
						break;
					}
				}
				if (index > -1) {
					alRemedies[index].ICodeRem = Convert.ToInt32(NUD1.IntValue * 10000 + irem);
				}else{
					alRemedies.Add(new Remedy(Convert.ToInt32(NUD1.IntValue * 10000 + irem), -1));
					index = alRemedies.Count - 1;
				}
				n = dva.Find(CbAuthor.StringValue);
				if (n > - 1) {
					if (ModDeclare.bVersion2) {
						alRemedies[index].IAuCt = 1;
						alRemedies[index].IAuNum = Convert.ToInt32(dva[n]["Author Number"]);
						alRemedies[index].ICodeSrc = -3;
					}else{
						alRemedies[index].ICodeSrc = Convert.ToInt32(dva[n]["Author Number"]);
					}
				}else{
					if (ModUser.aUAuth != null) {
						System.Array.Sort(ModUser.aUAuth, new AuthorSorter());
						n = System.Array.BinarySearch(ModUser.aUAuth, CbAuthor.StringValue, new AuthorFinder());
						if (n > -1) {
							if (ModDeclare.bVersion2) {
								alRemedies[index].IAuCt = 1;
								alRemedies[index].IAuNum = ModUser.aUAuth[n].nAuthNo;
								alRemedies[index].ICodeSrc = -3;
							}else{
								alRemedies[index].ICodeSrc = ModUser.aUAuth[n].nAuthNo;
							}
						}else{
							if (ModDeclare.bVersion2) {
								alRemedies[index].IAuNum = -1;
								alRemedies[index].IAuCt = 0;
								alRemedies[index].ICodeSrc = -2;
							}else{
								alRemedies[index].ICodeSrc = -1;
							}
						}
					}else{
						if (ModDeclare.bVersion2) {
							alRemedies[index].IAuNum = -1;
							alRemedies[index].IAuCt = 0;
							alRemedies[index].ICodeSrc = -3;
						}else{
							alRemedies[index].ICodeSrc = -1;
						}
					}
				}
			}else{
				alRemedies.Add(new Remedy(Convert.ToInt32(NUD1.IntValue * 10000 + irem), -1));
				index = alRemedies.Count - 1;
				n = dva.Find(CbAuthor.StringValue);
				if (n > - 1) {
					if (ModDeclare.bVersion2) {
						alRemedies[index].IAuCt = 1;
						alRemedies[index].IAuNum = Convert.ToInt32(dva[n]["Author Number"]);
						alRemedies[index].ICodeSrc = -3;
					}else{
						alRemedies[index].ICodeSrc = Convert.ToInt32(dva[n]["Author Number"]);
					}
				}else{
					if (ModUser.aUAuth != null) {
						System.Array.Sort(ModUser.aUAuth, new AuthorSorter());
						n = System.Array.BinarySearch(ModUser.aUAuth, CbAuthor.StringValue, new AuthorFinder());
						if (n > - 1) {
							if (ModDeclare.bVersion2) {
								alRemedies[index].IAuCt = 1;
								alRemedies[index].IAuNum = ModUser.aUAuth[n].nAuthNo;
								alRemedies[index].ICodeSrc = -3;
							}else{
								alRemedies[index].ICodeSrc = ModUser.aUAuth[n].nAuthNo;
							}
						}else{
							if (ModDeclare.bVersion2) {
								alRemedies[index].IAuNum = -1;
								alRemedies[index].IAuCt = 0;
								alRemedies[index].ICodeSrc = -3;
							}else{
								alRemedies[index].ICodeSrc = -1;
							}
						}
					}else{
						if (ModDeclare.bVersion2) {
							alRemedies[index].IAuNum = -1;
							alRemedies[index].IAuCt = 0;
							alRemedies[index].ICodeSrc = -3;
						}else{
							alRemedies[index].ICodeSrc = -1;
						}
					}
				}
			}
			// Restores RemedyTable's RLSorter order, which Revert's binary search depends on.
			ModDeclare.RemedyTable.Sort(new ClsCompare.RLSorter());
			
			if (ModUser.aURem == null) {
				ModUser.ReadUserRemedies();
			}
			
			// Entries still without a name take the abbreviation of the user remedy with the same
			// remedy number, if one exists.
			foreach (Remedy r in alRemedies) {
				if (r.SRem == "" || r.SRem == null) {
					if (ModUser.aURem != null) {
						foreach(ModUser.UserRemedy xr in ModUser.aURem) {
							if(xr.nRemNo == r.ICodeRem % 10000) {
								r.SRem = xr.sAbb;
								break;
							}
						}
					}
				}
			}
			// Sorted last so the parent lists the remedies alphabetically when it reloads from
			// alRemedies.
			alRemedies.Sort(new RemAlphaSorter());
		}
	}
}
