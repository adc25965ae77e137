/*
 * Lists the user media files for one item as clickable tiles and deletes the selected ones on
 * request. AwakeFromNib adds Delete and Close buttons and an NSCollectionView. LoadListview then
 * fills it with SelectImage tiles for files whose names start with the controller's nIndex.
 * B1_Activated walks those tiles and deletes each selected file after a yes/no prompt.
 */
using System;
using System.IO;

using Foundation;
using CoreGraphics;
using AppKit;

namespace GalroVex
{
	[Register("frmMultiMedia")]
	public class FrmMultiMedia : NSWindow
	{
        NSCollectionView sv;

        #region Constructors

        // Called when created from unmanaged code
        public FrmMultiMedia(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public FrmMultiMedia(NSCoder coder) : base(coder)
		{
		}

        #endregion
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            // The cast throws if the window controller is of another type, before any view is
            // built.
            _ = (frmMultiMediaController)WindowController;
            base.Delegate = new FDelegate();

            //Buttons
            var b1 = new NSButton(new CGRect(240, 0, 75, 24))
            {
                Title = ModLocal.GetLocalString("Delete")
            };
            b1.Activated += B1_Activated;
            this.ContentView.AddSubview(b1);

            var b2 = new NSButton(new CGRect(318, 0, 75, 24))
            {
                Title = ModLocal.GetLocalString("Close")
            };
            b2.Activated += B2_Activated;
            this.ContentView.AddSubview(b2);

            //Image Select
            sv = new NSCollectionView
            {
                Frame = new CGRect(4, 28, 396, 288),
            };
            this.ContentView.AddSubview(sv);

            LoadListview();
        }

        void B1_Activated(object sender, EventArgs e)
        {
            // Every subview of sv is cast to SelectImage, so only tiles may be added to it.
            if (sv.Subviews.GetLength(0) > 0)
            {
                var n = 0;
                for (n = 0; n < sv.Subviews.GetLength(0); n++)
                {
                    if (((SelectImage)sv.Subviews[n]).bSelected)
                    {
                        // Each selected tile gets its own prompt, and only the first alert button
                        // deletes.
                        if (ModMain.AskYN(ModLocal.GetLocalString("Delete") + " " + ((SelectImage)sv.Subviews[n]).tf.StringValue + "?", ModLocal.GetLocalString("Delete multimedia file")) == (long)NSAlertButtonReturn.First)
                        {
                            try
                            {
                                // The file name comes from the tile caption. After deletion the
                                // tile stays in place but is blanked. Any failure is swallowed and
                                // leaves the tile unchanged.
                                File.Delete(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar + ((SelectImage)sv.Subviews[n]).tf.StringValue);
                                ((SelectImage)sv.Subviews[n]).iv.Image = null;
                                ((SelectImage)sv.Subviews[n]).tf.StringValue = "";
                                ((SelectImage)sv.Subviews[n]).tf.BackgroundColor = NSColor.Clear;
                            }
                            catch (Exception ex)
                            {
                                ex.Message.ToString();
                            }
                        }
                    }
                }
            }
        }

        void B2_Activated(object sender, EventArgs e)
        {
            Close();
        }

        void LoadListview()
        {
            if (!Directory.Exists(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar))
            {
                Directory.CreateDirectory(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar);
            }
            var mc = (frmMultiMediaController)WindowController;
            // An nIndex below zero shows no tiles.
            if (mc.nIndex > -1)
            {
                // Index 42 gives the pattern p0000042_user*.*, with seven digits and leading
                // zeros.
                var svf = Directory.GetFiles(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar, "p" + mc.nIndex.ToString("0000000") + "_user*.*");
                var n = 0;
                var nImage = 0;
                nfloat x = 0;
                nfloat y = 0;
                // Starts at -80 so that the first step puts the first tile at x = 0.
                x = -80;

                for (n = 0; n < svf.GetLength(0); n++)
                {
                    if (File.Exists(svf[n]))
                    {
                        try
                        {
                            // Each file is also copied to bmpsN.tmp, where N is its position in
                            // the list, replacing an older copy. A failed copy still lets its tile
                            // be added.
                            if (File.Exists(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar + "bmps" + n + ".tmp"))
                            {
                                File.Delete(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar + "bmps" + n + ".tmp");
                            }
                            File.Copy(svf[n], ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar + "bmps" + n + ".tmp");
                        }
                        catch (Exception ex)
                        {
                            ex.Message.ToString();
                        }

                        x += 80;
                        // Tiles are 80 by 110 and wrap on the window width. At 400 wide, tiles go
                        // at 0, 80, 160, 240 and 320. Then x reaches 400, 480 exceeds 400, and the
                        // next row starts at x = 0, y = 110.
                        if (x + 80 > this.Frame.Width)
                        {
                            x = 0;
                            y += 110;
                        }

                        var fs = new FileStream(svf[n], FileMode.Open);
                        var si = new SelectImage(new CGRect(x, y, 80, 110),
                                       Path.GetFileName(svf[n]), NSImage.FromStream(fs), nImage);
                        sv.AddSubview(si);
                    }
                    else
                    {
                        // Once a listed file is missing, later tiles get -1 as their value instead
                        // of 0.
                        nImage = -1;
                    }
                }
            }
        }
    }
}
