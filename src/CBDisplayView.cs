/*
 * Draws a clipboard window's list of rubrics and lets the user select, edit, drag and inspect
 * them. DrawRect walks the controller's aRubric array from the slider position and draws each
 * rubric's weight, E/R/C markers, node text and graded remedies with optional author numbers.
 * While drawing it rebuilds the hit rectangles in lc and rhs. MouseDown, MouseUp and MouseDragged
 * test the pointer against those rectangles to change highlights, open the context menu, start a
 * drag or show the remedy popup, so they match only the most recent draw. RefreshAttr must run
 * before the first DrawRect, because the text attributes it builds are read there.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;
using System.Text;
namespace GalroVex
{
    // CBDisplayView coded for macOS 64-bit
    // Updated 11/04/2019
    public class CBDisplayView : NSView, INSDraggingSource
    {
        /// <summary>
        /// Hit rectangles rebuilt on every DrawRect. Rubric text entries are created with OnRubric
        /// true; remedy entries carry their remedy index and OnRubric false. Until the first draw
        /// the list is empty, so clicks and drags find nothing.
        /// </summary>
        internal List<RubricRect> lc = new List<RubricRect>();
        /// <summary>
        /// Remedy hotspots from the last draw. Each one holds the remedy, its rubric index and the
        /// rubric's lOrdRef, which MouseDown copies into the popup.
        /// </summary>
        internal List<RemedyHotSpot> rhs = new List<RemedyHotSpot>();
        /// <summary>
        /// Window location of the last mouse-down. TmrPopup_Tick uses its Y to place the popup
        /// vertically.
        /// </summary>
        CGPoint msedn;

        /// <summary>
        /// Popup view for remedy details. It starts hidden, MouseDown fills its fields,
        /// TmrPopup_Tick sizes and shows it, and MouseEntered hides it again.
        /// </summary>
        internal RemPopUpView rpuv;

        /// <summary>
        /// Text attributes built by RefreshAttr and read by DrawRect. attrSmall is for weight and
        /// markers, attrRub1/attrRub2 for primary and secondary rubric text, attr1–attr5 for remedy
        /// grades and attrSuper for author numbers.
        /// </summary>
        NSStringAttributes attrSmall;
        NSStringAttributes attrRub1;
        NSStringAttributes attrRub2;
        NSStringAttributes attr1;
        NSStringAttributes attr2;
        NSStringAttributes attr3;
        NSStringAttributes attr4;
        NSStringAttributes attr5;
        NSStringAttributes attrSuper;

        /// <summary>
        /// Vertical nudges subtracted from each draw Y so text sits on the line. They are derived
        /// in RefreshAttr from font sizes; a primary size of 12 gives nPri = 3 and nPre = 12 × 0.75
        /// / 8 = 1.125.
        /// </summary>
        nfloat nPre;
        nfloat nPri;
        nfloat nSec;
        nfloat nRx;

        /// <summary>
        /// Accepts dragged file names and adds a hidden 100×100 popup as a subview. The popup's
        /// booCBDisplay flag is set so it can tell it belongs to a clipboard display.
        /// </summary>
        public CBDisplayView()
        {
           
            RegisterForDraggedTypes(new string[] { "NSFilenamesPboardType" });

            rpuv = new RemPopUpView(new CGRect(0, 0, 100, 100))
            {
                booCBDisplay = true,
                Hidden = true
            };
            AddSubview(rpuv);
        }

        /// <summary>
        /// Does the same as the parameterless constructor, but first sizes the view from rect; only
        /// the width and height of rect are used, not its origin.
        /// </summary>
        public CBDisplayView(CGRect rect)
        {
            SetFrameSize(new CGSize(rect.Width, rect.Height));
            RegisterForDraggedTypes(new string[] { "NSFilenamesPboardType" });

            rpuv = new RemPopUpView(new CGRect(0, 0, 100, 100))
            {
                booCBDisplay = true,
                Hidden = true
            };
            AddSubview(rpuv);
        }

        /// <summary>
        /// Rebuilds every text attribute from stored settings. The view must already sit in a
        /// window whose controller is a FrmClipController, because the settings keys use its Index:
        /// Index 0 reads "Font Clipboard 1 Primary", "…Secondary" and "…Remedy". Loaded fonts go
        /// into cnt.fntClipStd[0..2], and grade colours go into the shared ModDeclare.fntCol.
        /// </summary>
        internal void RefreshAttr()
        {
            FrmClipController cnt = (FrmClipController)Window.WindowController;
            ModLoadSave.LoadFontSettings("Font Clipboard " + (cnt.Index + 1).ToString() + " Primary", ModDeclare.nFontSize[0], ref cnt.fntClipStd[0]);
            ModLoadSave.LoadFontSettings("Font Clipboard " + (cnt.Index + 1).ToString() + " Secondary", ModDeclare.nFontSize[1], ref cnt.fntClipStd[1]);
            ModLoadSave.LoadFontSettings("Font Clipboard " + (cnt.Index + 1).ToString() + " Remedy", ModDeclare.nFontSize[2], ref cnt.fntClipStd[2]);
            var Identifier = "";
            NSColor colDefault;

            // Runs for six slots, 0–5. Slots 0–4 read the colours of grades 1–5 and slot 5 reads
            // "Rep Grade 0".
            for (int cnt1 = 0; cnt1 <= 5; cnt1++)
            {
                switch (cnt1)
                {
                    case 0:
                        Identifier = "Grade 1";
                        break;
                    case 1:
                        Identifier = "Grade 2";
                        break;
                    case 2:
                        Identifier = "Grade 3";
                        break;
                    case 3:
                        Identifier = "Grade 4";
                        break;
                    case 4:
                        Identifier = "Grade 5";
                        break;
                    case 5:
                        Identifier = "Rep Grade 0";
                        break;
                }

                // Chooses the default colour used when no setting is stored: black, blue, red,
                // green, orange, and white for slot 5.
                switch (cnt1)
                {
                    case 0:
                        colDefault = NSColor.Black;
                        break;
                    case 1:
                        colDefault = NSColor.Blue;
                        break;
                    case 2:
                        colDefault = NSColor.Red;
                        break;
                    case 3:
                        colDefault = NSColor.FromRgba(0.15f, 0.63f, 0.04f, 1);
                        break;
                    case 4:
                        colDefault = NSColor.Orange;
                        break;
                    default:
                        {
                            if (cnt1 == 14)
                            {
                                colDefault = NSColor.DarkGray;
                            }
                            else
                            {
                                colDefault = NSColor.White;
                            }

                            break;
                        }
                }

                // The loaded colour is written into the shared fntCol array, so other views
                // reading fntCol see the same grade colours.
                ModDeclare.fntCol[cnt1] = ModLoadSave.LoadColour(Identifier, colDefault);
            }

            // Loads the background colour setting into ModDeclare.cRepBackCol, with white as the
            // default.
            ModDeclare.cRepBackCol = ModLoadSave.LoadColour("Background colour", NSColor.White);

            // The small style draws the weight digit and the E/R/C markers. It uses the secondary
            // font at three quarters size, black, with a slight slant.
            attrSmall = new NSStringAttributes()
            {
                ForegroundColor = NSColor.Black,
                Font = NSFont.FromFontName(cnt.fntClipStd[1].Name, cnt.fntClipStd[1].Size * 0.75f),
                Obliqueness = 0.2f
            };
            // NSFont.FromFontName yields null when the stored name does not resolve. The fallback
            // then writes the default name and size back into the controller's font record, so
            // later attributes built from fntClipStd[1] use the default as well.
            if (attrSmall.Font == null)
            {
                cnt.fntClipStd[1].Name = ModDeclare.sDefaultFont;
                cnt.fntClipStd[1].Size = ModDeclare.nFontSize[1];
                attrSmall.Font = NSFont.FromFontName(
                    cnt.fntClipStd[1].Name,cnt.fntClipStd[1].Size * 0.75f);  
            }

            // nPre is a quarter of the primary size divided by eight after scaling by 0.75.
            // DrawRect subtracts it from the Y of the small marker text.
            nPre = cnt.fntClipStd[0].Size * 0.75f;
            nPre /= 8;

            // The primary rubric font draws the book/chapter prefix and the first node. It takes
            // its colour from the primary font settings; the same null fallback is applied below.
            attrRub1 = new NSStringAttributes()
            {
                ForegroundColor = cnt.fntClipStd[0].Colour,
                Font = NSFont.FromFontName(cnt.fntClipStd[0].Name, cnt.fntClipStd[0].Size)
            };
            if (attrRub1.Font == null)
            {
                cnt.fntClipStd[0].Name = ModDeclare.sDefaultFont;
                cnt.fntClipStd[0].Size = ModDeclare.nFontSize[0];
                attrRub1.Font = NSFont.FromFontName(
                    cnt.fntClipStd[0].Name, cnt.fntClipStd[0].Size); 
            }
            // nPri, a quarter of the primary font size, lowers the primary rubric text. The same
            // offset is reused when storing each rubric's Y.
            nPri = cnt.fntClipStd[0].Size;
            nPri /= 4;

            // The secondary rubric font draws the later nodes and the remedy count. It has no null
            // check of its own; it relies on the attrSmall check above having already swapped
            // fntClipStd[1] to the default when the name did not resolve.
            attrRub2 = new NSStringAttributes()
            {
                ForegroundColor = cnt.fntClipStd[1].Colour,
                Font = NSFont.FromFontName(cnt.fntClipStd[1].Name, cnt.fntClipStd[1].Size)
            };
            nSec = cnt.fntClipStd[1].Size;
            nSec /= 4;

            // attr1 is the remedy font in the first grade colour. DrawRect uses it for remedies
            // whose grade is not 2–5, for the ", " separators and for the line-wrap height.
            attr1 = new NSStringAttributes()
            {
                ForegroundColor = ModDeclare.fntCol[0],
                Font = NSFont.FromFontName(cnt.fntClipStd[2].Name, cnt.fntClipStd[2].Size)
            };
            if (attr1.Font == null)
            {
                cnt.fntClipStd[2].Name = ModDeclare.sDefaultFont;
                cnt.fntClipStd[2].Size = ModDeclare.nFontSize[2];
                attr1.Font = NSFont.FromFontName(cnt.fntClipStd[2].Name, cnt.fntClipStd[2].Size);
            }

            // nRx, a quarter of the remedy font size, lowers every remedy line.
            nRx = cnt.fntClipStd[2].Size;
            nRx /= 4;

            // Grade 2 remedies are drawn slanted in the second grade colour.
            attr2 = new NSStringAttributes()
            {
                ForegroundColor = ModDeclare.fntCol[1],
                Obliqueness = 0.2f
            };
            try
            {
                attr2.Font = NSFont.FromFontName(cnt.fntClipStd[2].Name, cnt.fntClipStd[2].Size);
            }
            catch
            {
                attr2.Font = NSFont.FromFontName(cnt.fntClipStd[2].Name, cnt.fntClipStd[2].Size);
            }

            // Grade 3 remedies use a negative stroke width. In AppKit that strokes and fills the
            // glyphs together, which thickens them; the stroke colour is set to match the fill.
            attr3 = new NSStringAttributes()
            {
                ForegroundColor = ModDeclare.fntCol[2],
                StrokeWidth = -4
            };
            try
            {
                attr3.Font = NSFont.FromFontName(cnt.fntClipStd[2].Name, cnt.fntClipStd[2].Size);
                attr3.StrokeColor = ModDeclare.fntCol[2];
            }
            catch
            {
                attr3.Font = NSFont.FromFontName(cnt.fntClipStd[2].Name, cnt.fntClipStd[2].Size);
            }

            // Grade 4 remedies get the fourth colour and, just below, a single solid underline.
            attr4 = new NSStringAttributes()
            {
                ForegroundColor = ModDeclare.fntCol[3],
                Font = NSFont.FromFontName(cnt.fntClipStd[2].Name, cnt.fntClipStd[2].Size),
                
            };

            attr4.SetUnderlineStyle(NSUnderlineStyle.Single, NSUnderlinePattern.Solid, false);


            // Grade 5 remedies differ only by the fifth colour. Like grades 3 and 4, DrawRect
            // upper-cases them.
            attr5 = new NSStringAttributes()
            {
                ForegroundColor = ModDeclare.fntCol[4],
                Font = NSFont.FromFontName(cnt.fntClipStd[2].Name, cnt.fntClipStd[2].Size)
            };

            // Author numbers are drawn 4 points smaller than the remedy font, in black, and raised
            // as superscripts by DrawRect.
            attrSuper = new NSStringAttributes()
            {
                ForegroundColor = NSColor.Black,
                Font = NSFont.FromFontName(cnt.fntClipStd[2].Name, cnt.fntClipStd[2].Size - 4)
            };
        }

        /// <summary>
        /// Returning true lets the view become first responder, which it needs in order to receive
        /// KeyDown.
        /// </summary>
        public override bool AcceptsFirstResponder() => true;

        // Key Responder
        // Updated 15/01/2019
        // Updated 11/04/2019
        public override void KeyDown(NSEvent theEvent)
        {
            // This check comes first, so Option with key code 8 (C in the comments below) opens
            // the Rx comparison instead of copying or toggling Caused.
            if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.AlternateKeyMask) && theEvent.KeyCode == 8)
            {
                global::GalroVex.ModMain2.OpenRxComp(new object(), new EventArgs());
                return;
            }
            // The non-short-circuit | evaluates both flags. The shortcuts in this block work with
            // either Control or Command held.
            if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask) | theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask))
            {
                var Cnt = (FrmClipController)Window.WindowController;
                bool booUnhighlight;
                switch (theEvent.KeyCode)
                {
                    // The shortcut toggles selection: if any rubric is highlighted, all are
                    // cleared; only when none is highlighted are all selected.
                    case 0:
                        // A (Select all)
                        booUnhighlight = false;
                        for (int cnt = 0; cnt <= Cnt.aRubric.GetUpperBound(0); cnt++)
                        {
                            if (Cnt.aRubric[cnt].bHighlight)
                            {
                                booUnhighlight = true;
                                break;
                            }
                        }

                        if (booUnhighlight)
                        {
                            Cnt.SelectNone();
                        }
                        else
                        {
                            Cnt.SelectAll();
                        }

                        break;
                    case 8:
                        // C   <- CB
                        ((frmClip)Window).CopyCliptoCB();
                        break;
                    case 2:
                        // D  <- delete
                        Cnt.DeleteRubric();
                        break;
                    case 13:
                        // W  <- Close
                        Cnt.Close();
                        break;
                    case 6:
                        // Z (Undo)
                        Cnt.UndoAction();
                        // After one undo, the undo button is disabled.
                        Cnt.BUndo.Enabled = false;
                        break;
                }
            }
            else if (!theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask))
            {
                // No command modifier
                switch (theEvent.KeyCode)
                {
                    // Without Command, both delete keys remove the highlighted rubrics through the
                    // controller.
                    case 51:
                    // backspace (mac del)
                    case 117:
                        // delete forward (windows)
                        ((FrmClipController)Window.WindowController).DeleteRubric();
                        break;
                    // DrawRect starts at index -sl1.IntValue, so a slider value of -5 starts
                    // drawing at rubric 5. Lowering the value by one therefore moves the view down
                    // by one rubric, and raising it moves the view up.
                    case 125:
                        // v Down (move to next Position)
                        var sl5 = ((frmClip)Window).sl1;
                        var cc1 = sl5.IntValue;
                        sl5.IntValue = cc1 - 1;
                        break;
                    case 126:
                        // ^ Up} (move to previous position)
                        var sl6 = ((frmClip)Window).sl1;
                        var cc2 = sl6.IntValue;
                        sl6.IntValue = cc2 + 1;
                        break;
                    // Page keys move the slider ten steps in the same direction as the arrow keys.
                    case 121:
                        // next page (According to Wi9ndows VK_NEXT)
                        var sl7 = ((frmClip)Window).sl1;
                        sl7.IntValue -= 10;
                        break;
                    case 116:
                        // prior page (According to Windows VK_Prior)
                        var sl8 = ((frmClip)Window).sl1;
                        sl8.IntValue += 10;
                        break;
                    // Home jumps to the slider maximum and End to its minimum, that is, the first
                    // and last starting positions.
                    case 115:
                        // Home (According to windows)
                        ((frmClip)Window).sl1.IntValue = (int)((frmClip)Window).sl1.MaxValue;
                        break;
                    case 119:
                        // End (According to windows)
                        ((frmClip)Window).sl1.IntValue = (int)((frmClip)Window).sl1.MinValue;
                        break;
                    // Key codes 8 and 14 toggle Caused and Eliminated on the highlighted rubrics,
                    // per the ChangeParameter comments.
                    case 8:
                        ChangeParameter(8);
                        break;
                    case 14:
                        ChangeParameter(14);
                        break;
                    // Each pair of codes maps to one weight, and ChangeParameter always receives
                    // the first code of the pair. Following the ChangeParameter comment, 29 and
                    // 18–21, 23 set weights 0–5.
                    case 18:
                    case 83:
                        ChangeParameter(18);
                        break;
                    case 19:
                    case 84:
                        ChangeParameter(19);
                        break;
                    case 20:
                    case 85:
                        ChangeParameter(20);
                        break;
                    case 21:
                    case 86:
                        ChangeParameter(21);
                        break;
                    case 23:
                    case 87:
                        ChangeParameter(23);
                        break;
                    case 29:
                    case 82:
                        ChangeParameter(29);
                        break;
                }

                // The whole frame is redrawn after any key reaches this branch, handled or not, so
                // weight and flag changes show at once.
                SetNeedsDisplayInRect(Frame);
            }
            else
            {
                // Remaining modifiers
                switch (theEvent.KeyCode)
                {
                    case 51:
                    // Backspace (Mac Del)
                    case 117:
                        // Forward Del (Windows)
                        ((FrmClipController)Window.WindowController).DeleteRubric();
                        break;
                }
            }
        }

        /// <summary>
        /// Applies one change to every highlighted rubric in the controller; each continue moves on
        /// to the next rubric. Eliminated and RuleOut exclude each other: switching one on clears
        /// the other, while switching one off leaves the other alone.
        /// </summary>
        private void ChangeParameter(ushort nParam)
        {
            foreach (CBRubric r in ((FrmClipController)Window.WindowController).aRubric)
            {
                if (r.bHighlight)
                {
                    // Weight 0-5 = keys 29,18-21,23
                    // 8 = Toggle C  - Caused
                    // 14 = Toggle E - Eliminated
                    // 15 = Toggle R - Ruledout
                    switch (nParam)
                    {
                        case 29:
                        case 82:
                            {
                                r.Weight = 0;
                                continue;
                            }

                        case 18:
                        case 83:
                            {
                                r.Weight = 1;
                                continue;
                            }

                        case 19:
                        case 84:
                            {
                                r.Weight = 2;
                                continue;
                            }

                        case 20:
                        case 85:
                            {
                                r.Weight = 3;
                                continue;
                            }

                        case 21:
                        case 86:
                            {
                                r.Weight = 4;
                                continue;
                            }

                        case 23:
                        case 87:
                            {
                                r.Weight = 5;
                                continue;
                            }

                        // Example: a rubric with RuleOut set that receives code 14 becomes Elim
                        // true and RuleOut false.
                        case 14:
                            {
                                r.Elim = !r.Elim;
                                if (r.Elim)
                                {
                                    r.RuleOut = false;
                                }

                                continue;
                            }

                        case 8:
                            {
                                r.Caus = !r.Caus;
                                continue;
                            }

                        case 15:
                            {
                                r.RuleOut = !r.RuleOut;
                                if (r.RuleOut)
                                {
                                    r.Elim = false;
                                }

                                continue;
                            }
                    }
                }
            }
        }

        // Mouse Responder
        public override void MouseDown(NSEvent theEvent)
        {
            // Stored before any test, so the popup position reflects this click even when nothing
            // is hit.
            msedn = theEvent.LocationInWindow;
            // MouseDown only acts when the 1048576 modifier bit is set. Plain clicks do nothing
            // here; selection happens in MouseUp.
            if (((long)theEvent.ModifierFlags & 1048576L) == 1048576L)
            {
                // Rubric popup
                foreach (RubricRect rr in lc)
                {
                    // Only rectangles with NRemedy of -1 count here, so a click on a remedy falls
                    // through to the remedy popup loop below.
                    if (IsInRect(theEvent.LocationInWindow, rr.RLocation) && rr.NRemedy == -1)
                    {
                        FrmClipController Cnt = ((FrmClipController)(theEvent.Window.WindowController));



                        CGPoint p;
                        // Unless the 262144 modifier bit is also set, every other highlight is
                        // cleared, so the menu acts on the clicked rubric alone; with that bit
                        // set, the clicked rubric is added to the current selection.
                        if (((long)theEvent.ModifierFlags & 262144L) == 0L)
                        {
                            foreach (CBRubric t in Cnt.aRubric)
                                t.bHighlight = false;
                        }

                        Cnt.aRubric[rr.NRubric].bHighlight = true;
                        // The click point is converted into the coordinates of this view's
                        // grandparent and then flipped against this view's height before being
                        // handed to OpenMenu.
                        p = ConvertPointFromView(theEvent.LocationInWindow, Superview.Superview);
                        p.Y = Frame.Height - p.Y;
                        OpenMenu(p);

                        // Returning here means a rubric hit never also opens a remedy popup.
                        return;
                    }
                }

                // Remedy Popup
                foreach (RemedyHotSpot r in rhs)
                {
                    // The first hotspot that contains the click wins. Its remedy, rubric index and
                    // lOrdRef are copied into the popup, and the title is taken from that rubric's
                    // text.
                    if (IsInRect(theEvent.LocationInWindow, r.R))
                    {
                        rpuv.nPopUpValue = 1;
                        rpuv.Rx = r.rRem;
                        rpuv.nCounter = r.nCtr;
                        rpuv.lOrdRef = r.lOrdref;
                        var Cnt = (FrmClipController)Window.WindowController;
                        rpuv.sTitle = Cnt.aRubric[rpuv.nCounter].sRubric;
                        // Called directly rather than from a timer, so the popup shows within this
                        // same click.
                        TmrPopup_Tick();
                        break;
                    }
                }
            }
        }


        // Remedy Responder
        // Uodated 02/05/2019 Part of {Separate repetition grid Font and colours}
        internal void TmrPopup_Tick()
        {
            var h = new ModDeclare.Hyper();
            try
            {
                // Does nothing unless MouseDown has set nPopUpValue to 1.
                if (rpuv.nPopUpValue == 1)
                {

                    // For tab indexes 1 and 5, the popup tag is reset to the rubric index;
                    // CalcWindowHeight later appends to it with "|".
                    if (ModDeclare.nTabCtlIndex == 1)
                    {
                        rpuv.sTag = rpuv.nCounter.ToString();
                    }
                    else if (ModDeclare.nTabCtlIndex == 5)
                    {
                        rpuv.sTag = rpuv.nCounter.ToString();
                    }
                    new NSStringAttributes().Font = ModDeclare.fFont;
                    // Finds the remedy row by abbreviation, case-insensitively, because both sides
                    // are lower-cased. The query is parameterised, and the command and adapter are
                    // kept in shared ModDeclare fields.
                    ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM Remedies WHERE lower(Abbreviation)=@abbr;", ModDeclare.SQLiteConnection1);
                    ModDeclare.SQLiteCommand1.Parameters.AddWithValue("@abbr", rpuv.Rx.SRem.ToLower());
                    var dt = new System.Data.DataTable();
                    ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                    ModDeclare.SQLiteDataAdapter1.Fill(dt);
                    System.Data.DataView dv = new System.Data.DataView(dt);

                    if (dv.Count > 0)
                    {
                        // With a match, the tag becomes, for example, "3|Long#Common".
                        // CalcWindowHeight splits it on "|" and shows the second part as "Long,
                        // Common".
                        rpuv.sTag += "|" + dv[0]["Long_name"] + "#" + dv[0]["Common name"];
                    }
                    // The view and table are disposed once the names have been copied into the
                    // tag, since nothing else reads them.
                    dv.Dispose();
                    dt.Dispose();
                    var l = 0.0f;
                    var t = 0f;
                    var h1 = 0f;
                    // The height is computed before positioning because the top edge depends on
                    // it.
                    h1 = CalcWindowHeight();

                    // If the popup would run past the frame top, it is pinned to end there. With
                    // Frame.Height 500, msedn.Y 450 and h1 100, t = 400; otherwise t is msedn.Y -
                    // 2.
                    t = (float)(msedn.Y + h1 > Frame.Height ? Frame.Height - h1 : msedn.Y - 2);

                    if (ModDeclare.nTabCtlIndex == 1)
                    {
                        // In the repetition tab the popup is one column wide. It sits at x 0
                        // unless there is more than one column and h.Rect.Left lies past the first
                        // column's width, in which case it moves one column right. Its height is
                        // h1 scaled by nDPIy.
                        l =
                            ModDeclare.nRepColumns <= 1 |
                            h.Rect.Left <= Frame.Width / ModDeclare.nRepColumns
                                ? 0
                                : (float)(Frame.Width / ModDeclare.nRepColumns);
                        rpuv.SetFrameOrigin(new CGPoint(Convert.ToInt32(l), Convert.ToInt32(t)));
                        rpuv.SetFrameSize(new CGSize(
                            Frame.Width / ModDeclare.nRepColumns,
                            Convert.ToInt32(h1 * ModDeclare.nDPIy)));
                    }
                    else if (ModDeclare.nTabCtlIndex == 5)
                    {
                        // This uses the same placement rule as the repetition tab, but with the
                        // column count of tab index 5.
                        l =
                        ModDeclare.nRepSrchColumns <= 1 |
                        h.Rect.Left <= Frame.Width / ModDeclare.nRepSrchColumns
                            ? 0
                            : (float)(Frame.Width / ModDeclare.nRepSrchColumns);
                        rpuv.SetFrameOrigin(new CGPoint(Convert.ToInt32(l), Convert.ToInt32(t)));
                        rpuv.SetFrameSize(new CGSize(
                            Frame.Width / ModDeclare.nRepSrchColumns,
                            Convert.ToInt32(h1 * ModDeclare.nDPIy)));
                    }

                    // The popup is shown and redrawn only after its origin and size are set.
                    rpuv.Hidden = false;
                    rpuv.SetNeedsDisplayInRect(rpuv.Frame);
                }
            }
            catch (Exception ex)
            {
                var sx = ex.Message;
            }
        }


        /// <summary>
        /// Estimates the popup height in points. It starts rr.Y near the frame top and moves it
        /// down by the height of each line the popup shows (tag, names, then sources or authors),
        /// then returns Frame.Height - rr.Y + 20. Any exception yields 100. In the single-source
        /// branch it also appends "|author" to rpuv.sTag, so calling it twice without resetting the
        /// tag appends twice.
        /// </summary>
        internal int CalcWindowHeight()
        {
            try
            {
                var tabm = new ModDeclare.MyFont();
                var tabs = new ModDeclare.MyFont();
                // Both pane fonts are loaded, with defaults of 16 and 14, but only the sub font is
                // used for measuring below.
                ModLoadSave.LoadFontSettings("Remedy Pane Main Font", 16, ref tabm);
                ModLoadSave.LoadFontSettings("Remedy Pane Sub Font", 14, ref tabs);
                var l = 0;
                var i = 0;
                var s = "";
                // A placeholder remedy with every field -1, used if reading the popup's remedy
                // fails.
                var lsr = new Remedy(-1, -1, -1, -1, -1, -1);
                CGRect r, rr; r = new CGRect(); rr = new CGRect();
                CGSize z; z = new CGSize();
                // REMEDY
                NSStringAttributes[] rs = new NSStringAttributes[4];
                r.X = 0;

                r.Width = Frame.Width - 1;
                r.Y = 0;
                r.Height = Frame.Height - 1;

                // When no popup is pending, rr stays at its default Y of 0 and the method falls
                // through to return Frame.Height + 20.
                if (rpuv.nPopUpValue == 1)
                {
                    ModDeclare.dvAuth.Sort = "Author number";
                    s = rpuv.Rx.SRem;

                    try
                    {
                        lsr = rpuv.Rx;
                    }
                    catch
                    {
                        lsr = new Remedy(-1, -1, -1, -1, -1, -1);
                    }

                    // The four measuring styles all use the sub font: underlined for headings,
                    // plain for author lines, slanted for titles, plain for magazine and year.
                    ModMain.SetColorFont(tabs);
                    NSFont font = NSFont.FromFontName(tabs.Name, tabs.Size);
                    rs[0] = new NSStringAttributes { Font = font };

                    rs[0].SetUnderlineStyle(NSUnderlineStyle.ByWord, NSUnderlinePattern.Solid, false);

                    font = NSFont.FromFontName(tabs.Name, tabs.Size);
                    rs[1] = new NSStringAttributes
                    {
                        Font = font
                    };

                    font = NSFont.FromFontName(tabs.Name, tabs.Size);
                    rs[2] = new NSStringAttributes
                    {
                        Font = font,
                        Obliqueness = 0.3f
                    };

                    font = NSFont.FromFontName(tabs.Name, tabs.Size);
                    rs[3] = new NSStringAttributes
                    {
                        Font = font
                    };

                    r.X = 0;
                    r.Width = rpuv.Frame.Width;
                    r.Y = 0;
                    r.Height = Frame.Height;
                    // do desc
                    r.Height = rs[0].Font.CapHeight;

                    // rr.Y starts 4 points below the frame top and drops by the tag's measured
                    // height, with 10 as the minimum line height.
                    CGSize o = ((NSString)rpuv.sTag).StringSize(rs[0]);
                    rr.X = 0;
                    rr.Y = Frame.Height - 4;
                    rr.Width = rpuv.Frame.Width - 5;
                    rr.Height = o.Height;
                    rr.Y -= rr.Height;
                    if (rr.Height < 10)
                    {
                        rr.Height = 10;
                    }

                    // One more primary-font line is allowed for the remedy abbreviation when it is
                    // not empty.
                    if (s.Length > 0)
                    {
                        rr.Y -= rs[0].Font.PointSize;
                    }

                    // When the tag has a "|" part from the database lookup, the long and common
                    // names take one more line.
                    if (Convert.ToString(rpuv.sTag).Split("|".ToCharArray()).GetLength(0) > 1)
                    {
                        s = rpuv.sTag.Split("|".ToCharArray())[1].Replace("#", ", ");
                        if (rr.Height < 10)
                        {
                            rr.Height = 10;
                        }

                        if (s.Length > 0)
                        {
                            rr.Y -= rs[0].Font.PointSize;
                        }
                    }


           
                    // Missing author or publication views give the same fallback height of 100 as
                    // a failure.
                    if ((ModDeclare.dvAuth == null))
                    {
                        return 100;
                    }

                    if ((ModDeclare.dvPub == null))
                    {
                        return 100;
                    }

                    // There are three layouts. Remedies with library entries list publications;
                    // chapter 2600 or bVersion2 without library entries lists authors; anything
                    // else shows the single source author.
                    if (ModDeclare.nLoadedChapter == 2600 || ModDeclare.bVersion2 || lsr.ILibCt > 0)
                    {
                        // The "Source" heading takes one line before the publication entries.
                        if (lsr.ILibCt > 0)
                        {
                            s = ModLocal.GetLocalString("Source");
                            if (rr.Height < 10)
                            {
                                rr.Height = 10;
                            }

                            if (s.Length > 0)
                            {
                                rr.Y -= rs[0].Font.PointSize;
                            }

                            // The chapter passed to GetPublication is lOrdRef / 1000000, so
                            // lOrdRef 12003456 gives chapter 12. Publications that are not found,
                            // have no author ID or have an excluded author add no height.
                            for (int j = 0; j < lsr.ILibCt; j++)
                            {
                                if (ModDeclare.nTabCtlIndex == 1)
                                    l = ModMain2.GetPublication(lsr.ILibNum + j, (int)(rpuv.lOrdRef / 1000000L));
                                else if (ModDeclare.nTabCtlIndex == 5)
                                    l = ModMain2.GetPublication(lsr.ILibNum + j, (int)(rpuv.lOrdRef / 1000000L));
                                i = ModDeclare.dvPub.Find(l);
                                if (i > -1 && !global::System.Convert.IsDBNull(ModDeclare.dvPub[i]["Author ID"]) && ModDeclare.asAuthEx.IndexOf(Convert.ToInt32(ModDeclare.dvPub[i]["Author ID"])) == -1)
                                {
                                    s = ModMain.NulltoBlank(ModDeclare.dvPub[i]["Author"]);
                                    if (!global::System.Convert.IsDBNull(ModDeclare.dvPub[i]["Author ID"]))
                                    {
                                        s += " (" + ModDeclare.dvPub[i]["Author ID"] + ")";
                                    }

                                    // Each shown publication takes the author line at x 0, the
                                    // title slanted at x 10, the magazine at x 15 and, if present,
                                    // the year, each measured at the current width.
                                    rr.X = 0;
                                    rr.Height = ModMain.TextHeight(new NSAttributedString(s, rs[1]), rr.Width);
                                    rr.Y -= rr.Height;
                                    if (rr.Height < 10)
                                    {
                                        rr.Height = 10;
                                    }

                                    s = ModMain.NulltoBlank(ModDeclare.dvPub[i]["Title"]);

                                    rr.X = 10;
                                    rr.Height = ModMain.TextHeight(new NSAttributedString(s, rs[2]), rr.Width);
                                    rr.Y -= rr.Height;
                                    if (rr.Height < 10)
                                    {
                                        rr.Height = 10;
                                    }

                                    s = ModMain.NulltoBlank(ModDeclare.dvPub[i]["Magazine"]);

                                    rr.X = 15;
                                    rr.Height = ModMain.TextHeight(new NSAttributedString(s, rs[3]), rr.Width);

                                    rr.Y -= rr.Height;
                                    if (rr.Height < 10)
                                    {
                                        rr.Height = 10;
                                    }

                                    s = ModMain.NulltoBlank(ModDeclare.dvPub[i]["Year"]);
                                    if (s.Length > 0)
                                    {
                                        rr.Height = ModMain.TextHeight(new NSAttributedString(s, rs[3]), rr.Width);
                                        rr.Y -= rr.Height;
                                    }

                                    rr.X = 15;


                                    rr.Height += z.Height;
                                    if (rr.Height < 10)
                                    {
                                        rr.Height = 10;
                                    }

                                    // Once rr.Y drops below zero the popup already fills the
                                    // frame, so further entries are not measured.
                                    if (rr.Y < 0)
                                    {
                                        break;
                                    }
                                }
                            }
                            return (int)(Frame.Height - rr.Y + 20);
                        }
                        else
                        {
                            if (lsr.IAuCt > 0)
                            {
                                // A remainder above 8999 selects a single author looked up through
                                // aAuth. For example, ICodeRem 29123 gives 9123 and takes this
                                // path, while 23950 gives 3950 and takes the per-author loop.
                                if (lsr.ICodeRem % 10000 > 8999)
                                {
                                    i = ModDeclare.dvAuth.Find(ModDeclare.aAuth[lsr.IAuNum]);
                                    if (i > -1 && ModDeclare.asAuthEx.IndexOf(ModDeclare.aAuth[lsr.IAuNum]) == -1)
                                    {
                                        s = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode36_str);
                                        if (s.Length > 0)
                                        {
                                            z = new NSString(s).StringSize(rs[0]);
                                        }

                                        if (rr.Height < 10)
                                        {
                                            rr.Height = 10f;
                                        }

                                        if (s.Length > 0)
                                        {
                                            rr.Y -= z.Height;
                                        }

                                        if (!global::System.Convert.IsDBNull(ModDeclare.dvAuth[i]["Author Name"]))
                                        {
                                            rr.X = 0;
                                            // rr.Y is moved back up by the x-height plus 2, then
                                            // lowered by the author name's height, so the name
                                            // shares space with the heading line.
                                            rr.Y = rr.Top + rs[0].Font.XHeight + 2;
                                            rr.Width = rpuv.Frame.Width - 5;
                                            rr.Height = 50;
                                            s = ModDeclare.dvAuth[i]["Author Name"].ToString();
                                            if (s.Length > 0)
                                            {
                                                z = new NSString(s).StringSize(rs[1]);
                                            }

                                            rr.Height += z.Height;
                                            if (rr.Height < 10)
                                            {
                                                rr.Height = 10;
                                            }

                                            if (s.Length > 0)
                                            {
                                                rr.Y -= z.Height;
                                            }
                                        }
                                    }

                                    return (int)(Frame.Height - rr.Y + 20);
                                }
                                else
                                {
                                    // For book 26, author IDs are IAuNum + j directly; otherwise
                                    // GetAuthor maps each slot through the loaded chapter.
                                    // Excluded authors add no height.
                                    for (int j = 0; j < lsr.IAuCt; j++)
                                    {
                                        if (ModDeclare.nLoadedBook == 26)
                                            l = lsr.IAuNum + j;
                                        else
                                            l = ModMain2.GetAuthor(lsr.IAuNum + j, ModDeclare.nLoadedChapter);
                                        i = ModDeclare.dvAuth.Find(l);
                                        if (i > -1 && ModDeclare.asAuthEx.IndexOf(l) == -1)
                                        {
                                            s = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode36_str);
                                            if (s.Length > 0)
                                            {
                                                z = new NSString(s).StringSize(rs[0]);
                                            }

                                            if (rr.Height < 10)
                                            {
                                                rr.Height = 10f;
                                            }

                                            if (s.Length > 0)
                                            {
                                                rr.Y -= z.Height;
                                            }

                                            if (!global::System.Convert.IsDBNull(ModDeclare.dvAuth[i]["Author Name"]))
                                            {
                                                rr.X = 0;
                                                rr.Y = rr.Top + rs[0].Font.XHeight * 2 + 2;
                                                rr.Width = rpuv.Frame.Width - 5;
                                                rr.Height = 50f;
                                                s = ModDeclare.dvAuth[i]["Author Name"].ToString();
                                                if (s.Length > 0)
                                                {
                                                    z = new NSString(s).StringSize(rs[1]);
                                                }

                                                rr.Height += z.Height;
                                                if (rr.Height < 10)
                                                {
                                                    rr.Height = 10;
                                                }

                                                if (s.Length > 0)
                                                {
                                                    rr.Y -= z.Height;
                                                }
                                            }
                                        }

                                        // The loop stops if rr.Y has risen above the frame.
                                        if (rr.Y > Frame.Height)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            return (int)(Frame.Height - rr.Y + 20);
                        }
                    }
                    else
                    {
                        // The single source author comes from ICodeSrc. It is measured the same
                        // way, and its name, or an empty string, is appended to the tag after a
                        // "|".
                        l = lsr.ICodeSrc;
                        i = ModDeclare.dvAuth.Find(l);
                        s = "";
                        if (i > -1 && ModDeclare.asAuthEx.IndexOf(l) == -1)
                        {
                            s = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode36_str);
                            if (s.Length > 0)
                            {
                                z = new NSString(s).StringSize(rs[0]);
                            }

                            if (rr.Height < 10)
                            {
                                rr.Height = 10f;
                            }

                            if (s.Length > 0)
                            {
                                rr.Y -= z.Height;
                            }

                            if (!global::System.Convert.IsDBNull(ModDeclare.dvAuth[i]["Author Name"]))
                            {
                                rr.X = 0;
                                rr.Y = rr.Top + rs[0].Font.PointSize * 2 + 2;
                                rr.Width = rpuv.Frame.Width - 5;
                                rr.Height = 50f;
                                s = ModDeclare.dvAuth[i]["Author Name"].ToString();
                                if (s.Length > 0)
                                {
                                    z = new NSString(s).StringSize(rs[1]);
                                }

                                rr.Height += z.Height;
                                if (rr.Height < 10)
                                {
                                    rr.Height = 10;
                                }

                                if (s.Length > 0)
                                {
                                    rr.Y -= z.Height;
                                }
                            }
                        }

                        rpuv.sTag += "|" + s;
                        try
                        {
                            return (int)(Frame.Height - rr.Y + 20);
                        }
                        catch
                        {
                            return 100;
                        }
                    }
                }

                // Reached when nPopUpValue is not 1; see the note at its check.
                return (int)(Frame.Height - rr.Y + 20);


            }
            catch
            {
                return 100;
            }
        }



        /// <summary>
        /// Returns true only for points strictly inside r; a point exactly on an edge counts as
        /// outside. Callers pass window coordinates, and the rectangles in lc and rhs include the
        /// superview offsets added in DrawRect.
        /// </summary>
        private bool IsInRect(CGPoint pt, CGRect r)
        {
            CGPoint pi = ConvertPointToView(pt, this);


            if (pi.X > r.Left && pi.X < r.Right && pi.Y > r.Top && pi.Y < r.Bottom)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public override void MouseUp(NSEvent theEvent)
        {
            // Will check whether one rubric has been marked.
            // if it is so it will Mark the range
            FrmClipController cnt; cnt = (FrmClipController)theEvent.Window.WindowController;
            // With the 0x20000 modifier bit set, the click extends the selection. The rubric under
            // the pointer is the start, and the first other highlighted rubric from the top of the
            // list is the other end.
            if (((long)theEvent.ModifierFlags & 0x20000) == 0x20000)
            {
                //On initial shift
                long l;

                long endsel = -1;
                long startsel = -1;
                var sr = cnt.aRubric;
                // Only rubric-text rectangles set startsel; clicking a remedy or empty space
                // leaves it at -1 and returns below.
                foreach (RubricRect rr in lc)
                {
                    l = rr.NRubric;
                    if (IsInRect(theEvent, rr.RLocation))
                    {
                        if (rr.OnRubric)
                        {
                            startsel = l;
                            break;
                        }
                    }
                }

                l = 0;
                while (l < sr.GetLength(0))
                {
                    if (sr[l].bHighlight)
                    {
                        if (l != startsel)
                        {
                            endsel = l;
                            break;
                        }
                    }

                    l = (long)(l + 1L);
                }

                // With no other highlight, the range covers just the clicked rubric.
                if (endsel == -1)
                {
                    endsel = startsel;
                }

                if (startsel == -1)
                {
                    return;
                }
                // Highlight rubrics

                if (endsel < startsel)
                {
                    l = endsel;
                    while (l <= startsel)
                    {
                        sr[l].bHighlight = true;
                        l = (long)(l + 1L);
                    }
                }
                else
                {
                    l = endsel;
                    while (l >= startsel)
                    {
                        sr[l].bHighlight = true;
                        l = (long)(l - 1L);
                    }
                }

                SetNeedsDisplayInRect(Frame);
            }
            else
            {
                // booF is true when the 0x40000 modifier bit is clear. In that case every rubric
                // not under the pointer is unhighlighted, and only the clicked rubric is toggled.
                bool booF;
                booF = ((long)theEvent.ModifierFlags & 0x40000) == 0;

                foreach (RubricRect rr in lc)
                {
                    var l =
                        rr.NRubric;
                    if (IsInRect(theEvent, rr.RLocation))
                    {
                        if (rr.OnRubric)
                        {
                            // Clicking a highlighted rubric without the modifier unhighlights it,
                            // because this toggles rather than sets.
                            cnt.aRubric[l].bHighlight = !cnt.aRubric[l].bHighlight;
                            SetNeedsDisplayInRect(Frame);
                        }
                    }
                    else
                    {
                        if (booF)
                        {
                            if (rr.OnRubric)
                            {
                                cnt.aRubric[l].bHighlight = false;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The wheel is forwarded to the window's slider, which scrolls the same way the arrow keys
        /// do.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
            ((frmClip)Window).sl1.ScrollWheel(theEvent);

        }

        // Drag responder
        // https://stackoverflow.com/questions/48452223/drag-and-drop-in-macos-with-swift
        // https://developer.apple.com/library/archive/documentation/Cocoa/Conceptual/DragandDrop/SupportingDragandDrop/SupportingDragandDrop.html#//apple_ref/doc/uid/20000994-BAJDFACE

        public override NSDraggingSession BeginDraggingSession(NSDraggingItem[] items, NSEvent evnt, INSDraggingSource source) => base.BeginDraggingSession(items, evnt, source);
        public override NSDragOperation DraggingEntered(NSDraggingInfo sender) => base.DraggingEntered(sender);

        /// <summary>
        /// Each drag event rebuilds the shared ModDeclare.dragCBRubric list and starts a session
        /// with one 10×10 Copy.png item for the entry under the pointer and one per highlighted
        /// rubric. The Contains check keeps a rubric from being listed twice.
        /// </summary>
        public override void MouseDragged(NSEvent theEvent)
        {
            NSImage img = new NSImage(ModDeclare.sResPath + "images/Copy.png");
            ModDeclare.dragCBRubric = new List<CBRubric>();

            var nsdis = new List<NSDraggingItem>();
            foreach (RubricRect rr in lc)
            {
                if (IsInRect(theEvent, rr.RLocation))
                {
                    // The entry under the mouse goes first. If it is already highlighted, the
                    // loop over highlights below gives it its drag item but does not add it again.
                    ModDeclare.dragCBRubric.Add(((FrmClipController)Window.WindowController).aRubric[rr.NRubric]);
                    if (((FrmClipController)Window.WindowController).aRubric[rr.NRubric].bHighlight)
                        break;

                    nsdis.Add(new NSDraggingItem(img));
                    nsdis[nsdis.Count - 1].DraggingFrame = new CGRect(0, 0, 10, 10);
                    break;
                }
            }

            var c = (FrmClipController)Window.WindowController;

            // Without a rubric array there is nothing to drag, so no session starts.
            if (c.aRubric == null)
                return;
            try
            {
                foreach (var r in c.aRubric) {
                    if (r == null)
                        continue;
                    if (r.bHighlight)
                    {
                        if (!ModDeclare.dragCBRubric.Contains(r))
                            ModDeclare.dragCBRubric.Add(r);
                        nsdis.Add(new NSDraggingItem(img));
                        nsdis[nsdis.Count - 1].DraggingFrame = new CGRect(0, 0, 10, 10);
                    }
                }
                BeginDraggingSession(nsdis.ToArray(), theEvent, this);

            }
            catch (Exception ex)
            {
                var s = ex.Message;
            }
        }

        /// <summary>
        /// Entering the view hides the remedy popup, so it closes when the pointer comes back.
        /// </summary>
        public override void MouseEntered(NSEvent theEvent)
        {
            if (!rpuv.Hidden)
            {
                rpuv.Hidden = true;
            }
        }

        /// <summary>
        /// Same test as the point overload, taking the event's window location.
        /// </summary>
        private bool IsInRect(NSEvent e, CGRect r)
        {
            CGPoint pi = ConvertPointToView(e.LocationInWindow, this);
            if (pi.X > r.Left && pi.X < r.Right && pi.Y > r.Top && pi.Y < r.Bottom)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    

        // Draw Responder
        // Updated 16/03/2019
        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);


            // The background is filled with the shared clipboard colour before anything else. z is
            // then reused as the fill colour for highlighted rubrics.
            NSColor z = ModDeclare.cCBBackCol;
            z.SetFill();
            z.DrawSwatchInRect(Bounds);
            z = NSColor.FromRgb(255, 127, 127);

            // When ModDeclare.aSymptom is null, only the background is drawn.
            if (ModDeclare.aSymptom == null)
            {
                return;
            }

            NSString s = new NSString("W");
            nfloat hofs = 0;
            nfloat vofs = 0;

            nfloat iLeft; nfloat iTop;
            
            // iLeft and iTop are the drawing cursor. Y grows upward, so the first line starts one
            // primary point size plus 4 below the frame's bottom edge value, and each new line
            // lowers iTop.
            nfloat iWidth = Frame.Width - 4;
            nfloat iHffr = attrRub1.Font.PointSize - hofs;
            
            iLeft = Frame.Left + 2;
            iTop = Frame.Bottom - attrRub1.Font.PointSize - 4;
            // The superview's origin is added to the stored hit rectangles so they compare against
            // the window coordinates used by IsInRect.
            nfloat sLeft = Superview.Frame.Left;
            nfloat sTop = Superview.Frame.Top;
            nfloat sWidth = Superview.Frame.Width;
            nfloat sHeight = Superview.Frame.Height;
            // The hit lists are cleared here and refilled only for rubrics actually drawn, so the
            // mouse handlers never see rectangles from an earlier frame.
            lc.Clear();
            rhs.Clear();
            Remedy r;
            CBRubric rb;
            CBRubric[] aRb;

            bool exclL; bool booExc;
            string auti = "";

            booExc = false;
            CGSize sz;
            RubricRect frRR;

            var cnt = (FrmClipController)Window.WindowController;
            aRb = cnt.aRubric;


            s = new NSString("E");
            // The width of "E" in the small font is the width of each of the three marker columns:
            // weight, E or R, and C.
            nfloat in4 = s.StringSize(attrSmall).Width;
            if (aRb != null)
            {
                if (aRb.GetLength(0) > 0)
                {

                    // Starting at -sl1.IntValue means negative slider values skip that many
                    // rubrics; positive values only produce null rows that draw nothing and do not
                    // move the cursor.
                    for (long k = -cnt.Window.sl1.IntValue; k < aRb.GetLength(0); k++)
                    {
                        if (k > -1)
                        {
                            rb = aRb[k];
                        }
                        else
                            rb = null;

                        if (rb!=null)
                        {
                            // exclL records whether a data file exists for the rubric's chapter,
                            // named with five digits, e.g. lOrdRef 12003456 gives "SDA00012". It
                            // decides how author numbers and exclusions are worked out below.
                            exclL = ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDA" + (rb.lOrdRef / 1000000L).ToString("00000"));
                            s = new NSString(rb.Weight.ToString());

                            s.DrawInRect(new CGRect(iLeft, iTop + sTop - nPre, iWidth, iHffr), attrSmall);
                            iLeft += in4;
                            // E takes precedence over R in the second column; ChangeParameter
                            // keeps the two flags from being set together anyway.
                            if (rb.Elim)
                            {
                                s = new NSString("E");
                                s.DrawInRect(new CGRect(iLeft, iTop + sTop - nPre, iWidth, iHffr), attrSmall);
                            }
                            else if (rb.RuleOut)
                            {
                                s = new NSString("R");
                                s.DrawInRect(new CGRect(iLeft, iTop + sTop - nPre, iWidth, iHffr), attrSmall);
                            }

                            iLeft += in4;
                            if (rb.Caus)
                            {
                                s = new NSString("C");
                                s.DrawInRect(new CGRect(iLeft, iTop + sTop - nPre, iWidth, iHffr), attrSmall);
                            }

                            iLeft += in4;
                            
                            // Rubric
                            string sbook = "";
                            // An optional "Book, Chapter, " prefix is drawn in the primary font
                            // ahead of the nodes.
                            if (ModDeclare.bShowBkCb)
                                sbook = rb.Book + ", ";
                            if (ModDeclare.bShowChapCb)
                                sbook += rb.Chapter + ", ";
                            s = new NSString(sbook + rb.sRubric);


                            z.SetFill();

                            CGSize sz2 = new CGSize();
                            
                            // The highlight box width adds the prefix and first node in the
                            // primary font to the remaining nodes in the secondary font. It is
                            // filled before the text so the text draws on top of it.
                            if (rb.bHighlight)
                            {
                                nfloat w2 = 0;
                                sz2 = s.StringSize(attrRub1);
                                s = new NSString(sbook);
                                
                                var s0 = new StringBuilder();
                                if (rb.sNode[0].Length > 0)
                                {
                                    s0.Append(rb.sNode[0]);
                                    if (rb.sNode[1].Length > 0)
                                    {
                                        s0.Append(",");
                                    }
                                }

                                w2 = new NSString(s.ToString() + s0.ToString()).StringSize(attrRub1).Width;
                                s0 = new StringBuilder();
                                for (int q = 1; q < 5; q++)
                                {
                                    if (rb.sNode[q].Length > 0)
                                    {
                                        s0.Append(rb.sNode[q]);
                                        if (q < 4)
                                        {
                                            s0.Append(", ");
                                        }
                                    }
                                }

                                if (s0.ToString().EndsWith(", "))
                                {
                                    s0.Replace(", ", ": ", s0.ToString().LastIndexOf(", "), 2);
                                }
                                else if (s0.ToString().EndsWith(","))
                                {
                                    s0.Replace(",", ": ", s0.ToString().LastIndexOf(","), 1);
                                }
                                else
                                {
                                    s0.Append(": ");
                                }
                                w2 += new NSString(s0.ToString()).StringSize(attrRub2).Width;

                                NSBezierPath.FillRect(new CGRect(iLeft, iTop + sTop - 4, w2, sz2.Height));
                            }

                            s = new NSString(sbook);
                            var v = new StringBuilder();
                            // The first node gets a trailing ", " only when a second node follows.
                            if (rb.sNode[0].Length > 0)
                            {
                                v.Append(rb.sNode[0]);
                                if (rb.sNode[1].Length > 0)
                                {
                                    v.Append(", ");
                                }
                            }

                            s = new NSString(s.ToString() + v);
                            
                            sz = s.StringSize(attrRub1);

                            s.DrawInRect(new CGRect(iLeft, iTop + sTop - nPri, iWidth, sz.Height), attrRub1);

                            // The hit rectangle starts as the prefix and first node. When the
                            // cursor passes within 10 of the right edge, it wraps to 16 ×
                            // nIndentFactor on a new line.
                            frRR = new RubricRect(new CGRect(iLeft + sLeft, iTop + sTop, sz.Width, sz.Height), k, true);
                            iLeft += 2 + sz.Width;
                            if (iLeft > iWidth - 10)
                            {
                                iLeft = (nfloat)(16 * ModDeclare.nIndentFactor);
                                iTop -= 2 + sz.Height;
                            }

                            // Nodes 1–4 are joined, and the last separator becomes ": ". For
                            // example, ["Head","pain","left","",""] gives "pain, left, " and then
                            // "pain, left: ". A non-empty node 4 gets no separator, so ": " is
                            // appended instead.
                            v = new StringBuilder();
                            for (int q = 1; q < 5; q++)
                            {
                                if (rb.sNode[q].Length > 0)
                                {
                                    v.Append(rb.sNode[q]);
                                    if (q < 4)
                                    {
                                        v.Append(", ");
                                    }
                                }
                            }

                            if (v.ToString().EndsWith(", "))
                            {
                                v.Replace(", ", ": ", v.ToString().LastIndexOf(", "), 2);
                            }
                            else if (v.ToString().EndsWith(","))
                            {
                                v.Replace(",", ": ", v.ToString().LastIndexOf(","), 1);
                            }
                            else
                                v.Append(": ");

                            iTop += vofs;
                            s = new NSString(v.ToString());
                            sz = s.StringSize(attrRub2);

                            s.DrawInRect(new CGRect(iLeft, iTop + sTop - nSec, iWidth, sz.Height), attrRub2);
                            // When secondary text exists, the rubric's hit rectangle widens to
                            // cover it and shifts down by nSec.
                            if (sz.Width > 0)
                            {
                                frRR = new RubricRect(new CGRect(frRR.RLocation.Left, frRR.RLocation.Top - nSec,
                                                                 frRR.RLocation.Width + sz.Width,
                                                                 frRR.RLocation.Height), k, true);
                            }

                            lc.Add(frRR);
                            // After the rubric text, wrapped lines restart at x 42, the remedy
                            // indent.
                            iLeft += new NSString(" ").StringSize(attrRub2).Width + sz.Width;
                            if (iLeft > iWidth - 10)
                            {
                                iLeft = 42;
                                iTop -= 2 + sz.Height;
                            }

                            // The optional "(n)" shows how many remedies the rubric holds, whether
                            // or not they are drawn.
                            if (ModDeclare.bShowRemCountClip)
                            {
                                s = new NSString(string.Format("({0})", rb.oRem.Count));
                                sz = s.StringSize(attrRub2);

                                s.DrawInRect(new CGRect(iLeft, iTop - nSec, sz.Width, sz.Height), attrRub2);
                                iLeft += new NSString(" ").StringSize(attrRub2).Width + sz.Width;
                                if (iLeft > iWidth - 10)
                                {
                                    iLeft = 42;
                                    iTop -= 2 + sz.Height;
                                }
                            }

                            if (!((frmClip)Window).bShowClipNoRem)
                            {
                                iTop -= vofs;
                                for (int q = 0; q < rb.oRem.Count; q++)
                                {
                                    r = rb.oRem[q];

                                    // For each remedy, auti is the author number drawn after it
                                    // and booExc hides the remedy entirely. Both are reset for
                                    // every remedy.
                                    auti = "";
                                    booExc = false;
                                    int chap = (int)(rb.lOrdRef / 1000000L);
                                    if (ModDeclare.bShowAuthors)
                                    {
                                        int aak;

                                        if (exclL)
                                        {
                                            // ICodeSrc of -3 means the author number is IAuNum
                                            // itself. It is shown unless that number is excluded
                                            // or negative.
                                            if (r.ICodeSrc == -3)
                                            {
                                                aak = r.IAuNum;
                                                booExc = ModDeclare.asAuthEx.IndexOf(aak) > -1;
                                                if (!booExc && aak > -1)
                                                {
                                                    auti = aak.ToString();
                                                }
                                            }
                                            else if (r.IAuNum == -1)
                                            {
                                                auti = "";
                                                booExc = false;
                                            }
                                            else if (r.IAuCt < 2)
                                            {
                                                // A single author in book 26 is IAuNum directly.
                                                // Above 8999 it is only checked for exclusion and
                                                // gets no number. Otherwise GetAuthor maps it
                                                // through the chapter.
                                                if (ModDeclare.nLoadedBook == 26)
                                                {
                                                    aak = r.IAuNum;
                                                    booExc = ModDeclare.asAuthEx.IndexOf(aak) > -1;
                                                    if (!booExc && aak > -1)
                                                    {
                                                        auti = aak.ToString();
                                                    }
                                                }
                                                else if (r.IAuNum > 8999)
                                                {
                                                    aak = r.IAuNum;
                                                    booExc = ModDeclare.asAuthEx.IndexOf(aak) > -1;
                                                }
                                                else
                                                {
                                                    aak = ModMain2.GetAuthor(r.IAuNum, chap);
                                                    booExc = ModDeclare.asAuthEx.IndexOf(aak) > -1;
                                                    if (!booExc && aak > -1)
                                                    {
                                                        auti = aak.ToString();
                                                    }
                                                }
                                            }
                                            else if (r.IAuCt > 1)
                                            {
                                                // With several authors, the remedy is hidden only if
                                                // every found author is excluded. auti keeps the
                                                // last non-excluded author; with more than one, it
                                                // becomes "-1". For example, authors 10, 11 and 12
                                                // with 11 excluded give cct 2 and "-1", drawn as a
                                                // small square.
                                                booExc = true;
                                                int cct = 0;
                                                for (int w2 = 0; w2 < r.IAuCt; w2++)
                                                {
                                                    aak = ModMain2.GetAuthor(r.IAuNum + w2, chap);
                                                    if (aak > -1)
                                                    {
                                                        if (ModDeclare.asAuthEx.IndexOf(aak) < 0)
                                                        {
                                                            cct += 1;
                                                        }

                                                        booExc = booExc && ModDeclare.asAuthEx.IndexOf(aak) > -1;
                                                        if (ModDeclare.asAuthEx.IndexOf(aak) < 0)
                                                        {
                                                            auti = aak.ToString();
                                                        }
                                                    }
                                                }

                                                if (cct > 1)
                                                    auti = "-1";
                                            }
                                        }
                                        else if (r.ICodeSrc != -1)
                                        {
                                            booExc = ModDeclare.asAuthEx.IndexOf(r.ICodeSrc) > -1;
                                            if (booExc == false)
                                            {
                                                var aa = r.ICodeSrc;
                                                auti = aa.ToString();
                                            }
                                        }
                                    }
                                    else
                                    if (exclL)
                                    {
                                        if (r.IAuCt < 2)
                                        {
                                            int aak;

                                            if (ModDeclare.nLoadedBook == 26)
                                            {
                                                aak = r.IAuNum;
                                                booExc = ModDeclare.asAuthEx.IndexOf(aak) > -1;
                                                if (!booExc && aak > -1)
                                                {
                                                    auti = aak.ToString();
                                                }
                                            }
                                            else if (r.IAuNum > 8999)
                                            {
                                                aak = r.IAuNum;
                                                booExc = ModDeclare.asAuthEx.IndexOf(aak) > -1;
                                            }
                                            else
                                            {
                                                aak = ModMain2.GetAuthor(r.IAuNum, chap);
                                                booExc = ModDeclare.asAuthEx.IndexOf(aak) > -1;
                                            }
                                        }
                                        else if (r.IAuCt > 1)
                                        {
                                            booExc = true;
                                            for (int ii = 0; ii < r.IAuCt; ii++)
                                            {
                                                int aak = ModMain2.GetAuthor(r.IAuNum + ii, chap);
                                                booExc = booExc && ModDeclare.asAuthEx.IndexOf(aak) > -1;
                                            }
                                        }
                                    }
                                    else if (r.ICodeSrc != -1)
                                    {
                                        booExc = ModDeclare.asAuthEx.IndexOf(r.ICodeSrc) > -1;
                                    }

                                    if (!booExc)
                                    {
                                        // Evaluate if the remedy will fit in the
                                        // if the Text is beyond the right edge then
                                        if (iLeft >= iWidth - 30)
                                        {
                                            iLeft = 42;
                                            iTop -= 2 + AppKit.NSStringDrawing.StringSize(r.SRem, attr1).Height;
                                        }

                                        // The grade is ICodeRem / 10000, so 31234 gives grade 3.
                                        // Grade 2 uses attr2 as written, grades 3–5 are
                                        // upper-cased in their own styles, and anything else uses
                                        // attr1.
                                        switch (r.ICodeRem / 10000)
                                        {
                                            case 2:
                                                v = new StringBuilder(r.SRem);
                                                s = new NSString(v.ToString());

                                                sz = s.StringSize(attr2);

                                                s.DrawInRect(
                                                    new CGRect(iLeft, iTop - nRx, iWidth, sz.Height), attr2);
                                                break;
                                            case 3:
                                                v = new StringBuilder(r.SRem.ToUpper());
                                                s = new NSString(v.ToString());
                                                sz = s.StringSize(attr3);

                                                s.DrawInRect(
                                                    new CGRect(iLeft, iTop - nRx, iWidth, sz.Height), attr3);
                                                break;
                                            case 4:
                                                v = new StringBuilder(r.SRem.ToUpper());
                                                s = new NSString(v.ToString());
                                                sz = s.StringSize(attr4);

                                                s.DrawInRect(
                                                    new CGRect(iLeft, iTop - nRx, iWidth, sz.Height), attr4);
                                                break;
                                            case 5:
                                                v = new StringBuilder(r.SRem.ToUpper());
                                                s = new NSString(v.ToString());
                                                sz = s.StringSize(attr5);

                                                s.DrawInRect(
                                                    new CGRect(iLeft, iTop - nRx, iWidth, sz.Height), attr5);
                                                break;
                                            default:
                                                v = new StringBuilder(r.SRem);
                                                s = new NSString(v.ToString());
                                                sz = s.StringSize(attr1);

                                                s.DrawInRect(
                                                    new CGRect(iLeft, iTop - nRx, iWidth, sz.Height), attr1);
                                                break;
                                        }

                                        // Remedy hotspot
                                        lc.Add(new RubricRect(new CGRect(iLeft + sLeft, iTop + sTop, sz.Width, sz.Height),
                                            k, q, false));
                                        rhs.Add(new RemedyHotSpot(new CGRect(iLeft + sLeft, iTop + sTop, sz.Width, sz.Height),
                                        r, (int)k, rb.lOrdRef));

                                        iLeft += sz.Width;
                                        
                                        // With the chapter data file, "-1" draws a 6×6 square in
                                        // the attr1 colour in place of a number. Other values draw
                                        // as a superscript raised by half its height.
                                        if (exclL)
                                        {
                                            if (string.Compare(auti, "-1") != 0)
                                            {
                                                s = new NSString(auti);
                                                sz = s.StringSize(attrSuper);
                                                s.DrawInRect(new CGRect(iLeft, iTop - nRx + (sz.Height / 2), iWidth, sz.Height),
                                                    attrSuper);
                                                iLeft += sz.Width;
                                            }
                                            else
                                            {
                                                attr1.ForegroundColor.SetFill();
                                                NSBezierPath.FillRect(new CGRect(iLeft, iTop - nRx + 10, 6, 6));
                                                iLeft += 10;
                                            }
                                        }
                                        else
                                        {
                                            s = new NSString(auti);
                                            sz = s.StringSize(attrSuper);
                                            s.DrawInRect(new CGRect(iLeft, iTop - nRx + (sz.Height / 2), iWidth, sz.Height),
                                                attrSuper);
                                            iLeft += sz.Width;
                                        }
                                    }

                                    // Every remedy but the last is followed by ", " in the attr1
                                    // style.
                                    if (q < rb.oRem.Count - 1)
                                    {
                                        s = new NSString(", ");
                                        sz = s.StringSize(attr1);
                                        s.DrawInRect(new CGRect(iLeft, iTop - nRx, iWidth, sz.Height), attr1);
                                        iLeft += sz.Width;
                                    }
                                }
                            }

                            // Each rubric begins on a new line at x 2. The drop uses the height of
                            // the last drawn string measured in the primary font.
                            iLeft = 2;
                            iTop -= 2 + s.StringSize(attrRub1).Height;
                            // The rubric's Y is stored flipped against the frame height, using the
                            // same nPri offset its text was drawn with.
                            aRb[k].Y = (float)(Frame.Height - (iTop + sTop - nPri));

                            // Drawing stops once the next line would fall below the bottom of the
                            // view.
                            if (iTop + iHffr < 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The menu acts on the highlighted rubrics, or on every rubric when none is highlighted.
        /// The menu receives this view as its owner and pops up with its first item placed at p.
        /// </summary>
        internal void OpenMenu(CGPoint p)
        {
            var f = new RightClickCBMenu();
            var lr = new List<CBRubric>();
            var cnt = (FrmClipController)Window.WindowController;

            foreach (var r in cnt.aRubric)
                if (r.bHighlight)
                    lr.Add(r);
            if (lr.Count > 0)
                f.rb = lr.ToArray();

            else
                f.rb = cnt.aRubric;

            f.owner = this;
            f.PopUpMenu(f.ItemAt(0), p, this);
        }
    }
}
