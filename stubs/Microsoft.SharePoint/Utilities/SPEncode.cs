// Stands in for the document server (Microsoft.SharePoint.dll): encoding helpers and user lookup.
using System.Web;

namespace Microsoft.SharePoint.Utilities
{
    public class SPEncode
    {
        public static string HtmlEncode(string s) { return HttpUtility.HtmlEncode(s); }

        public static string HtmlDecode(string s) { return HttpUtility.HtmlDecode(s); }

        public static string UrlEncode(string s) { return HttpUtility.UrlPathEncode(s); }
    }

    public partial class SPUtility
    {
        // the display name and e-mail of a login, from the users of the web's site collection
        public static bool GetNTFullNameandEmailfromLogin(SPWeb web, string login, out string displayName, out string email)
        {
            System.Xml.Linq.XElement x = web.SiteUsers.Find("login", login);
            SPUser user = x == null ? null : new SPUser(x);
            displayName = user == null ? login : user.Name;
            email = user == null ? "" : user.Email;
            return user != null;
        }
    }
}
