/*
 * Holds one rubric's text, reference numbers, theme and position arrays, node strings, linked
 * remedies and three screen rectangles, and tests points against those rectangles. The
 * parameterless constructor and Initialize give fresh arrays and an empty remedy list. Clear also
 * zeroes the scalar fields. The copy constructor shares its arrays and remedy list with the source
 * object. ContainsAny matches words against the rubric text without regard to case.
 */
using CoreGraphics;
using System;
using System.Collections.Generic;

namespace GalroVex
{
    public class Rubric
    {
        internal long lOrdRef;
        internal string sRubric;
        internal int iBkPt;
        internal int iBkSrc;
        internal int lRemAdd;
        internal int iNumRem;
        internal int lCrossRef;
        internal int[] lthemes;
        internal int lAudRef;
        internal int lBmpRef;
        internal int lVidRef;
        internal int isrch;
        internal bool bHighlight;
        internal string combine;
        internal string[] sNode;
        internal int[] lPosn;
        internal Rubric oPol;
        internal List<Remedy> oRem; // Can have MANY rubrics to 1 remedy, or many rubrics per 1 remedy
        internal CGRect rInfo;
        internal CGRect rNotes;
        internal CGRect rXRef;
        internal int lOrdRefAdd;

        public Rubric()
        {
            int i = 0;
            // Fixed sizes: 11 theme slots and 5 positions, the same count as the 5 node strings
            // set up below.
            lthemes = new int[11];
            lPosn = new int[5];

            // On a new object these null checks always pass, so sRubric starts empty and each node
            // string is "" rather than null.
            if (this.sRubric == null)
            {
                this.sRubric = "";
            }
            if (this.sNode == null)
            {
                this.sNode = new string[5];
                for (i = 0; i <= 4; i++)
                {
                    this.sNode[i] = "";
                }
            }
            oPol = null;
            oRem = new List<Remedy>();
        }

        /// <summary>
        /// Value fields are copied, but lthemes, sNode, lPosn and oRem are assigned by reference,
        /// so changing an element or adding a remedy through either object shows in both.
        /// </summary>
        public Rubric(Rubric oldR)
        {
            lOrdRef = oldR.lOrdRef;
            sRubric = oldR.sRubric;
            iBkPt = oldR.iBkPt;
            iBkSrc = oldR.iBkSrc;
            lRemAdd = oldR.lRemAdd;
            iNumRem = oldR.iNumRem;
            lCrossRef = oldR.lCrossRef;
            lthemes = oldR.lthemes;
            lAudRef = oldR.lAudRef;
            lBmpRef = oldR.lBmpRef;
            lVidRef = oldR.lVidRef;
            isrch = oldR.isrch;
            bHighlight = oldR.bHighlight;
            combine = oldR.combine;
            sNode = oldR.sNode;
            lPosn = oldR.lPosn;
            oPol = oldR.oPol;
            oRem = oldR.oRem;
            rInfo = oldR.rInfo;
            rNotes = oldR.rNotes;
            rXRef = oldR.rXRef;
        }

        /// <summary>
        /// Unlike Clear, this keeps an existing sRubric, sNode and the scalar reference numbers;
        /// only the arrays, the polarity link, the remedy list and lOrdRefAdd are reset.
        /// </summary>
        internal void Initialize()
        {
            int i = 0;
            this.lOrdRefAdd = 0;
            lthemes = new int[11];
            lPosn = new int[5];

            if (this.sRubric == null)
            {
                this.sRubric = "";
            }
            if (this.sNode == null)
            {
                this.sNode = new string[5];
                for (i = 0; i <= 4; i++)
                {
                    this.sNode[i] = "";
                }
            }
            oPol = null;
            oRem = new List<Remedy>();
        }

        /// <summary>
        /// Resets every field except sNode and the three rectangles, which keep their earlier
        /// values.
        /// </summary>
        internal void Clear()
        {
            this.lOrdRef = 0;
            this.sRubric = "";
            this.iBkPt = 0;
            this.iBkSrc = 0;
            this.lRemAdd = 0;
            this.iNumRem = 0;
            this.lCrossRef = 0;
            lthemes = new int[11];
            lPosn = new int[5];
            this.lAudRef = 0;
            this.lBmpRef = 0;
            this.lVidRef = 0;
            this.isrch = 0;
            this.bHighlight = false;
            this.combine = "";
            oPol = null;
            oRem = new List<Remedy>();
            this.lOrdRefAdd = 0;
        }

        /// <summary>
        /// Bounds are strict, so a point exactly on an edge counts as outside. Example: with
        /// rInfo.Left at 10, x = 10 fails and x = 11 passes. A rectangle of zero width or height
        /// contains no point.
        /// </summary>
        public bool IsIn(int x, int y)
        {
            return ((x > this.rInfo.Left) && (x < this.rInfo.Right) && (y > this.rInfo.Top) && (y < this.rInfo.Bottom));
        }

        public bool IsInNotes(int x, int y)
        {
            return ((x > this.rNotes.Left) && (x < this.rNotes.Right) && (y > this.rNotes.Top) && (y < this.rNotes.Bottom));
        }

        /// <summary>
        /// Same strict test as IsIn, but against the cross-reference rectangle and taking a
        /// CGPoint, whose coordinates may be fractional.
        /// </summary>
        public bool IsInXRef(CGPoint p)
        {
            return ((p.X > this.rXRef.Left) && (p.X < this.rXRef.Right) && (p.Y > this.rXRef.Top) && (p.Y < this.rXRef.Bottom));
        }

        /// <summary>
        /// Both sides are lowercased, so "Head" matches "pain in head". The method returns true at
        /// the first hit and false for an empty list, and an empty string in the list matches any
        /// rubric.
        /// </summary>
        internal bool ContainsAny(List<string> aLS)
        {
            foreach (string s in aLS)
            {
                if (sRubric.ToLower().Contains(s.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
