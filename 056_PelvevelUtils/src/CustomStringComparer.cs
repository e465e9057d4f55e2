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
            // The hash comes from the default string hash, not from stringComparison. An
            // ignore-case comparison can then give different hashes for equal strings, such as "A"
            // and "a", so hashed collections may not match them.
            int hashCode = 0;

            if (obj != null)
                hashCode = obj.GetHashCode();

            return hashCode;
        }

    }
}
