using System;
using System.Collections.Generic;
using System.Linq;

namespace DM2WebLib.Utils
{
    public static class StringUtil
    {
        /// <summary>The value of each item, in order, joined with semicolons.</summary>
        public static string ToSemiColonSepValue<T>(IEnumerable<T> items, Func<T, string> value)
        {
            return string.Join(";", items.Select(value));
        }
    }
}
