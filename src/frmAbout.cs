/*
 * Builds the about window's controls in code once it is loaded from its nib, and fills them with
 * the app name, bundle short version, the bundle's creation time, a description of the operating
 * system, processor count, screen size and, when valid, the product key. The Copy button joins the
 * version, title and detail labels and puts the text on the general pasteboard. Pressing Control+C
 * adds a further button whose handler deletes a temp save file.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;
using GalroVex;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.IO.Compression;

namespace GalroVex
{
	[Register("frmAbout")]
	public class frmAbout : AppKit.NSWindow
	{

        /// <summary>
        /// The labels are kept as fields because cmdCopy_Click reads their text after AwakeFromNib
        /// has filled them.
        /// </summary>
        NSImageView picIcon;
        NSButton cmdOK;
        NSTextField lblTitle;
        NSTextField lblVersion;
        NSTextField lblDisclaimer;

        #region Constructors
        // Called when created from unmanaged code
        public frmAbout(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public frmAbout(NSCoder coder) : base(coder)
		{
		}
		#endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Create window controls
            Delegate = new FDelegate();

            // AppKit measures Y from the bottom edge, so each control's Y is frameHeight minus an
            // offset to keep it a fixed distance from the top; with a height of 320 the icon sits
            // at Y 260.
            nfloat frameHeight = Frame.Height;
            CGRect rect = new CGRect(16, frameHeight - 60, 32, 32);

            picIcon = new NSImageView(rect);
            rect = new CGRect(200, frameHeight - 288, 84, 24);
            NSButton cmdCopy = new NSButton(rect);
            cmdCopy.Title = ModLocal.GetLocalString("Copy");
            cmdCopy.Activated += cmdCopy_Click;

            rect = new CGRect(288, frameHeight - 288, 84, 24);
            cmdOK = new NSButton(rect);
            cmdOK.Title = ModLocal.GetLocalString("Close");
            rect = new CGRect(70, frameHeight - 60, 259, 32);
            lblTitle = new NSTextField(rect){
                BackgroundColor = NSColor.Clear,
                Bordered = false,
                Editable = false,
                Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 16)
            };
            rect = new CGRect(70, frameHeight - 88, 350, 32);
            lblVersion = new NSTextField(rect);
            lblVersion.StringValue = "Version";
            lblVersion.Editable = false;
            lblVersion .BackgroundColor= NSColor.Clear;
            lblVersion.Bordered = false;

            rect = new CGRect(17, frameHeight - 260, 364, 143);
            lblDisclaimer = new NSTextField(rect){
                BackgroundColor = NSColor.Clear,
                Bordered = false,
                Editable = false,
                StringValue = "Warning: ..."
            };

            ContentView.AddSubview(picIcon);
            ContentView.AddSubview(cmdOK);
            ContentView.AddSubview(cmdCopy);
            ContentView.AddSubview(lblTitle);
            ContentView.AddSubview(lblVersion);
            ContentView.AddSubview(lblDisclaimer);

            cmdOK.Activated += cmdOKClick;
            string sVersion = null;
            string msOS = null;
            msOS = "";
            ModMain.SetLocalText(this);

            picIcon.Image = new NSImage("Mac.Vision.Icon.icns");
            // The version shown is CFBundleShortVersionString from the bundle's Info.plist.
            sVersion = ((NSString)NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"]).ToString();
	        Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode51_str) + " " + Assembly.GetExecutingAssembly().GetName().Name;
	        lblVersion.StringValue = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Version_str) + " " + sVersion;
            // The build date is the file system creation time of the app bundle directory,
            // formatted with the current culture.
            lblVersion.StringValue += Environment.NewLine + ModLocal.GetLocalString("Build date") + ": " + File.GetCreationTime(NSBundle.MainBundle.BundlePath).ToString();

            
	        lblTitle.StringValue = Assembly.GetExecutingAssembly().GetName().Name;

	        // Windows platforms get a name built from the version numbers; elsewhere the major
	        // number is mapped to a release name, and an unlisted major keeps VersionString with
	        // the major appended, so major 23 gives VersionString followed by " Major version:
	        // 23".
	        OperatingSystem ozVersionInfo = System.Environment.OSVersion;
            if (ozVersionInfo.Platform == PlatformID.Win32Windows){
		        msOS = "Windows 95/98 " + ozVersionInfo.Version.Major + "." + ozVersionInfo.Version.Minor + " Build " + ozVersionInfo.Version.Build;
	        }else if(ozVersionInfo.Platform == PlatformID.Win32NT){
		        msOS = "Windows XP/Vista/7/8 " + ozVersionInfo.Version.Major + "." + ozVersionInfo.Version.Minor + " Build " + ozVersionInfo.Version.Build;
	        }else{
		        msOS = ozVersionInfo.VersionString;
		        switch (ozVersionInfo.Version.Major) {
                    case 10:
                        msOS="OSX 10.6 Snow Leopard";
                        break;
                    case 11:
                        msOS="OSX 10.7 Lion";
                        break;
                    case 12:
                        msOS="OSX 10.8 Mountain Lion";
                        break;
                    case 13:
                        msOS="OSX 10.9 Mavericks";
                        break;
                    case 14:
                        msOS = "OSX 10.11 Yosemite";
                        break;
                    case 15:
                        msOS = "OSX 10.11 El Capitan";
                        break;
                    case 16:
                        msOS = "macOS 10.12 Sierra";
                        break;
                    case 17:
                        msOS = "macOS 10.13 High Sierra";
                        break;
                    case 18:
                        msOS = "macOS 10.14 Mojave";
                        break;
                    case 19:
                        msOS = "macOS 10.15 Catalina";
                        break;
                    case 20:
                        msOS = "macOS 11 Big Sur";
                        break;
                    case 21:
                        msOS = "macOS 12 Monterey";
                        break;
                    case 22:
                        msOS = "macOS 13 Ventura";
                        break;
                    default:
                        msOS = msOS + " Major version: " + ozVersionInfo.Version.Major;
                        break;

                }
	        }
            lblDisclaimer.StringValue = msOS;
            int nProc = Environment.ProcessorCount;
            lblDisclaimer.StringValue += Environment.NewLine + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode156_str) + ": " + nProc;
            NSTextField nF = lblDisclaimer;
            // Screen is the screen holding the window, so the size shown depends on which display
            // the window is on.
            nF.StringValue = nF.StringValue + Environment.NewLine + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode74_str) + ": " + Screen.Frame.Width + " x " + Screen.Frame.Height;

            // adding Product Key information:
            try{
                // Any exception from the key check or lookup is caught, so the window still opens,
                // just without the key lines.
                if (ModDeclare.ta.IsProductKeyValid())
                {
                    nF.StringValue = nF.StringValue + Environment.NewLine + ModLocal.GetLocalString("Product Key")
                        + ": " + Environment.NewLine
                        + ModDeclare.ta.GetPKey();
                }
            }catch(Exception ex){
                string s = ex.Message;
            }
            ModMain.SetLocalText(this);
	    }
	    
	    public override void KeyDown(NSEvent theEvent)
	    {
            //Control + C
            if (theEvent.KeyCode.CompareTo(8) == 0 && ((int)theEvent.ModifierFlags & (int)NSEventModifierMask.ControlKeyMask) == (int)NSEventModifierMask.ControlKeyMask)
                {
                    NSButton cmdButton = new NSButton(new CGRect(20, Frame.Height - 288, 100, 24)) {
                        Title = ModLocal.GetLocalString("Clean and email")
                    };
                    cmdButton.Activated += B_Activated;
                    ContentView.AddSubview(cmdButton);
                }
        }

        void B_Activated(object sender, EventArgs e)
	    {
            // The file named by sTempFile is deleted only when at least one file matching the save
            // pattern exists in TempSaveDir; the path is joined by plain concatenation, so
            // TempSaveDir must end with a separator.
            if (Directory.GetFiles(ModDeclare.TempSaveDir, "DRAVIRIOSave*.tmp").GetLength(0) > 0) {
				File.Delete(ModDeclare.TempSaveDir + ModDeclare.sTempFile);
			}
			// The message is shown whether or not anything was deleted.
			ModMain.ShowMessage(ModLocal.GetLocalString("Vision has been cleaned"));
		}

		
		internal void cmdCopy_Click(object sender, EventArgs e)
		{
            NSPasteboard pb = NSPasteboard.GeneralPasteboard;
            // Clearing first leaves the pasteboard holding only this text, joined with newlines in
            // the order version, title, details.
            pb.ClearContents();
            var copyToClipboard = new NSString[] { (NSString)(lblVersion.StringValue + Environment.NewLine + lblTitle.StringValue + Environment.NewLine + lblDisclaimer.StringValue)
			};
            pb.WriteObjects(copyToClipboard);
		}
		
		internal void cmdOKClick(object sender, EventArgs e)
		{	
			Close();		
		}
	}
}
