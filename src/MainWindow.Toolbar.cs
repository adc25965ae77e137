/*
 * Builds the main window's top toolbar and holds the click handlers for the window's other toolbar
 * buttons. The handlers share their state through static ModDeclare fields such as the current tab
 * index, the font and layout modes and the column counts. Most handlers change that state, store
 * it through the ModMain and ModLoadSave settings helpers, and then reformat or redraw the
 * affected views (rdv, rhv, mmdv1, mmdv2, vwBookView). CreateToolbar must run after ContentView
 * has its subviews, because it attaches the finished panel to the third of them.
 */
namespace GalroVex
{
    using AppKit;
    using CoreGraphics;
    using Foundation;
    using Nevron.Nov;
    using Nevron.Nov.Dom;
    using Nevron.Nov.Graphics;
    using Nevron.Nov.Layout;
    using Nevron.Nov.Text;
    using Nevron.Nov.Text.Formats;
    using Nevron.Nov.UI;
    using System;
    using System.IO;

    public partial class MainWindow : NSWindow
    {
        #region "section 2.  Toolbar Functions"
        /// <summary>
        /// Lays out the top-toolbar buttons left to right in a CVPanel. Each button is then given a
        /// Tag equal to its position, and every button is wired to HandleToolbarClickNew.
        /// </summary>
        void CreateToolbar()
        {
            NSScreen thisWindowScreen = Screen;

            // The panel starts at the content view's left edge, is as wide as the screen the
            // window is on, and is 50 points tall, so a 48-point button fits. The autoresizing
            // mask lets it follow the window's width.
            tb = new CVPanel(new CGRect(ContentView.Frame.Left, 0, thisWindowScreen.Frame.Width, 50)) { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable };
            NSButton btn;
            // Running x origin for the next button. Each step adds the previous button's final
            // width, which Createbutton32 may have widened, plus a gap.
            nfloat newx = 0;

            // Creation order is significant: New gets Tag 0 and Themes gets Tag 20. Inserting,
            // removing or moving a button shifts the Tag of every button after it.
            btn = Createbutton32("New", ModDeclare.sResPath + "New48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Open", ModDeclare.sResPath + "Open48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Save", ModDeclare.sResPath + "SaveNew.48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Print", ModDeclare.sResPath + "Print.48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Search", ModDeclare.sResPath + "Search48.png", newx);
            tb.AddSubview(btn);
            // A 20-point gap instead of the usual 4 sets the following buttons apart as a new
            // group. Only Search, Take to CB and MultiCB Analysis are followed by this wider gap.
            newx += btn.Frame.Width + 20;

            btn = Createbutton32("Rx Comp", ModDeclare.sResPath + "RxCompare48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Take to CB", ModDeclare.sResPath + "CB.Copyake48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 20;

            btn = Createbutton32("Patients", ModDeclare.sResPath + "Patient48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            // The Show/Hide button reflects ModDeclare.bShowNoRem when the toolbar is built. Its
            // frame keeps the width measured for "Show" in Createbutton32 even when the title is
            // changed to "Hide" afterwards.
            btn = Createbutton32("Show", ModDeclare.sResPath + "Show48.png", newx);
            if (ModDeclare.bShowNoRem == false)
            {
                btn.Title = ModLocal.GetLocalString("Hide");
                // Replaces the Show image that Createbutton32 loaded. FileMode.Open throws if the
                // Hide image file is missing.
                btn.Image = NSImage.FromStream(new FileStream(ModDeclare.sResPath + "Hide48.png"  , FileMode.Open));

            }
            else
            {
                btn.Title = ModLocal.GetLocalString("Show");
            }

            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            // The title shows the mode the button switches to: "Full" while the hierarchic view is
            // on, and "Hierarch" otherwise.
            btn = Createbutton32("Hierarch", ModDeclare.sResPath + "Hierarchic48.png", newx);
            if (ModDeclare.bShowHier == true)
            {
                btn.Title = ModLocal.GetLocalString("Full");
            }
            else
            {
                btn.Title = ModLocal.GetLocalString("Hierarch");
            }

            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Repertorise", ModDeclare.sResPath + "Repertorise4.48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Multianalysis", ModDeclare.sResPath + "MultiAnalysis48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("MultiCB Analysis", ModDeclare.sResPath + "MultiCBAnalysis48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 20;

            btn = Createbutton32("Kingdoms", ModDeclare.sResPath + "Kingdoms48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Families", ModDeclare.sResPath + "Families48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Remedies", ModDeclare.sResPath + "Remedies48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Combine", ModDeclare.sResPath + "Combine48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Insights", ModDeclare.sResPath + "Insights48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Undo", ModDeclare.sResPath + "Undo48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Preferences", ModDeclare.sResPath + "Gear48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 4;

            btn = Createbutton32("Themes", ModDeclare.sResPath + "StatusBarColorThemes.48.png", newx);
            tb.AddSubview(btn);
            newx += btn.Frame.Width + 2;

            // Hook up event handlers
            int i = 0;
            // Every subview of tb is cast to NSButton, so only buttons may be added to the panel
            // before this loop. Tags run 0, 1, 2 … in the order the buttons were added, and one
            // shared handler can tell them apart by Tag.
            foreach (NSView vw in tb.Subviews)
            {
                NSButton btn1 = (NSButton)vw;
                btn1.Tag = i;
                btn1.Activated += new EventHandler(HandleToolbarClickNew);
                i++;
            }            
            // Indexes the content view's subviews directly, so ContentView must already hold at
            // least three subviews when this runs.
            ContentView.Subviews[2].AddSubview(tb);
        }

        /// <summary>
        /// Builds a borderless, momentary-change button with its localized title under an image
        /// loaded from filename. The button starts at x = xx and y = 0, and its width is fitted to
        /// the title.
        /// </summary>
        NSButton Createbutton32(string title, string filename, nfloat xx)
        {
            NSButton retButton = new NSButton()
            {
                Bordered = false,
                Title = ModLocal.GetLocalString(title),
            };

            // Starts as a 48×48 square. Only the width changes later; the height stays 48.
            retButton.Frame = new CGRect(xx, 0, 48, 48);
            // Opens the image file directly. A missing file throws FileNotFoundException from this
            // line.
            retButton.Image = NSImage.FromStream(new FileStream(filename, FileMode.Open));
            retButton.ImagePosition = NSCellImagePosition.ImageAbove;

            NSButton oB = retButton;
            oB.SetButtonType(NSButtonType.MomentaryChange);
            NSString bob = new NSString(oB.Title);
            NSStringAttributes att = new NSStringAttributes()
            {
                Font = oB.Font,
            };

            // Measures the localized title in the button's own font, so the width follows the
            // translated text rather than the English key.
            CGSize siz = bob.StringSize(att);
            nfloat newWidth = siz.Width;
            if (newWidth < 48)
            {
                newWidth = 48;
            }

            // The width is at least 48 plus a 4-point margin. For example, a title measuring 30
            // gives max(30, 48) + 4 = 52, and a title measuring 70 gives 74. CreateToolbar reads
            // this widened frame to place the next button.
            oB.SetFrameSize(new CGSize(newWidth + 4, 48));
            return oB;
        }

        /// <summary>
        /// Switches the books to the user's reformatted display. ChangeMMDisplay then swaps the
        /// visible buttons and reloads the outline data.
        /// </summary>
        void BtnUserFormat_Activated(object sender, EventArgs e)
        {
            ModDeclare.bReformatRTF = true;
            ChangeMMDisplay();
        }

        /// <summary>
        /// Switches the books back to their original formatting, which is the opposite of
        /// BtnUserFormat_Activated.
        /// </summary>
        void BtnOriginal_Activated(object sender, EventArgs e)
        {
            ModDeclare.bReformatRTF = false;
            ChangeMMDisplay();
        }

        /// <summary>
        /// Shows the font dialog modally, then applies the chosen name and size to
        /// ModDeclare.MMFont. If reformatting is on, it reformats both book views and stores the
        /// font. The reformat flag is stored after the try block, so it is written even when an
        /// exception skips the steps inside.
        /// </summary>
        void BtnMMFont_Activated(object sender, EventArgs e)
        {
            ModDeclare.bReformatRTF = true;
            try
            {
                FrmMMFontController fm = new FrmMMFontController();
                NSApplication.SharedApplication.RunModalForWindow(fm.Window);
                // The size comes from the dialog's combo box text. Text that does not parse as a
                // number throws here, and the catch below then skips every remaining font step.
                nfloat newValue = nfloat.Parse(fm.Window.cbMMFont.SelectedValue.ToString());
                // Keeps the previous name and size so that an empty font name from the dialog can
                // fall back to them.
                ModDeclare.MatMedFont oldValue = new ModDeclare.MatMedFont();
                oldValue.Name = ModDeclare.MMFont.Name;
                oldValue.Size = ModDeclare.MMFont.Size;
                ModDeclare.MMFont.Name = fm.Window.fpSelect.FontName;
                ModDeclare.MMFont.Size = newValue;
                // An empty picker name falls back to the old name but keeps the new size. For
                // example, old "Arial" 12 with new "" 16 gives "Arial" 16. Only if the old name is
                // also empty is the old size restored too. In both cases the user is told the font
                // that resulted.
                if (ModDeclare.MMFont.Name.Length == 0)
                {
                    ModDeclare.MMFont.Name = oldValue.Name;
                    ModDeclare.MMFont.Size = newValue;
                    if (ModDeclare.MMFont.Name.Length == 0)
                    {
                        ModDeclare.MMFont.Name = oldValue.Name;
                        ModDeclare.MMFont.Size = oldValue.Size;
                    }

                    ModMain.ShowMessage(ModLocal.GetLocalString("There is a problem with our selected font.  It will be reset to") + System.Environment.NewLine
                        + ModDeclare.MMFont.Name + " " + ModDeclare.MMFont.Size.ToString());
                }
                
                // The book views are reformatted, and the font is stored in the ini file, only
                // while bReformatRTF is set.
                if (ModDeclare.bReformatRTF == true)
                {
                    // We need to reload the matmeds section showing the grouping of differing retrievals                
                    ReformatMM(mmdv1);
                    ReformatMM(mmdv2);
                    ModMain.SetStringValue("Settings", "MM Font", ModDeclare.MMFont.Name, ModDeclare.sIniFile);
                    ModMain.SetFloatValue("Settings", "MM Font Size", (float)ModDeclare.MMFont.Size, ModDeclare.sIniFile);
                }
            }
            catch (Exception myerr)
            {
                string test = myerr.Message;
            }

            // Runs even after an exception inside the try block, so the reformat flag set at the
            // start is always stored.
            ModMain.SetBoolValue("Settings", "Display books in original format", ModDeclare.bReformatRTF.ToString(), ModDeclare.sIniFile);

        }

        /// <summary>
        /// nRTFView 1 selects Print (page) layout. It is applied to both book views so they stay
        /// alike.
        /// </summary>
        void BtnPage_Activated(object sender, EventArgs e)
        {
            ModDeclare.nRTFView = 1;
            ChangeMMView(mmdv1);
            ChangeMMView(mmdv2);
        }

        /// <summary>
        /// nRTFView 0 selects Web (continuous) layout for both book views.
        /// </summary>
        void BtnNormal_Activated(object sender, EventArgs e)
        {
            ModDeclare.nRTFView = 0;
            ChangeMMView(mmdv1);
            ChangeMMView(mmdv2);
        }

        #endregion
        #region "Section 3. Hack attempt on Toolbar"
        /// <summary>
        /// Builds a blue, vertically stacked Nevron panel with 6-point padding and spacing. It
        /// holds a plain "New" button, an "Open" image button, a red-arrow symbol button and then
        /// 55 "Save" image buttons, 58 children in all. Only the first button has a click handler.
        /// </summary>
        NWidget CreateNovContent()
        {
            NStackPanel stackPanel = new NStackPanel();
            stackPanel.BackgroundFill = new NColorFill(NColor.Blue);

            stackPanel.Padding = new NMargins(6f, 6f);
            stackPanel.VerticalSpacing = 6;
            stackPanel.Direction = ENHVDirection.TopToBottom;

            // Simple Button
            NButton button = new NButton("New");
            button.Size = new NSize(48, 48);
            button.Click += Button_Click;
            stackPanel.Add(button);

            // Image Button
            NImage image = new NImage(new NUri(ModDeclare.sResPath + "Options.Mac.icns"));
            NButton imageButton = NButton.CreateImageAndText(image, "Open");
            imageButton.Size = new NSize(32f, 32f);
            stackPanel.Add(imageButton);

            // Symbol, image and Text Button
            NSymbol symbol = NSymbol.Create(ENSymbolShape.Arrow, new NSize(10f, 10f), NColor.Red);
            NSymbolButton symbolButton = new NSymbolButton("Symbol Button");
            symbolButton.SymbolBox.Symbol = symbol;
            symbolButton.SymbolContentRelation = ENSymbolContentRelation.Near;
            symbolButton.Spacing = 3;
            stackPanel.Add(symbolButton);
            // Each pass loads its own NImage from the same file and adds another 32×32 "Save"
            // button.
            for (int i = 0; i < 55; i++)
            {

                image = new NImage(new NUri(ModDeclare.sResPath + "images/Copy.png"));

                // Image and Text Button
                imageButton = NButton.CreateImageAndText(image, "Save");
                imageButton.Size = new NSize(32f, 32f);
                stackPanel.Add(imageButton);

            }
            return stackPanel;
        }
        /// <summary>
        /// Connects the Nevron click to the AppKit-style font handler. BtnFont_Activated does not
        /// read its sender or arguments, so new, empty ones are enough.
        /// </summary>
        private void Button_Click(NEventArgs arg)
        {
            BtnFont_Activated(new Object(), new EventArgs());
        }
        #endregion
        #region "Section 4. Repertory toolbar button actions"

        /// <summary>
        /// Opens the remedy view for the single highlighted rubric. ShowRemediesForRubric warns and
        /// stops unless exactly one rubric is highlighted.
        /// </summary>
        void BtnDisplayRx_Activated(object sender, EventArgs e)
        {
            ShowRemediesForRubric();
        }

        /// <summary>
        /// Flips the remedy order flag and redraws whichever repertory view is showing: rhv if it
        /// is visible, otherwise rdv.
        /// </summary>
        void BtnOrderByGrade_Activated(object sender, EventArgs e)
        {
            ModDeclare.bRemOrder = !ModDeclare.bRemOrder;
            if (rhv.Hidden == false)
            {
                rhv.SetNeedsDisplayInRect(rhv.Frame);
            }
            else
            {
                rdv.SetNeedsDisplayInRect(rdv.Frame);
            }
        }

        /// <summary>
        /// Cycles the indent factor through 1–5: stepping up from 5 wraps to 1. A stored value
        /// above 5 also resets to 1 on the next click.
        /// </summary>
        void BtnIncInd_Activated(object sender, EventArgs e)
        {
            ModDeclare.nIndentFactor += 1;
            if (ModDeclare.nIndentFactor > 5)
            {
                ModDeclare.nIndentFactor = 1;
            }
            rdv.SetNeedsDisplayInRect(rdv.Frame);
        }

        /// <summary>
        /// Cycles down through 5–1: stepping down from 1 wraps to 5, so the value stays in 1–5.
        /// </summary>
        void BtnDecind_Activated(object sender, EventArgs e)
        {
            ModDeclare.nIndentFactor -= 1;
            if (ModDeclare.nIndentFactor < 1)
            {
                ModDeclare.nIndentFactor = 5;
            }
            rdv.SetNeedsDisplayInRect(rdv.Frame);
        }

        /// <summary>
        /// Raises by one point the font group that belongs to the current tab and stores it. The
        /// branches are else-if, so only the first match applies. In C#, &amp; binds tighter than
        /// |, so each test means "this tab, or tab 5 with this search index". Tab 6 always counts
        /// as MM. Any tab that matches no branch is left unchanged.
        /// </summary>
        void BtnIncFont_Activated(object sender, EventArgs e)
        {
            if (ModDeclare.nTabCtlIndex == 1 | ModDeclare.nTabCtlIndex == 5 & ModDeclare.srchIndex == 1) //Repertory
            {
                // With the hierarchic view showing on tab 1, the explorer font is raised as well,
                // and rhv is redrawn. Every other repertory case raises only the primary, symptom
                // and remedy fonts.
                if (rhv.Hidden == false & ModDeclare.nTabCtlIndex == 1)
                {
                    ModDeclare.MyFont ExplorerFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont PrimaryFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont SymptomFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont RemedyFont = new ModDeclare.MyFont();

                    // The nFontSize entries are the defaults used when a font has no stored
                    // setting: index 0 for primary, 1 for explorer and symptom, and 2 for remedy.
                    ModLoadSave.LoadFontSettings("Explorer Font", ModDeclare.nFontSize[1], ref ExplorerFont);
                    ModLoadSave.LoadFontSettings("Primary Font", ModDeclare.nFontSize[0], ref PrimaryFont);
                    ModLoadSave.LoadFontSettings("Symptom Font", ModDeclare.nFontSize[1], ref SymptomFont);
                    ModLoadSave.LoadFontSettings("Remedy Font", ModDeclare.nFontSize[2], ref RemedyFont);
                    ExplorerFont.Size += 1f;
                    PrimaryFont.Size += 1f;
                    SymptomFont.Size += 1f;
                    RemedyFont.Size += 1f;
                    ModLoadSave.SaveFontSettings("Explorer Font", ExplorerFont);
                    ModLoadSave.SaveFontSettings("Primary Font", PrimaryFont);
                    ModLoadSave.SaveFontSettings("Symptom Font", SymptomFont);
                    ModLoadSave.SaveFontSettings("Remedy Font", RemedyFont);
                    rhv.SetNeedsDisplayInRect(rhv.Frame);
                }
                else
                {
                    ModDeclare.MyFont PrimaryFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont SymptomFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont RemedyFont = new ModDeclare.MyFont();

                    ModLoadSave.LoadFontSettings("Primary Font", ModDeclare.nFontSize[0], ref PrimaryFont);
                    ModLoadSave.LoadFontSettings("Symptom Font", ModDeclare.nFontSize[1], ref SymptomFont);
                    ModLoadSave.LoadFontSettings("Remedy Font", ModDeclare.nFontSize[2], ref RemedyFont);
                    PrimaryFont.Size += 1f;
                    SymptomFont.Size += 1f;
                    RemedyFont.Size += 1f;
                    ModLoadSave.SaveFontSettings("Primary Font", PrimaryFont);
                    ModLoadSave.SaveFontSettings("Symptom Font", SymptomFont);
                    ModLoadSave.SaveFontSettings("Remedy Font", RemedyFont);
                    // rdv keeps its own copies of the fonts, so it reloads them from settings
                    // before the redraw. Otherwise it would still draw with the old sizes.
                    rdv.LoadFonts();
                    rdv.SetNeedsDisplayInRect(rdv.Frame);
                }
            }
            else if (ModDeclare.nTabCtlIndex == 2 | ModDeclare.nTabCtlIndex == 6 | ModDeclare.nTabCtlIndex == 5 & ModDeclare.srchIndex == 2)  //MM
            {
                // The current MM font is read back from settings, with sDefaultFont and 14 used
                // when nothing is stored, and is then raised by one point. For example, a stored
                // 14 becomes 15 and is written back.
                ModDeclare.MMFont.Name = ModMain.GetStringValue("MM Font", ModDeclare.sDefaultFont);
                ModDeclare.MMFont.Size = ModMain.GetFloatValue("MM Font Size", 14) + 1;
                ModMain.SetStringValue("Settings", "MM Font", ModDeclare.MMFont.Name, ModDeclare.sIniFile);
                ModMain.SetFloatValue("Settings", "MM Font Size", (float)ModDeclare.MMFont.Size, ModDeclare.sIniFile);
                if (ModDeclare.bReformatRTF == true)
                {
                    // We need to reload the matmeds section showing the grouping of differing retrievals                
                    ReformatMM(mmdv1);
                    ReformatMM(mmdv2);
                }
            }
            else if (ModDeclare.nTabCtlIndex == 3 | ModDeclare.nTabCtlIndex == 5 & ModDeclare.srchIndex == 3)  // Remedies - increase font size
            {
                // Every remedy font uses nFontSize[1] as its default. The new sizes are only saved
                // here; this branch redraws no view.
                ModDeclare.MyFont ScreenFont = new ModDeclare.MyFont();
                ModDeclare.MyFont FullFont = new ModDeclare.MyFont();
                ModDeclare.MyFont CommonFont = new ModDeclare.MyFont();
                ModDeclare.MyFont HeaderFont = new ModDeclare.MyFont();

                ModLoadSave.LoadFontSettings("Remedy Screen Font", ModDeclare.nFontSize[1], ref ScreenFont);
                ModLoadSave.LoadFontSettings("Remedy Full Font", ModDeclare.nFontSize[1], ref FullFont);
                ModLoadSave.LoadFontSettings("Remedy Common Font", ModDeclare.nFontSize[1], ref CommonFont);
                ModLoadSave.LoadFontSettings("Remedy Header Font", ModDeclare.nFontSize[1], ref HeaderFont);
                ScreenFont.Size += 1f;
                FullFont.Size += 1f;
                CommonFont.Size += 1f;
                HeaderFont.Size += 1f;
                ModLoadSave.SaveFontSettings("Remedy Screen Font", ScreenFont);
                ModLoadSave.SaveFontSettings("Remedy Full Font", FullFont);
                ModLoadSave.SaveFontSettings("Remedy Common Font", CommonFont);
                ModLoadSave.SaveFontSettings("Remedy Header Font", HeaderFont);
            }
        }

        /// <summary>
        /// Mirror of BtnIncFont_Activated that lowers each font in the matching group by one point.
        /// It uses the same tab tests and views. No minimum size is applied in this method.
        /// </summary>
        void BtnDecFont_Activated(object sender, EventArgs e)
        {
            if (ModDeclare.nTabCtlIndex == 1 | ModDeclare.nTabCtlIndex == 5 & ModDeclare.srchIndex == 1) // Repertory
            {
                if (rhv.Hidden == false & ModDeclare.nTabCtlIndex == 1)
                {
                    ModDeclare.MyFont ExplorerFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont PrimaryFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont SymptomFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont RemedyFont = new ModDeclare.MyFont();

                    ModLoadSave.LoadFontSettings("Explorer Font", ModDeclare.nFontSize[1], ref ExplorerFont);
                    ModLoadSave.LoadFontSettings("Primary Font", ModDeclare.nFontSize[0], ref PrimaryFont);
                    ModLoadSave.LoadFontSettings("Symptom Font", ModDeclare.nFontSize[1], ref SymptomFont);
                    ModLoadSave.LoadFontSettings("Remedy Font", ModDeclare.nFontSize[2], ref RemedyFont);
                    ExplorerFont.Size -= 1f;
                    PrimaryFont.Size -= 1f;
                    SymptomFont.Size -= 1f;
                    RemedyFont.Size -= 1f;
                    ModLoadSave.SaveFontSettings("Explorer Font", ExplorerFont);
                    ModLoadSave.SaveFontSettings("Primary Font", PrimaryFont);
                    ModLoadSave.SaveFontSettings("Symptom Font", SymptomFont);
                    ModLoadSave.SaveFontSettings("Remedy Font", RemedyFont);
                    rhv.SetNeedsDisplayInRect(rhv.Frame);
                }
                else
                {
                    ModDeclare.MyFont PrimaryFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont SymptomFont = new ModDeclare.MyFont();
                    ModDeclare.MyFont RemedyFont = new ModDeclare.MyFont();

                    ModLoadSave.LoadFontSettings("Primary Font", ModDeclare.nFontSize[0], ref PrimaryFont);
                    ModLoadSave.LoadFontSettings("Symptom Font", ModDeclare.nFontSize[1], ref SymptomFont);
                    ModLoadSave.LoadFontSettings("Remedy Font", ModDeclare.nFontSize[2], ref RemedyFont);
                    PrimaryFont.Size -= 1f;
                    SymptomFont.Size -= 1f;
                    RemedyFont.Size -= 1f;
                    ModLoadSave.SaveFontSettings("Primary Font", PrimaryFont);
                    ModLoadSave.SaveFontSettings("Symptom Font", SymptomFont);
                    ModLoadSave.SaveFontSettings("Remedy Font", RemedyFont);
                    rdv.LoadFonts();
                    rdv.SetNeedsDisplayInRect(rdv.Frame);
                }
            }
            else if (ModDeclare.nTabCtlIndex == 2 | ModDeclare.nTabCtlIndex == 6 | ModDeclare.nTabCtlIndex == 5 & ModDeclare.srchIndex == 2)  //MM
            {
                ModDeclare.MMFont.Name = ModMain.GetStringValue("MM Font", ModDeclare.sDefaultFont);
                // A stored size of 14 becomes 13. With nothing stored, the default 14 gives 13 as
                // well.
                ModDeclare.MMFont.Size = ModMain.GetFloatValue("MM Font Size", 14) - 1;
                ModMain.SetStringValue("Settings", "MM Font", ModDeclare.MMFont.Name, ModDeclare.sIniFile);
                ModMain.SetFloatValue("Settings", "MM Font Size", (float)ModDeclare.MMFont.Size, ModDeclare.sIniFile);
                if (ModDeclare.bReformatRTF == true)
                {
                    // We need to reload the matmeds section showing the grouping of differing retrievals                
                    ReformatMM(mmdv1);
                    ReformatMM(mmdv2);
                }
            }
            else if (ModDeclare.nTabCtlIndex == 3 | ModDeclare.nTabCtlIndex == 5 & ModDeclare.srchIndex == 3)  // Remedies - decrease font size
            {
                ModDeclare.MyFont ScreenFont = new ModDeclare.MyFont();
                ModDeclare.MyFont FullFont = new ModDeclare.MyFont();
                ModDeclare.MyFont CommonFont = new ModDeclare.MyFont();
                ModDeclare.MyFont HeaderFont = new ModDeclare.MyFont();

                ModLoadSave.LoadFontSettings("Remedy Screen Font", ModDeclare.nFontSize[1], ref ScreenFont);
                ModLoadSave.LoadFontSettings("Remedy Full Font", ModDeclare.nFontSize[1], ref FullFont);
                ModLoadSave.LoadFontSettings("Remedy Common Font", ModDeclare.nFontSize[1], ref CommonFont);
                ModLoadSave.LoadFontSettings("Remedy Header Font", ModDeclare.nFontSize[1], ref HeaderFont);
                ScreenFont.Size -= 1f;
                FullFont.Size -= 1f;
                CommonFont.Size -= 1f;
                HeaderFont.Size -= 1f;
                ModLoadSave.SaveFontSettings("Remedy Screen Font", ScreenFont);
                ModLoadSave.SaveFontSettings("Remedy Full Font", FullFont);
                ModLoadSave.SaveFontSettings("Remedy Common Font", CommonFont);
                ModLoadSave.SaveFontSettings("Remedy Header Font", HeaderFont);

            }
        }

        /// <summary>
        /// On the repertory tab the column count goes into nRepColumns. On any other tab it goes
        /// into nRepSrchColumns. Both counts are shown by rdv.
        /// </summary>
        void Btn2Col_Activated(object sender, EventArgs e)
        {
            if (ModDeclare.nTabCtlIndex == 1)
            {
                ModDeclare.nRepColumns = 2;
                rdv.SetNeedsDisplayInRect(rdv.Frame);
            }
            else
            {
                ModDeclare.nRepSrchColumns = 2;
                rdv.SetNeedsDisplayInRect(rdv.Frame);
            }

        }

        /// <summary>
        /// Same split as Btn2Col_Activated, but with one column.
        /// </summary>
        void Btn1Col_Activated(object sender, EventArgs e)
        {
            if (ModDeclare.nTabCtlIndex == 1)
            {
                ModDeclare.nRepColumns = 1;
                rdv.SetNeedsDisplayInRect(rdv.Frame);
            }
            else
            {
                ModDeclare.nRepSrchColumns = 1;
                rdv.SetNeedsDisplayInRect(rdv.Frame);
            }

        }

        #endregion
        #region "Section 5. Remedy display toolbar."

        /// <summary>
        /// Mode 3 also hides RIView.sv. The mode number given to FilterRemMM must match
        /// NRxTVDisplayMode, and each of these handlers sets both to the same value.
        /// </summary>
        void BtnRxFam_Activated(object sender, EventArgs e)
        {
            ModDeclare.NRxTVDisplayMode = 3;
            RIView.sv.Hidden = true;
            FilterRemMM(3);
        }

        void BtnRxAudio_Activated(object sender, EventArgs e)
        {
            // Mode 2; unlike mode 3, it leaves RIView.sv as it is.
            ModDeclare.NRxTVDisplayMode = 2;
            FilterRemMM(2);
        }

        void BtnRxImages_Activated(object sender, EventArgs e)
        {
            ModDeclare.NRxTVDisplayMode = 1;
            FilterRemMM(1);
        }

        void BtnAllRx_Activated(object sender, EventArgs e)
        {
            ModDeclare.NRxTVDisplayMode = 0;
            FilterRemMM(0);
        }
        #endregion
        #region "Section 6. MultiNotesForm."

        /// <summary>
        /// The notes handlers forward the button's sender and arguments unchanged to the ModMain2
        /// routines.
        /// </summary>
        void BtnRename_Activated(object sender, EventArgs e)
        {
            ModMain2.RenameMyNotes(sender, e);
        }

        void BtnRemoveBook_Activated(object sender, EventArgs e)
        {
            ModMain2.DeleteMyNotes(sender, e);
        }

        void BtnSort_Activated(object sender, EventArgs e)
        {
            ModMain2.ReloadMyNotes(sender, e);
        }

        void BtnAddBook_Activated(object sender, EventArgs e)
        {
            ModMain2.AddNewMyNotes(sender, e);
        }

        /// <summary>
        /// Collapses every expanded row of vwBookView. RowCount is read again on each pass, because
        /// collapsing removes child rows. An exception, for example a row item that is not a
        /// BookChap, ends the loop with no message.
        /// </summary>
        void BtnClose_Activated(object sender, EventArgs e)
        {
            try
            {
                for (nint i = 0; i < vwBookView.RowCount; i++)
                {
                    BookChap b = (BookChap)vwBookView.ItemAtRow(i);
                    if (vwBookView.IsItemExpanded(b))
                    {
                        vwBookView.CollapseItem(b);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Chooses the order dialog for the current tab: 1 repertory, 2 books, 5 book search. Tabs
        /// 3 and 4, and any other value, do nothing.
        /// </summary>
        void BtnOrder_Activated(object sender, EventArgs e)
        {
            switch (ModDeclare.nTabCtlIndex)
            {
                case 1:
                    {
                        ModMain2.ShowRepOrder(sender, e);
                        break;
                    }

                case 2:
                    {
                        ModMain2.ShowMMOrder(sender, e);
                        break;
                    }

                case 5:
                    {
                        ModMain2.ShowMMSrchOrder(sender, e);
                        break;
                    }

                case 3:
                case 4:
                    {
                        break;
                    }
            }
        }

        void BtnFont_Activated(object sender, EventArgs e)
        {
            // Seeds the font panel with the current explorer font and runs it modally. The font
            // the panel converts the manager's selection to is saved as the explorer font and
            // applied to vwBookView.
            NSFontManager fm = new NSFontManager();
            // Sets the panel's starting selection to the current explorer font so the user begins
            // from it.
            fm.SetSelectedFont(NSFont.FromFontName(fntExplorer.Name, (nfloat)fntExplorer.Size), false);
            NSFontPanel oP = fm.FontPanel(true);
            oP.Delegate = new FPanelDelegate();
            oP.MakeFirstResponder(oP);
            // Blocks until the font panel's modal session ends. The selected font is read only
            // after that.
            NSApplication.SharedApplication.RunModalForWindow(oP);
            NSFont temp = fm.SelectedFont;
            // Converts the manager's selection through the panel, so that any size or face change
            // made in the panel is included.
            temp = oP.PanelConvertFont(temp);

            fntExplorer.Name = temp.FontName;
            fntExplorer.Size = (float)temp.PointSize;
            ModLoadSave.SaveFontSettings("Explorer Font", fntExplorer);

            // Reloads the ini file after saving, so the values in memory match the font that was
            // just written.
            ModMain.LoadIniFile(ModDeclare.sIniFile);
            vwBookView.Font = NSFont.FromFontName(fntExplorer.Name, (nfloat)fntExplorer.Size);
            // Selects the last tab and then the tab that was selected before, so the same tab ends
            // up selected after the font change.
            NSTabViewItem tabSelected = TabView1.Selected;
            TabView1.SelectLast(TabView1);
            TabView1.Select(tabSelected);
            vwBookView.SetNeedsDisplay();

        }
        #endregion
        #region "Section 7. Window toolbar 'shared' procedures."
        /// <summary>
        /// Shows only the button for the other mode: while reformatting is on, "Original" is
        /// visible and "User Format" is hidden. Font selection is enabled only while reformatting.
        /// Then the outline data is reloaded for the new mode.
        /// </summary>
        void ChangeMMDisplay()
        {
            BtnUserFormat.Hidden = ModDeclare.bReformatRTF;
            BtnOriginal.Hidden = !ModDeclare.bReformatRTF;
            BtnMMFont.Enabled = ModDeclare.bReformatRTF;
            LoadOVData(vwBookView);
        }

        /// <summary>
        /// Maps nRTFView to the view's layout: 0 gives Web and 1 gives Print. Any other value
        /// leaves the layout unchanged.
        /// </summary>
        void ChangeMMView(NRichTextView nV)
        {
            switch (ModDeclare.nRTFView)
            {
                case 0:
                    {
                        nV.Document.Content.Layout = ENTextLayout.Web;
                        break;
                    }

                case 1:
                    {
                        nV.Document.Content.Layout = ENTextLayout.Print;
                        break;
                    }
            }
        }

        /// <summary>
        /// Counts the highlighted rubrics in ModDeclare.aSymptom and keeps the first one found. If
        /// no rubric or more than one is highlighted, for example two, the user sees a message and
        /// nothing loads.
        /// </summary>
        void ShowRemediesForRubric()
        {
            int RubricSelected = 0;
            Rubric myRubric = null;
            foreach (Rubric r in ModDeclare.aSymptom)
            {
                if (r.bHighlight)
                {
                    RubricSelected++;
                    if (RubricSelected == 1)
                    {
                        myRubric = r;
                    }
                }
            }
            // The count must be exactly 1, so an empty aSymptom also ends here with the message.
            if (RubricSelected > 1 | RubricSelected == 0)  //One and only one can be selected
            {
                ModMain.ShowMessage(ModLocal.GetLocalString("You must select one rubric to view"));
                return;
            }
            ModMain2.LoadRubricView(myRubric);
        }

        #endregion
    }
}
