using System.Text;

namespace DM2WebLib
{
    /// <summary>Rules of the index's query language (FQL) for text a user typed.</summary>
    public class FQL
    {
        /// <summary>
        /// Drops the control characters, which a query string cannot hold, and the blanks at
        /// either end; null stays null.
        /// </summary>
        public static string FilterInvalidFQLString(string value)
        {
            if (value == null) return null;
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (!char.IsControl(c)) sb.Append(c);
            }
            return sb.ToString().Trim();
        }
    }
}
