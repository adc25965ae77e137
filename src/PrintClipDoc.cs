/*
 * Lays out and prints a clipboard's rubric list as an AppKit view that paginates itself. The
 * constructor runs CalculatePages once against the given print info. That method walks every
 * rubric with a running y position, nTop, and records each page's first and last rubric index in
 * nRangeFr and nRangeTo. During printing, KnowsPageRange reports the page count and RectForPage
 * loads the requested page's index range into nPrintFrom and nPrintTo. DrawRect then draws the
 * header and that slice of rubrics, and Drawremedies lays out each rubric's remedy names inline.
 * Both layout passes read fonts, flags and rubrics from the controller held in f.
 */
using System;
using System.Linq;
using CoreGraphics;
using AppKit;
using Foundation;

namespace GalroVex
{
	internal class PrintClipDoc : NSView
	{
        /// <summary>
        /// Count of recorded page starts, set after CalculatePages; defaults to 1.
        /// </summary>
        int nPages = 1;
        /// <summary>
        /// These start as the controller's chosen range, and CalculatePages reads nPrintTo to
        /// decide whether another page may start. RectForPage later overwrites both with the
        /// current page's inclusive rubric indices for DrawRect.
        /// </summary>
        int nPrintFrom, nPrintTo;
        /// <summary>
        /// Parallel lists: entry k holds the first and the last rubric index of page k+1.
        /// </summary>
        System.Collections.Generic.List<int> nRangeFr, nRangeTo;
        /// <summary>
        /// Controller that supplies aRubric, the bShowDetail and bShowInfo switches, Index for the
        /// clipboard number, the window's bShowClipNoRem and the starting range.
        /// </summary>
        FrmClipController f;
        /// <summary>
        /// Sets no controller or range lists; only the two-argument constructor paginates.
        /// </summary>
        public PrintClipDoc()
        {
        }

        /// <summary>
        /// The order matters: the range fields and both lists must exist before CalculatePages,
        /// which reads nPrintTo and appends to the lists.
        /// </summary>
        public PrintClipDoc(FrmClipController aF, NSPrintInfo ps)
        {
            f = aF;
            nPrintFrom = f.nPrintFrom;
            nPrintTo = f.nPrintTo;

            nRangeFr = new System.Collections.Generic.List<int>();
            nRangeTo = new System.Collections.Generic.List<int>();

            CalculatePages(ps);
            // The page count is taken from the starts list; CalculatePages ends by closing any
            // open page, so both lists have the same length.
            nPages = nRangeFr.Count();
        }


        public override void Print(NSObject sender)
        {
            base.Print(sender);
        }

        /// <summary>
        /// Returning true tells AppKit that this view paginates itself. Pages are numbered from 1
        /// through nPages.
        /// </summary>
        public override bool KnowsPageRange(ref NSRange aRange)
        {
            aRange = new NSRange(1, nPages);
            return true;
        }

        /// <summary>
        /// pageNumber is 1-based, so page 2 reads entry 1 of each list. The indices stored here are
        /// what DrawRect draws next. The frame is first resized to the paper so that the returned
        /// full-paper rectangle lies inside the view.
        /// </summary>
        public override CGRect RectForPage(nint pageNumber)
        {
            nPrintFrom = (int)nRangeFr[(int)pageNumber - 1];
            nPrintTo = (int)nRangeTo[(int)pageNumber - 1];

            NSPrintOperation printOp = NSPrintOperation.CurrentOperation;
            if (Frame.Size != (CGSize)printOp.PrintInfo.PaperSize)
            {
                SetFrameSize((CGSize)printOp.PrintInfo.PaperSize);
            }
            return new CGRect(new CGPoint(0.0f, 0.0f), (CGSize)printOp.PrintInfo.PaperSize);
        }

