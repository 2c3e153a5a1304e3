/*
 * Holds page margins as integers, in units one tenth of the _cm values, together with header and
 * footer distances. Saved tracks whether any value has changed since the flag was last set true.
 * Each setter clears Saved only when the value really differs. UseHeader and Usefooter switch the
 * header and footer off without touching Saved, and while they are off, Header and Footer report
 * the top and bottom margins instead.
 */
namespace Belnedex.ExBook.AS
{
    public class PrintPageMargin
    {
        /// <summary>
        /// With these defaults, Left_cm and Top_cm are 2.0, Right_cm and Bottom_cm are 0.5, and
        /// Header_cm and Footer_cm are 1.0.
        /// </summary>
        private int _left = 20;
        private int _top = 20;
        private int _right = 5;
        private int _bottom = 5;
        private int _header = 10;
        private int _footer = 10;
        private bool _useHeader = true;
        private bool _useFooter = true;
        private bool _saved = true;

        /// <summary>
        /// Starts true, so a fresh instance reports no changes until a setter stores a different
        /// value.
        /// </summary>
        public bool Saved { get { return _saved; } set { _saved = value; } }

        public int Left 
        {
            get { return _left; }
            set 
            {
                if(_left != value)
                {
                    _left = value;
                    _saved = false;
                }
            }
        }

        public int Top
        {
            get { return _top; }
            set 
            {
                if (_top != value)
                {
                    _top = value;
                    _saved = false;

                }
            }
        }

        public int Right
        {
            get { return _right; }
            set 
            {
                if (_right != value)
                {
                    _right = value;
                    _saved = false;

                }
            }
        }

        public int Bottom
        {
            get { return _bottom; }
            set 
            {
                if (_bottom != value)
                {
                    _bottom = value;
                    _saved = false;

                }
            }
        }

        public int Header
        {
            // With the header off this returns the top margin, e.g. Top 20 gives 20 whatever
            // _header holds; the stored header value is kept for when the header is switched back
            // on.
            get { if (_useHeader == false) return _top; else return _header; }
            set {
                if (_header != value)
                {
                    _header = value;
                    _saved = false;
                }
            }
        }

        public int Footer
        {
            get { if (_useFooter == false) return _bottom; else return _footer; }
            set 
            {
                if (_footer != value)
                {
                    _footer = value;
                    _saved = false;
                }
            }
        }

        public bool UseHeader
        {
            get { return _useHeader; }
            set { _useHeader = value; }
        }

        public bool Usefooter
        {
            get { return _useFooter; }
            set { _useFooter = value; }
        }




        public decimal Left_cm
        {
            get { return (decimal)_left/10; }
        }

        public decimal Top_cm
        {
            get { return (decimal)_top/10; }
        }

        public decimal Right_cm
        {
            get { return (decimal)_right/10; }
        }

        public decimal Bottom_cm
        {
            get { return (decimal)_bottom/10; }
        }

        public decimal Header_cm
        {
            // Goes through Header rather than _header, so the header-off fallback to the top
            // margin also applies in centimetres.
            get { return (decimal)Header/10; }
        }

        public decimal Footer_cm
        {
            get { return (decimal)Footer / 10; }
        }

        public PrintPageMargin Clone()
        {
            // All fields are value types, so the copy is independent of this instance, including
            // its Saved state.
            return (PrintPageMargin)this.MemberwiseClone();
        }




    }
}
