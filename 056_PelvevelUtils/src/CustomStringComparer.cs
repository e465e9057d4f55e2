using System;
using System.Collections.Generic;

namespace Pelvevel.Utils
{
    /// <summary>
    /// This class implements the string equality type functions for passing this class to a collection type which specifies the operation
    /// should be with with a string comparer
    /// </summary>
    public class CustomStringComparer : System.Collections.Generic.IEqualityComparer<string>
    {
        
        StringComparison stringComparison;

        public CustomStringComparer(StringComparison scomparison)
        {
            stringComparison = scomparison;
        }

        public bool Equals(string lhsString, string rhsString)
        {
            bool returnVal = false;

            // A null string compares equal only to another null.
            if (String.Compare(lhsString, rhsString, this.stringComparison) == 0)
                returnVal = true;

            return returnVal;
        }

        public int GetHashCode(string obj)
        {
            // The hash comes from the string comparer matching stringComparison, so strings
            // that compare equal, such as "A" and "a" under an ignore-case comparison, hash the same.
            int hashCode = 0;

            if (obj != null)
                hashCode = ComparerFor(this.stringComparison).GetHashCode(obj);

            return hashCode;
        }

        private static StringComparer ComparerFor(StringComparison comparison)
        {
            switch (comparison)
            {
                case StringComparison.CurrentCulture: return StringComparer.CurrentCulture;
                case StringComparison.CurrentCultureIgnoreCase: return StringComparer.CurrentCultureIgnoreCase;
                case StringComparison.InvariantCulture: return StringComparer.InvariantCulture;
                case StringComparison.InvariantCultureIgnoreCase: return StringComparer.InvariantCultureIgnoreCase;
                case StringComparison.OrdinalIgnoreCase: return StringComparer.OrdinalIgnoreCase;
                default: return StringComparer.Ordinal;
            }
        }

    }
}