        /// <summary>
        /// Finds page breaks by repeating DrawRect's header and rubric spacing with a running nTop,
        /// where larger y is higher on the page. Text placement is measured from the paper
        /// rectangle. After each rubric, if nTop has dropped below oy, that rubric closes the
        /// current page and nTop returns to the top of the rubric area.
        /// </summary>
        void CalculatePages(NSPrintInfo ps)
        {


            if (Frame.Size != (CGSize)ps.PaperSize)
            {
                SetFrameSize((CGSize)ps.PaperSize);
            }

            CGRect r = new CGRect(new CGPoint(0.0f, 0.0f), Frame.Size);

            // Only half of each print-info margin is used. With 72-point margins, leftMargin is
            // 36, ox is 72 and oy is 72. Text spans r.Width - ox, and oy is the lowest y a page
            // may reach.
            nfloat leftMargin = (nfloat)ps.LeftMargin / (nfloat)2.0F;
            nfloat topMargin = (nfloat)ps.TopMargin / (nfloat)2.0F;
            nfloat ox = leftMargin + (nfloat)ps.RightMargin / (nfloat)2.0F;
            nfloat oy = topMargin + (nfloat)ps.BottomMargin / (nfloat)2.0F;

            // i is declared outside the loop so that the closing step after the try can use the
            // last index reached.
            int i = 0;

            float nTop = 0.0f;
            CGRect r2 = new CGRect();

            bool b = false;

            Mono.Data.Sqlite.SqliteConnection cnn = null;
            System.Data.DataTable dt = default(System.Data.DataTable);
            System.Data.DataView aTable = null;

            NSStringAttributes attr1  = new NSStringAttributes();
            // This local f shadows the controller field, so the controller is reached as this.f
            // below. Slot 0 holds the primary font, which sizes the header and rubric text; slot 2
            // holds the remedy font, which sizes every remedy style.
            var f = new ModDeclare.MyFont[4];
            ModLoadSave.LoadFontSettings("Font Clipboard " + (this.f.Index + 1) + " Primary", ModDeclare.nFontSize[0], ref f[0]);
            ModLoadSave.LoadFontSettings("Font Clipboard " + (this.f.Index + 1) + " Secondary", ModDeclare.nFontSize[1], ref f[1]);
            ModLoadSave.LoadFontSettings("Font Clipboard " + (this.f.Index + 1) + " Remedy", ModDeclare.nFontSize[2], ref f[2]);
            // Remedy styles: index 0 is black and 4 points smaller, used for the text after a
            // name; indices 1 to 5 take colours fntCol[0] to fntCol[4]. Drawremedies picks the
            // index from a remedy's grade and uses 1 for separators.
            NSStringAttributes[] attr = new NSStringAttributes[6];
            attr[0] = new NSStringAttributes { ForegroundColor = NSColor.Black, Font = NSFont.FromFontName(f[2].Name, f[2].Size - 4) };
            attr[1] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[0], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };
            attr[2] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[1], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };
            attr[3] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[2], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };
            attr[4] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[3], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };
            attr[4].SetUnderlineStyle((NSUnderlineStyle)1L, (NSUnderlinePattern)0, false);
            // since 'attr[4].SetUnderlineStyle(NSUnderlineStyle.Single, NSUnderlinePattern.Solid, false);'
            // did not work because the first parameter is (and only permits) NSUnderlineStyle.Single which equals decimal 1

            attr[5] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[4], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };

            NSColor.Black.SetStroke();
            // Other sizes derive from fz. With fz = 12, the title line is 14.4, the detailed title
            // 16.4, rubric text 13 and the spacing font 11.
            float fz = f[0].Size;

            try
            {
                string draw_str = null;

                attr1.Font = NSFont.FromFontName(f[0].Name, fz);
                draw_str = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode53_str);

                // The first header line is top-aligned at the halved top margin, using its
                // measured height.
                r2.X = r.Left + leftMargin;
                r2.Height = ((NSString)draw_str).StringSize(attr1).Height;
                r2.Y = r.Bottom - topMargin - ((NSString)draw_str).StringSize(attr1).Height;
                r2.Width = r.Width - ox;

                if (b)
                    NSColor.Red.SetStroke();
                else
                    NSColor.Black.SetStroke();

                ((NSString)draw_str).DrawInRect(r2, attr1);

                // Uses only the file name of the saved document, or an empty string when there is
                // none.
                if (ModDeclare.SaveFileName.Length > 0)
                    draw_str = System.IO.Path.GetFileName(ModDeclare.SaveFileName);
                else
                    draw_str = "";

                // This strips a trailing ".cdt" only when it begins four characters from the end.
                // For "case.cdt" (length 8), IndexOf gives 4, and 4+1 equals 8-3, so the result is
                // "case". If ".cdt" is absent, IndexOf gives -1 and the test fails, since names of
                // 3 characters or fewer are skipped.
                if (draw_str.Length > 3 && draw_str.IndexOf(".cdt", StringComparison.CurrentCultureIgnoreCase) + 1 == draw_str.Length - 3)
                    draw_str = draw_str.Substring(0, draw_str.Length - 4);

                // Y becomes the previous rectangle's Y plus its Height, so this line starts at the
                // first line's top edge.
                r2.X = r.Left + leftMargin;
                r2.Y = r2.Bottom;
                r2.Height = attr1.Font.PointSize;
                r2.Width = r.Width + ox;
                ((NSString)draw_str).DrawInRect(r2, attr1);

                attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz * 1.2f));

                draw_str = "";

                // Show details:
                if (this.f.bShowDetail)
                {
                    attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz * 1.2f + 2));

                    // The query runs only when cases.db exists in the document path. The command
                    // and adapter are stored in the shared ModDeclare fields. Only the first row
                    // is used, as "last name, first name. Date Time". With no rows, only the
                    // clipboard label line below is drawn.
                    if (System.IO.File.Exists(ModDeclare.sDocPath + "cases.db"))
                    {
                        cnn = new Mono.Data.Sqlite.SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
                        cnn.Open();
                        ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM ([Current Patient] INNER JOIN Patient ON Patient.[unique id]=[Current Patient].[Patient unique id]) LEFT JOIN Consultation ON Consultation.[unique id]=[Current Patient].[Visit unique id];", cnn);
                        dt = new System.Data.DataTable("CaseTable");
                        ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                        ModDeclare.SQLiteDataAdapter1.Fill(dt);
                        aTable = new System.Data.DataView(dt);
                        if (aTable.Count > 0)
                        {
                            draw_str = aTable[0]["last name"].ToString() + ", " + aTable[0]["first name"].ToString() + ". " + aTable[0]["Date"].ToString() + " " + aTable[0]["Time"].ToString();
                        }
                        cnn.Close();
                    }

                    // The clipboard number is 1-based: Index 0 prints as 1.
                    draw_str += System.Environment.NewLine + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature7_str) + " " + Convert.ToString(this.f.Index + 1);

                    r2.X = r.Left + leftMargin;
                    r2.Y = r.Bottom - topMargin - attr1.Font.PointSize;
                    r2.Height = attr1.Font.PointSize;
                    r2.Width = r.Width - ox;
                    ((NSString)draw_str).DrawInRect(r2, attr1);
                }
                else
                {
                    draw_str = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature7_str) + " " + Convert.ToString(this.f.Index + 1);

                    r2.X = r.Left + leftMargin;
                    r2.Y = r.Bottom - topMargin;
                    r2.Height = attr1.Font.PointSize;
                    r2.Width = r.Width - ox;
                    ((NSString)draw_str).DrawInRect(r2, attr1);
                }
                attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz + (float)1));

                // The top 15% of the page is reserved for the header. For example, with a height
                // of 792 and topMargin 36, nTop is 673.2 - 36 = 637.2, and after the next line,
                // with a 13-point font, it is 621.6.
                nTop = (float)((double)r.Bottom * 0.85 - (double)topMargin);

                nTop -= (float)(attr1.Font.PointSize * 1.2F);

                r2.X = r.Left + leftMargin;
                r2.Width = r.Width - ox;

                // The first page always starts at rubric 0, whatever nPrintFrom the controller
                // held.
                nRangeFr.Add(0);

                // Every rubric is walked, not only the chosen range, so the page indices match
                // positions in aRubric.
                for (i = 0; i < this.f.aRubric.GetLength(0); i++)
                {
                    r2.X = r.Left + leftMargin;
                    r2.Width = r.Width - ox;

                    attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz + (float)1));

                    draw_str = "";

                    // With info shown, the prefix looks like "Repertory Mind, Eliminative, Weight
                    // 3: " ahead of the rubric text, with each flag and the weight added only when
                    // set.
                    if (this.f.bShowInfo)
                    {
                        attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (float)attr1.Font.PointSize);

                        draw_str = this.f.aRubric[Convert.ToInt32(i)].Book + " ";
                        draw_str += this.f.aRubric[Convert.ToInt32(i)].Chapter;

                        if (this.f.aRubric[Convert.ToInt32(i)].Elim)
                            draw_str += ", Eliminative";

                        if (this.f.aRubric[Convert.ToInt32(i)].Caus)
                            draw_str += ", Causative";

                        if (this.f.aRubric[Convert.ToInt32(i)].RuleOut)
                            draw_str += ", Rule Out";

                        if (this.f.aRubric[Convert.ToInt32(i)].Weight > 1)
                            draw_str += ", Weight " + this.f.aRubric[Convert.ToInt32(i)].Weight.ToString();

                        draw_str += ": ";
                    }
                    draw_str += this.f.aRubric[Convert.ToInt32(i)].sRubric;

                    // Empty text takes no vertical space, but the page-break test below still runs
                    // for it.
                    if (draw_str.Length > 0)
                    {
                        r2.Y = nTop;
                        r2.Height = attr1.Font.PointSize;
                        r2.Width = r.Width - ox;
                        // Size is replaced by the unwrapped measured size, so Width now holds the
                        // full one-line text width used by the next test.
                        r2.Size = ((NSString)draw_str).StringSize(attr1);

                        if (r2.Width < r.Width - ox)
                        {
                            nTop -= (float)attr1.Font.PointSize;
                        }
                        else
                        {
                            // Simulates word wrap by splitting on spaces and measuring each word
                            // plus a space. When x plus the word's width passes the right limit, x
                            // returns to the left margin and nTop drops by one word height. After
                            // the last word, nTop drops once more for the final line.
                            CGSize size;
                            var strs = draw_str.Split(' ');
                            size = draw_str.StringSize(attr1);

                            foreach (string temp in strs)
                            {
                                draw_str = temp + " ";
                                size = draw_str.StringSize(attr1);
                                if (r2.X + size.Width > r.Width - ox)
                                {
                                    r2.X = r.Left + leftMargin;
                                    nTop -= (float)size.Height;
                                }
                                r2.X += size.Width;
                                r2.Width = (nfloat)size.Width;
                            }
                            nTop -= (float)size.Height;
                        }

                        attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz - 1));
                        r2.X = r.Left + leftMargin;

                        nTop -= (float)attr1.Font.PointSize;

                        // Remedies are laid out unless the window's bShowClipNoRem is set.
                        // Drawremedies starts 10 points right of r2's left edge, wraps back to x =
                        // 50, and writes its final y back into nTop.
                        if (this.f.Window.bShowClipNoRem == false)
                        {
                            nTop -= ((float)r2.Height) * 0.9f;

                            this.Drawremedies(Convert.ToInt32(i), (float)r2.Left + 10, 50F, nTop + (float)attr1.Font.PointSize, ref nTop, this.f.aRubric[Convert.ToInt32(i)].sNode, r, attr);

                            nTop -= (float)attr1.Font.PointSize * 0.4F;
                        }

                        nTop -= (float)attr1.Font.PointSize;

                        r2.X = r.Left + leftMargin;
                        r2.Y = nTop;
                    }
                    // The test runs after the rubric is laid out, so a rubric that crosses oy
                    // still belongs to the page it ends. A new start is added only while i is
                    // below nPrintTo. For example, a break at i = 4 with nPrintTo 10 closes page 0
                    // to 4 and opens a page at 5.
                    if (nTop < oy)
                    {
                        nRangeTo.Add(i);
                        if (i < nPrintTo)
                            nRangeFr.Add(i + 1);
                        nTop = (float)((double)r.Bottom * 0.85 - (double)topMargin);
                    }
                }

            }
            catch (Exception exc)
            {
                // On an error, the message is shown and the pages recorded so far are kept.
                ModMain.ShowMessage(exc.Message + " in fP.CalculatePages", "Vision");
            }
            // This closes a page that is still open. After a full loop, i equals the array length,
            // one past the last index, and DrawRect's bound check stops there. With no rubrics,
            // this yields a single page, 0 to 0, that draws no rubrics.
            if (nRangeFr.Count() > nRangeTo.Count())
                nRangeTo.Add(i);
        }

        /// <summary>
        /// Draws one printed page: the white background, the header, then rubrics nPrintFrom
        /// through nPrintTo as set by RectForPage. The margins come from the current print
        /// operation and are halved as in CalculatePages.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            nfloat leftMargin;
            nfloat topMargin;
            nfloat ox;
            nfloat oy;

            NSPrintOperation printOp = NSPrintOperation.CurrentOperation;

            leftMargin = (nfloat)printOp.PrintInfo.LeftMargin / (nfloat)2.0F;
            topMargin = (nfloat)printOp.PrintInfo.TopMargin / (nfloat)2.0F;
            ox = leftMargin + (nfloat)printOp.PrintInfo.RightMargin / (nfloat)2.0F;
            oy = topMargin + (nfloat)printOp.PrintInfo.BottomMargin / (nfloat)2.0F;

            float nTop;
            CGRect r = new CGRect();

            bool b = false;

            Mono.Data.Sqlite.SqliteConnection cnn = null;
            System.Data.DataTable dt = default(System.Data.DataTable);
            System.Data.DataView aTable = null;

            NSStringAttributes attr1 = new NSStringAttributes();
            var f = new ModDeclare.MyFont[4];
            ModLoadSave.LoadFontSettings("Font Clipboard " + (this.f.Index + 1) + " Primary", ModDeclare.nFontSize[0], ref f[0]);
            ModLoadSave.LoadFontSettings("Font Clipboard " + (this.f.Index + 1) + " Secondary", ModDeclare.nFontSize[1], ref f[1]);
            ModLoadSave.LoadFontSettings("Font Clipboard " + (this.f.Index + 1) + " Remedy", ModDeclare.nFontSize[2], ref f[2]);
            NSStringAttributes[] attr = new NSStringAttributes[6];
            attr[0] = new NSStringAttributes { ForegroundColor = NSColor.Black, Font = NSFont.FromFontName(f[2].Name, f[2].Size - 4) };
            attr[1] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[0], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };
            attr[2] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[1], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };
            attr[3] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[2], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };
            attr[4] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[3], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };
            attr[4].SetUnderlineStyle((NSUnderlineStyle)1L, (NSUnderlinePattern)0, false);
            // since 'attr[4].SetUnderlineStyle(NSUnderlineStyle.Single, NSUnderlinePattern.Solid, false);'
            // did not work because the first parameter is (and only permits) NSUnderlineStyle.Single which equals decimal 1

            attr[5] = new NSStringAttributes { ForegroundColor = ModDeclare.fntCol[4], Font = NSFont.FromFontName(f[2].Name, f[2].Size) };
            NSColor.Black.SetStroke();
            float fz = f[0].Size;

            if (Frame.Size != (CGSize)printOp.PrintInfo.PaperSize)
            {
                SetFrameSize((CGSize)printOp.PrintInfo.PaperSize);
            }

            // The dirty rectangle is filled white before any text so that the page starts blank.
            base.DrawRect(dirtyRect);

            NSColor.White.SetFill();
            NSBezierPath rect = new NSBezierPath();
            rect.AppendPathWithRect(dirtyRect);
            rect.Fill();

            try
            {
                string draw_str;

                attr1.Font = NSFont.FromFontName(f[0].Name, fz);
                draw_str = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.HardCode53_str);

                // Header positions here are measured from dirtyRect rather than from the view
                // bounds.
                r.X = dirtyRect.Left + leftMargin;
                r.Height = ((NSString)draw_str).StringSize(attr1).Height;
                r.Y = dirtyRect.Bottom - topMargin - ((NSString)draw_str).StringSize(attr1).Height;
                r.Width = dirtyRect.Width - ox;

                if (b)
                    NSColor.Red.SetStroke();
                else
                    NSColor.Black.SetStroke();

                ((NSString)draw_str).DrawInRect(r, attr1);

                if (ModDeclare.SaveFileName.Length > 0)
                    draw_str = System.IO.Path.GetFileName(ModDeclare.SaveFileName);
                else
                    draw_str = "";

                // Same ".cdt" stripping as in CalculatePages.
                if (draw_str.Length > 3 && draw_str.IndexOf(".cdt", StringComparison.CurrentCultureIgnoreCase) + 1 == draw_str.Length - 3)
                    draw_str = draw_str.Substring(0, draw_str.Length - 4);

                r.X = dirtyRect.Left + leftMargin;
                r.Y = r.Bottom;
                r.Height = ((NSString)draw_str).StringSize(attr1).Height;
                r.Width = dirtyRect.Width + ox;

                if (b)
                    NSColor.Red.SetStroke();

                ((NSString)draw_str).DrawInRect(r, attr1);
                attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz * 1.2f));
                if (b)
                    NSColor.Black.SetStroke();

                draw_str = "";

                // Show details:
                if (this.f.bShowDetail)
                {
                    attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz * 1.2f + 2));

                    if (System.IO.File.Exists(ModDeclare.sDocPath + "cases.db"))
                    {
                        cnn = new Mono.Data.Sqlite.SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
                        cnn.Open();
                        ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * FROM ([Current Patient] INNER JOIN Patient ON Patient.[unique id]=[Current Patient].[Patient unique id]) LEFT JOIN Consultation ON Consultation.[unique id]=[Current Patient].[Visit unique id];", cnn);
                        dt = new System.Data.DataTable("CaseTable");
                        ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                        ModDeclare.SQLiteDataAdapter1.Fill(dt);
                        aTable = new System.Data.DataView(dt);
                        if (aTable.Count > 0)
                        {
                            draw_str = aTable[0]["last name"].ToString() + ", " + aTable[0]["first name"].ToString() + ". " + aTable[0]["Date"].ToString() + " " + aTable[0]["Time"].ToString();
                        }
                        cnn.Close();
                    }

                    draw_str += System.Environment.NewLine + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature7_str) + " " + Convert.ToString(this.f.Index + 1);

                    r.X = dirtyRect.Left + leftMargin;
                    r.Height = ((NSString)draw_str).StringSize(attr1).Height;
                    // The detail block is measured as a whole, name line plus clipboard label, and
                    // placed 1.6 × topMargin below the top so that both lines sit above the rubric
                    // area.
                    r.Y = dirtyRect.Bottom - topMargin * 1.6F - r.Height;
                    r.Width = dirtyRect.Width - ox;
                    ((NSString)draw_str).DrawInRect(r, attr1);
                }
                else
                {
                    draw_str = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Feature7_str) + " " + Convert.ToString(this.f.Index + 1);

                    r.X = dirtyRect.Left + leftMargin;
                    r.Y = dirtyRect.Bottom - topMargin;
                    r.Height = attr1.Font.PointSize;
                    r.Width = dirtyRect.Width - ox;
                    ((NSString)draw_str).DrawInRect(r, attr1);
                }

                attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz + (float)1));

                // Uses the same starting nTop as CalculatePages, so the first rubric on each page
                // lines up with the pagination pass.
                nTop = (float)((double)dirtyRect.Bottom * 0.85 - (double)topMargin);

                nTop -= (float)attr1.Font.PointSize * 1.2F;

                r.X = dirtyRect.Left + leftMargin;
                r.Width = dirtyRect.Width - ox;

                if (nPrintFrom > 0)
                {
                    var tmp = this.f.aRubric[nPrintFrom - 1].Y;
                }

                // The range is inclusive, and the bound check ends the loop when nPrintTo is one
                // past the last index, as the final page records.
                for (int i = nPrintFrom; i <= nPrintTo; i++)
                {
                    // Reads as i > GetUpperBound(0).
                    if (i <= this.f.aRubric.GetUpperBound(0) == false)
                        break;

                    r.X = dirtyRect.Left + leftMargin;
                    r.Width = dirtyRect.Width - ox;

                    attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz + (float)1));

                    draw_str = "";

                    if (this.f.bShowInfo)
                    {
                        attr1.Font = NSFont.FromFontName(attr1.Font.FontName, attr1.Font.PointSize);

                        draw_str = this.f.aRubric[Convert.ToInt32(i)].Book + " ";
                        draw_str += this.f.aRubric[Convert.ToInt32(i)].Chapter;

                        if (this.f.aRubric[Convert.ToInt32(i)].Elim)
                            draw_str += ", Eliminative";

                        if (this.f.aRubric[Convert.ToInt32(i)].Caus)
                            draw_str += ", Causative";

                        if (this.f.aRubric[Convert.ToInt32(i)].RuleOut)
                            draw_str += ", Rule Out";

                        if (this.f.aRubric[Convert.ToInt32(i)].Weight > 1)
                            draw_str += ", Weight " + this.f.aRubric[Convert.ToInt32(i)].Weight.ToString();

                        draw_str += ": ";
                    }
                    draw_str += this.f.aRubric[Convert.ToInt32(i)].sRubric;

                    if (draw_str.Length > 0)
                    {
                        r.Y = nTop;
                        r.Height = attr1.Font.PointSize;
                        r.Width = dirtyRect.Width - ox;
                        r.Size = ((NSString)draw_str).StringSize(attr1);

                        // When the text fits on one line, it is drawn in its measured rectangle at
                        // nTop.
                        if (r.Width < dirtyRect.Width - ox)
                        {
                            ((NSString)draw_str).DrawInRect(r, attr1);
                            nTop -= (float)attr1.Font.PointSize;
                        }
                        else
                        {
                            CGSize size;
                            var strs = draw_str.Split(' ');
                            size = draw_str.StringSize(attr1);

                            // Otherwise each word is drawn at the running x and nTop, using the
                            // same wrap rule as CalculatePages.
                            foreach (string temp in strs)
                            {
                                draw_str = temp + " ";
                                size = draw_str.StringSize(attr1);
                                if (r.X + size.Width > dirtyRect.Width - ox)
                                {
                                    r.X = dirtyRect.Left + leftMargin;
                                    nTop -= (float)size.Height;
                                }
                                ((NSString)(draw_str)).DrawAtPoint(new CGPoint(r.X, nTop), attr1);
                                r.X += size.Width;
                                r.Width = (nfloat)size.Width;
                            }
                            nTop -= (float)size.Height;
                        }

                        attr1.Font = NSFont.FromFontName(attr1.Font.FontName, (fz - 1));
                        r.X = dirtyRect.Left + leftMargin;

                        // nTop is lowered by 0.9 of the rubric line's measured height before the
                        // remedies start. The gap after them is 0.5 of the font size here, against
                        // 0.4 in CalculatePages.
                        if (this.f.Window.bShowClipNoRem == false)
                        {
                            nTop -= ((float)r.Height) * 0.9f;

                            this.Drawremedies(Convert.ToInt32(i), (float)r.Left + 10, 50F, nTop + (float)attr1.Font.PointSize, ref nTop, this.f.aRubric[Convert.ToInt32(i)].sNode, dirtyRect, attr);

                            nTop -= (float)attr1.Font.PointSize * 0.5F;
                        }

                        nTop -= (float)attr1.Font.PointSize;

                        r.X = dirtyRect.Left + leftMargin;
                        r.Y = nTop - 0;
                    }
                }
            }
            catch (Exception exc)
            {
                ModMain.ShowMessage(exc.Message + " in fP.DrawMM", "DRAVIRIO");
            }
        }
        /// <summary>
        /// Lays out the remedy names of rubric ctr as an inline, comma-separated run starting at
        /// (x, y). Lines wrap at 95% of r's width back to nLeft, and each wrap lowers y by 1.2
        /// times the style-1 size. Each name is drawn in the style its grade selects and passed
        /// with its position and size to ModMain.SetRemLink. On return, nTop holds the final y and
        /// the controller's Drawremedies_sRub holds txtSymp[0].
        /// </summary>
        internal void Drawremedies(int ctr, float x, float nLeft, float y, ref float nTop, string[] txtSymp, CGRect r, NSStringAttributes[] attr)
        {
            int i = 0;
            int j = 0;
            Remedy aRem;
            string sName = null, sGrade = null, tmp = null;

            nfloat offset;

            var RLFind = new ClsCompare.RLFinder();
            bool HasMateria;

            try
            {
                // This offset raises the smaller suffix text. With a 12-point remedy font, style 1
                // is 12 and style 0 is 8, so the offset is 4. It is clamped so that it never
                // lowers the text.
                offset = attr[1].Font.PointSize - attr[0].Font.PointSize;
                if (offset < 0) offset = 0;

                // Nothing is drawn unless lCrossRef is non-zero and CompLevel is 0; nTop is still
                // set to the unchanged y.
                if (f.aRubric[ctr].lCrossRef != 0 && ModDeclare.CompLevel == 0)
                {
                    for (j = 0; j <= f.aRubric[ctr].oRem.Count - 1; ++j)
                    {
                        // The file name comes from lOrdRef in whole millions, padded to five
                        // digits. For example, 23004567 gives 23.004567, truncated to 23, giving
                        // Data/SDA00023.
                        HasMateria = ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDA" + Math.Truncate(f.aRubric[ctr].lOrdRef / (double)1000000).ToString("00000"));

                        aRem = f.aRubric[ctr].oRem[j];
                        // Codes of 0 or below are skipped, and no separator is drawn for them.
                        if (aRem.ICodeRem > 0)
                        {
                            try
                            {
                                tmp = "";
                                // Codes above 9999 are reduced modulo 10000 before the lookup, so
                                // 23456 searches for 3456. A code not found makes BinarySearch
                                // negative; the indexer then throws, and the inner catch skips
                                // only this remedy.
                                if (aRem.ICodeRem > 9999)
                                {
                                    sName = ((ModDeclare.RemedyList)ModDeclare.RemedyTable[ModDeclare.RemedyTable.BinarySearch(aRem.ICodeRem % 10000, RLFind)]).sRem;
                                }
                                else
                                {
                                    sName = ((ModDeclare.RemedyList)ModDeclare.RemedyTable[ModDeclare.RemedyTable.BinarySearch(aRem.ICodeRem, RLFind)]).sRem;
                                }

                                // x is first brought back to nLeft if the previous name already
                                // ended past 95% of the width.
                                if (x > r.Width * 0.95)
                                {
                                    x = nLeft;
                                    y -= (float)attr[1].Font.PointSize * 1.2F;
                                }

                                // The grade value indexes attr directly, so it must fall from 0 to
                                // 5.
                                i = ModMain.GetGradeValue(aRem.ICodeRem);

                                // Every remedy but the last is followed by ", ".
                                if (j < f.aRubric[ctr].oRem.Count - 1)
                                    sGrade = ", ";
                                else
                                    sGrade = "";

                                // The line wraps when the name, suffix and separator together
                                // would cross the 95% limit.
                                if (x + ((NSString)(sName + tmp + sGrade)).StringSize(attr[i]).Width > r.Width * 0.95)
                                {
                                    y -= (float)attr[1].Font.PointSize * 1.2F;
                                    x = nLeft;
                                }

                                CGSize size;
                                size = ((NSString)sName).StringSize(attr[i]);

                                ModMain.SetRemLink(sName, x, y, size.Height, size.Width, aRem, ctr);

                                ((NSString)sName).DrawAtPoint(new CGPoint(x, y), attr[i]);

                                // x advances by the name's width minus a small overlap: 1.2 points
                                // for style 3 and 1 point otherwise.
                                if (i == 3)
                                    x += (float)size.Width - 1.2F;
                                else
                                    x += (float)size.Width - 1.0F;

                                // tmp was reset to empty for this remedy. Either branch raises y
                                // by offset for the small style and restores it afterwards, so the
                                // base line is unchanged.
                                if (HasMateria)
                                {
                                    y += (float)offset;
                                    if (string.Compare(tmp, "-1", true) != 0)
                                    {
                                        size = ((NSString)tmp).StringSize(attr[0]);
                                        ((NSString)tmp).DrawAtPoint(new CGPoint(x, y), attr[0]);
                                        if (tmp.Length > 0)
                                            x += (float)size.Width - 1.0F;
                                    }
                                    else
                                    {
                                        NSColor.Black.SetFill();
                                        NSBezierPath.FillRect(new CGRect(x + (nfloat)4.0F, y + (nfloat)4.0F, 4.0F, 4.0F));
                                        x += (float)4.0F;
                                    }
                                    y -= (float)offset;
                                }
                                else
                                {
                                    y += (float)offset;
                                    size = ((NSString)tmp).StringSize(attr[0]);
                                    ((NSString)tmp).DrawAtPoint(new CGPoint(x, y), attr[0]);
                                    if (tmp.Length > 0)
                                        x += (float)size.Width - 3.0F;
                                    y -= (float)offset;
                                }

                                { size = ((NSString)sGrade).StringSize(attr[1]); ((NSString)sGrade).DrawAtPoint(new CGPoint(x, y), attr[1]); }
                                x += (float)size.Width;
                            }
                            catch (Exception exc)
                            {
                                var s = exc.Message;
                            }
                        }
                    }
                }
                x = nLeft;
                // nTop is written before txtSymp[0] is read, so an empty txtSymp still returns the
                // final y; the outer catch then absorbs the failure.
                nTop = y;
                this.f.Drawremedies_sRub = txtSymp[0];
            }
            catch (Exception exc)
            {
                var s = exc.Message;
            }
        }


        /// <summary>
        /// Draws sText at (40, 40) in the current graphics context, in a 48-point bold system font
        /// coloured green.
        /// </summary>
        private void _PrintText(string sText)
        {
            NSColor NSColor_Green = NSColor.Green;
            NSFont NSFont_Arial48 = NSFont.BoldSystemFontOfSize(48);

            // The objects and keys are paired by position for FromObjectsAndKeys: the font goes
            // with Font and the colour with ForegroundColor.
            NSObject[] nsdObj = new NSObject[]{ NSFont_Arial48,
    NSColor_Green};

            NSObject[] nsdKey = new NSObject[]{ NSStringAttributeKey.Font,
    NSStringAttributeKey.ForegroundColor };

            NSDictionary NSAttributes = NSDictionary.FromObjectsAndKeys(nsdObj, nsdKey);

            NSString NSStringText = new NSString(sText);

            NSStringText.DrawAtPoint(new CoreGraphics.CGPoint(40, 40), NSAttributes);
        }

	}


}
