/*
 * When the search window closes, copies its chosen options into ModDeclare globals and then ends
 * the modal session that showed it. The first of btnKing, btnFam and btnRem that is on sets nMMKFR
 * to 1, 2 or 3, and the kngSelData list is then saved as a string. The other button groups map to
 * nMMBooks, nMMSrchPart and nMMByBook in the same way.
 */
using System;
using Foundation;
using AppKit;

 

namespace GalroVex
{
    class SrchDelegate :  NSWindowDelegate
    {
        public override void WillClose(NSNotification notification)
        {
            var x = ((FrmSearch)notification.Object);
            if (x.btnKing.IntValue == 1)
            {
                ModDeclare.nMMKFR = 1;
            }
            else if (x.btnFam.IntValue == 1)
            {
                ModDeclare.nMMKFR = 2;
            }
            else if (x.btnRem.IntValue == 1)
            {
                ModDeclare.nMMKFR = 3;
            }
            // If none of the three buttons is on, nMMKFR keeps its earlier value. sMMKFR is built
            // again whenever that value is positive.
            if (ModDeclare.nMMKFR > 0)
            {
                ModDeclare.sMMKFR = "";
                for (int i = 0; i < x.kngSelData.BookChaps.Count; i++)
                {
                    if (ModDeclare.sMMKFR.Length > 0)
                        ModDeclare.sMMKFR += "|";
                    // Entries are written as Name:ChapCode and joined by a bar, so X with code 3
                    // and Y with code 5 give X:3|Y:5.
                    ModDeclare.sMMKFR += x.kngSelData.BookChaps[i].Name + ":" + x.kngSelData.BookChaps[i].ChapCode.ToString();
                }
            }
            if (x.btnBook.IntValue == 1)
                ModDeclare.nMMBooks = 0;
            else
                ModDeclare.nMMBooks = 1;

            if (x.btnSect.IntValue == 1)
            {
                ModDeclare.nMMSrchPart = 0;
            }
            else if (x.btnPara.IntValue == 1)
            {
                ModDeclare.nMMSrchPart = 1;
            }
            else if (x.btnSent.IntValue == 1)
            {
                ModDeclare.nMMSrchPart = 2;
            }
            else if (x.btnExp.IntValue == 1)
            {
                ModDeclare.nMMSrchPart = 3;
            }
            else if (x.btnWithin.IntValue == 1)
            {
                ModDeclare.nMMSrchPart = 4;
            }
            // nMMSearchMethod copies nMMSrchPart, which keeps its earlier value if no option is
            // on.
            ModDeclare.nMMSearchMethod = ModDeclare.nMMSrchPart;
            ModDeclare.nMMSrchWithin = (int)x.sldWord.IntValue;
            ModDeclare.bSynMM = (x.btnMMSyn.IntValue == 1);
            ModDeclare.bStemMM = (x.btnMMStem.IntValue == 1);
            if (x.btnMMDispBook.IntValue == 1)
            {
                ModDeclare.nMMByBook = 0;
            }
            else
            {
                ModDeclare.nMMByBook = 1;
            }
            // StopModal ends the modal loop so that the code that ran this window modally can
            // continue.
            NSApplication.SharedApplication.StopModal();
        }
    }
}
