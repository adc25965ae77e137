/*
 * Holds a rubric's lOrdRef and lOrdRefAdd pair, given as two values or copied from an existing
 * Rubric.
 */
namespace GalroVex
{
    public class CBNums
    {
        internal long lOrdRef;
        internal int lOrdRefAdd;

        public CBNums(long _lordref, int _lordrefadd)
        {
            this.lOrdRef = _lordref;
            this.lOrdRefAdd = _lordrefadd;
        }

        public CBNums(Rubric rb)
        {
            this.lOrdRef = rb.lOrdRef;
            this.lOrdRefAdd = rb.lOrdRefAdd;
        }

    }
}
