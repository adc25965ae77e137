/*
 * Edits the display preferences of the remedy comparison window: grade colours, display flags,
 * cell shape, and the faces and sizes of the remedy and rubric fonts. AwakeFromNib loads the saved
 * fonts and style, builds every control in code and seeds each one from the shared ModDeclare
 * values. Most handlers write straight into those shared values and call RefreshRVV, so the owner
 * window redraws while the sheet is open. Colours are copied from the wells, and settings are
 * saved, only in BtnClose_Activated, which also pushes the chosen fonts into owner, reloads the
 * ini file and ends the sheet.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;


namespace GalroVex
{
    [Register("RxCompPrefSheet")]
    public class RxCompPrefSheet : NSPanel
    {
        /// <summary>
        /// Window whose fonts and views this sheet updates. RefreshRVV and the close handler check
        /// it for null, but St1_Activated, fh_Activated and C2_Activated use it directly, so it
        /// must be assigned before the size steppers, size field or rubric face box are used.
        /// </summary>
        internal FrmRxComp owner;
        
        /// <summary>
        /// The sheet's own copy of the rubric font, loaded in AwakeFromNib; the rubric size
        /// handlers change its size and rebuild RXCompRubFont from its stored name.
        /// </summary>
        private ModDeclare.MyFont fntRepSymptom;
        /// <summary>
        /// Remedy point size field, kept in step with st2; the close handler reads its value as the
        /// saved remedy size.
        /// </summary>
        internal NSTextField fv;
        /// <summary>
        /// Rubric point size field, kept in step with st1; the close handler reads its value as the
        /// saved rubric size.
        /// </summary>
        internal NSTextField fh;
        /// <summary>
        /// The eight wells map to fntCol indexes 6 to 12 and then 14; index 13 has no well here.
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
        /// Remedy font face box; its text names the remedy font in the size handlers and on close.
        /// </summary>
        internal NSComboBox c1;
        /// <summary>
        /// Rubric font face box; choosing a face here also moves c1 to the matching face.
        /// </summary>
        internal NSComboBox c2;
        /// <summary>
        /// st1 drives the rubric size and st2 the remedy size, both limited to 4 to 80 in steps of
        /// 2.
        /// </summary>
        private NSStepper st1;
        private NSStepper st2;
        #region Constructors

        // Called when created from unmanaged code
        public RxCompPrefSheet(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RxCompPrefSheet(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Shared initialization code
        void Initialize()
        {
        }

        #endregion
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Uses the same section name as the next line but a different second argument, and
            // fills the sheet's own copy that the rubric size handlers change.
            ModLoadSave.LoadFontSettings("Rx Compare Rubric Font", ModDeclare.nRpSF, ref fntRepSymptom);

            ModLoadSave.LoadFontSettings("Rx Compare Rubric Font", ModDeclare.nRCSF, ref ModDeclare.RXCompRubFont);
            ModLoadSave.LoadFontSettings("Rx Compare Remedy Font", ModDeclare.nRCRxF, ref ModDeclare.RXCompRemFont);

            // Value 0 selects the rectangle radio button further down; any other value selects the
            // ellipse.
            ModDeclare.nCaraBlock = ModMain.GetIntValue("Repertory Style", 0);

            nfloat x = 0;

            // AppKit puts the origin at the bottom left, so Frame.Height - 24 places this 24-point
            // title strip along the top edge.
            var xST2 = new NSTextField(new CGRect(x, Frame.Height - 24, Frame.Width, 24)) { Editable = false, StringValue = ModLocal.GetLocalString("Preferences") };
            xST2.StringValue = ModLocal.GetLocalString("Preferences");
            ContentView.AddSubview(xST2);

            // Container the same size as the content view; most controls go here and it is added
            // to ContentView once they are built.
            NSView xQW = new NSView(ContentView.Frame);

            // The label rows step down 24 points from Frame.Height - 54 to Frame.Height - 222,
            // eight rows in all, each with a fully transparent background.
            NSTextView lbl_G1 = new NSTextView(new CGRect(10, Frame.Height - 54, 100, 24));
            lbl_G1.Value = ModLocal.GetLocalString("Grade 1");
            lbl_G1.Editable = false;
            lbl_G1.BackgroundColor = NSColor.FromRgba(1, 1, 1, 0);
            xQW.AddSubview(lbl_G1);

            NSTextView lbl_G2 = new NSTextView(new CGRect(10, Frame.Height - 78, 100, 24));
            lbl_G2.Value = ModLocal.GetLocalString("Grade 2");
            lbl_G2.Editable = false;
            lbl_G2.BackgroundColor = NSColor.FromRgba(1, 1, 1, 0);
            xQW.AddSubview(lbl_G2);

            NSTextView lbl_G3 = new NSTextView(new CGRect(10, Frame.Height - 102, 100, 24));
            lbl_G3.Value = ModLocal.GetLocalString("Grade 3");
            lbl_G3.Editable = false;
            lbl_G3.BackgroundColor = NSColor.FromRgba(1, 1, 1, 0);
            xQW.AddSubview(lbl_G3);

            NSTextView lbl_G4 = new NSTextView(new CGRect(10, Frame.Height - 126, 100, 24));
            lbl_G4.Value = ModLocal.GetLocalString("Grade 4");
            lbl_G4.Editable = false;
            lbl_G4.BackgroundColor = NSColor.FromRgba(1, 1, 1, 0);
            xQW.AddSubview(lbl_G4);

            NSTextView lbl_G5 = new NSTextView(new CGRect(10, Frame.Height - 150, 100, 24));
            lbl_G5.Value = ModLocal.GetLocalString("Grade 5");
            lbl_G5.Editable = false;
            lbl_G5.BackgroundColor = NSColor.FromRgba(1, 1, 1, 0);
            xQW.AddSubview(lbl_G5);

            NSTextView lbl_cnt = new NSTextView(new CGRect(10, Frame.Height - 174, 100, 24));
            lbl_cnt.Value = ModLocal.GetLocalString("Total Count");
            lbl_cnt.Editable = false;
            lbl_cnt.BackgroundColor = NSColor.FromRgba(1, 1, 1, 0);
            xQW.AddSubview(lbl_cnt);

            NSTextView lbl_tot = new NSTextView(new CGRect(10, Frame.Height - 198, 100, 24));
            lbl_tot.Value = ModLocal.GetLocalString("Grade Total");
            lbl_tot.Editable = false;
            lbl_tot.BackgroundColor = NSColor.FromRgba(1, 1, 1, 0);
            xQW.AddSubview(lbl_tot);

            NSTextView lbl_dif = new NSTextView(new CGRect(10, Frame.Height - 222, 100, 24));
            lbl_dif.Value = ModLocal.GetLocalString("Difference");
            lbl_dif.Editable = false;
            lbl_dif.BackgroundColor = NSColor.FromRgba(1, 1, 1, 0);
            xQW.AddSubview(lbl_dif);

            // Each well sits in the same row as its label, two points higher, and starts from the
            // stored colour; the colours are written back only when the sheet is closed.
            btnG1 = new NSColorWell(new CGRect(90, Frame.Height - 52, 100, 24));
            btnG1.Color = ModDeclare.fntCol[6];
            xQW.AddSubview(btnG1);

            btnG2 = new NSColorWell(new CGRect(90, Frame.Height - 76, 100, 24));
            btnG2.Color = ModDeclare.fntCol[7];
            xQW.AddSubview(btnG2);

            btnG3 = new NSColorWell(new CGRect(90, Frame.Height - 100, 100, 24));
            btnG3.Color = ModDeclare.fntCol[8];
            xQW.AddSubview(btnG3);

            btnG4 = new NSColorWell(new CGRect(90, Frame.Height - 124, 100, 24));
            btnG4.Color = ModDeclare.fntCol[9];
            xQW.AddSubview(btnG4);

            btnG5 = new NSColorWell(new CGRect(90, Frame.Height - 148, 100, 24));
            btnG5.Color = ModDeclare.fntCol[10];
            xQW.AddSubview(btnG5);

            btnG6 = new NSColorWell(new CGRect(90, Frame.Height - 172, 100, 24));
            btnG6.Color = ModDeclare.fntCol[11];
            xQW.AddSubview(btnG6);

            btnG7 = new NSColorWell(new CGRect(90, Frame.Height - 196, 100, 24));
            btnG7.Color = ModDeclare.fntCol[12];
            xQW.AddSubview(btnG7);

            btnG8 = new NSColorWell(new CGRect(90, Frame.Height - 220, 100, 24));
            // The Difference well uses index 14, skipping 13, which the close handler saves under
            // "Values" without any well changing it.
            btnG8.Color = ModDeclare.fntCol[14];
            xQW.AddSubview(btnG8);

            // The checkbox handlers flip the shared flag rather than read the box, so each box
            // must start equal to its flag, which this if/else ensures.
            NSButton Chb1 = new NSButton(new CGRect(340, Frame.Height - 52, 200, 24));
            Chb1.Title = ModLocal.GetLocalString("Number rubrics");
            Chb1.SetButtonType(NSButtonType.Switch);
            Chb1.Activated += Chb1_Activated;
            if (ModDeclare.bRubNum)
            {
                Chb1.IntValue = 1;
            }
            else
            {
                Chb1.IntValue = 0;
            }
            xQW.AddSubview(Chb1);

            NSButton Chb2 = new NSButton(new CGRect(340, Frame.Height - 76, 200, 24));
            Chb2.Title = ModLocal.GetLocalString("Show book");
            Chb2.SetButtonType(NSButtonType.Switch);
            Chb2.Activated += Chb2_Activated;
            if (ModDeclare.bShowBkRxComp)
            {
                Chb2.IntValue = 1;
            }
            else
            {
                Chb2.IntValue = 0;
            }
            xQW.AddSubview(Chb2);

            NSButton Chb3 = new NSButton(new CGRect(340, Frame.Height - 100, 200, 24));
            Chb3.Title = ModLocal.GetLocalString("Show chapter");
            Chb3.SetButtonType(NSButtonType.Switch);
            Chb3.Activated += Chb3_Activated;
            if (ModDeclare.bShowChapRxComp)
            {
                Chb3.IntValue = 1;
            }
            else
            {
                Chb3.IntValue = 0;
            }
            xQW.AddSubview(Chb3);

            NSButton Chb4 = new NSButton(new CGRect(340, Frame.Height - 124, 200, 24));
            Chb4.Title = ModLocal.GetLocalString("Show remedy count");
            Chb4.SetButtonType(NSButtonType.Switch);
            Chb4.Activated += Chb4_Activated;
            if (ModDeclare.bShowRemCountRep)
            {
                Chb4.IntValue = 1;
            }
            else
            {
                Chb4.IntValue = 0;
            }
            xQW.AddSubview(Chb4);

            NSButton Chb5 = new NSButton(new CGRect(340, Frame.Height - 148, 250, 24));
            Chb5.Title = ModLocal.GetLocalString("Show gridlines round rubrics");
            Chb5.SetButtonType(NSButtonType.Switch);
            Chb5.Activated += Chb5_Activated;
            if (ModDeclare.bShowRubricGridLines)
            {
                Chb5.IntValue = 1;
            }
            else
            {
                Chb5.IntValue = 0;
            }
            xQW.AddSubview(Chb5);

            NSButton btnClose = new NSButton(new CGRect(526, 13, 100, 32)) { Title = ModLocal.GetLocalString("Close"), BezelStyle = NSBezelStyle.RoundRect };
            btnClose.Activated += BtnClose_Activated;
            xQW.AddSubview(btnClose);

            ContentView.AddSubview(xQW);

            // The radio Tags 0 and 1 are the values IndentClick writes to nCaraBlock.
            NSBox boxShape = new NSBox(new CGRect(210, 110, 100, 100)) { Title = ModLocal.GetLocalString("Shape") };

            NSButton btnShapeRect1 = new NSButton(new CGRect(0, 32, 100, 24)) { Title = ModLocal.GetLocalString("Rectangle"), Tag = 0 };
            btnShapeRect1.SetButtonType (NSButtonType.Radio);
            btnShapeRect1.Activated += IndentClick;
            boxShape.AddSubview(btnShapeRect1);

            NSButton btnShapeRound1 = new NSButton(new CGRect(0, 8, 100, 24)) { Title = ModLocal.GetLocalString("Ellipse"), Tag = 1 };
            btnShapeRound1.SetButtonType(NSButtonType.Radio);
            btnShapeRound1.Activated += IndentClick;
            boxShape.AddSubview(btnShapeRound1);

            ContentView.AddSubview(boxShape);

            // Both labels line up with the face boxes below: Rubric (y 51) with c2 (y 48), Remedy
            // (y 27) with c1 (y 24).
            NSTextView lblFontRubric = new NSTextView(new CGRect(10, 51, 120, 20)) { Value = ModLocal.GetLocalString("Rubric"), Editable = false, BackgroundColor = NSColor.Clear };
            ContentView.AddSubview(lblFontRubric);

            NSTextView lblFontRemedy = new NSTextView(new CGRect(10, 27, 120, 20)) { Value = ModLocal.GetLocalString("Remedy"), Editable = false, BackgroundColor = NSColor.Clear };
            ContentView.AddSubview(lblFontRemedy);

            var aFrame1 = new CGRect(130, 24,200, 32);

            c1 = new NSComboBox(aFrame1);
            c1.VisibleItems = 10;

            ContentView.AddSubview (c1);

            // Each entry is an attributed string whose plain text is a font name.
            foreach(NSAttributedString s in ModDeclare.StdFontList)
            {
                c1.Add(s);
            }

            // Builds a 12-point attributed copy of the current remedy font name to look up. A
            // match is found only if an equal entry is in the list; otherwise IndexOf gives -1 and
            // the box is left unselected.
            var sa = new NSStringAttributes() { Font = NSFont.FromFontName(ModDeclare.RXCompRemFont.FontName, 12) };

            var Val = new NSAttributedString(ModDeclare.RXCompRemFont.FontName, sa);

            var nIndex = c1.IndexOf(Val);

            if (nIndex > -1)
            {
                c1.Select(Val);
                c1.ScrollItemAtIndexToTop(nIndex);
            }

            c1.SelectionChanged += C1_Activated;

            var aFrame2 = new CGRect(130, 48, 200, 32);

            c2 = new NSComboBox(aFrame2);
            c2.VisibleItems = 10;

            ContentView.AddSubview(c2);

            foreach (NSAttributedString s in ModDeclare.StdFontList)
            {
                c2.Add(s);
            }

            // Reuses the same attributes object, swapping in the rubric font for the rubric
            // lookup.
            sa.Font = NSFont.FromFontName(ModDeclare.RXCompRubFont.FontName, 12);

            Val = new NSAttributedString(ModDeclare.RXCompRubFont.FontName, sa);

            nIndex = c2.IndexOf(Val);

            if (nIndex > -1)
            {
                c2.Select(Val);
                c2.ScrollItemAtIndexToTop(nIndex);
            }

            c2.SelectionChanged += C2_Activated;

            var aFrame3 = new CGRect(340, 32, 80, 20);

            // The cast truncates the size, so a 12.5-point font shows as 12. Changed fires on
            // every edit, not just when editing ends.
            fv = new NSTextField(aFrame3) { IntValue = (int) ModDeclare.RXCompRemFont.PointSize, Editable=true};
            fv.Changed += fv_Activated;

            xQW.AddSubview(fv);

            var aFrame4 = new CGRect(420, 32, 20, 24);

            // Seeded after creation. With a size of 13, one click up gives 15.
            st2 = new NSStepper(aFrame4) { MinValue = 4, MaxValue = 80, Increment = 2 };

            st2.Activated += St2_Activated;

            st2.IntValue = (int)ModDeclare.RXCompRemFont.PointSize;

            xQW.AddSubview(st2);

            var aFrame5 = new CGRect(340, 56, 80, 20);

            fh = new NSTextField(aFrame5) { StringValue = ((int)ModDeclare.RXCompRubFont.PointSize).ToString(), Editable=true};
            fh.Changed += fh_Activated;

            xQW.AddSubview(fh);

            var aFrame6 = new CGRect(420, 56, 20, 24);

            st1 = new NSStepper(aFrame6) { MinValue = 4, MaxValue = 80, Increment = 2};

            st1.Activated += St1_Activated;

            st1.IntValue = (int)ModDeclare.RXCompRubFont.PointSize;

            ContentView.AddSubview(st1);

            // Only one radio button is switched on, chosen from the style read at the top of this
            // method.
            if (ModDeclare.nCaraBlock == 0)
            {
                btnShapeRect1.IntValue = 1;
            }
            else
            {
                btnShapeRound1.IntValue = 1;
            }

            ModMain.SetLocalText(this);
        }

        /// <summary>
        /// Copies the stepper value into the rubric size field, then rebuilds the rubric font from
        /// fntRepSymptom's stored name, not from c2's current text, and updates owner's rubric
        /// size.
        /// </summary>
        private void St1_Activated(object sender, EventArgs e)
        {
            fh.StringValue = ((NSStepper)sender).DoubleValue.ToString();

            fntRepSymptom.Size = ((NSStepper)sender).FloatValue;
            ModDeclare.RXCompRubFont = NSFont.FromFontName(fntRepSymptom.Name, fntRepSymptom.Size);
            owner.localfntRep.Size = fntRepSymptom.Size;
            RefreshRVV();
        }

        /// <summary>
        /// Pushes the typed value into st1 and then reads the size back from st1, so the stepper's
        /// value is the one applied.
        /// </summary>
        private void fh_Activated(object sender, EventArgs e)
        {
            st1.FloatValue = fh.FloatValue;

            fntRepSymptom.Size = st1.FloatValue;
            ModDeclare.RXCompRubFont = NSFont.FromFontName(fntRepSymptom.Name, fntRepSymptom.Size);
            owner.localfntRep.Size = fntRepSymptom.Size;
            RefreshRVV();
        }

        /// <summary>
        /// Rebuilds the remedy font from c1's text at the new size and records that size in
        /// nRCRemSize. Unlike the rubric handlers, it leaves owner's own font copies alone.
        /// </summary>
        private void St2_Activated(object sender, EventArgs e)
        {
            fv.StringValue = ((NSStepper)sender).DoubleValue.ToString();

            ModDeclare.RXCompRemFont = NSFont.FromFontName(c1.StringValue, ((NSStepper)sender).FloatValue);
            ModDeclare.nRCRemSize = ((NSStepper)sender).FloatValue;

            RefreshRVV();
        }

        /// <summary>
        /// Typed remedy size goes through st2 first, and the font is rebuilt from st2's value.
        /// </summary>
        private void fv_Activated(object sender, EventArgs e)
        {
            st2.FloatValue = fv.FloatValue;

            ModDeclare.RXCompRemFont = NSFont.FromFontName(c1.StringValue, st2.FloatValue);

            ModDeclare.nRCRemSize = st2.FloatValue;

            RefreshRVV();
        }

        /// <summary>
        /// Order matters: the wells are copied into fntCol before the colour loop saves them, and
        /// the fonts are saved before LoadIniFile reloads the settings.
        /// </summary>
        private void BtnClose_Activated(object sender, EventArgs e)
        {
            ModDeclare.fntCol[6] = btnG1.Color;
            ModDeclare.fntCol[7] = btnG2.Color;
            ModDeclare.fntCol[8] = btnG3.Color;
            ModDeclare.fntCol[9] = btnG4.Color;
            ModDeclare.fntCol[10] = btnG5.Color;
            ModDeclare.fntCol[11] = btnG6.Color;
            ModDeclare.fntCol[12] = btnG7.Color;
            ModDeclare.fntCol[14] = btnG8.Color;

            var Sect = "";

            // Saves fntCol indexes 6 to 14, nine colours, each under the section name picked by
            // the switch.
            for (var i = 6; i < 15; i++)
            {
                switch (i)
                {
                    case 6:
                        Sect = "Rep Grade 1";
                        break;
                    case 7:
                        Sect = "Rep Grade 2";
                        break;
                    case 8:
                        Sect = "Rep Grade 3";
                        break;
                    case 9:
                        Sect = "Rep Grade 4";
                        break;
                    case 10:
                        Sect = "Rep Grade 5";
                        break;
                    case 11:
                        Sect = "Total Count";
                        break;
                    case 12:
                        Sect = "Grade Total";
                        break;
                    case 13:
                        Sect = "Values";
                        break;
                    case 14:
                        Sect = "Difference";
                        break;
                }

                ModLoadSave.SaveColour(ModDeclare.fntCol[i], Sect);
            }

            ModMain.SetIntValue("Settings", "Repertory Style", ModDeclare.nCaraBlock, ModDeclare.sIniFile);

            // Rebuilt from the face box text and the size field, so "Helvetica" with "14" gives
            // Helvetica at 14 points. FromFontName returns null for an unknown name, and then that
            // font is not saved.
            ModDeclare.RXCompRemFont = NSFont.FromFontName(c1.StringValue, fv.FloatValue);
            if (!(ModDeclare.RXCompRemFont == null))
            {
                ModLoadSave.SaveFontSettings("Rx Compare Remedy Font", ModDeclare.RXCompRemFont);
            }

            ModDeclare.RXCompRubFont = NSFont.FromFontName(c2.StringValue, fh.FloatValue);
            if (!(ModDeclare.RXCompRubFont == null))
            {
                ModLoadSave.SaveFontSettings("Rx Compare Rubric Font", ModDeclare.RXCompRubFont);
            }

            if (!(owner == null))
            {
                // The name and size read here are replaced by the four lines that follow, which
                // take both fonts from the sheet's controls.
                ModLoadSave.LoadFontSettings("Rx Compare Rubric Font", ModDeclare.nRCSF, ref owner.localfntRep);
                owner.localfntRem.Name = c1.StringValue;
                owner.localfntRem.Size = fv.FloatValue;
                owner.localfntRep.Name = c2.StringValue;
                owner.localfntRep.Size = fh.FloatValue;
                owner.ContentView.SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), owner.ContentView.Frame.Size));
            }
            ModMain.LoadIniFile(ModDeclare.sIniFile);

            // Ends the modal sheet session before the panel is closed.
            NSApplication.SharedApplication.EndSheet(this);

            Close();
        }

        /// <summary>
        /// Each checkbox handler flips its shared flag; the value is read by other code and is not
        /// saved here.
        /// </summary>
        private void Chb1_Activated(object sender, EventArgs e)
        {
            ModDeclare.bRubNum = !ModDeclare.bRubNum;
        }

        private void Chb2_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowBkRxComp = !ModDeclare.bShowBkRxComp;
        }

        private void Chb3_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowChapRxComp = !ModDeclare.bShowChapRxComp;
        }

        private void Chb4_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowRemCountRep = !ModDeclare.bShowRemCountRep;
        }
        private void Chb5_Activated(object sender, EventArgs e)
        {
            ModDeclare.bShowRubricGridLines = !ModDeclare.bShowRubricGridLines;
        }

        /// <summary>
        /// SelectedValue is the attributed list entry, and its Value gives the plain font name.
        /// </summary>
        private void C1_Activated(object sender, EventArgs e)
        {
            // Only the face changes. The size comes from the remedy size stepper.
            ModDeclare.RXCompRemFont = NSFont.FromFontName(((NSAttributedString)c1.SelectedValue).Value, st2.FloatValue);

            RefreshRVV();
        }

        /// <summary>
        /// First lines c1 up with the chosen face, then rebuilds the rubric font at st1's size and
        /// copies that size to owner.
        /// </summary>
        private void C2_Activated(object sender, EventArgs e)
        {
            RubSelectionChanged();

            ModDeclare.RXCompRubFont = NSFont.FromFontName(((NSAttributedString)c2.SelectedValue).Value, st1.FloatValue);
            owner.localfntRep.Size = st1.FloatValue;
            RefreshRVV();
        }

        /// <summary>
        /// Looks for the selected rubric face in StdFontList with any "-bold" suffix removed, so
        /// "Georgia-Bold" finds "Georgia". Only the three casings shown are removed; any other
        /// casing leaves the name unchanged. If nothing matches, it searches for the exact name.
        /// </summary>
        private void RubSelectionChanged()
        {
            nint nIndex = c2.SelectedIndex;

            var Pos = false;

            if (((NSAttributedString)c2.SelectedValue).Value.ToLower().Contains("-bold"))
            {
                var FontbyName2 = ((NSAttributedString)c2.SelectedValue).Value.Replace("-bold", "").Replace("-BOLD", "").Replace("-Bold", "");
                int i = -1;
                for (i = 0; i < ModDeclare.StdFontList.Count; i++)
                {
                    if (ModDeclare.StdFontList[i].Value == FontbyName2)
                    {
                        nIndex = i;
                        Pos = true;
                        break;
                    }
                }
            }

            if (!Pos)
            {
                var FontbyName2 = ((NSAttributedString)c2.SelectedValue).Value;
                int i = -1;
                for (i = 0; i < ModDeclare.StdFontList.Count; i++)
                {
                    if (ModDeclare.StdFontList[i].Value == FontbyName2)
                    {
                        nIndex = i;
                        Pos = true;
                        break;
                    }
                }
            }

            // nIndex starts as c2's own index, but Pos is true only after a match, so c1 moves
            // only to a face that was found.
            if (nIndex > -1 && Pos)
            {
                c1.SelectItem(nIndex);
                c1.ScrollItemAtIndexToTop(nIndex);
            }
        }

        /// <summary>
        /// Tag 0 means rectangle and 1 means ellipse; the value is saved only by the close handler.
        /// </summary>
        void IndentClick(object sender, EventArgs e)
        {
            ModDeclare.nCaraBlock = (int)((NSButton)sender).Tag;

            RefreshRVV();
        }

        /// <summary>
        /// Runs the owner's two preparation calls, then marks the full bounds of four owner views
        /// for redraw; while owner is null it does nothing.
        /// </summary>
        private void RefreshRVV()
        {
            if (!(owner == null))
            {
                owner.RsOrganize();
                owner.PrepareRCRems();

                owner.vwData.SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), owner.vwData.Frame.Size));

                owner.vwSettings.SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), owner.vwSettings.Frame.Size));

                owner.vwRubrics.SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), owner.vwRubrics.Frame.Size));

                owner.vwRemedies.SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), owner.vwRemedies.Frame.Size));
            }
        }
    }
}
