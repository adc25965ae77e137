/*
 * Two small value holders: RubricRect ties a screen rectangle to a rubric number, an optional
 * remedy number and an OnRubric flag, and Polarities pairs a from number with a to number.
 */
namespace GalroVex
{
    public class RubricRect
    {
        private CoreGraphics.CGRect _rLocation;
        private long _rNumber;
        private int _rRemedy;
        private bool _OnRubric;

        public CoreGraphics.CGRect RLocation
        {
            get { return _rLocation; }
            set { _rLocation = value; }
        }

        public long NRubric
        {
            get { return _rNumber; }
            set { _rNumber = value; }
        }

        public int NRemedy
        {
            get { return _rRemedy; }
            set { _rRemedy = value; }
        }

        public bool OnRubric
        {
            get { return _OnRubric; }
            set { _OnRubric = value; }
        }

        /// <summary>
        /// With no remedy number given, NRemedy is set to -1, which tells these objects apart from
        /// those made with the four-argument constructor.
        /// </summary>
        public RubricRect(CoreGraphics.CGRect r, long nRub, bool OnRubric)
        {
            _rLocation = r;
            _rNumber = nRub;
            _rRemedy = -1;
            _OnRubric = OnRubric;
        }

        public RubricRect(CoreGraphics.CGRect r, long nRub, int nRem, bool OnRubric)
        {
            _rLocation = r;
            _rNumber = nRub;
            _rRemedy = nRem;
            _OnRubric = OnRubric;
        }
    }

    public class Polarities
    {
        private long _nFrom;
        private long _nTo;

        public long NFrom
        {
            get { return _nFrom; }
            set { _nFrom = value; }
        }

        public long NTo
        {
            get { return _nTo; }
            set { _nTo = value; }
        }

        public Polarities(long f, long t)
        {
            _nFrom = f;
            _nTo = t;
        }
    }
}
