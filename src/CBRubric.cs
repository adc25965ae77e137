/*
 * Extends Rubric with the values that the clipboard printout reads for each rubric: a counter,
 * book and chapter labels, a weight, three flags and a vertical position. The copying constructor
 * takes the base fields from an existing Rubric by assignment. CBClear resets both the base state
 * and these additions.
 */
namespace GalroVex
{
    public class CBRubric : Rubric
    {
        internal int Counter;
        internal string Book;
        internal string Chapter;
        internal int Weight;
        internal bool Elim, Caus, RuleOut; // printing 
        internal float Y;  //memory of position of rubric on current page

        /// <summary>
        /// Runs the base Clear first, then resets the added fields. Counter returns to 6 rather
        /// than 0, and Weight returns to 0.
        /// </summary>
        internal void CBClear()
        {
            Clear();
            Counter = 6;
            Book = "";
            Chapter = "";
            Weight = 0;
            Elim = Caus = RuleOut = false;
            Y = 0;
        }

        public CBRubric() { }

        /// <summary>
        /// Assignment shares array-typed members such as sNode with r rather than duplicating them.
        /// Weight starts at 1, which the printout treats as nothing to show, because it only
        /// appends a weight above 1.
        /// </summary>
        public CBRubric(Rubric r, int ctr)
        {
            lOrdRef = r.lOrdRef;
            sRubric = r.sRubric;
            iBkPt = r.iBkPt;
            iBkSrc = r.iBkSrc;
            lRemAdd = r.lRemAdd;
            iNumRem = r.iNumRem;
            lCrossRef = r.lCrossRef;
            lthemes = r.lthemes;
            lAudRef = r.lAudRef;
            lBmpRef = r.lBmpRef;
            lVidRef = r.lVidRef;
            isrch = r.isrch;
            bHighlight = r.bHighlight;
            combine = r.combine;
            sNode = r.sNode;
            lPosn = r.lPosn;
            oPol = r.oPol;
            oRem = r.oRem;
            rInfo = r.rInfo;
            rNotes = r.rNotes;
            lOrdRefAdd = r.lOrdRefAdd;

            Counter = ctr;
            Weight = 1;
        }
    }
}
