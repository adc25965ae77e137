/*
 * A window that lists image files from the Patients folder under the document path and previews
 * the selected one. AwakeFromNib builds the buttons, preview and list in code, wires their
 * handlers, then loads the list and sets local text. The choice is reported through the window
 * controller: ImageFileName holds the path, and IsAdded becomes true only when OK is pressed with
 * a file chosen. Cancel closes the window with IsAdded still false, as set during loading.
 */
using Foundation;
using AppKit;
using System;
using System.IO;

namespace GalroVex
{
	/// <summary>
	/// Window for selecting a patient image.
	/// </summary>
	[Register("frmCVImageSelector")]
	public class frmCVImageSelector : NSWindow
	{

		public NSButton btnOK;
		public NSButton btnCancel;	
		public NSImageView Image1;

		// Frames objects
		internal NSTableView FileListBox1;
		/// <summary>
		/// The controller holds the shared result, ImageFileName and IsAdded, which the caller
		/// reads after the window closes.
		/// </summary>
		frmCVImageSelectorController cvis;
		/// <summary>
		/// The list of XRefList entries is index-aligned with the table rows, so a row number looks
		/// up its file path directly.
		/// </summary>
		AuthorDataSource sFile;

		#region Constructors 

		public frmCVImageSelector (IntPtr handle) : base (handle)
		{

		}

		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public frmCVImageSelector(NSCoder coder) : base(coder)
		{

		}

		// Shall be called when its successfully awakes from Nib//Cocoa File
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The controller must be fetched before frmImageSelector_Load runs, because loading
			// writes ImageFileName and IsAdded on it.
			cvis =(frmCVImageSelectorController)WindowController;

			Delegate = new PatFrmDelegate();

			Image1 = new NSImageView();

			nfloat theHeight;
			theHeight = Frame.Height;

			// Positions are taken from the window height because Cocoa's y axis starts at the
			// bottom. With a height of 300, for example, the buttons sit at y = 48.
			CoreGraphics.CGRect rect = new CoreGraphics.CGRect(82, theHeight-252, 73, 25);
			btnOK = new NSButton(rect) {

				Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 10.0f),
				Title = "OK"
			};

