/*
 * Plain record of two strings and an integer, all set by the constructor.
 */
namespace GalroVex
{
    public class FamList
    {
        public string sRem;

        public string sType;

        public int nValue;

        public FamList(string sR, string sT, int nV)
        {
            this.sRem = sR;
            sType = sT;
            nValue = nV;
        }
    }
}
