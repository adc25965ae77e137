/*
 * Builds, in code, the preferences sheet for a repertory chart window and saves its choices when
 * the sheet closes. AwakeFromNib creates a two-tab view and two sibling pages: vwRep holds grade
 * colour wells, display checkboxes, a shape choice and remedy/rubric font pickers with sizes, and
 * vwExp, hidden at start, holds six expert weighting steppers. Checkbox and radio handlers write
 * straight into ModDeclare globals on each click, while colours, fonts and expert weights are read
 * back from the controls only in CloseWindow and written to settings there. The font handlers push
 * the rubric font into the owning chart's controller through MW, so MW must be set before the user
 * edits a font. Apply only redraws the chart's rubrics; Close or Escape saves, refreshes the
 * chart, ends the sheet and closes the panel.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using System.Data;

namespace GalroVex
{
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name so the nib can create it
    /// and call the initWithCoder: constructor.
    /// </summary>
    [Register("RepChPrefSheet")]
    public class RepChPrefSheet : NSPanel
    {

        /// <summary>
        /// Owning chart window. This class only reads it: RefreshRVV and CloseWindow check it for
        /// null before refreshing, but the font handlers cast its WindowController without a check.
        /// </summary>
        internal FrmRepChart MW;

        /// <summary>
        /// Editable remedy font size field, kept in step with st2 both ways and read as the final
        /// remedy size in CloseWindow.
        /// </summary>
        internal NSTextField fv;
        /// <summary>
        /// Editable rubric (symptom) font size field, kept in step with st1 both ways and read as
        /// the final rubric size in CloseWindow.
        /// </summary>
        internal NSTextField fh;
        /// <summary>
        /// The eight colour wells map to ModDeclare.fntCol indices 6 to 12 and 14 in order; index
        /// 13 has no well here.
        /// </summary>
        internal NSColorWell btnG1;
        internal NSColorWell btnG2;
        internal NSColorWell btnG3;
        internal NSColorWell btnG4;
        internal NSColorWell btnG5;
        internal NSColorWell btnG6;
        internal NSColorWell btnG7;
        internal NSColorWell btnG8;
        /// <summary>
        /// c1 lists fonts for remedies and c2 for rubrics; both are filled from
        /// ModDeclare.StdFontList, so an index in one names the same font in the other.
        /// </summary>
        internal NSComboBox c1;
        internal NSComboBox c2;
        /// <summary>
        /// st1 drives the rubric size and st2 the remedy size; both run from 4 to 80 points in
        /// steps of 2.
        /// </summary>
        NSStepper st1;
        NSStepper st2;
        /// <summary>
        /// Rubric font being edited. It is loaded in AwakeFromNib, handed to the chart controller's
        /// localfntRep on each change and saved under "Rep Symptom Font" on close.
        /// </summary>
        ModDeclare.MyFont fntRepSymptom;


        /// <summary>
        /// Chart page, created with the content view's full frame and added to the content view as
        /// a sibling of the tab view.
        /// </summary>
        internal NSView vwRep;
        /// <summary>
        /// Expert page, same frame as vwRep, resizes with the panel and starts hidden.
        /// </summary>
        internal NSView vwExp;
        /// <summary>
        /// Expert weighting steppers, each ranging 1 to 5 in steps of 0.25; their values become the
        /// g_sngExp* globals only when the sheet closes.
        /// </summary>
        NSStepper NumUD1;
        NSStepper NumUD2;
        NSStepper NumUD3;
        NSStepper NumUD4;
        NSStepper NumUD5;
        NSStepper NumUD6;

        /// <summary>
        /// Read-only mirrors of NumUD1 to NumUD6, set at start and then only by the matching
        /// StepperNActivated handler.
        /// </summary>
        NSTextField txtUD1;
        NSTextField txtUD2;
        NSTextField txtUD3;
        NSTextField txtUD4;
        NSTextField txtUD5;
        NSTextField txtUD6;


        #region Constructors

        // Called when created from unmanaged code
        public RepChPrefSheet(nint handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RepChPrefSheet(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Shared initialization code
        void Initialize()
        {
        }
        #endregion

        /// <summary>
        /// Lets the panel become first responder, as AwakeFromNib asks, so KeyDown sees key presses
        /// that no control takes.
        /// </summary>
        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        /// <summary>
        /// Every control is laid out here with fixed frames. AppKit measures y from the bottom, so
        /// Frame.Height - n places a row n points below the top edge: on a 400-point-high panel the
        /// Grade 1 label sits at y = 316.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            //TabView
            nfloat X = 4;
            // The tab view is inset 4 points at each side and 20 points at top and bottom.
            nfloat Y = 20;
            nfloat W = Frame.Width - 8;
            nfloat H = Frame.Height - 40;

            NSTabView TabView = new NSTabView(new CGRect(X, Y, W, H));

            NSTabViewItem T1 = new NSTabViewItem();
            T1.Label = ModLocal.GetLocalString("Chart");
            TabView.Add(T1);
            NSTabViewItem T2 = new NSTabViewItem();
            T2.Label = ModLocal.GetLocalString("Expert");
            TabView.Add(T2);
            TabView.Delegate = new RepChTabViewDelegate();
            ContentView.AddSubview(TabView);

            // Must run before c2, fh and st1 are built, since they read fntRepSymptom's Name and
            // Size.
            ModLoadSave.LoadFontSettings("Rep Symptom Font", ModDeclare.nRpSF, ref fntRepSymptom);
            // The style read here picks the initial radio button near the end of this method and
            // is written back under the same "Repertory Style" name on close.
            ModDeclare.nCaraBlock = ModMain.GetIntValue("Repertory Style", 0);


            //bottomLeft coordinates of panel
            CGRect FR = new CGRect(0, Frame.Height - 24, Frame.Width, 24);
            NSTextField NSTitle = new NSTextField(FR) { Editable = false, StringValue = ModLocal.GetLocalString("Preferences") };
            ContentView.AddSubview(NSTitle);

            vwRep = new NSView(ContentView.Frame);


            // Grade labels run down the left at x = 10 in 24-point rows, from 84 to 252 points
            // below the top.
            NSTextView GL1 = new NSTextView(new CGRect(10, (Frame.Height - 84), 100, 24))
            {
                Value = ModLocal.GetLocalString("Grade 1"),
                Editable = false,
                BackgroundColor = NSColor.FromRgba(1F, 1F, 1F, 0F)
            };
            vwRep.AddSubview(GL1);
            NSTextView GL2 = new NSTextView(new CGRect(10, (Frame.Height - 108), 100, 24))
            {
                Value = ModLocal.GetLocalString("Grade 2"),
                Editable = false,
                BackgroundColor = NSColor.FromRgba(1F, 1F, 1F, 0F)
            };
            vwRep.AddSubview(GL2);
            NSTextView GL3 = new NSTextView(new CGRect(10, (Frame.Height - 132), 100, 24))
            {
                Value = ModLocal.GetLocalString("Grade 3"),
                Editable = false,
                BackgroundColor = NSColor.FromRgba(1F, 1F, 1F, 0F)
            };
            vwRep.AddSubview(GL3);
            NSTextView GL4 = new NSTextView(new CGRect(10, (Frame.Height - 156), 100, 24))
            {
                Value = ModLocal.GetLocalString("Grade 4"),
                Editable = false,
                BackgroundColor = NSColor.FromRgba(1F, 1F, 1F, 0F)
            };
            vwRep.AddSubview(GL4);
            NSTextView GL5 = new NSTextView(new CGRect(10, (Frame.Height - 180), 100, 24))
            {
                Value = ModLocal.GetLocalString("Grade 5"),
                Editable = false,
                BackgroundColor = NSColor.FromRgba(1F, 1F, 1F, 0F)
            };
            vwRep.AddSubview(GL5);
            NSTextView GL6 = new NSTextView(new CGRect(10, (Frame.Height - 204), 100, 24))
            {
                Value = ModLocal.GetLocalString("Total Count"),
                Editable = false,
                BackgroundColor = NSColor.FromRgba(1F, 1F, 1F, 0F)
            };
            vwRep.AddSubview(GL6);
            NSTextView GL7 = new NSTextView(new CGRect(10, (Frame.Height - 228), 100, 24))
            {
                Value = ModLocal.GetLocalString("Grade Total"),
                Editable = false,
                BackgroundColor = NSColor.FromRgba(1F, 1F, 1F, 0F)
            };
            vwRep.AddSubview(GL7);
            NSTextView GL9 = new NSTextView(new CGRect(10, (Frame.Height - 252), 100, 24))
            {
                Value = ModLocal.GetLocalString("Difference"),
                Editable = false,
                BackgroundColor = NSColor.FromRgba(1F, 1F, 1F, 0F)
            };
            vwRep.AddSubview(GL9);

            // Each well sits 2 points higher than its label and starts with the current colour for
            // its fntCol slot; the last well, beside "Difference", uses slot 14.
            btnG1 = new NSColorWell(new CGRect(90, Frame.Height - 82, 100, 24)) { Color = ModDeclare.fntCol[6] };
            vwRep.AddSubview(btnG1);
            btnG2 = new NSColorWell(new CGRect(90, Frame.Height - 106, 100, 24)) { Color = ModDeclare.fntCol[7] };
            vwRep.AddSubview(btnG2);
            btnG3 = new NSColorWell(new CGRect(90, Frame.Height - 130, 100, 24)) { Color = ModDeclare.fntCol[8] };
            vwRep.AddSubview(btnG3);
            btnG4 = new NSColorWell(new CGRect(90, (Frame.Height -154), 100, 24)) { Color = ModDeclare.fntCol[9] };
            vwRep.AddSubview(btnG4);
            btnG5 = new NSColorWell(new CGRect(90, (Frame.Height -178), 100, 24)) { Color = ModDeclare.fntCol[10] };
            vwRep.AddSubview(btnG5);
            btnG6 = new NSColorWell(new CGRect(90, (Frame.Height -202), 100, 24)) { Color = ModDeclare.fntCol[11] };
            vwRep.AddSubview(btnG6);
            btnG7 = new NSColorWell(new CGRect(90, (Frame.Height -226), 100, 24)) { Color = ModDeclare.fntCol[12] };
            vwRep.AddSubview(btnG7);
            btnG8 = new NSColorWell(new CGRect(90, (Frame.Height - 250), 100, 24)) { Color = ModDeclare.fntCol[14] };
            vwRep.AddSubview(btnG8);

            // Checkboxes form a column at x = 340 in 20-point rows, starting 82 points below the
            // top. Each box starts from its flag, and its handler toggles the flag rather than
            // reading the box, so box and flag stay matched only while the box started from that
            // flag.
            var Chb1 = new NSButton(new CGRect(340, Frame.Height - 82, 200, 20)) { Title = ModLocal.GetLocalString("Number rubrics") };
            Chb1.SetButtonType(NSButtonType.Switch);
            Chb1.Activated += Chb1_Activated;
            vwRep.AddSubview(Chb1);
            if (ModDeclare.bRubNum) { Chb1.IntValue = 1; } else { Chb1.IntValue = 0; }

            var Chb2 = new NSButton(new CGRect(340, Frame.Height - 102, 200, 20)) { Title = ModLocal.GetLocalString("Show book") };
            Chb2.SetButtonType(NSButtonType.Switch);
            Chb2.Activated += Chb2_Activated;
            vwRep.AddSubview(Chb2);
            if (ModDeclare.bShowBkRep) { Chb2.IntValue = 1; } else { Chb2.IntValue = 0; }

            var Chb3 = new NSButton(new CGRect(340, Frame.Height - 122, 200, 20)) { Title = ModLocal.GetLocalString("Show chapter") };
            Chb3.SetButtonType(NSButtonType.Switch);
            Chb3.Activated += Chb3_Activated;
            vwRep.AddSubview(Chb3);
            if (ModDeclare.bShowChapRep) { Chb3.IntValue = 1; } else { Chb3.IntValue = 0; }

            var Chb4 = new NSButton(new CGRect(340, Frame.Height - 142, 200, 20)) { Title = ModLocal.GetLocalString("Show remedy count") };
            Chb4.SetButtonType(NSButtonType.Switch);
            Chb4.Activated += Chb4_Activated;
            vwRep.AddSubview(Chb4);
            if (ModDeclare.bShowRemCountRep) { Chb4.IntValue = 1; } else { Chb4.IntValue = 0; }

            var Chb5 = new NSButton(new CGRect(340, Frame.Height - 162, 250, 20)) { Title = ModLocal.GetLocalString("Show grades") };
            Chb5.SetButtonType(NSButtonType.Switch);
            Chb5.Activated += Chb5_Activated;
            vwRep.AddSubview(Chb5);
            // This box is inverted: it is checked when bGradesoff is false, and its handler flips
            // bGradesoff, so checking it turns grades on.
            if (!ModDeclare.bGradesoff) { Chb5.IntValue = 1; } else { Chb5.IntValue = 0; }

            var Chb6 = new NSButton(new CGRect(340, Frame.Height - 182, 250, 20)) { Title = ModLocal.GetLocalString("Show empty boxes") };
            Chb6.SetButtonType(NSButtonType.Switch);
            // From this box on, handler names are one behind the box numbers: Chb7 uses
            // Chb6_Activated, Chb8 uses Chb7_Activated and so on, up to Chb13 using
            // Chb12_Activated1.
            Chb6.Activated += ChbEmptyBox_Activated;
            vwRep.AddSubview(Chb6);
            if (ModDeclare.bShowEmptyBoxes) { Chb6.IntValue = 1; } else { Chb6.IntValue = 0; }

            var Chb7 = new NSButton(new CGRect(340, Frame.Height - 202, 250, 20)) { Title = ModLocal.GetLocalString("Show gridlines round rubrics") };
            Chb7.SetButtonType(NSButtonType.Switch);
            Chb7.Activated += Chb6_Activated;
            vwRep.AddSubview(Chb7);
            if (ModDeclare.bShowRubricGridLines) { Chb7.IntValue = 1; } else { Chb7.IntValue = 0; }

            var Chb8 = new NSButton(new CGRect(340, Frame.Height - 222, 250, 20)) { Title = ModLocal.GetLocalString("Automatically update repertorisation") };
            Chb8.SetButtonType(NSButtonType.Switch);
            Chb8.Activated += Chb7_Activated;
            vwRep.AddSubview(Chb8);
            if (ModDeclare.bAutoRepert) { Chb8.IntValue = 1; } else { Chb8.IntValue = 0; }

            var Chb9 = new NSButton(new CGRect(340, Frame.Height - 242, 250, 20)) { Title = ModLocal.GetLocalString("Apply repertorisation equalisation") };
            Chb9.SetButtonType(NSButtonType.Switch);
            Chb9.Activated += Chb8_Activated;
            vwRep.AddSubview(Chb9);
            if (ModDeclare.bEqualisation) { Chb9.IntValue = 1; } else { Chb9.IntValue = 0; }

            var Chb10 = new NSButton(new CGRect(340, Frame.Height - 262, 250, 20)) { Title = ModLocal.GetLocalString("Filters are cumulative") };
            Chb10.SetButtonType(NSButtonType.Switch);
            Chb10.Activated += Chb9_Activated;
            vwRep.AddSubview(Chb10);
            if (ModDeclare.bCumulative) { Chb10.IntValue = 1; } else { Chb10.IntValue = 0; }

            var Chb11 = new NSButton(new CGRect(340, Frame.Height - 282, 250, 20)) { Title = ModLocal.GetLocalString("Show grade totals") };
            Chb11.SetButtonType(NSButtonType.Switch);
            Chb11.Activated += Chb10_Activated;
            vwRep.AddSubview(Chb11);
            if (ModDeclare.bShowGradeTotals) { Chb11.IntValue = 1; } else { Chb11.IntValue = 0; }

            var Chb12 = new NSButton(new CGRect(340, Frame.Height - 302, 250, 20)) { Title = ModLocal.GetLocalString("Show kingdom colours") };
            Chb12.SetButtonType(NSButtonType.Switch);
            Chb12.Activated += Chb11_Activated;
            vwRep.AddSubview(Chb12);
            if (ModDeclare.bShowKingCol) { Chb12.IntValue = 1; } else { Chb12.IntValue = 0; }

            // Of the flags on this page, CloseWindow saves only this one; the others are changed
            // in memory only.
            var Chb13 = new NSButton(new CGRect(340, Frame.Height - 322, 250, 20)) { Title = ModLocal.GetLocalString("Retain chart settings on restart") };
            Chb13.SetButtonType(NSButtonType.Switch);
            Chb13.Activated += Chb12_Activated1;
            vwRep.AddSubview(Chb13);
            if (ModDeclare.bApplyChartSettings) { Chb13.IntValue = 1; } else { Chb13.IntValue = 0; }

            ContentView.AddSubview(vwRep);


            // Loads ModDeclare.RepRemFont before c1, fv and st2 read its FontName and PointSize
            // below.
            ModLoadSave.LoadFontSettings("Rep Remedy Font", ModDeclare.nRpRxF, ref ModDeclare.RepRemFont);
            // Shape box at a fixed position measured from the bottom; the radio Tags 0 and 1 are
            // what IndentClick stores in ModDeclare.nCaraBlock.
            NSBox DB = new NSBox(new CGRect(210F, 110F, 100F, 100F)) { Title = ModLocal.GetLocalString("Shape") };
            var B1 = new NSButton(new CGRect(0, 32, 100, 24)) { Title = ModLocal.GetLocalString("Rectangle"), Tag = 0 };
            B1.SetButtonType(NSButtonType.Radio);
            B1.Activated += IndentClick;
            DB.AddSubview(B1);
            var B2 = new NSButton(new CGRect(0, 8, 100, 24)) { Title = ModLocal.GetLocalString("Ellipse"), Tag = 1 };
            B2.SetButtonType(NSButtonType.Radio);
            B2.Activated += IndentClick;
            DB.AddSubview(B2);
            vwRep.AddSubview(DB);

            // The "Rubric" label lines up with c2 (y = 51) and the "Remedy" label with c1 (y =
            // 27).
            NSTextView NS2 = new NSTextView(new CGRect(10, 40, 120, 32)) { Value = ModLocal.GetLocalString("Rubric"), Editable = false, BackgroundColor = NSColor.Clear };
            vwRep.AddSubview(NS2);
            NSTextView NS3 = new NSTextView(new CGRect(10, 16, 120, 32)) { Value = ModLocal.GetLocalString("Remedy"), Editable = false, BackgroundColor = NSColor.Clear };
            vwRep.AddSubview(NS3);


            FR = new CGRect(130, 27, 200, 32);
            c1 = new NSComboBox(FR) { VisibleItems = 10 };
            vwRep.AddSubview(c1);
            // Items are attributed strings, so later lookups compare attributed strings, not plain
            // names.
            foreach (NSAttributedString F in ModDeclare.StdFontList)
            {
                c1.Add(F);
            }
            // Builds a 12-point attributed string of the current remedy font name to find its
            // entry; when IndexOf returns -1 the combo is left without a selection.
            NSStringAttributes FontDictionary = new NSStringAttributes() { Font = NSFont.FromFontName(ModDeclare.RepRemFont.FontName, 12) };
            NSAttributedString NSAS = new NSAttributedString(ModDeclare.RepRemFont.FontName, FontDictionary);
            var Index = c1.IndexOf(NSAS);
            if (Index > -1)
            {
                c1.Select(NSAS);
                c1.ScrollItemAtIndexToTop(Index);
            }

            c1.SelectionChanged += C1_Activated;

            FR = new CGRect(130, 51, 200, 32);
            c2 = new NSComboBox(FR) { VisibleItems = 10 };
            vwRep.AddSubview(c2);
            foreach (NSAttributedString F in ModDeclare.StdFontList)
            {
                c2.Add(F);
            }

            // Reuses the same attribute set with the font switched to the rubric font, then runs
            // the same lookup against c2.
            FontDictionary.Font = NSFont.FromFontName(fntRepSymptom.Name, 12);
            NSAS = new NSAttributedString(fntRepSymptom.Name, FontDictionary);
            Index = c2.IndexOf(NSAS);
            if (Index > -1)
            {
                c2.Select(NSAS);
                c2.ScrollItemAtIndexToTop(Index);
            }
            c2.SelectionChanged += C2_Activated;

            FR = new CGRect(340, 32, 80, 24);
            // Shows the remedy point size truncated to a whole number; Changed fires on every
            // edit, not only when editing ends.
            fv = new NSTextField(FR)
            {
                IntValue = (int)ModDeclare.RepRemFont.PointSize,
                Editable = true
            };
            fv.Changed += fv_Activated;
            vwRep.AddSubview(fv);
            FR = new CGRect(420, 32, 20, 24);
            // Stepper placed just right of fv at x = 420; its start value is set after its handler
            // is attached.
            st2 = new NSStepper(FR) { MinValue = 4, MaxValue = 80, Increment = 2 };
            st2.Activated += St2_Activated;
            st2.IntValue = (int)ModDeclare.RepRemFont.PointSize;
            vwRep.AddSubview(st2);
            FR = new CGRect(340, 56, 80, 24);
            // Shows the rubric size truncated to a whole number, for example 11.5 appears as "11".
            fh = new NSTextField(FR)
            {
                StringValue = ((int)fntRepSymptom.Size).ToString(),
                Editable = true,
            };
            fh.Changed += fh_Activated;
            vwRep.AddSubview(fh);
            FR = new CGRect(420, 56, 20, 24);
            st1 = new NSStepper(FR) { MinValue = 4, MaxValue = 80, Increment = 2 };
            st1.Activated += St1_Activated;
            st1.IntValue = (int)fntRepSymptom.Size;
            vwRep.AddSubview(st1);

            vwExp = new NSView(ContentView.Frame)
            {
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                Hidden = true
            };


            // Expert rows are 30 points apart, from 60 to 210 points below the top, each with a
            // value field at x = 30, a stepper at x = 70 and a label at x = 100. With ValueWraps
            // off, stepping up from 4.75 reaches 5 and further clicks stay at 5 rather than
            // wrapping to 1.
            FR = new CGRect(70, vwExp.Frame.Height - 60, 24, 24);
            NumUD1 = new NSStepper(FR)
            {
                MinValue = 1,
                MaxValue = 5,
                Increment = 0.25,
                FloatValue = (float)ModDeclare.g_sngExpWt,
                ValueWraps = false
            };
            NumUD1.Activated += Stepper1Activated;
            vwExp.AddSubview(NumUD1);

            // Read-only, so the stepper is the only way to change a weight; CloseWindow reads the
            // stepper, not this field.
            FR = new CGRect(30, vwExp.Frame.Height - 60, 40, 24);
            txtUD1 = new NSTextField(FR)
            {
                FloatValue = (float)ModDeclare.g_sngExpWt,
                Editable = false
            };
            vwExp.AddSubview(txtUD1);
            FR = new CGRect(100, vwExp.Frame.Height - 60, 100, 24);
            NSTextField L1 =new NSTextField(FR)
            {
                StringValue = ModLocal.GetLocalString("Weight"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false
            };
            vwExp.AddSubview(L1);

            FR = new CGRect(70, vwExp.Frame.Height - 90, 24, 24);
            NumUD2 = new NSStepper(FR)
            {
                MinValue = 1,
                MaxValue = 5,
                Increment = 0.25,
                FloatValue = (float)ModDeclare.g_sngExpSRP,
                ValueWraps = false
            };
            NumUD2.Activated += Stepper2Activated;
            vwExp.AddSubview(NumUD2);
            FR = new CGRect(30, vwExp.Frame.Height - 90, 40, 24);
            txtUD2 = new NSTextField(FR)
            {
                FloatValue = (float)ModDeclare.g_sngExpSRP,
                Editable = false
            };
            vwExp.AddSubview(txtUD2);
            FR = new CGRect(100, vwExp.Frame.Height - 90, 100, 24);
            NSTextField L2 = new NSTextField(FR)
            {
                StringValue = ModLocal.GetLocalString("Strange"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false
            };
            vwExp.AddSubview(L2);

            FR = new CGRect(70, vwExp.Frame.Height - 120, 24, 24);
            NumUD3 = new NSStepper(FR)
            {
                MinValue = 1,
                MaxValue = 5,
                Increment = 0.25,
                FloatValue = (float)ModDeclare.g_sngExpSmall,
                ValueWraps = false
            };
            NumUD3.Activated += Stepper3Activated;
            vwExp.AddSubview(NumUD3);
            FR = new CGRect(30, vwExp.Frame.Height - 120, 40, 24);
            txtUD3 = new NSTextField(FR)
            {
                FloatValue = (float)ModDeclare.g_sngExpSmall,
                Editable = false
            };
            vwExp.AddSubview(txtUD3);
            FR = new CGRect(100, vwExp.Frame.Height - 120, 100, 24);
            NSTextField L3 = new NSTextField(FR)
            {
                StringValue = ModLocal.GetLocalString("Small"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false
            };
            vwExp.AddSubview(L3);

            FR = new CGRect(70, vwExp.Frame.Height - 150, 24, 24);
            NumUD4 = new NSStepper(FR)
            {
                MinValue = 1,
                MaxValue = 5,
                Increment = 0.25,
                FloatValue = (float)ModDeclare.g_sngExpSig,
                ValueWraps = false
            };
            NumUD4.Activated += Stepper4Activated;
            vwExp.AddSubview(NumUD4);
            FR = new CGRect(30, vwExp.Frame.Height - 150, 40, 24);
            txtUD4 = new NSTextField(FR)
            {
                FloatValue = (float)ModDeclare.g_sngExpSig,
                Editable = false
            };
            vwExp.AddSubview(txtUD4);
            FR = new CGRect(100, vwExp.Frame.Height - 150, 100, 24);
            NSTextField L4 = new NSTextField(FR)
            {
                StringValue = ModLocal.GetLocalString("Significance"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false
            };
            vwExp.AddSubview(L4);

            FR = new CGRect(70, vwExp.Frame.Height - 180, 24, 24);
            NumUD5 = new NSStepper(FR)
            {
                MinValue = 1,
                MaxValue = 5,
                Increment = 0.25,
                FloatValue = (float)ModDeclare.g_sngExpCaus,
                ValueWraps = false
            };
            NumUD5.Activated += Stepper5Activated;
            vwExp.AddSubview(NumUD5);
            FR = new CGRect(30, vwExp.Frame.Height - 180, 40, 24);
            txtUD5 = new NSTextField(FR)
            {
                FloatValue = (float)ModDeclare.g_sngExpCaus,
                Editable = false
            };
            vwExp.AddSubview(txtUD5);
            FR = new CGRect(100, vwExp.Frame.Height - 180, 100, 24);
            NSTextField L5 = new NSTextField(FR)
            {
                StringValue = ModLocal.GetLocalString("Caus"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false
            };
            vwExp.AddSubview(L5);

            FR = new CGRect(70, vwExp.Frame.Height - 210, 24, 24);
            NumUD6 = new NSStepper(FR)
            {
                MinValue = 1,
                MaxValue = 5,
                Increment = 0.25,
                FloatValue = (float)ModDeclare.g_sngExpElim,
                ValueWraps = false
            };
            NumUD6.Activated += Stepper6Activated;
            vwExp.AddSubview(NumUD6);
            FR = new CGRect(30, vwExp.Frame.Height - 210, 40, 24);
            txtUD6 = new NSTextField(FR)
            {
                FloatValue = (float)ModDeclare.g_sngExpElim,
                Editable = false
            };
            vwExp.AddSubview(txtUD6);
            FR = new CGRect(100, vwExp.Frame.Height - 210, 100, 24);
            NSTextField L6 = new NSTextField(FR)
            {
                StringValue = ModLocal.GetLocalString("Elim"),
                Editable = false,
                BackgroundColor = NSColor.Clear,
                Bordered = false
            };
            vwExp.AddSubview(L6);

            ContentView.AddSubview(vwExp);


            // Close and Apply sit at fixed x positions along the bottom edge, Close on the right.
            var Btn1 = new NSButton(new CGRect(526, 4, 100, 32)) { BezelStyle = NSBezelStyle.Rounded, Enabled = true, Title =ModLocal.GetLocalString ("Close") };
            ContentView.AddSubview(Btn1);
            Btn1.Activated += BtnClose_Activated;

            var Btn2 = new NSButton(new CGRect(426, 4, 100, 32)) { BezelStyle = NSBezelStyle.Rounded, Enabled = true, Title = ModLocal.GetLocalString("Apply") };
            ContentView.AddSubview(Btn2);
            Btn2.Activated += BtnApply_Activated;

            // Style 0 checks Rectangle; any other value checks Ellipse.
            if (ModDeclare.nCaraBlock == 0) { B1.IntValue = 1; } else { B2.IntValue = 1; }

            ModMain.SetLocalText(this as NSWindow);
            // Makes the panel itself the first responder so Escape reaches KeyDown before any
            // control holds focus.
            MakeFirstResponder(this);
            BecomeFirstResponder();

            // The sheet always opens on the chart page with the expert page hidden.
            vwRep.Hidden = false;
            vwExp.Hidden = true;
        }

        /// <summary>
        /// Any key other than Escape is ignored, since base.KeyDown is not called.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            if ((int)theEvent.KeyCode == 53)
            {
                //escape key = 53
                CloseWindow();
            }
        }

        /// <summary>
        /// Copies the stepper value into fh and into the rubric font size, then hands the font to
        /// the chart controller; stepping from 12 to 14 shows "14" and sets Size to 14.
        /// </summary>
        private void St1_Activated(object sender, EventArgs e)
        {
            fh.StringValue = ((NSStepper)sender).DoubleValue.ToString();
            fntRepSymptom.Size = ((NSStepper)sender).FloatValue;
            ((frmRepChartController)MW.WindowController).localfntRep = fntRepSymptom;
        }

        /// <summary>
        /// Field-to-stepper direction: the size is read back from the stepper after the field's
        /// value is assigned to it, not from the field directly.
        /// </summary>
        private void fh_Activated(object sender, EventArgs e)
        {
            st1.FloatValue = fh.FloatValue;
            fntRepSymptom.Size = st1.FloatValue;
            ((frmRepChartController)MW.WindowController).localfntRep = fntRepSymptom;
        }

        /// <summary>
        /// Rebuilds the global remedy font from c1's text and the stepper size, then stores the
        /// height of the string "999" in that font as nRepRemSize. Unlike the rubric handlers,
        /// nothing is sent to the chart controller here.
        /// </summary>
        private void St2_Activated(object sender, EventArgs e)
        {
            fv.StringValue = ((NSStepper)sender).DoubleValue.ToString();
            ModDeclare.RepRemFont = NSFont.FromFontName(c1.StringValue, (nfloat)((NSStepper)sender).FloatValue);
            NSStringAttributes fontAttributes = new NSStringAttributes { Font = ModDeclare.RepRemFont };
            ModDeclare.nRepRemSize = ((NSString)"999").StringSize(fontAttributes).Height;
        }

        /// <summary>
        /// Same as St2_Activated but driven by the field: the field value goes to st2 first, and
        /// the font is built from st2's value.
        /// </summary>
        private void fv_Activated(object sender, EventArgs e)
        {
            st2.FloatValue = fv.FloatValue;
            ModDeclare.RepRemFont = NSFont.FromFontName(c1.StringValue, (nfloat)st2.FloatValue);
            NSStringAttributes fontAttributes = new NSStringAttributes { Font = ModDeclare.RepRemFont };
            ModDeclare.nRepRemSize = ((NSString)"999").StringSize(fontAttributes).Height;
        }

        /// <summary>
        /// Apply only redraws the chart's rubrics; nothing is saved until CloseWindow.
        /// </summary>
        private void BtnApply_Activated(object sender, EventArgs e)
        {
            RefreshRVV();
        }
        private void BtnClose_Activated(object sender, EventArgs e)
        {
            CloseWindow();
        }

        /// <summary>
        /// Caller counts finished steps and is added to each log line, so the log shows how far
        /// closing got. Any exception skips the remaining steps, including EndSheet and Close, and
        /// leaves the panel open with the error logged.
        /// </summary>
        private void CloseWindow()
        {
            int Caller = 0;
            try
            {
                ModMain2.WriteLog("Rep pref close", "Start " + Caller.ToString());
                Caller += 1;

                // Copies the wells into the globals before the loop below saves them; slot 13
                // keeps its existing value.
                ModDeclare.fntCol[6] = btnG1.Color;
                ModDeclare.fntCol[7] = btnG2.Color;
                ModDeclare.fntCol[8] = btnG3.Color;
                ModDeclare.fntCol[9] = btnG4.Color;
                ModDeclare.fntCol[10] = btnG5.Color;
                ModDeclare.fntCol[11] = btnG6.Color;
                ModDeclare.fntCol[12] = btnG7.Color;
                ModDeclare.fntCol[14] = btnG8.Color;
                ModMain2.WriteLog("Rep pref close", "Loaded colours " + Caller.ToString());
                Caller += 1;




                // For each slot from 6 to 14, the first switch picks the settings name and the
                // second a default colour; slots 13 and 14 fall to the default case and get gray.
                string locstr = "";
                for (int i = 6; i <15; i++)
                {
                    
                    NSColor col;
                    switch (i)
                    {
                        case 6: locstr = "Rep Grade 1"; break;
                        case 7: locstr = "Rep Grade 2"; break;
                        case 8: locstr = "Rep Grade 3"; break;
                        case 9: locstr = "Rep Grade 4"; break;
                        case 10: locstr = "Rep Grade 5"; break;
                        case 11: locstr = "Total Count"; break;
                        case 12: locstr = "Grade Total"; break;
                        case 13: locstr = "Values"; break;
                        case 14: locstr = "Difference"; break;
                    }
                    switch (i)
                    {
                        case 6: col = NSColor.FromRgba(0.6f, 0.6f, 0.6f, 1f); break;
                        case 7: col = NSColor.FromRgba(0f, 0.5019608f, 1f, 1f); break;
                        case 8: col = NSColor.FromRgba(1f, 0.4f, 0.4f, 1f); break;
                        case 9: col = NSColor.FromRgba(0.2509804f, 0.5019608f, 0f, 1f); break;
                        case 10: col = NSColor.FromRgba(1f, 0.5019608f, 0f, 1f); break;
                        case 11: col = NSColor.FromRgba(0.8f, 0.4f, 1f, 1f); break;
                        case 12: col = NSColor.FromRgba(0.5019608f, 0.5019608f, 0f, 1f); break;
                        default: col = NSColor.Gray; break;
                    }
                    // Saves the slot's colour, then reads it back under the same name with the
                    // switch's colour as the second argument, so the slot ends up holding whatever
                    // LoadColour returns.
                    ModLoadSave.SaveColour(ModDeclare.fntCol[i], locstr);
                    ModDeclare.fntCol[i] = ModLoadSave.LoadColour(locstr, col);
                    ModMain2.WriteLog("Rep pref close", "Save colours " + i.ToString() + " " + Caller.ToString());
                    Caller += 1;
                }

                

                // Persists the shape chosen through IndentClick (0 = Rectangle, 1 = Ellipse).
                ModMain.SetIntValue("Settings", "Repertory Style", ModDeclare.nCaraBlock, ModDeclare.sIniFile);
                ModMain2.WriteLog("Rep pref close", "Saved Rep style " + Caller.ToString());
                Caller += 1;

                // Final remedy font: name from c1's text, size from fv rather than st2.
                ModDeclare.RepRemFont = NSFont.FromFontName(c1.StringValue, (nfloat)fv.FloatValue);
                ModLoadSave.SaveFontSettings("Rep Remedy Font", ModDeclare.RepRemFont);
                ModMain2.WriteLog("Rep pref close", "Saved Rep rx font " + Caller.ToString());
                Caller += 1;

                // Final rubric font: name from c2's text, size from fh.
                fntRepSymptom.Name = c2.StringValue;
                fntRepSymptom.Size = fh.FloatValue;
                ModLoadSave.SaveFontSettings("Rep Symptom Font", fntRepSymptom);
                ModMain2.WriteLog("Rep pref close", "Saved rubric font " + Caller.ToString());
                Caller += 1;

                // Weights come from the steppers, then each of the six is written to the "Expert"
                // section of the ini file.
                ModDeclare.g_sngExpWt = (nfloat)NumUD1.FloatValue;
                ModDeclare.g_sngExpSRP = (nfloat)NumUD2.FloatValue;
                ModDeclare.g_sngExpSmall = (nfloat)NumUD3.FloatValue;
                ModDeclare.g_sngExpSig = (nfloat)NumUD4.FloatValue;
                ModDeclare.g_sngExpCaus = (nfloat)NumUD5.FloatValue;
                ModDeclare.g_sngExpElim = (nfloat)NumUD6.FloatValue;
                ModMain.SetFloatValue("Expert", "Weighting", (float)ModDeclare.g_sngExpWt, ModDeclare.sIniFile);
                ModMain.SetFloatValue("Expert", "SRP", (float)ModDeclare.g_sngExpSRP, ModDeclare.sIniFile);
                ModMain.SetFloatValue("Expert", "Small Remedies", (float)ModDeclare.g_sngExpSmall, ModDeclare.sIniFile);
                ModMain.SetFloatValue("Expert", "Significance", (float)ModDeclare.g_sngExpSig, ModDeclare.sIniFile);
                ModMain.SetFloatValue("Expert", "Causative", (float)ModDeclare.g_sngExpCaus, ModDeclare.sIniFile);
                ModMain.SetFloatValue("Expert", "Eliminative", (float)ModDeclare.g_sngExpElim, ModDeclare.sIniFile);
                ModMain2.WriteLog("Rep pref close", "Saved Expert " + Caller.ToString());
                Caller += 1;

                // Stores the flag as its ToString text, "True" or "False".
                ModMain.SetBoolValue("Settings", "Apply chart settings", ModDeclare.bApplyChartSettings.ToString(), ModDeclare.sIniFile);
                ModMain2.WriteLog("Rep pref close", "Saved Apply " + Caller.ToString());
                Caller += 1;

                // Hands the chart controller the rubric font and three colours read from settings:
                // "Total Count" and "Grade Total" were just saved above, and "Rep Grade 0" is not
                // written by this sheet.
                if (MW != null)
                {
                    var MWController = (frmRepChartController)MW.WindowController;
                    MWController.localfntRep = fntRepSymptom;
                    MWController.cRx = ModLoadSave.LoadColour("Rep Grade 0", NSColor.White);
                    MWController.cRx1 = ModLoadSave.LoadColour("Total Count", NSColor.FromRgba(0.8f, 0.4f, 1f, 1f));
                    MWController.cRx2 = ModLoadSave.LoadColour("Grade Total", NSColor.FromRgba(0.5019608f, 0.5019608f, 0f, 1f));
                    ModMain2.WriteLog("Rep pref close", "Saved owner colours " + Caller.ToString());
                    Caller += 1;


                    // Rebuilds the chart's remedy data and then marks the whole content view for
                    // redraw.
                    MW.PrepareRCRems(false);
                    MW.ContentView.SetNeedsDisplayInRect(MW.ContentView.Frame);
                }
                ModMain2.WriteLog("Rep pref close", "Refreshed display " + Caller.ToString());
                Caller += 1;


                // Lays out the rubric pane and settings view again so size changes from this sheet
                // take effect.
                MW.ResizeRubricPane();

                MW.vwSettings.ViewDidEndLiveResize();
                ModMain2.WriteLog("Rep pref close", "Resized display "+Caller.ToString());
                Caller += 1;


                // Ends the sheet session first, then closes the panel.
                NSApplication.SharedApplication.EndSheet(this);
                Close();

            }
            catch (Exception ex)
            {
                // Joins the exception message with its inner exception's message, if any, on a new
                // line.
                string ExceptionString = ex.Message;
                if (ex.InnerException != null)
                {
                    ExceptionString += Environment.NewLine + ex.InnerException.Message;
                }
                ModMain2.WriteLog("Rep pref close", "Error: " + ExceptionString + Caller.ToString());
                Caller += 1;
            }
        }

        /// <summary>
        /// Each checkbox handler below flips one ModDeclare flag in memory; the effect shows on the
        /// chart when it next reads that flag.
        /// </summary>
        private void Chb1_Activated(object sender, EventArgs e)
        {
            ModDeclare.bRubNum = !ModDeclare.bRubNum;

        }
        private void Chb2_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowBkRep = !ModDeclare.bShowBkRep;

        }
        private void Chb3_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowChapRep = !ModDeclare.bShowChapRep;

        }
        private void Chb4_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowRemCountRep = !ModDeclare.bShowRemCountRep;
        }
        private void Chb5_Activated(object sender, EventArgs e)
        {
            ModDeclare.bGradesoff = !ModDeclare.bGradesoff;
        }
        private void ChbEmptyBox_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowEmptyBoxes = !ModDeclare.bShowEmptyBoxes;
        }
        private void Chb6_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowRubricGridLines = !ModDeclare.bShowRubricGridLines;
        }
        private void Chb7_Activated(object sender, EventArgs e)
        {
            ModDeclare.bAutoRepert = !ModDeclare.bAutoRepert;
        }
        private void Chb8_Activated(object sender, EventArgs e)
        {

            ModDeclare.bEqualisation = !ModDeclare.bEqualisation;
        }
        private void Chb9_Activated(object sender, EventArgs e)
        {
            ModDeclare.bCumulative = !ModDeclare.bCumulative;
        }
        private void Chb10_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowGradeTotals = !ModDeclare.bShowGradeTotals;

        }
        private void Chb11_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowKingCol = !ModDeclare.bShowKingCol;
        }

        private void Chb12_Activated1(object sender, EventArgs e)
        {
            ModDeclare.bApplyChartSettings = !ModDeclare.bApplyChartSettings;
        }

        /// <summary>
        /// Swaps the remedy font's name for the selected entry and keeps its current point size;
        /// nRepRemSize is not recomputed here.
        /// </summary>
        private void C1_Activated(object sender, EventArgs e)
        {
            ModDeclare.RepRemFont = NSFont.FromFontName(((NSAttributedString)c1.SelectedValue).Value, ModDeclare.RepRemFont.PointSize);
        }

        /// <summary>
        /// RubSelectionChanged runs first so c1 follows the new rubric choice; then the rubric font
        /// name is set and handed to the chart controller.
        /// </summary>
        private void C2_Activated(object sender, EventArgs e)
        {
            
            RubSelectionChanged();
            NSAttributedString F = (NSAttributedString)c2.SelectedValue;
            fntRepSymptom.Name = F.Value;
            ((frmRepChartController)MW.WindowController).localfntRep = fntRepSymptom;
        }
        /// <summary>
        /// Finds the index in StdFontList matching c2's choice and selects that index in c1. Every
        /// "-bold", "-BOLD" or "-Bold" is removed first, for example "Arial-Bold" becomes "Arial";
        /// if that name is in the list at index 3, c1 selects index 3.
        /// </summary>
        private void RubSelectionChanged()
        {
            //only used for combo rubric font selection box
            int ix = (int)c2.SelectedIndex;
            Boolean FFound = false;
            if (((NSAttributedString)c2.SelectedValue).Value.ToLower().Contains("-bold"))
            {
                string s = ((NSAttributedString)c2.SelectedValue).Value.Replace("-bold", "").Replace("-BOLD", "").Replace("-Bold", "");
                int i = -1;
                for (i = 0; i < ModDeclare.StdFontList.Count; i++)
                {
                    if (ModDeclare.StdFontList[i].Value == s)
                    {
                        ix = i;
                        FFound = true;
                        break; ;
                    }
                }
            }
            // When no "-bold" spelling was present, or the stripped name was not in the list, the
            // exact selected name is looked up instead.
            if (!FFound)
            {
                string s = ((NSAttributedString)c2.SelectedValue).Value;
                int i = -1;
                for (i = 0; i < ModDeclare.StdFontList.Count; i++)
                {
                    if (ModDeclare.StdFontList[i].Value == s)
                    {
                        ix = i;
                        FFound = true;
                        break; ;
                    }
                }
            }
            // c1 changes only when a match was found; otherwise it keeps its current selection.
            if (ix > -1 & FFound)
            {
                c1.SelectItem(ix);
                c1.ScrollItemAtIndexToTop(ix);
            }
        }
        /// <summary>
        /// Tag 0 (Rectangle) or 1 (Ellipse) becomes nCaraBlock, which CloseWindow saves as
        /// "Repertory Style".
        /// </summary>
        private void IndentClick(object sender, EventArgs e)
        {
            ModDeclare.nCaraBlock = (int)((NSButton)sender).Tag;
        }

        /// <summary>
        /// Rebuilds the chart's rubric data and marks both the rubric view and the content view for
        /// redraw; it does nothing while MW is null.
        /// </summary>
        private void RefreshRVV()
        {
            if (MW != null)
            {
                MW.PrepareRCRubrics(false);

                MW.vwRubrics.SetNeedsDisplayInRect(MW.vwRubrics.Frame);
                MW.ContentView.SetNeedsDisplayInRect(MW.ContentView.Frame);
               
            }
        }

        /// <summary>
        /// Each stepper handler copies its value into the matching read-only field, so the field
        /// always shows the stepper's value, for example 2.25.
        /// </summary>
        private void Stepper1Activated(object sender, EventArgs e)
        { txtUD1.FloatValue = ((NSStepper)sender).FloatValue; }

        private void Stepper2Activated(object sender, EventArgs e)
        { txtUD2.FloatValue = ((NSStepper)sender).FloatValue; }

        private void Stepper3Activated(object sender, EventArgs e)
        { txtUD3.FloatValue = ((NSStepper)sender).FloatValue; }

        private void Stepper4Activated(object sender, EventArgs e)
        { txtUD4.FloatValue = ((NSStepper)sender).FloatValue; }

        private void Stepper5Activated(object sender, EventArgs e)
        { txtUD5.FloatValue = ((NSStepper)sender).FloatValue; }

        private void Stepper6Activated(object sender, EventArgs e)
        { txtUD6.FloatValue = ((NSStepper)sender).FloatValue; }

        /// <summary>
        /// Outlet the nib can connect, exposed to it under the name "window".
        /// </summary>
        [Outlet]
        private RepChPrefSheet window { get; set; }
    }
}
