using System;
using System.Collections.Generic;

namespace DM2WebLib.Utils
{
    public static class TagNameUtil
    {
        /// <summary>
        /// The tag ids named in a like pattern: entries separated by ';' or ',', with the wildcards
        /// '%' and '*' stripped; entries that are not ids are skipped, so "%{id1}%;x" gives [id1].
        /// </summary>
        public static List<string> findTags(string pattern)
        {
            List<string> tags = new List<string>();
            if (string.IsNullOrEmpty(pattern)) return tags;
            foreach (string entry in pattern.Split(';', ','))
            {
                string id = entry.Trim().Trim('%', '*');
                Guid guid;
                if (Guid.TryParse(id, out guid) && !tags.Contains(id))
                    tags.Add(id);
            }
            return tags;
        }
    }
}
