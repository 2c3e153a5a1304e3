/*
 * Produces a page number that starts at 1 and can be shown with a text prefix. It can be chained
 * to another PageNumber, so advancing this one also advances the chained one and any further along
 * its chain.
 */
using System;

namespace Belnedex.ExBook.AS
{
    public class PageNumber
    {
        private int _number = 1;
        private string _numberPrefix;
        private PageNumber _serialPageNumber;
        public PageNumber()
        { }
        public PageNumber(string numberPrefix, PageNumber serialPageNumber)
        {
            _numberPrefix = numberPrefix;
            _serialPageNumber = serialPageNumber;
        }
        /// <summary>
        /// Returns a string when a prefix is set, e.g. prefix "P" at count 3 gives "P3", and
        /// otherwise the boxed int 3.
        /// </summary>
        public Object Number 
        { 
            get
            { 
                Object number = null;
                if(_numberPrefix != null && _numberPrefix.Length > 0)
                {
                    number = _numberPrefix + _number.ToString();
                }
                else
                {
                    number = _number;
                }
                return number;
            }
        }
        public Object SerialNumber
        {
            get
            {
                Object number = null;
                // Null when no chained number was given to the constructor.
                if(_serialPageNumber != null)
                {
                    number =  _serialPageNumber.Number;
                }
                return number;
            }
        }
        public void IncrementNumber()
        {
            _number++;

            if(_serialPageNumber != null)
                _serialPageNumber.IncrementNumber();
        }
    }
}
