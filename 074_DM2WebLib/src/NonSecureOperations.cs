/*
 * Keeps a fixed set of encoded message names and reports whether a given message name, once
 * encoded by dmConf.encodePass, is in that set, so callers can let those messages skip a check.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Resources;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Collections;
using System.Data.SqlClient;


namespace DM2WebLib
{
    public struct NonSecureOperations
    {
        /// <summary>
        /// Filled once by the static constructor; ArrayList.Contains compares with Equals, so a
        /// match must be exact and case-sensitive.
        /// </summary>
        static ArrayList list = new ArrayList();
        static NonSecureOperations()
        {
            list.Add("TG9naW4uR2V0TG9nb25MaXN0");
            list.Add("TG9naW4uTG9naW4=");
            list.Add("Q0kuR2V0RE1TZXR0aW5n");
            list.Add("TG9naW4=");
            list.Add("Q0kuR2V0RE1TZXR0aW5ncw==");
            list.Add("UmV0cmlldmVJdGVt");
            list.Add("U2VhcmNoLkdldFBhbmVsQ29sdW1uQ29uZmln");
            list.Add("RGF0YVNlcnZpY2UuUG9wdWxhdGVEYXRh");
            list.Add("Z2V0T2VtSWQ=");
            list.Add("TG9naW4uV2ViQ2xpZW50TG9naW4=");
        }
        public static bool canByPassCheck(string messageName)
        {
            // The name is encoded before lookup because the list stores encoded strings, not plain
            // names; a name matches only if its encoding equals one entry exactly.
            string b64_messageName = dmConf.encodePass(messageName);
            return list.Contains(b64_messageName);
        }
    };

}
