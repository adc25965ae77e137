/*
 * Supplies licensing exception types, popup menus that search on or play media for a rubric or
 * remedy, and a window listing one remedy's sub-class, family and general groups. Each group in
 * that window is a button, and clicking one lists every remedy that shares it. FrmFamilyLoad reads
 * the Generals, Families and Remedies tables through the shared ModDeclare SQLite command and
 * adapter. It fills strfam and the CLabel buttons, whose Tag values lead Label1Click and Display
 * back to the chosen group. rRemedy must be set, and AwakeFromNib must have created Label1 and
 * lstFamily, before FrmFamilyLoad runs. FDelegate ends the modal session when a window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using AppKit;
using System.Data;
using Foundation;
using CoreGraphics;
using Nevron.Nov.Chart;
using System.Drawing;
using System.Linq;
using CoreFoundation;

namespace GalroVex
{
  #region "Turbo Class Exceptions"

  /// <summary>
  /// Raised with a fixed message when the trial extension has already been used.
  /// </summary>
  public class TrialExtUsedException : TurboActivateException
  {

    public TrialExtUsedException() : base("The trial extension has already been used.") { }

  }

  /// <summary>
  /// Raised with a fixed message when the trial extension has expired.
  /// </summary>
  public class TrialExtExpiredException : TurboActivateException
  {

    public TrialExtExpiredException() : base("The trial extension has expired.") { }

  }

  /// <summary>
  /// Raised with a fixed message when a TurboFloat key is given where a TurboActivate key is
  /// expected.
  /// </summary>
  public class TurboFloatKeyException : TurboActivateException
  {

    public TurboFloatKeyException() : base("The product key used is for TurboFloat, not TurboActivate.") { }

  }

  /// <summary>
  /// Common base of the exceptions above, so a caller can catch all of them with one handler.
  /// </summary>
  public class TurboActivateException : Exception
  {

    public TurboActivateException(string message) : base(message) { }

  }

  #endregion

  #region  "Menu Classes"
  public class RemedyPopUp : NSMenu
  {
    internal Remedy rx;
    private void Initialize()
    {
    }

    public void ItemClick(object sender, EventArgs e)
    {
      sender.ToString();
      e.ToString();
    }

  }

  // Chart Form Menu

  public class RemedyPopUpRepCh : NSMenu
  {
    internal CBRubric ru;
    internal FrmRepChart fOwner;

    private void Initialize()
    {
    }

    /// <summary>
    /// Searches on the rubric text, cut off before any "(see" cross-reference. If the search
    /// returns true, it minimizes the owner window and every clip form; otherwise it redisplays the
    /// owner.
    /// </summary>
    public void MMClick(object sender, EventArgs e)
    {
      string sSearch = sender.ToString();
      sSearch = e.ToString();
      sSearch = ru.sRubric;
      // IndexOf returns -1 when the text is absent, so adding 1 and testing > 0 means found
      // anywhere. For example, "Anxiety (see Fear)" becomes "Anxiety " with the trailing space
      // kept.
      if (sSearch.IndexOf("(see", StringComparison.CurrentCultureIgnoreCase) + 1 > 0)
      {
        sSearch = sSearch.Substring(0, sSearch.IndexOf("(see", StringComparison.CurrentCultureIgnoreCase));
      }
      // Passes no second argument and the fixed values 20 and 0; the bool result decides whether
      // the windows get out of the way.
      if (ClsfmDRAVIRIO.MMRepRemedySearch(sSearch, null, 20, 0))
      {
        // The sender must be an NSObject here, because the cast throws InvalidCastException
        // otherwise.
        fOwner.Miniaturize((NSObject)sender);
        foreach(KeyValuePair<int, FrmClipController> kvp in ModDeclare.cClipform)
          kvp.Value.Window.Miniaturize((NSObject)sender);
      } else
      {
        fOwner.Display();
      }
    }

    /// <summary>
    /// Finds at most one media file for the rubric and shows it in a modal image window. If no file
    /// exists, nothing is shown.
    /// </summary>
    public void MultiClick(object sender, EventArgs e)
    {
      sender.ToString();
      e.ToString();
      frmImageController imageForm = new frmImageController();
      // The reference is zero-padded to seven digits, so lOrdRef 42 gives
      // "<sResPath>Media/r0000042" before the extension is added.
      string filename = ModDeclare.sResPath + "Media/r" + ru.lOrdRef.ToString("0000000");

      string sMovie = "";
      string sPicture = "";
      string sSound = "";
      // Extensions are tried in a fixed priority order: movies, then pictures, then sounds. The
      // first file that exists wins, so at most one of the three paths is non-empty.
      if (File.Exists(filename + ".mpg"))
      {
        sMovie = filename + ".mpg";
      }
      else if (File.Exists(filename + ".avi"))
      {
        sMovie = filename + ".avi";
      }
      else if (File.Exists(filename + ".mp4"))
      {
        sMovie = filename + ".mp4";
      }
      else if (File.Exists(filename + ".jpg"))
      {
        sPicture = filename + ".jpg";
      }
      else if (File.Exists(filename + ".bmp"))
      {
        sPicture = filename + ".bmp";
      }
      else if (File.Exists(filename + ".dib"))
      {
        sPicture = filename + ".dib";
      }
      else if (File.Exists(filename + ".png"))
      {
        sPicture = filename + ".png";
      }
      else if (File.Exists(filename + ".wav"))
      {
        sSound = filename + ".wav";
      }
      else if (File.Exists(filename + ".mp3"))
      {
        sSound = filename + ".mp3";
      }

      if (sPicture.Length > 0 || sSound.Length > 0 || sMovie.Length > 0)
      {
        imageForm.sPicture = sPicture;
        imageForm.sSound = sSound;
        imageForm.sMovie = sMovie;
        imageForm.Window.Title = ru.sRubric;
        // Blocks until something stops the modal session for this window.
        NSApplication.SharedApplication.RunModalForWindow(imageForm.Window);
        // Pauses any playback still running once the modal loop returns. An exception here, for
        // example from a missing player, is swallowed so the form is still closed.
        try
        {
          if (imageForm.sMovie.Length > 0 || imageForm.sSound.Length > 0)
            imageForm.Window.avPlayer.Player.Pause();
        } catch (Exception)
        {
        }
        imageForm.Close();
      }
    }

  }

  // Comparisons Form Menu

  public class RemedyPopUpRxComp : NSMenu
  {
    internal CBRubric ru;
    internal FrmRxComp fOwner;

    private void Initialize()
    {
    }

    /// <summary>
    /// Like the chart menu's search, but it prefixes the chapter ("Chapter, rubric") and minimizes
    /// only the owner window.
    /// </summary>
    public void MMClick(object sender, EventArgs e)
    {
      string sSearch = sender.ToString();
      sSearch = e.ToString();
      sSearch = ru.Chapter + ", " + ru.sRubric;
      if (sSearch.IndexOf("(see", StringComparison.CurrentCultureIgnoreCase) + 1 > 0)
      {
        sSearch = sSearch.Substring(0, sSearch.IndexOf("(see", StringComparison.CurrentCultureIgnoreCase));
      }
      if (ClsfmDRAVIRIO.MMRepRemedySearch(sSearch, null, 20, 0))
      {
        fOwner.Miniaturize((NSObject)sender);
      } else
      {
        fOwner.Display();
      }
    }

    /// <summary>
    /// Same lookup as the chart menu, but it checks only mpg, avi, jpg, bmp, dib, png and wav, in
    /// that order.
    /// </summary>
    public void MultiClick(object sender, EventArgs e)
    {
      sender.ToString();
      e.ToString();
      frmImageController imageForm = new frmImageController();
      // For example, lOrdRef 7 gives "<sResPath>Media/r0000007".
      string filename = ModDeclare.sResPath + "Media/r" + ru.lOrdRef.ToString("0000000");

      string sMovie = "";
      string sPicture = "";
      string sSound = "";
      if (File.Exists(filename + ".mpg"))
      {
        sMovie = filename + ".mpg";
      }
      else if (File.Exists(filename + ".avi"))
      {
        sMovie = filename + ".avi";
      }
      else if (File.Exists(filename + ".jpg"))
      {
        sPicture = filename + ".jpg";
      }
      else if (File.Exists(filename + ".bmp"))
      {
        sPicture = filename + ".bmp";
      }
      else if (File.Exists(filename + ".dib"))
      {
        sPicture = filename + ".dib";
      }
      else if (File.Exists(filename + ".png"))
      {
        sPicture = filename + ".png";
      }
      else if (File.Exists(filename + ".wav"))
      {
        sSound = filename + ".wav";
      }

      // When no file matched, the created form is never shown or closed.
      if (sPicture.Length > 0 || sSound.Length > 0 || sMovie.Length > 0)
      {
        imageForm.sPicture = sPicture;
        imageForm.sSound = sSound;
        imageForm.sMovie = sMovie;
        imageForm.Window.Title = ru.sRubric;
        NSApplication.SharedApplication.RunModalForWindow(imageForm.Window);
        try
        {
          if (imageForm.sMovie.Length > 0 || imageForm.sSound.Length > 0)
            imageForm.Window.avPlayer.Player.Pause();
        } catch (Exception)
        {
        }
        imageForm.Close();
      }
    }

  }

  // Multiple images Selection

  public class RemedyPopUpRxMulti : NSMenu
  {
    internal int nOwner;
    private void Initialize()
    {
    }
    

    /// <summary>
    /// Switches the main window's media view to the file named in the clicked item's ToolTip. The
    /// item's Tag selects the kind: 0 for picture, 1 for movie, 2 for sound. Any other Tag only
    /// pauses the current playback.
    /// </summary>
    public void MMClick(object sender, EventArgs e)
    {
      sender.ToString();
      e.ToString();
      
      // Turn off audio/movie
      if (ModDeclare.mainWindowController.Window.rxdv.avPlayer.Player != null)
        ModDeclare.mainWindowController.Window.rxdv.avPlayer.Player.Pause();

      // The sender must be an NSMenuItem; its Tag carries the media kind and its ToolTip carries
      // the file path.
      long lngTag = (long)((NSMenuItem)sender).Tag;
      switch (lngTag)
      {
        // Hides the player view so the image view shows through.
        case 0:  // Picture
                 // Turn on Picture
          ((NSView)ModDeclare.mainWindowController.Window.rxdv.avPlayer).Hidden = true;
          // FileMode.Open requires the file to exist. The stream is closed once NSImage.FromStream
          // has read it.
          FileStream fpicture = new FileStream(((NSMenuItem)sender).ToolTip, FileMode.Open);
          ModDeclare.mainWindowController.Window.rxdv.imView.Image = NSImage.FromStream(fpicture);
          ModDeclare.mainWindowController.Window.rxdv.imView.ImageAlignment = NSImageAlignment.Center;
          ModDeclare.mainWindowController.Window.rxdv.imView.ImageScaling = NSImageScale.ProportionallyUpOrDown;
          fpicture.Close();
          break;
        case 1: // Movie
          // Turn on Movie
          ((NSView)ModDeclare.mainWindowController.Window.rxdv.avPlayer).Hidden = false;
          if (File.Exists(((NSMenuItem)sender).ToolTip))
          {
            AVFoundation.AVAsset mAsset = AVFoundation.AVAsset.FromUrl(NSUrl.FromFilename(((NSMenuItem)sender).ToolTip));
            AVFoundation.AVPlayerItem pitem = new AVFoundation.AVPlayerItem(mAsset);
            // A new player replaces the old one each time rather than reusing it.
            AVFoundation.AVPlayer player = new AVFoundation.AVPlayer(pitem);
            ModDeclare.mainWindowController.Window.rxdv.avPlayer.Player = player;
            ModDeclare.mainWindowController.Window.rxdv.avPlayer.Player.Play();
          }
          break;
        case 2: // Sound
                // Turn on Audio
          ((NSView)ModDeclare.mainWindowController.Window.rxdv.avPlayer).Hidden = false;
          if (File.Exists(((NSMenuItem)sender).ToolTip))
          {
            AVFoundation.AVAsset mAsset = AVFoundation.AVAsset.FromUrl(NSUrl.FromFilename(((NSMenuItem)sender).ToolTip));
            AVFoundation.AVPlayerItem pitem = new AVFoundation.AVPlayerItem(mAsset);
            AVFoundation.AVPlayer player = new AVFoundation.AVPlayer(pitem);
            ModDeclare.mainWindowController.Window.rxdv.avPlayer.Player = player;
            ModDeclare.mainWindowController.Window.rxdv.avPlayer.Player.Play();
          }
          break;
      }
    }

  }
  #endregion

  /// <summary>
  /// Exposed to Objective-C as "frmFamily" so the window can be created from a XIB file.
  /// </summary>
  [Register("frmFamily")]
  public class frmFamily : NSWindow
  {
    // Window Handling Code
    #region Constructors

    public frmFamily()
    {
    }

    // Called when created from unmanaged code
    public frmFamily(IntPtr handle) : base(handle)
    {
    }

    // Called when created directly from a XIB file
    [Export("initWithCoder:")]
    public frmFamily(NSCoder coder) : base(coder)
    {
    }

    #endregion

    #region "Class Internal Variables"

    /// <summary>
    /// Group buttons keyed "L0" for the Sub-Class 2 button and "L1".."Ln" for
    /// strfam[0]..strfam[n-1]. The loops that hide and place them look up every key from L0 to
    /// L(Count-1).
    /// </summary>
    readonly Dictionary<string, NSButton> CLabel = new Dictionary<string, NSButton>();

    internal int clipindex;
    /// <summary>
    /// Remedy whose groups are shown; FrmFamilyLoad uses its ICodeRem modulo 10000 as the remedy
    /// number.
    /// </summary>
    internal RCRemedy rRemedy;
    /// <summary>
    /// Static, so every frmFamily instance shares Label1 and lstFamily, and the most recent
    /// AwakeFromNib sets both.
    /// </summary>
    static NSTextField Label1;
    static RemedyCollectionView lstFamily;
    internal short nRemCount;
    internal object fPrevRepert;
    internal int intSCN2;
    string strSC1;
    string strSC2;
    /// <summary>
    /// One entry per family or general of the remedy, holding the display name, its column name
    /// (such as "Family_2") and its code; families come before generals.
    /// </summary>
    List<FamList> strfam;
    #endregion
    #region "Form NSwindow/NSWindow Event Handling"

    /// <summary>
    /// Builds the controls that do not depend on data: the Sub-Class 1 label near the top, a Close
    /// button near the bottom, and the remedy list. The list fills the content view, resizes with
    /// it, and stays hidden until a group is chosen.
    /// </summary>
    public override void AwakeFromNib()
    {
      base.AwakeFromNib();

      // This delegate's WillClose stops the modal session, so a caller blocked in
      // RunModalForWindow resumes once the window closes.
      Delegate = new FDelegate();

      // Add Sub-Class 1 text field
      var Lbl1 = new NSTextField(new CGRect(16, (ContentView.Frame.Top + ContentView.Frame.Height) - 32, 100, 20));
      Lbl1.StringValue = "";
      Lbl1.Editable = false;
      Label1 = Lbl1;
      Label1.Activated += Label1Click;
      ContentView.AddSubview(Label1);

      var btn = new NSButton(new CGRect(16f, 20f, 100f, 20f)) { Title = "Close" };
      btn.Activated += Btn_Activated;
      ContentView.AddSubview(btn);

      lstFamily = new RemedyCollectionView(ContentView.Frame) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable, Hidden = true };
      ContentView.AddSubview(lstFamily);

      ModMain.SetLocalText(this);
    }

    void Btn_Activated(object sender, System.EventArgs e)
    {
      Close();
    }
    #endregion

    #region "Form Code "

    /// <summary>
    /// Loads the remedy's Sub-Class 1 and 2 names and its family and general codes. It then adds
    /// one button per group and stacks the buttons below Label1, growing the window if they run too
    /// low.
    /// </summary>
    internal void FrmFamilyLoad()
    {
      int i = 0;
      int nRow;
      int nPosY = 0;
      DataTable loClassesdt = null;
      DataTable loFamiliesdt = null;
      DataTable loGeneralsdt = null;
      DataView loRemsdv = null;
      DataView loFamiliesdv = null;
      DataView loGeneralsdv = null;
      NSButton tt = null;

      // A fresh list on each load, so the strfam indexes match the button tags created below.
      strfam = new List<FamList>();
      // Get Generals Table
      ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Generals;", ModDeclare.SQLiteConnection1);
      loGeneralsdt = new DataTable("G");
      ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
      ModDeclare.SQLiteDataAdapter1.Fill(loGeneralsdt);
      // DataView.Find searches on the Sort column, so this sort is what lets Find look up a
      // general by its code further down.
      loGeneralsdv = new DataView(loGeneralsdt)
      {
        Sort = "[Generals Code]"
      };

      // Get Families Table
      ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Families;", ModDeclare.SQLiteConnection1);
      loFamiliesdt = new DataTable("F");
      ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
      ModDeclare.SQLiteDataAdapter1.Fill(loFamiliesdt);
      loFamiliesdv = new DataView(loFamiliesdt)
      {
        Sort = "[Family Code]"
      };

      ModMain.SetLocalText(this); // this -> NSWindow class


      CLabel.Clear();

      var rect = new CGRect(16f, 40f, 100f, 20f);

      // Get Remedy
      ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT Remedies.*, Remedies.[Sub-Class 2] AS SCN2, Classifications.[" + ModDeclare.sClassText + "], [Sub Class 1].[" + ModDeclare.sSubClass1Name + "], [Sub Class 2].[" + ModDeclare.sSubClass2Name + "]" + " FROM ((Remedies left join [Sub Class 2] on Remedies.[Sub-Class 2]=[Sub Class 2].[Sub-Class 2 Ref]) left JOIN [Sub Class 1] on Remedies.[Sub-Class 1] = [Sub Class 1].[Sub Class 1 Ref]) left JOIN Classifications ON Remedies.Classification = Classifications.[Class Code];", ModDeclare.SQLiteConnection1);
      loClassesdt = new DataTable();
      ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
      ModDeclare.SQLiteDataAdapter1.Fill(loClassesdt);
      loRemsdv = new DataView(loClassesdt)
      {
        RowFilter = "Remedy_Number=" + ((rRemedy.ICodeRem % 10000)).ToString()
      };
      strSC1 = "";
      strSC2 = "";
      // With no matching remedy, both sub-class names stay empty and strfam stays empty, so only
      // hidden buttons are made.
      if (loRemsdv.Count > 0)
      {
        strSC1 = ModMain.NulltoBlank(loRemsdv[0][ModDeclare.sSubClass1Name]);
        strSC2 = ModMain.NulltoBlank(loRemsdv[0][ModDeclare.sSubClass2Name]);

        // Checks the columns Family_1 through Family_nCntFamilies. Null or non-positive codes are
        // skipped, and so are codes that Find cannot locate, since Find returns -1 for those.
        for (i = 1; i <= ModDeclare.nCntFamilies; i++)
        {
          if (ModMain.NulltoZero(loRemsdv[0]["Family_" + i]) > 0)
          {
            nRow = loFamiliesdv.Find(loRemsdv[0]["Family_" + System.Convert.ToString(i)]);
            if (nRow > -1)
            {
              strfam.Add(new FamList(ModMain.NulltoBlank(loFamiliesdv[nRow][ModDeclare.sFamilyText]), "Family_" + i, System.Convert.ToInt32(loRemsdv[0]["Family_" + System.Convert.ToString(i)])));
            }
          }
        }
        // Same scan over the General_ columns, appended after the families.
        for (i = 1; i <= ModDeclare.nCntGenerals; i++)
        {
          if (ModMain.NulltoZero(loRemsdv[0]["General_" + i]) > 0)
          {
            nRow = loGeneralsdv.Find(loRemsdv[0]["General_" + System.Convert.ToString(i)]);
            if (nRow > -1)
            {
              strfam.Add(new FamList(ModMain.NulltoBlank(loGeneralsdv[nRow][ModDeclare.sGeneralsText]), "General_" + i, System.Convert.ToInt32(loRemsdv[0]["General_" + System.Convert.ToString(i)])));
            }
          }
        }
      }

      // Clear Data Objects
      if (loClassesdt is not null)
      {
        loClassesdt.Dispose();
      }
      if (loRemsdv is not null)
      {
        loRemsdv.Dispose();
      }
      if (loGeneralsdt is not null)
      {
        loGeneralsdt.Dispose();
      }
      if (loGeneralsdv is not null)
      {
        loGeneralsdv.Dispose();
      }
      if (loFamiliesdt is not null)
      {
        loFamiliesdt.Dispose();
      }
      if (loFamiliesdv is not null)
      {
        loFamiliesdv.Dispose();
      }
      // The shared adapter and command are disposed but stay assigned in ModDeclare.
      if (ModDeclare.SQLiteDataAdapter1 is not null)
      {
        ModDeclare.SQLiteDataAdapter1.Dispose();
      }
      if (ModDeclare.SQLiteCommand1 is not null)
      {
        ModDeclare.SQLiteCommand1.Dispose();
      }
      // Default attributes, used only to measure the label text width.
      NSStringAttributes sa = new NSStringAttributes();

      nPosY = (int)Label1.Frame.Top;
      ((NSTextField)Label1).StringValue = strSC1;
      Label1.Hidden = strSC1.Length == 0;
      // Widens the label to fit its text plus 32 points of padding.
      Label1.SetFrameSize(new CGSize(((NSString)Label1.StringValue).StringSize(sa).Width + 32, Label1.Frame.Height));
      if (!Label1.Hidden)
        nPosY -= 20;

      // The Sub-Class 2 button always gets Tag 0 and key "L0", even when hidden, so the later keys
      // stay contiguous.
      rect = new CGRect(16f, nPosY, 100f, 20f);
      NSButton btn = new NSButton(rect);
      btn.Hidden = false;

      btn.Tag = new nint(0);
      btn.BezelStyle = NSBezelStyle.TexturedRounded;
      tt = btn;
      tt.Activated += Label1Click;
      ContentView.AddSubview(tt);

      CLabel.Add("L" + 0.ToString(), tt);
      CLabel["L" + 0.ToString()].Title = strSC2;
      CLabel["L" + 0.ToString()].Hidden = strSC2.Length == 0;
      if (!CLabel["L" + 0.ToString()].Hidden)
      {
        // Visible buttons sit 2 points right of Label1's left edge, each 20 points below the
        // previous one.
        CLabel["L" + 0.ToString()].SetFrameOrigin(new CGPoint(Label1.Frame.Left + 2, nPosY));
        nPosY -= 20;
      }

      // Tag i + 1 lets Display turn a click back into strfam[i]. An entry with an empty name still
      // gets a key, but its button is hidden.
      for (i = 0; i < strfam.Count; i++)
      {
        if (strfam[i] is not null)
        {
          rect = new CGRect(16f, nPosY, 100f, 20f);
          btn = new NSButton(rect);
          btn.Hidden = false;
          btn.Tag = new nint(i + 1);
          btn.BezelStyle = NSBezelStyle.TexturedRounded;
          tt = btn;
          tt.Activated += Label1Click;
          ContentView.AddSubview(tt);
          this.CLabel.Add("L" + (i + 1).ToString(), tt);
          this.CLabel["L" + (i + 1).ToString()].Title = strfam[i].sRem;
          this.CLabel["L" + (i + 1).ToString()].Hidden = strfam[i].sRem.Length == 0;
          if (!this.CLabel["L" + (i + 1).ToString()].Hidden)
          {
            this.CLabel["L" + (i + 1).ToString()].SetFrameOrigin(new CGPoint(Label1.Frame.Left + 2, nPosY));
            nPosY -= 20;
          }
        }
      }
      // Grows the window when the stack runs below y = 64. For example, nPosY = 20 adds 44 points
      // of height.
      if ((nPosY < 64))
        SetFrame(new CGRect(Frame.Left, Frame.Top, Frame.Width, Frame.Height + (64 - nPosY)), true);
      // 4x20 pixel cushion at bottom of form

      nPosY = (int)(ContentView.Frame.Bottom) - 80;
      for (i = 0; i < CLabel.Count; i++)
         {
          CLabel["L" + i.ToString()].SetFrameOrigin(new CGPoint(Label1.Frame.Left + 2, nPosY));
          nPosY -= 20;
          
        }
    }

    /// <summary>
    /// Handles a group button: Tag 0 lists the remedies in Sub-Class 2 and any other Tag goes to
    /// Display. Tag 0 queries only when intSCN2 is greater than 1; otherwise it just sets the
    /// title.
    /// </summary>
    internal void Label1Click(object sender, EventArgs e)
    {
      short Index = System.Convert.ToInt16((long)((NSButton)sender).Tag);
      DataTable loRemsdt = null;
      DataView loRemsdv = null;
      short i = 0;
      string last = null;

      if (Index == 0)
      {
        int nPosX = 0;
        int nPosY = -20;
        // Fetches every remedy, then filters to those whose Sub-Class 2 equals intSCN2, sorted by
        // abbreviation.
        if ((intSCN2 > 1))
        {
          ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT Remedies.Abbreviation, Remedies.[Sub-Class 2], Remedies.Family_1, Remedies.Family_2 From Remedies;", ModDeclare.SQLiteConnection1);
          loRemsdt = new DataTable();
          ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
          ModDeclare.SQLiteDataAdapter1.Fill(loRemsdt);
          loRemsdv = new DataView(loRemsdt)
          {
            RowFilter = "[Sub-Class 2] = " + intSCN2.ToString(),
            Sort = "Abbreviation"
          };
          if (loRemsdv.Count > 0)
          {
            for (i = 0; i < loRemsdv.Count; i++)
            {
              if (String.Compare(System.Convert.ToString(loRemsdv[i]["Abbreviation"]), last, true) != 0)
              {
                // Fills the list column by column with 80×20 buttons. With a list 100 points high,
                // rows go at y = 0, 20, 40, 60 and 80, and the sixth button starts a new column at
                // x = 80, y = 0.
                nPosY += 20;
                if (nPosY + 20 > lstFamily.Frame.Height)
                {
                  nPosY = 0;
                  nPosX += 80;
                }
                var ls = new FamButton(new CoreGraphics.CGRect((float)nPosX, (float)nPosY, 80f, 20f)) { BezelStyle = NSBezelStyle.TexturedRounded };
                ls.Title = System.Convert.ToString(loRemsdv[i]["Abbreviation"]);
                lstFamily.AddSubview(ls);
              }
            }
          }
          // Width is one 80-point column per column used; height is the list height plus 20. The
          // group buttons are then hidden so the list takes their place.
          SetFrame(new CGRect(this.Frame.Location, new CGSize(nPosX + 80, lstFamily.Frame.Height + 20)), true);
          lstFamily.Hidden = false;
          for (i = 0; i < CLabel.Count; i++)
          {
            CLabel["L" + i.ToString()].Hidden = true;
          }
        }
        Title = strSC2;
      }
      else
      {
        Display(Index);
      }
      if (loRemsdt is not null)
        loRemsdt.Dispose();
      if (loRemsdv is not null)
        loRemsdv.Dispose();
      if (ModDeclare.SQLiteDataAdapter1 is not null)
        ModDeclare.SQLiteDataAdapter1.Dispose();
      if (ModDeclare.SQLiteCommand1 is not null)
        ModDeclare.SQLiteCommand1.Dispose();

    }

    /// <summary>
    /// Shows every remedy that has the group strfam[Index - 1] in any of its Family_ or General_
    /// columns. Index 0 does nothing beyond hiding buttons L1..L(Count-1) and showing the empty
    /// list.
    /// </summary>
    internal void Display(short Index)
    {
      short i = 0;
      string last = null;
      StringBuilder s = new StringBuilder();
      DataTable loRemsdt = null;
      DataView loRemsdv = null;

      //Display remedies for the selected
      for (i = 0; i < CLabel.Count - 1; i++)
      {
        // Clear the box
        CLabel["L" + (i + 1).ToString()].Hidden = true;
      }

      // Associate Remedies
      lstFamily.Hidden = false;
      if (Index > 0)
      {
        Index--;

        // The column name stored in sType ("Family_i" or "General_i") decides which set of columns
        // to query and filter.
        if (strfam[Index].sType.Contains("Fam"))
        {
          s.Append("SELECT Abbreviation, [Sub-Class 2]");
          // With nCntFamilies = 3 this gives "SELECT Abbreviation, [Sub-Class 2], Family_1,
          // Family_2, Family_3 From Remedies".
          for (i = 1; i <= ModDeclare.nCntFamilies; i++)
          {
            s.Append(", Family_" + System.Convert.ToString(i));
          }
          s.Append(" From Remedies");
          ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand(s.ToString(), ModDeclare.SQLiteConnection1);
          loRemsdt = new DataTable();
          ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
          ModDeclare.SQLiteDataAdapter1.Fill(loRemsdt);
          loRemsdv = new DataView(loRemsdt);
          s = new StringBuilder();
          // Matches the code in any family column; for code 7 and three columns the filter is
          // "(Family_1) = 7 OR (Family_2) = 7 OR (Family_3) = 7".
          for (i = 1; i <= ModDeclare.nCntFamilies; i++)
          {
            if (i > 1)
            {
              s.Append(" OR ");
            }
            s.Append("(Family_" + System.Convert.ToString(i) + ") = " + strfam[Index].nValue.ToString());
          }
          loRemsdv.RowFilter = s.ToString();
          loRemsdv.Sort = "Abbreviation";
        }
        else
        {
          s.Append("SELECT Abbreviation, [Sub-Class 2]");
          for (i = 1; i <= ModDeclare.nCntGenerals; i++)
          {
            s.Append(", General_" + System.Convert.ToString(i));
          }
          s.Append(" From Remedies");
          ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand(s.ToString(), ModDeclare.SQLiteConnection1);
          loRemsdt = new DataTable();
          ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
          ModDeclare.SQLiteDataAdapter1.Fill(loRemsdt);
          loRemsdv = new DataView(loRemsdt);
          s = new StringBuilder();
          // The same OR filter built over the General_ columns.
          for (i = 1; i <= ModDeclare.nCntGenerals; i++)
          {
            if (i > 1)
            {
              s.Append(" OR ");
            }
            s.Append("(General_" + System.Convert.ToString(i) + ") = " + strfam[Index].nValue.ToString());
          }
          loRemsdv.RowFilter = s.ToString();
          loRemsdv.Sort = "Abbreviation";
        }

        if (loRemsdv.Count > 0)
        {
          // Same column-major layout as Label1Click: 20-point rows, and a new 80-point column
          // whenever the next row would pass the list height.
          int nPosX = 0;
          int nPosY = -20;
          for (i = 0; i < loRemsdv.Count; i++)
          {
            if (String.Compare(System.Convert.ToString(loRemsdv[i]["Abbreviation"]), last, true) != 0)
            {
              nPosY += 20;
              if (nPosY + 20 > lstFamily.Frame.Height)
              {
                nPosY = 0;
                nPosX += 80;
              }
              var ls = new FamButton(new CoreGraphics.CGRect((float)nPosX, (float)nPosY, 80f, 20f)) { BezelStyle = NSBezelStyle.TexturedRounded };
              ls.Title = System.Convert.ToString(loRemsdv[i]["Abbreviation"]);
              lstFamily.AddSubview(ls);
            }
          }
          SetFrame(new CGRect(this.Frame.Location, new CGSize(nPosX + 80, lstFamily.Frame.Height + 20)), true);
          lstFamily.Hidden = false;
          for (i = 0; i < CLabel.Count; i++)
          {
            CLabel["L" + i.ToString()].Hidden = true;
          }
        }
        // Titles the window with the chosen group's name, even when no remedy matched.
        Title = strfam[Index].sRem;
      }
      if (loRemsdt is not null)
        loRemsdt.Dispose();
      if (loRemsdv is not null)
        loRemsdv.Dispose();
      if (ModDeclare.SQLiteDataAdapter1 is not null)
        ModDeclare.SQLiteDataAdapter1.Dispose();
      if (ModDeclare.SQLiteCommand1 is not null)
        ModDeclare.SQLiteCommand1.Dispose();
    }
    #endregion
  }

  #region "Window Delegate"

  /// <summary>
  /// Window delegate that ends the application's current modal session when its window closes.
  /// </summary>
  internal class FDelegate : NSWindowDelegate
  {
    public override void WillClose(Foundation.NSNotification notification)
    {
      NSApplication.SharedApplication.StopModal();
    }
  }

  #endregion
}
