/*
 * Regex text cleanup: one method replaces or removes matched characters and then collapses
 * standalone wildcard runs, while the other prefixes matched characters with an escape string.
 */
using System;
using System.Text.RegularExpressions;

namespace Pelvevel.Utils
{
    public static class TextUtils
    {
        public static string ProcessSpecialCharacters(string strInput, string specialCharsRegex, string replacementChar)
        {
            Regex regex = new Regex(specialCharsRegex, RegexOptions.IgnoreCase);

            if (string.IsNullOrEmpty(strInput))
            {
                return String.Empty;
            }
            string strReplacementChar = "";

            if (!string.IsNullOrEmpty(replacementChar))
            {
                strReplacementChar = replacementChar;
            }

            // Matches are replaced with replacementChar, or deleted when it is null or empty.
            string strRetVal = regex.Replace(strInput, strReplacementChar);
            Regex regexAlone = new Regex(Constants.WILDCARDALONEREGEX, RegexOptions.IgnoreCase);
            // Runs of *, ? and whitespace that stand alone become one space, whether they are the
            // whole string, at either end or between spaces: "a * b" gives "a b".
            strRetVal = regexAlone.Replace(strRetVal, " ");

            return strRetVal;
        }

        public static string EscapeCharsInString(string stringInput, string charsToEscapeRegex, string escapeChar)
        {
            if (string.IsNullOrEmpty(stringInput))
            {
                // Null or empty input is returned as is, whereas ProcessSpecialCharacters turns
                // null into an empty string.
                return stringInput;
            }
            string charsToReplace = Constants.SPECIALCHARSTOESCAPEREGEX;
            
            if (!string.IsNullOrEmpty(charsToEscapeRegex))
            {
                charsToReplace = charsToEscapeRegex;
            }
            if (string.IsNullOrEmpty(escapeChar))
            {
                escapeChar = "\\";
            }

            // With the defaults, each quote, apostrophe or backslash gets a backslash before it,
            // so a"b becomes a\"b.
            string returnValue = Regex.Replace(stringInput, charsToReplace, match =>
                    {
                        return (match != null) ? (escapeChar + match.ToString()) : string.Empty;
                    }); 
           
            return returnValue;

        }
    }
}
