/*
 * Shows one picture, sound or movie in a window whose size is kept between openings. AwakeFromNib
 * builds an image view and a player view that both fill the content area. FrmImageLoad then reads
 * the paths from the frmImageController, reads a matching caption text, sizes and centers the
 * window, and fills the views. On close, IDelegate writes the window size back to the settings
 * file and ends the modal session.
 */
using System;
using AVFoundation;
using AVKit;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	[Register("frmImage")]
	public class FrmImage : NSWindow
	{
		private string sText;
		internal NSImageView imgRemedy;
        internal AVPlayerView avPlayer;

        #region Constructors

        // Called when created from unmanaged code
        public FrmImage(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public FrmImage(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.Delegate = new IDelegate();
			imgRemedy = new NSImageView(new CoreGraphics.CGRect(0,0, this.ContentView.Frame.Width, this.ContentView.Frame.Height))
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true
			};
			this.ContentView.AddSubview(this.imgRemedy);

			// Added after the image view so the player sits on top of it; it starts hidden and
			// FrmImageLoad decides whether to show it.
			avPlayer = new AVPlayerView
			{
				Frame = new CoreGraphics.CGRect(0, 0, this.ContentView.Frame.Width, this.ContentView.Frame.Height),
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				AutoresizesSubviews = true,
				Hidden = true,
			};
			this.ContentView.AddSubview(this.avPlayer);
            this.Title = ModLocal.GetLocalString("Image");
            // Runs last because loading needs both views in place and the window controller set.
            FrmImageLoad();
		}

		public override void KeyDown(NSEvent theEvent)
		{
			base.KeyDown(theEvent);
			if (theEvent.KeyCode == (ushort)53)
			{ //Escape Key
				this.Close();
            }
		}

		#endregion

		#region Image
		void FrmImageLoad()
		{
			int nw = 0;
			int nh = 0;
			string sLoc = null;
			string[] sa = null;
			nfloat nt = 0;
			nfloat nl = 0;

			// The window must belong to a frmImageController; any exception from here on, such as
			// a null path, skips the remaining steps and is swallowed by the catch below.
			frmImageController p = (frmImageController)this.WindowController;
			try
			{
                ModMain.SetLocalText(this);
				if (p.sPicture.Length > 0)
				{
					sLoc = System.IO.Path.GetFileName(p.sPicture);
					// The caption file is in the Media folder, named as the picture minus its last
					// four characters plus .txt, so photo.jpg gives photo.txt; names shorter than
					// four characters make Substring throw.
					if (System.IO.File.Exists(ModDeclare.sDocPath + "Media" + System.IO.Path.DirectorySeparatorChar.ToString() + sLoc.Substring(0, sLoc.Length - 4) + ".txt"))
					{
						using (var sr = new System.IO.StreamReader(ModDeclare.sDocPath + "Media" + System.IO.Path.DirectorySeparatorChar.ToString() + sLoc.Substring(0, sLoc.Length - 4) + ".txt"))
						{
							sText = "";
							while (!sr.EndOfStream)
							{
								sLoc = sr.ReadLine();
								if (sText.Length > 0)
								{
									sText += System.Environment.NewLine;
								}
								sText += sLoc;
							}
						}
					}
                }
                // IDelegate.WillClose stores the setting as height:width, so sa[0] is the height
                // and sa[1] the width.
                string sSize = ModMain.GetStringValue("Image Size", "360:480");
                if (sSize.Length > 0)
                {
                    sa = sSize.Trim().Split(":".ToCharArray());
                    if (sa.GetUpperBound(0) >= 0)
                    {
                        nw = Convert.ToInt32(sa[0]);
                    }
                    if (sa.GetUpperBound(0) >= 0)
                    {
                        nh = Convert.ToInt32(sa[1]);
                    }
                    var scr = this.Screen;
                    // Centers the window: with the default 360:480 on a 1440 by 900 screen, left
                    // is (1440 - 480) / 2 = 480 and bottom is (900 - 360) / 2 = 270.
                    nl = (scr.Frame.Width - nh) / 2;
                    nt = (scr.Frame.Height - nw) / 2;

                    this.SetFrame(new CoreGraphics.CGRect(nl, nt, nh, nw), true);
                }
				if (p.sPicture.EndsWith("jpg", StringComparison.OrdinalIgnoreCase) |
					p.sPicture.EndsWith("bmp", StringComparison.OrdinalIgnoreCase) |
				    p.sPicture.EndsWith("dib", StringComparison.OrdinalIgnoreCase) |
				    p.sPicture.EndsWith("gif", StringComparison.OrdinalIgnoreCase) |
					p.sPicture.EndsWith("png", StringComparison.OrdinalIgnoreCase))
				{
					var fs = new System.IO.FileStream(p.sPicture, System.IO.FileMode.Open);
					this.imgRemedy.Image = NSImage.FromStream(fs);
					this.imgRemedy.ImageScaling = NSImageScale.ProportionallyUpOrDown;
				}

				// A sound takes precedence over a movie. With a sound the picture stays under the
				// player, while a movie hides it. A missing file still shows an empty player, and
				// with neither only the picture shows.
				if (p.sSound.Length > 0)
				{
					this.avPlayer.Hidden = false;
					if (System.IO.File.Exists(p.sSound))
					{
                        var player = new AVPlayer(new AVPlayerItem(AVAsset.FromUrl(NSUrl.FromFilename(p.sSound))));
                        this.avPlayer.Player = player;
						this.avPlayer.Player.Play();
					}
				}
				else if (p.sMovie.Length > 0)
				{
					this.avPlayer.Hidden = false;
                    if (System.IO.File.Exists(p.sMovie))
                    {
                        var player = new AVPlayer(new AVPlayerItem(AVAsset.FromUrl(NSUrl.FromFilename(p.sMovie))));
                        this.avPlayer.Player = player;
                        this.avPlayer.Player.Play();
                    }
					this.imgRemedy.Hidden = true;
				}
				else
				{
					this.avPlayer.Hidden = true;
				}
			}
			catch (Exception ex)
			{
				var s = ex.Message;
			}
		}
        #endregion
    }

  internal class IDelegate : NSWindowDelegate
  {
    public override void WillClose(NSNotification notification)
    {
        var p = (FrmImage)notification.Object;
        // Saves height before width, the order FrmImageLoad parses, then reloads the settings.
        ModMain.SetStringValue("Settings", "Image Size", Convert.ToString(p.Frame.Height) + ":" + Convert.ToString(p.Frame.Width), ModDeclare.sIniFile);
        ModMain.LoadIniFile(ModDeclare.sIniFile);
        // Ends the modal session the window runs in, so the code that started it continues.
        AppKit.NSApplication.SharedApplication.StopModal();
    }
  }
}
