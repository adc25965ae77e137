using System;
using System.Drawing;

using Foundation;
using AppKit;
using System.IO;
using Mono.Data.Sqlite;
using System.Data.Common;


namespace GalroVex
{
	[Register ("FrmUserRubric")]
	public class FrmUserRubric : NSWindow
	{
		internal NSTextField TextBox1;
		internal NSButton Button2;
		internal NSTableView LBRemedies;
		internal NSTableView LBUserRem;
		internal NSTableView LBUserAuth;
		internal NSButton Button3;
		internal NSButton Button4;
		internal NSButton Button5;
		internal NSButton Button6;
		internal NSButton Button7;
		internal NSTextField TextBox2;
		internal NSTableView ListView1;
		internal NSButton Button8;
		internal NSButton Button9;
		internal NSButton Button10;
		internal NSButton Button11;
		internal NSButton Button12;
		internal NSButton Button13;
		internal NSTextField Panel1;
		internal NSButton btnSaveRubric;
		System.Data.DataView dva;

		#region Constructors
		
		// Called when created from unmanaged code
		public FrmUserRubric (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FrmUserRubric (NSCoder coder) : base (coder)
		{
		}

		#endregion
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.Delegate = new UDelegate();

			this.TextBox1 = new NSTextField
			{
				Frame = new CoreGraphics.CGRect(8, 556, 750, 20),
				StringValue = ""
			};

			this.btnSaveRubric = new NSButton
			{
				Frame = new CoreGraphics.CGRect(600, 48, 80, 40),
				Title = GalroVex.ModLocal.GetLocalString("Save rubric")
			};

			this.Button2 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(680, 48, 80, 40),
				Title = GalroVex.ModLocal.GetLocalString("Cancel changes")
			};

			NSScrollView scrollView = new NSScrollView(new CoreGraphics.CGRect(8, 320, 180, 212))
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};
			scrollView.HasVerticalScroller = true;
			scrollView.HasVerticalRuler = false;
			LBRemedies = new NSTableView
			{
				Tag = 0
			};
			NSTableColumn column0 = new NSTableColumn("Name")
			{
				Editable = false,
				Title = GalroVex.ModLocal.GetLocalString("Name"),
				MinWidth = 1200
			};

			LBRemedies.AddColumn(column0);
			LBRemedies.HeaderView.Hidden = false;
			TextBox2 = new NSTextField(new CoreGraphics.CGRect(new CoreGraphics.CGPoint(0, 0), LBRemedies.HeaderView.Frame.Size))
			{
				StringValue = ""
			};
			var headerView = TextBox2;
			headerView.Activated += TextBox2TextChanged;
			headerView.Changed += TextBox2TextChanged;
			this.LBRemedies.HeaderView.AddSubview(headerView);

			scrollView.DocumentView = LBRemedies;

