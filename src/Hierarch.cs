/*
 * Plain holder of layout rectangles, see-also texts with their rectangles, and owner and marker
 * values; the lists stay null until assigned.
 */
using CoreGraphics;
using System.Collections.Generic;

namespace GalroVex
{
	public class Hierarch
	{
        public CGRect rDrill;
        public CGRect rXRef;

        public CGRect rRubric;
        public List<string> sSee;
        public List<CGRect> rSee;
        public int nMkr;
        public long sOwner;
        public bool bPol;

        public Hierarch()
        { }
    }
}