			rect = new CoreGraphics.CGRect(242, theHeight-252, 73, 25);
			btnCancel = new NSButton(rect)
			{

				Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 10.0f),
				Title = "Cancel",
			};

			rect = new CoreGraphics.CGRect(198, theHeight-200, 198, 189);
			Image1 = new NSImageView(rect);

			rect = new CoreGraphics.CGRect(8, theHeight-228, 178, 200);
			NSScrollView slis = new NSScrollView(rect)
			{
				AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable),
				AutoresizesSubviews = true,
				Hidden = false
			};
			slis.HasVerticalScroller = true;
			slis.HasVerticalRuler = true;

			// File		
			FileListBox1 = new NSTableView();

			NSTableColumn col = new NSTableColumn("1")
			{
				Title = "Image",
				Width = ContentView.Frame.Width
			};
			FileListBox1.AddColumn(col);
			slis.DocumentView = FileListBox1;

			btnCancel.Activated += btnCancel_Click;
			btnOK.Activated += btnOK_Click;
			FileListBox1.Activated += File1_SelectedIndexChanged;

			ContentView.AddSubview(btnCancel);
			ContentView.AddSubview(btnOK);
			ContentView.AddSubview(slis);
			ContentView.AddSubview(Image1);

			// Loading runs after every control is created and added, so it can fill the list and
			// preview. SetLocalText runs last so that it reaches all of these controls.
			frmImageSelector_Load();
			ModMain.SetLocalText(this);
		}
		#endregion Constructors

		private void btnCancel_Click(object eventSender, EventArgs eventArgs)
		{
			Close();
		}

		private void btnOK_Click(object eventSender, EventArgs eventArgs)
		{
			// An empty name means no file was chosen, since loading resets it to an empty string.
			if (cvis.ImageFileName.Length > 0)
			{
				cvis.IsAdded = true;
				Close();
			}
			else
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("Please select a file."));
			}
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the File control.
		/// This sub is also called when the listcontent is changed.
		/// Unfortunately there is no way (AFAIK) to detect this change,
		/// So we need sFile.  Which is also necessary for using the property one.
		/// </summary>
		/// <param name="eventSender">Event sender.</param>
		/// <param name="eventArgs">Event arguments.</param>
		private void File1_SelectedIndexChanged(object eventSender, EventArgs eventArgs)
		{
			if (FileListBox1.SelectedRow > -1)
			{
				// The row number indexes sFile.XRL directly because rows and list entries share
				// the same order.
				cvis.ImageFileName = sFile.XRL[(int)FileListBox1.SelectedRow].SName;
				DisplayImage(Image1, cvis.ImageFileName);
			}
		}

		public void DisplayImage(NSImageView img, string filename)
		{
			NSImageView img2 = new NSImageView();
			try
			{
				// The view is cleared first, so if loading fails and the exception is swallowed
				// below, it stays empty instead of keeping the previous image.
				img.Image = null;

				img2.Image = new NSImage(filename);
				// SizeToFit gives the image's natural size, which is used only to work out the
				// aspect ratio.
				img2.SizeToFit();
				nfloat img2h = img2.Frame.Height;
				nfloat img2w = img2.Frame.Width;
				nfloat prod = 0.0f;
				nfloat a;
				nfloat w;
				nfloat h;

				if (img2h < 1) {
					img2h = 1; if (img2w < 1) {
						img2w = 1;
					}
				}

				// prod is height divided by width; a value above 1 means a tall image.
				prod = img2h / img2w;

				// For a tall image, the height fills the view and the width is scaled. For
				// example, a 200×400 image (prod 2) in a 198×189 view gets h = 189 and w = 94.5.
				// For a wide 400×200 image (prod 0.5), w = 198 and h = 99.
				if (img2h > img2w)
				{
					a = 0;
					h = img.Frame.Height;
					w = img.Frame.Height / prod;
					a = (img.Frame.Width - w) / 2;
				}
				else if (img2h < img2w)
				{
					a = 0;
					w = img.Frame.Width;
					h = img.Frame.Width * prod;
					a = (img.Frame.Height - h) / 2;
				}
				else if (img2h > img.Frame.Height)
				{
					a = 0; a = 0;
					h = img.Frame.Height;
					w = img.Frame.Height;
				}
				else if (img2h < img.Frame.Height)
				{
					a = 0; a = 0;
					h = img.Frame.Height;
					w = img.Frame.Height;
				}
				else
				{
					a = 0; a = 0;
					h = img.Frame.Height;
					w = img.Frame.Width;
				}

				// Resource tracking issue
				img2.Image = null;
				img2.Dispose();

				//Repainting.
				img.Image = new NSImage(filename);

				// Convert.ToInt32 rounds to whole points, with halves going to the even number, so
				// 94.5 becomes 94.
				img.SetFrameSize(new CoreGraphics.CGSize((float)Convert.ToInt32(w), (float)Convert.ToInt32(h)));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Frms the image selector_ load.
		/// </summary>
		private void frmImageSelector_Load()
		{
			// These are reset so that OK refuses to close until a file is chosen and Cancel leaves
			// IsAdded false.
			cvis.ImageFileName = "";
			cvis.IsAdded = false;

			int I = 0;

			// The table is detached from its data source while the list is rebuilt.
			FileListBox1.DataSource = null;
			sFile = new AuthorDataSource();

			XRefList Xref;
			string[] sFiles;

			// GetFiles returns paths that include the folder, so each SName serves both as the
			// listed text and as the path loaded for preview. Extensions are gathered in the order
			// dib, bmp, jpg, png, gif, tif.
			sFiles = Directory.GetFiles(ModDeclare.sDocPath + "Patients", "*.dib");
			// GetUpperBound(0) is Length − 1, so an empty result runs no iterations.
			for (I = 0; I <= sFiles.GetUpperBound(0); I++)
			{
				Xref = new XRefList();
				Xref.SName = sFiles[I];
				sFile.XRL.Add(Xref);
			}

			sFiles = Directory.GetFiles(ModDeclare.sDocPath + "Patients", "*.bmp");
			for (I = 0; I <= sFiles.GetUpperBound(0); I++)
			{
				Xref = new XRefList();
				Xref.SName = sFiles[I];
				sFile.XRL.Add(Xref);
			}

			sFiles = Directory.GetFiles(ModDeclare.sDocPath + "Patients", "*.jpg");
			for (I = 0; I <= sFiles.GetUpperBound(0); I++)
			{
				Xref = new XRefList();
				Xref.SName = sFiles[I];
				sFile.XRL.Add(Xref);
			}

			sFiles = Directory.GetFiles(ModDeclare.sDocPath + "Patients", "*.png");
			for (I = 0; I <= sFiles.GetUpperBound(0); I++)
			{
				Xref = new XRefList();
				Xref.SName = sFiles[I];
				sFile.XRL.Add(Xref);
			}

			sFiles = Directory.GetFiles(ModDeclare.sDocPath + "Patients", "*.gif");
			for (I = 0; I <= sFiles.GetUpperBound(0); I++)
			{
				Xref = new XRefList();
				Xref.SName = sFiles[I];
				sFile.XRL.Add(Xref);
			}

			sFiles = Directory.GetFiles(ModDeclare.sDocPath + "Patients", "*.tif");
			for (I = 0; I <= sFiles.GetUpperBound(0); I++)
			{
				Xref = new XRefList();
				Xref.SName = sFiles[I];
				sFile.XRL.Add(Xref);
			}

			FileListBox1.DataSource = sFile;
			// The delegate gets the same list as the data source, so the cells and the selection
			// lookups use one set of indexes.
			FileListBox1.Delegate = new FileListDelegate(sFile);

			if (FileListBox1.RowCount > 0)
			{
				// The first file is selected and previewed here directly, so the window opens with
				// a picture and a chosen ImageFileName.
				FileListBox1.SelectRow(0, true);
				if (FileListBox1.SelectedRow > -1)
				{
					cvis.ImageFileName = sFile.XRL[(int)FileListBox1.SelectedRow].SName;
					DisplayImage(Image1, cvis.ImageFileName);
				}
			}
			else
			{
				// The folder path in this message is shown in upper case.
				ModMain.ShowMessage(ModLocal.GetLocalString("No image found in") + " " + (ModDeclare.sDocPath + "Patients").ToUpper());
			}
		}

	}
}
