/*
 * Holds one phone number with independent work, home, fax and cell flags, and formats it for
 * display with its flags in parentheses.
 */
using System;

namespace BusinessCardReaderHelper
{
    public class PhoneNumber
    {
        public string PhoneNr { get; set; }
        public bool IsWork { get; set; }
        public bool IsHome { get; set; }
        public bool IsFax { get; set; }
        public bool IsCell { get; set; }

        public PhoneNumber(string phoneNr, bool isWork, bool isHome, bool isFax, bool isCell)
        {
            PhoneNr = phoneNr;
            IsCell = isCell;
            IsFax = isFax;
            IsHome = isHome;
            IsWork = isWork;
        }

        public override string ToString()
        {
            string rv = "";
            rv += PhoneNr + " (";
            if (IsWork) { rv += "Work/"; }
            if (IsHome) { rv += "Home/"; }
            if (IsFax) { rv += "Fax/"; }
            if (IsCell) { rv += "Cell/"; }
            // Removes the trailing slash, or the bare " (" when no flag is set. For example, "555
            // (Work/Fax/" becomes "555 (Work/Fax", and "555 (" becomes "555".
            rv = rv.TrimEnd('(', '/');
            rv = rv.TrimEnd();
            if (IsWork || IsHome || IsFax || IsCell) { rv += ")"; }
            return rv;
        }
    }
}
