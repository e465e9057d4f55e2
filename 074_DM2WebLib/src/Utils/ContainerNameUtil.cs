using System;
using System.Collections.Generic;
using System.Linq;

namespace DM2WebLib.Utils
{
    public static class ContainerNameUtil
    {
        /// <summary>
        /// The semicolon separated id (or id:name) entries of a container list column, trimmed,
        /// without empty or repeated entries, e.g. " a; b;;a" gives "a;b".
        /// </summary>
        public static string getIdNameValues(string containerList)
        {
            if (string.IsNullOrEmpty(containerList)) return string.Empty;
            return StringUtil.ToSemiColonSepValue(containerList.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).Distinct(), s => s);
        }
    }
}
