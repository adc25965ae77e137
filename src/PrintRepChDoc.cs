using System;

using Foundation;
using AppKit;
using CoreGraphics;

namespace GalroVex
{
    class PrintRepChDoc : NSView
    {
        FrmRepChart f;
        int nPages = 1;

        public PrintRepChDoc()
        {

        }

        public PrintRepChDoc(FrmRepChart aF)
        {
            f = aF;
        }

        public override bool KnowsPageRange(ref NSRange aRange)
        {
                aRange = new NSRange(1, nPages);
            return true;
        }

        public override CGRect RectForPage(nint pageNumber)
        {
            var curOp = NSPrintOperation.CurrentOperation;
            if (Frame.Size != curOp.PrintInfo.PaperSize)
            {
                SetFrameSize(curOp.PrintInfo.PaperSize);
            }
            var rect = new CGRect(new CGPoint(0, 0), curOp.PrintInfo.PaperSize);

            return rect;
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            try
            {
                var curOp = NSPrintOperation.CurrentOperation;
                if (Frame.Size != curOp.PrintInfo.PaperSize)
                {
                    SetFrameSize(curOp.PrintInfo.PaperSize);
                }

                nfloat xOrigin, yOrigin, remCellWidth, yt, hit, xpos, yst, yoff, cco, cst, xt;
                NSString sMessage;
                int ro, nco, nCount;
                bool bwl;
                CGRect rectText;
                CGSize remCell;
                long j;
                string sRx;
                NSBezierPath path;

                base.DrawRect(dirtyRect);

                // Draw the text with attributes.

                sMessage = new NSString();

                frmRepChartController cr = (frmRepChartController)f.WindowController;
                NSStringAttributes stRpStrAttrib;
                NSStringAttributes withBlock = new NSStringAttributes();
                NSMutableParagraphStyle Pm = new NSMutableParagraphStyle();
                withBlock.Font = NSFont.FromFontName("Helvetica", 12);

                var localMsg = new System.Text.StringBuilder();
                string[] srd = new string[5];
                for (j = 0; j < 5; j++)
                {
                    srd[(int)j] = "";
                }
                if (cr.Window.sl1.IntValue > 0)
                {
                    cr.Window.sl1.IntValue = 0;
                }
                var aRubric = cr.aRubric;
                if (aRubric == null)
                {
                    return;
                }
                CBRubric localR;
                xt = 0;
                try
                {
                    for (j = -cr.Window.sl1.IntValue; j < aRubric.GetLength(0); j++)
                    {
                        if (j > aRubric.GetUpperBound(0))
                        {
                            break;
                        }
                        localR = aRubric[j];
                        if ((localR != null))
                        {
                            localMsg = new System.Text.StringBuilder();
                            if (ModDeclare.bRubNum)
                            {
                                localMsg.Append((j + 1).ToString() + ": ");
                            }
                            // book reference
                            if (ModDeclare.bShowBkRep)
                            {
                                // make short book titles first
                                switch (localR.Book)
                                {
                                    case "Combined":
                                        localMsg.Append("Cb, ");
                                        break;
                                    case "Murphy":
                                        localMsg.Append("Mu, ");
                                        break;
                                    case "Complete":
                                        localMsg.Append("Co, ");
                                        break;
                                    case "Boericke":
                                        localMsg.Append("Bo, ");
                                        break;
                                    case "Boger":
                                        localMsg.Append("Bg, ");
                                        break;
                                    case "Boenninghausen":
                                        localMsg.Append("Bn, ");
                                        break;
                                    case "Phatak":
                                        localMsg.Append("Ph, ");
                                        break;
                                    default:
                                        localMsg.Append(localR.Book.Substring(0, 1));
                                        if (localR.Book.Split(' ').GetLength(0) > 1)
                                        {
                                            localMsg.Append(localR.Book.Split(' ')[1]);
                                        }
                                        localMsg.Append(", ");
                                        break;
                                }
                            }
                            // show the chapter reference?
                            if (ModDeclare.bShowChapRep)
                            {
                                localMsg.Append(localR.Chapter + ", ");
                            }
                            // which sub nodes, if any
                            for (ro = 0; ro <= 4; ro++)
                            {
                                if (localR.sNode[ro].Length > 0)
                                {
                                    if (srd[ro] == localR.sNode[ro])
                                    {
                                        localMsg.Append("    ");
                                    }
                                    else
                                    {

                                        localMsg.Append(localR.sNode[ro]);
                                        if (ro < 4)
                                        {
                                            localMsg.Append(", ");
                                        }
                                    }
                                }
                            }

                            if (!ModDeclare.bShowRemCountRep)
                            {
                                sMessage = new NSString(localMsg.ToString());
                            }
                            else
                            {
                                sMessage = new NSString(localMsg.ToString() + "(" + localR.oRem.Count + ")");
                            }
                            var S = sMessage.StringSize(withBlock);
                            if (xt < S.Width)
                            {
                                xt = S.Width;
                            }
                        }
                    }
                }
                catch (Exception el)
                {
                    string sMsg = el.Message;
                }
                xt += 10;
                if (xt < dirtyRect.Width/4 )
                {
                    xt = dirtyRect.Width/4;
                }
                if (xt > dirtyRect.Width / 2)
                {
                    xt = dirtyRect.Width / 2;
                }
                CGRect rFoot = new CGRect(0, dirtyRect.Height * 2 / 3, xt, dirtyRect.Height / 3);
                var fillCol = NSColor.White;
                fillCol.SetFill();
                var fillPath = new NSBezierPath();
                fillPath.AppendPathWithRect(rFoot);
                fillPath.Fill();

                xOrigin = rFoot.Left;
                yOrigin = rFoot.Top;
                remCellWidth = rFoot.Width;
                withBlock.ForegroundColor = NSColor.Black;
                withBlock.Font = NSFont.FromFontName("Helvetica", 9);
                // INNER INFO BOX
                // settings info
                sMessage = new NSString(ModLocal.GetLocalString("Analysis") + ": " + f.vwSettings.mnu1.Title);
                rectText = new CGRect(new CGPoint(xOrigin + 20, yOrigin + 120), sMessage.StringSize(withBlock));
                // draw in rect
                sMessage.DrawInRect(rectText, withBlock);
                sMessage = new NSString(ModLocal.GetLocalString("Order") + ": " + f.vwSettings.mnu2.Title);
                rectText = new CGRect(new CGPoint(xOrigin + 20, yOrigin + 96), sMessage.StringSize(withBlock));
                // draw in rect
                sMessage.DrawInRect(rectText, withBlock);
                sMessage = new NSString(ModLocal.GetLocalString("Filters") + ": " + f.vwSettings.mnu3.Title);
                rectText = new CGRect(new CGPoint(xOrigin + 20, yOrigin + 72), sMessage.StringSize(withBlock));
                // draw in rect
                sMessage.DrawInRect(rectText, withBlock);
                sMessage = new NSString(ModLocal.GetLocalString("Presentation") + ": " + f.vwSettings.mnu4.Title);
                rectText = new CGRect(new CGPoint(xOrigin + 20, yOrigin + 48), sMessage.StringSize(withBlock));
                // draw in rect
                sMessage.DrawInRect(rectText, withBlock);

                yoff = 0;

                if (cr.Window.vwSettings.bRepChart & cr.Window.bBgHShow)
                {
                    sMessage = new NSString(ModLocal.GetLocalString("Difference"));
                    rectText = new CGRect(new CGPoint(remCellWidth - sMessage.StringSize(withBlock).Width - 4, yOrigin + sMessage.StringSize(withBlock).Height + 2), sMessage.StringSize(withBlock));
                    // draw in rect
                    sMessage.DrawInRect(rectText, withBlock);
                    sMessage = new NSString(ModLocal.GetLocalString("Count of Rubrics"));
                    rectText = new CGRect(new CGPoint(remCellWidth - sMessage.StringSize(withBlock).Width - 4, yOrigin + sMessage.StringSize(withBlock).Height * 3 + 2), sMessage.StringSize(withBlock));
                    // draw in rect
                    sMessage.DrawInRect(rectText, withBlock);
                    sMessage = new NSString(ModLocal.GetLocalString("Grade Total"));
                    rectText = new CGRect(new CGPoint(remCellWidth - sMessage.StringSize(withBlock).Width - 4, yOrigin + sMessage.StringSize(withBlock).Height * 2 + 2), sMessage.StringSize(withBlock));
                    // draw in rect
                    sMessage.DrawInRect(rectText, withBlock);
                }
                else
                {
                    yoff = sMessage.StringSize(withBlock).Height - 4;
                    sMessage = new NSString(ModLocal.GetLocalString("Count of Rubrics"));
                    rectText = new CGRect(new CGPoint(remCellWidth - sMessage.StringSize(withBlock).Width - 4, yOrigin + sMessage.StringSize(withBlock).Height * 3 + 2), sMessage.StringSize(withBlock));
                    // draw in rect
                    sMessage.DrawInRect(rectText, withBlock);
                    sMessage = new NSString(ModLocal.GetLocalString("Grade Total"));
                    rectText = new CGRect(new CGPoint(remCellWidth - sMessage.StringSize(withBlock).Width - 4, yOrigin + sMessage.StringSize(withBlock).Height * 2 + 2), sMessage.StringSize(withBlock));
                    // draw in rect
                    sMessage.DrawInRect(rectText, withBlock);
                }

                if (cr.Window.vwSettings.bRepChart & ModDeclare.bShowKingCol)
                {
                    // kingdom label
                    sMessage = new NSString(ModLocal.GetLocalString("Kingdoms"));
                    rectText = new CGRect(new CGPoint(remCellWidth - sMessage.StringSize(withBlock).Width - 4, yOrigin + yoff + 2), sMessage.StringSize(withBlock));
                    // draw in rect
                    sMessage.DrawInRect(rectText, withBlock);
                }

                rectText = new CGRect(xt, dirtyRect.Height * 2 / 3, dirtyRect.Width - xt, dirtyRect.Height / 3);
                j = 0;
                j = f.sl2.IntValue;
                fillCol = ModDeclare.fntCol[5]; // gray colour
                var grnCol = ModDeclare.fntCol[11];
                var yelCol = ModDeclare.fntCol[12];
                fillCol.SetFill();
                fillPath = new NSBezierPath();
                fillPath.AppendPathWithRect(rectText);
                fillPath.Fill();

                var aRx = cr.aRx;
                if (aRx == null)
                {
                    return;
                }
                sMessage = new NSString();
                stRpStrAttrib = new NSStringAttributes(){ForegroundColor = NSColor.White, Font = NSFont.FromFontName("Helvetica", 9)};
                sMessage = new NSString("W");
                yt = sMessage.StringSize(stRpStrAttrib).Height;
                remCell = new NSString("999").StringSize(stRpStrAttrib);
                remCell.Width = 40;
                xOrigin = rectText.Left;
                yOrigin = rectText.Top;
                for (ro = (int)j; ro <= aRx.Count - 1; ro++)
                {
                    nCount = aRx[ro].Count;
                    sMessage = new NSString(nCount.ToString());
                    var S = sMessage.StringSize(stRpStrAttrib);
                    xpos = xOrigin + (ro - j + 0.5f) * 44;
                    rectText = new CGRect(new CGPoint(xpos - remCell.Width / 2, yOrigin + yt * 3 + 4), remCell);
                    grnCol.SetFill();
                    path = new NSBezierPath();
                    if (ModDeclare.nCaraBlock == 1)
                    {
                        path.AppendPathWithOvalInRect(rectText);
                    }
                    else
                    {
                        path.AppendPathWithRoundedRect(rectText, 2, 2);
                    }
                    path.Fill();
                    rectText = new CGRect(new CGPoint(xpos - S.Width / 2, yOrigin + yt * 3 + 4), remCell);
                    sMessage.DrawInRect(rectText, stRpStrAttrib);
                    if (rectText.Left > dirtyRect.Width)
                    {
                        break;
                    }
                }
                for (ro = (int)j; ro <= aRx.Count - 1; ro++)
                {
                    nCount = aRx[ro].SumGrade;
                    sMessage = new NSString(nCount.ToString());
                    var S = sMessage.StringSize(stRpStrAttrib);
                    xpos = xOrigin + (ro - j + 0.5f) * 44;
                    rectText = new CGRect(new CGPoint(xpos - remCell.Width / 2, yOrigin + yt * 2 + 2), remCell);
                    yelCol.SetFill();
                    path = new NSBezierPath();
                    if (ModDeclare.nCaraBlock == 1)
                    {
                        path.AppendPathWithOvalInRect(rectText);
                    }
                    else
                    {
                        path.AppendPathWithRoundedRect(rectText, 2, 2);
                    }
                    path.Fill();
                    rectText = new CGRect(new CGPoint(xpos - S.Width / 2, yOrigin + yt * 2 + 4), S);
                    sMessage.DrawInRect(rectText, stRpStrAttrib);
                    if (rectText.Left > dirtyRect.Width)
                    {
                        break;
                    }
                }
                if (cr.Window.bBgHShow)
                {
                    NSStringAttributes stPolAttrib = new NSStringAttributes(){ForegroundColor = NSColor.White, Font = NSFont.FromFontName(cr.localfntRep.Name, cr.localfntRep.Size)};
                    nfloat yp = (stRpStrAttrib.Font.PointSize - stPolAttrib.Font.PointSize) / 2;
                    for (ro = (int)j; ro <= aRx.Count - 1; ro++)
                    {
                        nCount = aRx[ro].Pol;
                        sMessage = new NSString(nCount.ToString());
                        xpos = xOrigin + (ro - j + 0.5f) * 44;
                        rectText = new CGRect(new CGPoint(xpos - remCell.Width / 2, yOrigin + yt * 1 + 2), remCell);
                        cr.cRx2.SetFill();
                        path = new NSBezierPath();
                        if (ModDeclare.nCaraBlock == 1)
                        {
                            path.AppendPathWithOvalInRect(rectText);
                        }
                        else
                        {
                            path.AppendPathWithRoundedRect(rectText, 2, 2);
                        }
                        path.Fill();
                        NSColor.Black.SetStroke();
                        path.Stroke();
                        var S = sMessage.StringSize(stRpStrAttrib);
                        var sPol = new CGRect(new CGPoint(rectText.Left + (rectText.Width - remCell.Width) / 2, yOrigin + yt * 1 + 2), S);
                        if (path.Bounds.Width > sPol.Width)
                        {
                            sMessage.DrawInRect(sPol, stRpStrAttrib);
                        }
                        else
                        {
                            var P = sMessage.StringSize(stPolAttrib);
                            sPol = new CGRect(new CGPoint(sPol.Left + (sPol.Width - P.Width) / 2 + 1, yOrigin + yt * 1 + 2 - yp), S);
                            sMessage.DrawInRect(sPol, stPolAttrib);
                        }
                    }
                }
                // kingdoms
                if (ModDeclare.bShowKingCol)
                {
                    var S = new CGSize(ModDeclare.nRepRemSize - 1, cr.localfntRep.Size / 1.5);
                    var hCmd = new Mono.Data.Sqlite.SqliteCommand("SELECT Classification, Abbreviation FROM Remedies;", ModDeclare.SQLiteConnection1);
                    var ta = new System.Data.DataTable("R");
                    (new Mono.Data.Sqlite.SqliteDataAdapter(hCmd)).Fill(ta);
                    var dv1 = new System.Data.DataView(ta);
                    dv1.Sort = "Abbreviation";
                    for (ro = (int)j; ro <= aRx.Count - 1; ro++)
                    {
                        xpos = dv1.Find(aRx[ro].SRem);
                        if (xpos > -1)
                        {
                            switch (dv1[(int)xpos][0].ToString())
                            {
                                case "0":
                                case "1":
                                    NSColor.Gray.SetFill();
                                    break;
                                case "2":
                                    NSColor.Blue.SetFill();
                                    break;
                                case "3":
                                    NSColor.FromRgb(32, 160, 32).SetFill();
                                    break;
                                case "4":
                                    NSColor.Red.SetFill();
                                    break;
                                case "5":
                                    NSColor.White.SetFill();
                                    break;
                                case "6":
                                    NSColor.Purple.SetFill();
                                    break;
                                case "7":
                                    NSColor.Orange.SetFill();
                                    break;
                                case "8":
                                    NSColor.Brown.SetFill();
                                    break;
                                default:
                                    NSColor.Gray.SetFill();
                                    break;
                            }
                        }
                        else
                        {
                            NSColor.Gray.SetFill();
                        }
                        var nk = new CGRect(new CGPoint(xOrigin + (ro - j + 0.5f) * 44 - S.Width / 2 + 1, yOrigin + yoff + 2), S);
                        path = new NSBezierPath();
                        if (ModDeclare.nCaraBlock == 1)
                        {
                            path.AppendPathWithOvalInRect(nk);
                        }
                        else
                        {
                            path.AppendPathWithRoundedRect(nk, 2, 2);
                        }
                        path.Fill();
                    }

                }

                Pm.Alignment = NSTextAlignment.Right;
                stRpStrAttrib.ParagraphStyle = Pm;

                stRpStrAttrib.ForegroundColor = NSColor.Black;
                stRpStrAttrib.Font = NSFont.FromFontName("Helvetica", 10.5f);
                remCell = new CGSize(40, remCell.Height * 2.6);

                for (ro = (int)j; ro <= f.vwRemedies.Subviews.GetLength(0) - 1; ro++)
                {
                    xpos = xOrigin + (ro - j + 0.5f) * 44;
                    sMessage = new NSString(((RCRemVertView)f.vwRemedies.Subviews[ro]).rRem.SRem);
                    yst = yOrigin + yt * 3 + 2;
                    rectText = new CGRect(new CGPoint(xpos - remCell.Width / 2, yst), remCell);
                    sMessage.DrawInRect(rectText, stRpStrAttrib);
                    if ((rectText.Left > dirtyRect.Width))
                    {
                        break;
                    }
                }
                rectText = new CGRect(0, 0, xt, dirtyRect.Height * 2 / 3);
                ro = (int)cr.Window.sl2.IntValue;
                nco = -cr.Window.sl1.IntValue;
                grnCol = ModDeclare.fntCol[6];  // green
                yelCol = ModDeclare.fntCol[7];  // yellow
                var orgCol = ModDeclare.fntCol[8];  // orange
                var gdCol = ModDeclare.fntCol[9];  // gold
                var rdCol = ModDeclare.fntCol[10];  // red
                cco = 44;
                sMessage = new NSString("W");
                nfloat ho = sMessage.StringSize(stRpStrAttrib).Height;
                fillCol = NSColor.FromRgb(255, 127, 127);
                stRpStrAttrib.Font = NSFont.FromFontName("Helvetica", 12);
                var stPolStrAttrib = new NSStringAttributes(){ForegroundColor = NSColor.Black, Font = NSFont.FromFontName("Helvetica", 9.6f)};
                xOrigin = rectText.Width - 4;
                yOrigin = rectText.Height + rectText.Top;
                yt = 2;
                hit = rectText.Bottom + 2 - yOrigin;
                cst = 0;
                sMessage = new NSString("W");
                srd = new string[5];
                for (int i = 0; i <= 4; i++)
                {
                    srd[i] = "";
                }
                if (cr.Window.sl1.IntValue > 0)
                {
                    cr.Window.sl1.IntValue = 0;
                }
                Pm.Alignment = NSTextAlignment.Center;
                stRpStrAttrib.ParagraphStyle = Pm;
                try
                {
                    for (j = nco; j < aRubric.GetLength(0); j++)
                    {
                        if (j > aRubric.GetUpperBound(0))
                        {
                            break;
                        }
                        localR = aRubric[j];
                        if ((localR != null))
                        {
                            localMsg = new System.Text.StringBuilder();
                            if (ModDeclare.bRubNum)
                            {
                                localMsg.Append((j + 1).ToString() + ": ");
                            }
                            // book reference
                            if (ModDeclare.bShowBkRep)
                            {
                                // make short book titles first
                                switch (localR.Book)
                                {
                                    case "Combined":
                                        localMsg.Append("Cb, ");
                                        break;
                                    case "Murphy":
                                        localMsg.Append("Mu, ");
                                        break;
                                    case "Complete":
                                        localMsg.Append("Co, ");
                                        break;
                                    case "Boericke":
                                        localMsg.Append("Bo, ");
                                        break;
                                    case "Boger":
                                        localMsg.Append("Bg, ");
                                        break;
                                    case "Boenninghausen":
                                        localMsg.Append("Bn, ");
                                        break;
                                    case "Phatak":
                                        localMsg.Append("Ph, ");
                                        break;
                                    default:
                                        localMsg.Append(localR.Book.Substring(0, 1));
                                        if (localR.Book.Split(' ').GetLength(0) > 1)
                                        {
                                            localMsg.Append(localR.Book.Split(' ')[1]);
                                        }
                                        localMsg.Append(", ");
                                        break;
                                }
                            }
                            // show the chapter reference?
                            if (ModDeclare.bShowChapRep)
                            {
                                localMsg.Append(localR.Chapter + ", ");
                            }
                            // which sub nodes, if any
                            for (int nd = 0; nd <= 4; nd++)
                            {
                                if (localR.sNode[nd].Length > 0)
                                {
                                    if (srd[nd] == localR.sNode[nd])
                                    {
                                        localMsg.Append("    ");
                                    }
                                    else
                                    {

                                        localMsg.Append(localR.sNode[nd]);
                                        if (nd < 4)
                                        {
                                            localMsg.Append(", ");
                                        }
                                    }
                                }
                            }
                            if (localMsg.ToString().EndsWith(", "))
                            {
                                localMsg.Replace(", ", ": ", localMsg.ToString().LastIndexOf(", "), 2);
                            }
                            else if (localMsg.ToString().EndsWith(","))
                            {
                                localMsg.Replace(",", ": ", localMsg.ToString().LastIndexOf(","), 1);
                            }
                            else
                            {
                                localMsg.Append(": ");
                            }
                            fillCol.SetFill();
                            if (!ModDeclare.bShowRemCountRep)
                            {
                                sMessage = new NSString(localMsg.ToString());
                            }
                            else
                            {
                                sMessage = new NSString(localMsg.ToString() + "(" + localR.oRem.Count + ")");
                            }
                            CGSize S= sMessage.StringSize(stRpStrAttrib);
                            bwl = S.Width > xt;

                            if (localR.bHighlight)
                            {
                                NSBezierPath.FillRect(new CGRect(rFoot.Right - (S.Width + 2 + yt), yOrigin + hit - S.Height, S.Width, S.Height));
                            }
                            if (bwl == true)
                            {
                                sMessage.DrawInRect(new CGRect(20, yOrigin + hit - S.Height * 2, xt-22, S.Height * 2), stRpStrAttrib);
                            }
                            else
                            {
                                sMessage.DrawAtPoint(new CGPoint(rFoot.Right - (S.Width + 2 + yt), yOrigin + hit - S.Height), stRpStrAttrib);
                            }

                            if (ModDeclare.bShowRubricGridLines)
                            {
                                NSBezierPath.StrokeLine(new CGPoint(0, yOrigin + cst + hit - S.Height - 2), new CGPoint(xOrigin, yOrigin + cst + hit - S.Height - 2));
                            }
                            yt = xt;
                            for (int i = ro; i <= cr.arRems.GetLength(0) - 1; i++)
                            {
                                
                                if (cr.arRems[i, j] != null)
                                {
                                    var rt = new CGRect(new CGPoint(yt, yOrigin + hit - S.Height), new CGSize(cco - 4, ho));
                                    nCount = cr.arRems[i, j].ICodeRem / 10000;
                                    sMessage = new NSString(nCount.ToString());
                                    switch (cr.arRems[i, j].ICodeRem / 10000)
                                    {
                                        case 1:
                                            grnCol.SetFill();
                                            break;
                                        case 2:
                                            yelCol.SetFill();
                                            break;
                                        case 3:
                                            orgCol.SetFill();
                                            break;
                                        case 4:
                                            gdCol.SetFill();
                                            break;
                                        case 5:
                                            rdCol.SetFill();
                                            break;
                                        default:
                                            fillCol.SetFill();
                                            break;
                                    }
                                    path = new NSBezierPath();
                                    if (ModDeclare.nCaraBlock == 1)
                                    {
                                        path.AppendPathWithOvalInRect(rt);
                                    }
                                    else
                                    {
                                        path.AppendPathWithRoundedRect(rt, 2, 2);
                                    }
                                    path.Fill();
                                    if (!ModDeclare.bGradesoff)
                                    {
                                        fillCol.SetFill();
                                        S = sMessage.StringSize(stRpStrAttrib);
                                        sMessage.DrawString(new CGPoint(rt.Left + (rt.Width - S.Width)/2, rt.Top + 1 + (rt.Height - S.Height)/2), new NSDictionary());
                                    }
                                }
                                else
                                {
                                    if (ModDeclare.bShowEmptyBoxes)
                                    {
                                        var rt = new CGRect(new CGPoint(yt, yOrigin + hit - S.Height), new CGSize(cco - 4, ho));
                                        NSColor.White.SetFill();
                                        path = new NSBezierPath();
                                        if (ModDeclare.nCaraBlock == 1)
                                        {
                                            path.AppendPathWithOvalInRect(rt);
                                        }
                                        else
                                        {
                                            path.AppendPathWithRoundedRect(rt, 2, 2);
                                        }
                                        path.Fill();
                                        NSColor.Black.SetStroke();
                                        path.Stroke();
                                    }
                                }
                                yt += cco;
                            }
                            if (f.bBgHShow && localR.oPol != null)
                            {
                                yt = 0;
                                rectText = new CGRect(yt, yOrigin + cst + hit - S.Height - 4 - stPolStrAttrib.Font.PointSize, dirtyRect.Width, stPolStrAttrib.Font.PointSize);
                                NSColor.FromRgba(0, 0.2f, 1, 0.2f).SetFill();
                                NSBezierPath.FillRect(rectText);
                                sMessage = new NSString("\t" + ModLocal.GetLocalString("Polarity: ") + localR.oPol.sRubric);
                                sMessage.DrawAtPoint(rectText.Location, stPolStrAttrib);
                                rectText = new CGRect(xt - cco / 2, yOrigin + cst + hit - S.Height - 4 - stPolStrAttrib.Font.PointSize, cco, stPolStrAttrib.Font.PointSize);
                                for (int i = ro; i <= cr.arRems.GetLength(0) - 1; i++)
                                {
                                    if (cr.arRems[i, j] != null)
                                    {
                                        for (int k = 0; k <= localR.oPol.oRem.Count - 1; k++)
                                        {
                                            if (cr.arRems[i, j].ICodeRem % 10000 == localR.oPol.oRem[k].ICodeRem % 10000)
                                            {
                                                sRx = Math.Truncate(localR.oPol.oRem[k].ICodeRem / (double)10000).ToString();
                                                rectText.Height = stPolStrAttrib.Font.PointSize + 2;
                                                if (cr.arRems[i, j].ICodeRem / 10000 < 3 && localR.oPol.oRem[k].ICodeRem / 10000 > 2)
                                                {
                                                    sRx += "K";
                                                }
                                                else if (cr.arRems[i, j].ICodeRem / 10000 == 3 && localR.oPol.oRem[k].ICodeRem / 10000 == 3 || cr.arRems[i, j].ICodeRem / 10000 == 4 && localR.oPol.oRem[k].ICodeRem / 10000 == 4)
                                                {
                                                    sRx += "C";
                                                }
                                                else if (cr.arRems[i, j].ICodeRem / 10000 == 3 && localR.oPol.oRem[k].ICodeRem / 10000 > 2)
                                                {
                                                    sRx += "E";
                                                }
                                                rectText.X = xt + (i - ro) * cco + (cco - 4) / 2 - ((NSString)sRx).StringSize(stPolStrAttrib).Width / 2;
                                                if (rectText.Width > ((NSString)sRx).StringSize(stPolStrAttrib).Width)
                                                {
                                                    ((NSString)sRx).DrawAtPoint(rectText.Location, stPolStrAttrib);
                                                    break;
                                                }
                                                else
                                                {
                                                    ((NSString)sRx).DrawAtPoint(rectText.Location, stPolStrAttrib);
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                }
                                hit -= stRpStrAttrib.Font.PointSize + 4;
                            }
                            if (bwl == true)
                            {
                                hit -= 2 + S.Height*2;
                            }
                            else
                            {
                                hit -= 2 + S.Height;
                            }
                            yt = 2;
                            if (yOrigin + hit < 0)
                            {
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string sMsg = ex.Message;
                }
                // thanks
                sMessage = new NSString(ModLocal.GetLocalString("Printed by Vision homeopathic software"));
                stRpStrAttrib.Font = NSFont.FromFontName("Helvetica", 16);
                // draw in rect
                sMessage.DrawInRect(new CGRect(new CGPoint(20, (double)(dirtyRect.Height * 0.96) - (double)stRpStrAttrib.Font.PointSize), sMessage.StringSize(stRpStrAttrib)), stRpStrAttrib);
            }
            catch (Exception exDraw)
            {
                string sMsg = exDraw.Message;
            }
        }

        private void _PrintText(string sText)
        {
            NSColor color = NSColor.Green;
            NSFont font = NSFont.BoldSystemFontOfSize(48);
            NSObject[] values = { font, color };
            NSObject[] keys = { NSStringAttributeKey.Font, NSStringAttributeKey.ForegroundColor };
            NSDictionary stringAttributes = NSDictionary.FromObjectsAndKeys(values, keys);
            new NSString(sText).DrawAtPoint(new CGPoint(40, 40), stringAttributes);
        }
    }
}