			NSScrollView scrollView1 = new NSScrollView(new CoreGraphics.CGRect(8, 90, 210, 200))
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};
			scrollView1.HasVerticalScroller = true;
			scrollView1.HasVerticalRuler = false;
			LBUserRem = new NSTableView
			{
				Tag = 1
			};
			NSTableColumn column1 = new NSTableColumn("Name")
			{
				Editable = false,
				Title = GalroVex.ModLocal.GetLocalString("My remedies"),
				MinWidth = 1200
			};

			LBUserRem.AddColumn(column1);
			LBUserRem.HeaderView.Hidden = false;
			scrollView1.DocumentView = LBUserRem;

			this.Button3 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(8, 48, 70, 23),
				Title = GalroVex.ModLocal.GetLocalString("Add")
			};

			this.Button4 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(218, 48, 70, 23),
				Title = GalroVex.ModLocal.GetLocalString("Add")
			};

			NSScrollView scrollView2 = new NSScrollView(new CoreGraphics.CGRect(222, 90, 210, 200))
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};
			scrollView2.HasVerticalScroller = true;
			scrollView2.HasVerticalRuler = false;
			LBUserAuth = new NSTableView();
			NSTableColumn column2 = new NSTableColumn("Name")
			{
				Editable = false,
				Title = GalroVex.ModLocal.GetLocalString("My authors"),
				MinWidth = 1200
			};

			LBUserAuth.AddColumn(column2);
			LBUserAuth.HeaderView.Hidden = false;
			scrollView2.DocumentView = LBUserAuth;

			this.Button5 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(480, 452, 40, 40)
			};
			FileStream fs = new FileStream(ModDeclare.sResPath + "images" + Path.DirectorySeparatorChar + "redo_48.gif", FileMode.Open);
			Button5.Image = NSImage.FromStream(fs);
			Button5.ImageScaling = NSImageScale.ProportionallyDown;

			this.Button6 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(480, 404, 40, 40)
			};
			fs = new FileStream(ModDeclare.sResPath + "images" + Path.DirectorySeparatorChar + "Select48.gif", FileMode.Open);
			Button6.Image = NSImage.FromStream(fs);
			Button6.ImageScaling = NSImageScale.ProportionallyDown;

			this.Button7 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(480, 356, 40, 40)
			};
			fs = new FileStream(ModDeclare.sResPath + "images" + Path.DirectorySeparatorChar + "undo_48.gif", FileMode.Open);
			Button7.Image = NSImage.FromStream(fs);
			Button7.ImageScaling = NSImageScale.ProportionallyDown;

			this.TextBox2 = new NSTextField()
			{
				BackgroundColor = NSColor.Clear,
				Bordered = false,
				Frame = new CoreGraphics.CGRect(8, 530, 160, 20),
				StringValue = GalroVex.ModLocal.GetLocalString("Remedies"),
				Editable = false
			};

			NSScrollView scrollView3 = new NSScrollView(new CoreGraphics.CGRect(520, 100, 240, 450))
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};
			scrollView3.HasVerticalScroller = true;
			scrollView3.HasVerticalRuler = false;
			ListView1 = new NSTableView
			{
				Tag = 2
			};
			NSTableColumn column3 = new NSTableColumn("Name")
			{
				Editable = false,
				Title = GalroVex.ModLocal.GetLocalString("Name"),
				MinWidth = 1200
			};

			ListView1.AddColumn(column3);
			ListView1.HeaderView.Hidden = true;
			scrollView3.DocumentView = ListView1;

			this.Button8 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(78, 48, 70, 23),
				Title = GalroVex.ModLocal.GetLocalString("Edit")
			};

			this.Button9 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(288, 48, 70, 23),
				Title = GalroVex.ModLocal.GetLocalString("Edit")
			};

			this.Button10 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(148, 48, 70, 23),
				Title = GalroVex.ModLocal.GetLocalString("Delete"),
				Hidden = true
			};

			this.Button11 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(358, 48, 70, 23),
				Title = GalroVex.ModLocal.GetLocalString("Delete"),
				Hidden = true
			};

			this.Button12 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(520, 48, 80, 40),
				Title = GalroVex.ModLocal.GetLocalString("Discard rubric")
			};

			this.Button13 = new NSButton
			{
				Frame = new CoreGraphics.CGRect(440, 48, 80, 40),
				Title = GalroVex.ModLocal.GetLocalString("Reset chapter")
			};

			this.Panel1 = new NSTextField()
			{
				Frame = new CoreGraphics.CGRect(192, 320, 280, 208),
				Editable = false,
				BackgroundColor = this.BackgroundColor,
				Bordered = false
			};

			ContentView.AddSubview(this.Panel1);
			ContentView.AddSubview(this.Button13);
			ContentView.AddSubview(this.Button12);
			ContentView.AddSubview(this.Button11);
			ContentView.AddSubview(this.Button10);
			ContentView.AddSubview(this.Button9);
			ContentView.AddSubview(this.Button8);
			ContentView.AddSubview(scrollView3);
			ContentView.AddSubview(this.TextBox2);
			ContentView.AddSubview(this.TextBox1);
			ContentView.AddSubview(this.Button7);
			ContentView.AddSubview(this.Button6);
			ContentView.AddSubview(this.Button5);
			ContentView.AddSubview(scrollView2);
			ContentView.AddSubview(this.Button4);
			ContentView.AddSubview(this.Button3);
			ContentView.AddSubview(scrollView1);
			ContentView.AddSubview(scrollView);
			ContentView.AddSubview(this.Button2);
			ContentView.AddSubview(this.btnSaveRubric);

			Title = bRuAdd ? GalroVex.ModLocal.GetLocalString("Insert a new rubric") : GalroVex.ModLocal.GetLocalString("User Rubric Edit");

			GalroVex.ModMain.SetLocalText(this);

			btnSaveRubric.Title = btnSaveRubric.Title.Replace(" ",Environment.NewLine);
			Button2.Title = Button2.Title.Replace(" ",Environment.NewLine);
			Button12.Title = Button12.Title.Replace(" ",Environment.NewLine);
			Button13.Title = Button13.Title.Replace(" ",Environment.NewLine);

			btnSaveRubric.Activated += BtnSaveRubricClick;
			Button2.Activated += Button2Click;
			Button3.Activated += Button3Click;
			Button4.Activated += Button4Click;
			Button5.Activated += Button5Click;
			Button6.Activated += Button6Click;
			Button7.Activated += Button7Click;
			Button8.Activated += Button8Click;
			Button9.Activated += Button9Click;
			Button11.Activated += Button11Click;
			Button12.Activated += Button12Click;
			Button13.Activated += Button13Click;

			GalroVex.ModMain.SetLocalText(this);
		}

		internal Rubric aRub;
		internal long nRubNum;
		internal System.Collections.Generic.List<Remedy> alRemedies;
		internal bool bAccept;
		internal bool bRuAdd;
		internal bool bChanged;

		internal void BtnSaveRubricClick(object sender, EventArgs e)
		{
			bAccept = true;
			Rubric[] arrRub = null;
			int i = 0;
			System.Collections.Generic.List<Rubric> aRub = new System.Collections.Generic.List<Rubric>();


			if (File.Exists(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + ModDeclare.nLoadedChapter.ToString("00000") + ".bin"))
			{
				GalroVex.ModUser.UserRepReader(ModDeclare.nLoadedChapter, ref aRub);
			}
			if (aRub is not null)
			{
				arrRub = new Rubric[aRub.Count];
				for (i = 0; i <= arrRub.GetUpperBound(0); i++)
				{
					arrRub[i] = aRub[i];
				}
				if (this.bRuAdd)
				{
					Array.Resize(ref arrRub, arrRub.GetLength(0) + 1);
					i = arrRub.GetUpperBound(0);
					arrRub[i] = new Rubric();
					arrRub[i].Initialize();
					arrRub[i].lOrdRefAdd = this.aRub.lOrdRefAdd;
					if (bRuAdd)
					{
						arrRub[i].lOrdRefAdd = arrRub[i].lOrdRefAdd + 1;
					}
				}
				else
				{
					for (i = 0; i <= arrRub.GetUpperBound(0); i++)
					{
						if (arrRub[i].lOrdRef == this.aRub.lOrdRef && arrRub[i].lOrdRefAdd == this.aRub.lOrdRefAdd)
						{
							break;
						}
					}
					if (i > arrRub.GetUpperBound(0))
					{
						Array.Resize(ref arrRub, arrRub.GetLength(0) + 1);
						i = arrRub.GetUpperBound(0);
						arrRub[i] = new Rubric();
						arrRub[i].Initialize();
						arrRub[i].lOrdRefAdd = this.aRub.lOrdRefAdd;
						if (bRuAdd)
						{
							arrRub[i].lOrdRefAdd = arrRub[i].lOrdRefAdd + 1;
						}
					}
				}
			}
			else
			{
				arrRub = new Rubric[1];
				i = 0;
				arrRub[i].Initialize();
			}
			arrRub[i].lOrdRef = this.aRub.lOrdRef;
			arrRub[i].sRubric = TextBox1.StringValue;
			arrRub[i].oRem.Clear();
			foreach (Remedy aRem in this.lv.Rx)
			{
				arrRub[i].oRem.Add(aRem);
			}
			GalroVex.ModUser.UserRepWriter(ModDeclare.nLoadedChapter, ref arrRub);
			bChanged = false;
			Close();
		}
		internal void Button2Click(object sender, EventArgs e)
		{
			bAccept = false;
			bChanged = false;
			Close();
		}
		internal void FrmUserRubricClosing(object sender, EventArgs e)
		{
			if (bChanged)
			{
			   if (ModMain.AskYN(ModLocal.GetLocalString("Do you want to save your changes?"), ModLocal.GetLocalString("User rubrics")) == (int)NSAlertButtonReturn.First)
				{
					bAccept = true;
					BtnSaveRubricClick(sender, e);
				}
				else
				{
					bAccept = false;
				}
			}

			Close();
		}

		internal void FrmUserRubricLoad()
		{
			int i = 0;
			int j = 0;

			if (!Directory.Exists(ModDeclare.sDocPath + "USER"))
			{
				Directory.CreateDirectory(ModDeclare.sDocPath + "USER");
			}
			if (nRubNum > -1 & !bRuAdd)
			{
				aRub = ModDeclare.mainWindowController.Window.lRubric[nRubNum];
				this.TextBox1.StringValue = aRub.sRubric;
				this.alRemedies = new System.Collections.Generic.List<Remedy>();
				for (i = 0; i < aRub.oRem.Count; i++)
				{
					this.alRemedies.Add(new Remedy(aRub.oRem[i]));
				}
			}
			else if (nRubNum > -1 && bRuAdd)
			{
				aRub = ModDeclare.mainWindowController.Window.lRubric[nRubNum];
				TextBox1.StringValue = "";
				this.alRemedies = new System.Collections.Generic.List<Remedy>();
			}
			else
			{
				aRub = new Rubric();
				aRub.Initialize();
				aRub.lOrdRef = 0;
				aRub.bHighlight = true;
				this.alRemedies = new System.Collections.Generic.List<Remedy>();
			}
			lb1 = new UserRemedyDataSource();
			ModDeclare.RemedyTable.Sort(new ClsCompare.RLSorterAlpha());
			for (i = 0; i < ModDeclare.RemedyTable.Count; i++)
			{
				if (((ModDeclare.RemedyList)ModDeclare.RemedyTable[i]).ID < 9000)
				{
					lb1.Rx.Add(new Remedy(((ModDeclare.RemedyList)ModDeclare.RemedyTable[i]).ID, -1));
				}
			}

			LBRemedies.DataSource = lb1;
			LBRemedies.Delegate = new UserRemedyDelegate(lb1);

			ModDeclare.RemedyTable.Sort(new ClsCompare.RLSorter());

			ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From [Authors & Books];", ModDeclare.SQLiteConnection1);
			System.Data.DataTable dt = new System.Data.DataTable();
			ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(dt);
			dva = new System.Data.DataView(dt)
			{
				Sort = "Author Name"
			};
			LoadListBox2();

			GalroVex.ModUser.ReadUserAuthors();

			lb3 = new UserRemedyDataSource();
			if (GalroVex.ModUser.aUAuth is not null)
			{
				for (i = 0; i <= GalroVex.ModUser.aUAuth.GetUpperBound(0); i++)
				{
					if (GalroVex.ModUser.aUAuth[i].sName.Length > 0)
					{
						var rem = new Remedy(GalroVex.ModUser.aUAuth[i].nAuthNo, -1);
						rem.SRem = GalroVex.ModUser.aUAuth[i].sName;
						lb3.Rx.Add(rem);
					}
				}
			}
			this.LBUserAuth.DataSource = this.lb3;
			this.LBUserAuth.Delegate = new UserRemedyDelegate(this.lb3);

			if (alRemedies is not null && lv is not null && ModDeclare.bVersion2)
			{
				for (i = 0; i < lv.Rx.Count; i++)
				{
					for (j = 0; j < alRemedies.Count; j++)
					{
						if (lv.Rx[i].ICodeRem == alRemedies[j].ICodeRem)
						{
							if (alRemedies[j].ICodeSrc == -2)
							{
								break;
							}
							alRemedies[j].ICodeSrc = -2;
							alRemedies[j].IAuNum = ModMain2.GetAuthor(alRemedies[j].IAuNum);
							break;
						}
					}
				}
			}
			lv = new UserRemedyDataSource();
			LoadListview(alRemedies);
		}

		internal void LoadListBox2()
		{
			Remedy alrem;
			GalroVex.ModUser.ReadUserRemedies();
			this.lb2 = new UserRemedyDataSource();
			if (GalroVex.ModUser.aURem is not null)
			{
				for (int i = 0; i <= GalroVex.ModUser.aURem.GetUpperBound(0); i++)
				{
					if (GalroVex.ModUser.aURem[i].sAbb.Length > 0)
					{
						alrem = new Remedy(GalroVex.ModUser.aURem[i].nRemNo, -1);
						alrem.SRem = GalroVex.ModUser.aURem[i].sAbb;
						lb2.Rx.Add(alrem);
					}
				}
			}
			this.LBUserRem.DataSource = this.lb2;
			this.LBUserRem.Delegate = new UserRemedyDelegate(this.lb2);
		}

		internal void LoadListview(System.Collections.Generic.List<Remedy> alRem)
		{
			this.ListView1.DataSource = null;
			this.lv.Rx.Clear();
			int i = 0;
			Remedy therem = new Remedy();
			Remedy curRem = null;

			dva.Sort = "Author Number";

			var o = new AuthorFindernum();
			var os = new AuthorSorternum();
			var fn = new UserRemedyFindernum();
			var sn = new UserRemedySorternum();

			ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From Remedies;", ModDeclare.SQLiteConnection1);
			System.Data.DataTable dt = new System.Data.DataTable();
			ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(dt);
			var dv = new System.Data.DataView(dt)
			{
				Sort = "Remedy_Number"
			};

			if (ModUser.aUAuth is not null)
			{
				System.Array.Sort(ModUser.aUAuth, os);
			}

			if (alRem is not null)
			{
				for (i = 0; i < alRem.Count; i++)
				{
					therem = alRem[i];

					if (therem.ICodeRem % 10000 > 8999)
					{
						System.Array.Sort(ModUser.aURem, sn);
						if (System.Array.BinarySearch(ModUser.aURem, therem.ICodeRem % 10000, fn) > -1)
						{
							curRem = new Remedy(therem.ICodeRem, therem.ICodeSrc, therem.IAuNum, therem.IAuCt, therem.ILibNum, therem.ILibCt);
							curRem.SRem = therem.SRem;

							if (ModUser.aURem is null)
							{
								ModUser.ReadUserRemedies();
							}
							foreach (ModUser.UserRemedy aURem in ModUser.aURem)
							{
								if (aURem.nRemNo == therem.ICodeRem % 10000)
								{
									curRem.SRem = aURem.sAbb;
									break;
								}
							}
							this.lv.Rx.Add(curRem);
						}
					}
					else if (dv.Find(therem.ICodeRem % 10000) > -1)
					{
						this.lv.Rx.Add(new Remedy(therem.ICodeRem, therem.ICodeSrc, therem.IAuNum, therem.IAuCt, therem.ILibNum, therem.ILibCt));
					}
				}
			}
			this.ListView1.DataSource = this.lv;
			this.ListView1.Delegate = new UserRemedyDelegate(this.lv);
		}
		internal void Button3Click(object sender, EventArgs e)
		{
			var UserRem = new UserRemedyController();
			UserRem.Window.FParent = this;
			UserRem.Window.bRxAdd = true;
			UserRem.ShowSheet(this);
		}
		internal void Button4Click(object sender, EventArgs e)
		{
			var UserRem = new UserAuthorController();
			UserRem.Window.bAdd = true;
			UserRem.Window.W = this;
			UserRem.ShowSheet(this);
		}
		internal void Button5Click(object sender, EventArgs e)
		{
			int i = 0;
			var f = new AuthorFinder();
			var s = new AuthorSorter();
			Remedy rem = default;

			string nm;
			nm = "";
			if (ModUser.aUAuth is not null)
			{
				System.Array.Sort(ModUser.aUAuth, s);
			}
			if (LBRemedies.SelectedRow > -1)
			{
				nm = lb1.Rx[(int)LBRemedies.SelectedRow].SRem;

				ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From Remedies;", ModDeclare.SQLiteConnection1);
				System.Data.DataTable dt = new System.Data.DataTable();
				ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(dt);
				var dvRem = new System.Data.DataView(dt)
				{
					Sort = "Abbreviation"
				};

				i = dvRem.Find(nm);
				if (i > -1)
				{
					rem = new Remedy(10000 + Convert.ToInt32(dvRem[i]["Remedy_Number"]), -1);
				}
			}
			else if (LBUserRem.SelectedRow > -1)
			{
				nm = lb2.Rx[(int)LBUserRem.SelectedRow].SRem;
				var f1 = new UserRemedyFinder();
				var s1 = new UserRemedySorter();
				if (ModUser.aURem is not null)
				{
					System.Array.Sort(ModUser.aURem, s1);
				}
				i = Array.BinarySearch(ModUser.aURem, nm, f1);
				if (i > -1)
				{
					rem = new Remedy(10000 + ModUser.aURem[i].nRemNo, -1);
				}
			}
			if (rem is null)
			{
				return;
			}
			var UserRem = new UserRemEditController();
			UserRem.Window.FParent = this;
			UserRem.Window.bNew = true;
			UserRem.Window.nIndex = nRubNum;
			UserRem.Window.Label1.StringValue = nm;
			if (LBUserAuth.SelectedRow > -1)
			{
				Remedy rem2 = lb3.Rx[(int)LBUserAuth.SelectedRow];
				UserRem.Window.CbAuthor.IndexOf((NSString)rem2.SRem);
				UserRem.Window.CbAuthor.Select((NSString)rem2.SRem);

				UserRem.Window.CbAuthor.StringValue = rem2.SRem;
				UserRem.Window.TextBox1.StringValue = rem2.SRem;
			}
			else
			{
				UserRem.Window.CbAuthor.StringValue = "";
				UserRem.Window.TextBox1.StringValue = "";
			}

			UserRem.Window.TextBox1.StringValue = rem.SRem;
			UserRem.Window.TextBox1.Hidden = false;
			UserRem.Window.bRevert.Hidden = true;
			UserRem.Window.NUD1.IntValue = 1;

			UserRem.Window.alRemedies.AddRange(alRemedies);
			UserRem.ShowSheet(this);
		}
		internal int GetLVLocation(object sender, string srem)
		{
			for (int i = 0; i < lb2.Rx.Count; i++)
			{
				if (lb2.Rx[i].SRem == srem)
				{
					return i;
				}
			}
			return -1;
		}
		internal void Button6Click(object sender, EventArgs e)
		{
			if (ListView1.SelectedRows.Count == 1)
			{
				var rem = lv.Rx[(int)ListView1.SelectedRow];

				using (var UserRem = new UserRemEditController())
				{
					UserRem.Window.FParent = this;
					UserRem.Window.bNew = false;
					UserRem.Window.nIndex = nRubNum;
					UserRem.Window.Label1.StringValue = rem.SRem;
					int l = 0;
					if (ModDeclare.bVersion2)
					{
						l = dva.Find(rem.IAuNum);
					}
					else
					{
						l = dva.Find(rem.ICodeSrc);
					}
					if (l > -1)
					{
						UserRem.Window.CbAuthor.StringValue = dva[l]["Author Name"].ToString();
						UserRem.Window.TextBox1.StringValue = dva[l]["Author Name"].ToString();
					}
					else if (rem.ICodeSrc == -3)
					{
						foreach (Remedy a in lb3.Rx)
						{
							if (a.ICodeRem == rem.IAuNum)
							{
								UserRem.Window.CbAuthor.StringValue = a.SRem;
								UserRem.Window.TextBox1.StringValue = a.SRem;
								break;
							}
						}
					}
					if (UserRem.Window.CbAuthor.StringValue.Length > 0)
					{
						UserRem.Window.CbAuthor.SelectItem(UserRem.Window.CbAuthor.IndexOf((NSString)UserRem.Window.CbAuthor.StringValue));
					}
					UserRem.Window.CbAuthor.Hidden = false;
					UserRem.Window.TextBox1.Hidden = true;
					UserRem.Window.bRevert.Hidden = false;
					UserRem.Window.Label1.Hidden = false;
					UserRem.Window.NUD1.IntValue = rem.ICodeRem / 10000;
					UserRem.Window.tfGrade.IntValue = rem.ICodeRem / 10000;
					UserRem.Window.alRemedies.AddRange(alRemedies);
					UserRem.ShowSheet(this);
				}
			}
		}
		internal void Button7Click(object sender, EventArgs e) //remove the remedy from this list
		{
			if (ListView1.SelectedRows.Count == 1)
			{
				var rem = lv.Rx[(int)ListView1.SelectedRow];
				Rubric arubric = ModMain.GetRepertory(aRub.lOrdRef % 1000000 + 1, (int)(aRub.lOrdRef / 1000000), false);
				for (int i = 0; i < arubric.lCrossRef; i++)
				{
					arubric.oRem.Add(ModMain.GetRemedies(arubric.iNumRem, Convert.ToInt32(i), (int)(arubric.lOrdRef / 1000000)));
				}
				if (!ContainsRemedy(arubric.oRem, rem))
				{
					if (ModMain.AskYN(rem.SRem + Environment.NewLine + ModLocal.GetLocalString("Are you sure you want to delete this remedy from this rubric?"), ModLocal.GetLocalString("Remove remedy")) == (int)NSAlertButtonReturn.Second)
					{
						return;
					}
				}
				else
				{
					ModMain.ShowMessage(ModLocal.GetLocalString("You can't remove a preexisting remedy from this rubric."), ModLocal.GetLocalString("Remove remedy"));
					return;
				}
				for (int i = 0; i < alRemedies.Count; i++)
				{
					if (alRemedies[i].ICodeRem % 10000 == Convert.ToInt32(rem.ICodeRem % 10000))
					{
						alRemedies.RemoveAt(i);
						break;
					}
				}

				ModDeclare.RemedyTable.Sort(new ClsCompare.RLSorter());

				LoadListview(alRemedies);

				bChanged = true;
			}
		}

		private bool ContainsRemedy(System.Collections.Generic.List<Remedy> oRem, Remedy item)
		{
			foreach (Remedy rem in oRem)
			{
				if (rem.ICodeRem % 10000 == item.ICodeRem % 10000)
				{
					return true;
				}
			}
			return false;
		}

		internal void TextBox2TextChanged(object sender, EventArgs e)
		{
			var TBox = (NSTextField)LBRemedies.HeaderView.Subviews[0];
			int l = TBox.StringValue.Length;
			for (int i = 0; i < lb1.Rx.Count; i++)
			{
				if (lb1.Rx[i].SRem.Length >= l)
				{
					if (String.Compare(TBox.StringValue, lb1.Rx[i].SRem.Substring(0, l), true) == 0)
					{
						LBRemedies.ScrollRowToVisible(i);
						return;
					}
				}
			}
		}
		private void Button8Click(object sender, EventArgs e)
		{
			if (LBUserRem.SelectedRow > -1)
			{
				var UserRem = new UserRemedyController();
				UserRem.Window.FParent = this;
				Array.Sort(ModUser.aURem, new UserRemedySorter());
				Remedy r = lb2.Rx[(int)LBUserRem.SelectedRow];
				int i = System.Array.BinarySearch(ModUser.aURem, r.SRem, new UserRemedyFinder());
				if (i > -1)
				{
					UserRem.Window.TextBox1.StringValue = ModUser.aURem[i].sAbb;
					UserRem.Window.TextBox2.StringValue = ModUser.aURem[i].sLongName;
					UserRem.Window.TextBox3.StringValue = ModUser.aURem[i].sName;
					UserRem.Window.nRemNo = ModUser.aURem[i].nRemNo;
				}
				UserRem.ShowSheet(this);
			}
		}

		internal void Button9Click(object sender, EventArgs e)
		{
			if (LBUserAuth.SelectedRow > -1)
			{
				var UserAuth = new UserAuthorController();
				UserAuth.Window.bAdd = false;
				UserAuth.Window.W = this;
				Array.Sort(ModUser.aUAuth, new AuthorSorter());
				int i = System.Array.BinarySearch(ModUser.aUAuth, lb3.Rx[(int)LBUserAuth.SelectedRow].SRem, new AuthorFinder());
				if (i > -1)
				{
					UserAuth.Window.TextBox1.StringValue = ModUser.aUAuth[i].sName;
					UserAuth.Window.nAuNo = ModUser.aUAuth[i].nAuthNo;
				}
				UserAuth.ShowSheet(this);

				ModUser.ReadUserAuthors();
				this.lb3 = new UserRemedyDataSource();
				if (ModUser.aUAuth is not null)
				{
					for (i = 0; i <= ModUser.aUAuth.GetUpperBound(0); i++)
					{
						if (ModUser.aUAuth[i].sName.Length > 0)
						{
							Remedy rem = new Remedy(ModUser.aUAuth[i].nAuthNo, -1);
							rem.SRem = ModUser.aUAuth[i].sName;
							lb3.Rx.Add(rem);
						}
					}

				}
				this.LBUserAuth.DataSource = this.lb3;
				this.LBUserAuth.Delegate = new UserRemedyDelegate(this.lb3);
				bChanged = true;
			}
		}
		internal void Button11Click(object sender, EventArgs e)
		{
		}

		private void Button12Click(object sender, EventArgs e)
		{
			if (ModMain.AskYN(ModLocal.GetLocalString("Are you sure you wish to delete this rubric?"), ModLocal.GetLocalString("Delete rubric")) == (int)NSAlertButtonReturn.First)
			{
				int i = 0;
				int j = 0;
				System.Collections.Generic.List<Rubric> lrub = new System.Collections.Generic.List<Rubric>();
				Rubric arub = new Rubric();
				Rubric[] arrRub = null;
				ModUser.UserRepReader(ModDeclare.nLoadedChapter, ref lrub);
				arrRub = new Rubric[lrub.Count];
				j = -1;
				for (i = 0; i < lrub.Count; i++)
				{
					arub = lrub[i];
					if (arub.lOrdRef != aRub.lOrdRef || arub.lOrdRefAdd != aRub.lOrdRefAdd)
					{
						j = j + 1;
						arrRub[j] = arub;
					}
				}
				if (i != j)
				{
					Array.Resize(ref arrRub, j + 1);
				}
				if (arrRub.GetLength(0) > 0)
				{
					ModUser.UserRepWriter(ModDeclare.nLoadedChapter, ref arrRub);
				}
				else
				{
					if (File.Exists(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + ModDeclare.nLoadedChapter.ToString("00000") + ".bin"))
					{
						File.Delete(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + ModDeclare.nLoadedChapter.ToString("00000") + ".bin");
					}
				}
				bChanged = false;
				Close();
			}
		}

		internal void Button13Click(object sender, EventArgs e)
		{
			var BC = (BookChap)ModDeclare.mainWindowController.Window.vwBookView.ItemAtRow(ModDeclare.mainWindowController.Window.vwBookView.SelectedRow);
			if (ModMain.AskYN(ModLocal.GetLocalString("This action is unrecoverable!  Are you really sure you wish to reset this chapter back to its original state?") + Environment.NewLine + Environment.NewLine + ModLocal.GetLocalString("All rubrics you have added yourself will be discarded and all rubrics you have modified will be reset back to their original values. If you proceed you cannot recover your changes - they will be discarded.") + Environment.NewLine + Environment.NewLine + ModLocal.GetLocalString("Do you wish to proceed?"), ModLocal.GetLocalString("Reset entire chapter") + ": " + BC.Name) == (int)NSAlertButtonReturn.First)
			{
				int nChapNo = Convert.ToInt32(aRub.lOrdRef / 1000000);
				if (File.Exists(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + nChapNo.ToString("00000") + ".bin"))
				{
					File.Delete(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + nChapNo.ToString("00000") + ".bin");
				}
				if (File.Exists(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "USERSDA" + nChapNo.ToString("00000") + ".bin"))
				{
					File.Delete(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "USERSDA" + nChapNo.ToString("00000") + ".bin");
				}
			}
			Close();
		}


		internal UserRemedyDataSource lb1;

		internal UserRemedyDataSource lb2;
		internal UserRemedyDataSource lb3;
		internal UserRemedyDataSource lv;
	}
}
