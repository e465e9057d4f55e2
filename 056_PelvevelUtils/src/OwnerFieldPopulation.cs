using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevel.Utils
{
    public class OwnerFieldPopulation
    {
        public static string getOwnerField(string fromField, string lnks, string filePath, bool getMailOwner)
        {
            string ownerName = string.Empty;

            // For files the owner comes from the sender field. For mail, the path formats below
            // are tried in order.
            if (!getMailOwner) // file backup.
            {
                ownerName = getOwnerName(fromField);
            }
            else //mail content 
            {
                //lnks can hold an Exchange mailbox path or a Lotus backup path; otherwise the file path is checked for a Lotus backup.
                bool foundOwner = (!string.IsNullOrEmpty(lnks) && (isExchLnksAndGet(lnks, ref ownerName) || isLNAndGet(lnks, ref ownerName)))
                    || (!string.IsNullOrEmpty(filePath) && isLNAndGet(filePath, ref ownerName));

                //Fall back to the mailbox path as given by browse.
                if (!foundOwner && string.IsNullOrEmpty(ownerName))
                {
                    // This is only the browse format, and it runs only when every other format
                    // found no owner.
                    isExchLnksFromBrowseAndGet(lnks, ref ownerName);
                }
            }

            //if none were matched, return empty string.
            if (string.IsNullOrEmpty(ownerName))
                return string.Empty;

            // Any owner found is returned in lower case.
            return ownerName.ToLower();
        }

        //Owner from an Exchange mailbox lnks of the form \MB\<owner>|...
        private static bool isExchLnksAndGet(string lnks, ref string ownerName)
        {
            bool foundOwner = false;
            // The part before the first '|' with "\MB\" removed is the owner. For example,
            // "\MB\jdoe|x" gives "jdoe".
            if (!string.IsNullOrEmpty(lnks) && lnks.StartsWith("\\MB\\") && lnks.Contains('|'))
            {
                foundOwner = true;
                lnks = lnks.Split('|')[0];
                ownerName = lnks.Replace("\\MB\\", "");
            }
            return foundOwner;
        }

        //Owner from a mailbox path given by browse, of the form \MailBox\<owner>CVX12...
        private static bool isExchLnksFromBrowseAndGet(string lnks, ref string ownerName)
        {
            bool foundOwner = false;
            if (!String.IsNullOrEmpty(lnks) && lnks.StartsWith("\\MailBox\\") && lnks.Contains("CVX12"))
            {
                foundOwner = true;
                // Everything before the first "CVX12" with "\MailBox\" removed is the owner.
                lnks = lnks.Split(new string[] { "CVX12" }, StringSplitOptions.RemoveEmptyEntries)[0];
                ownerName = lnks.Replace("\\MailBox\\", "");
            }
            return foundOwner;
        }

        //Owner from a Lotus backup path.
        private static bool isLNAndGet(string filePath, ref string ownerName)
        {
            bool foundOwner = false;
            if (!string.IsNullOrEmpty(filePath))
            {
                if (filePath.StartsWith("`cmail") || filePath.StartsWith("~vmail"))
                {
                    if (filePath.Contains("~S"))
                    {
                        // The third non-empty "~S" segment is the owner. For example,
                        // "`cmail~Sa~Sowner~Sx" gives "owner".
                        if (filePath.Split(new String[] { "~S" }, StringSplitOptions.RemoveEmptyEntries).Count() > 2)
                        {
                            foundOwner = true;
                            ownerName = filePath.Split(new String[] { "~S" }, StringSplitOptions.RemoveEmptyEntries)[2];
                        }
                    }
                }
            }
            return foundOwner;
        }

        /// <summary>
        /// Given a string input holding a user entry, return the owner name.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string getOwnerName(string input)
        {
            return getOwnerName(input, false);
        }

        /// <summary>
        /// Given a string input holding a user entry, return the owner name.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="dontConvertToLower"></param>
        /// <returns></returns>
        public static String getOwnerName(String input, Boolean dontConvertToLower)
        {
            String result = input;
            String searchString = "CN=";

            if (!string.IsNullOrEmpty(result) && result.Trim().Length > 0)
            {
                // Only the text before the first "||" is kept. Input made only of "||" would leave
                // Split empty and throw here.
                result = input.Split(new String[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[0];

                if (String.IsNullOrEmpty(result) || result.Trim().Length == 0 || result.Contains(searchString))
                {
                    // When "CN=" appears, the owner is the text after the last "CN=" up to the
                    // next '/'. For example, "CN=John/O=Org" gives "John". The search ignores
                    // case, while the Contains check above does not.
                    String cnSource = result.Contains(searchString) ? result : input;
                    int indexOfCN = cnSource.LastIndexOf(searchString, StringComparison.InvariantCultureIgnoreCase);

                    // A "CN=" at the very end is ignored, so the Substring never starts past the
                    // end of the string.
                    if (indexOfCN > -1 && indexOfCN < cnSource.Length - 3)
                        result = cnSource.Substring(indexOfCN + 3).Split(new String[] { "/" }, StringSplitOptions.RemoveEmptyEntries)[0];
                }
            }

            // Convert the current result to lower case
            if (!String.IsNullOrEmpty(result))
            {
                if (!dontConvertToLower)
                {
                    return result.ToLower();
                }
                else
                {
                    return result;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns a proper(Non XML) value for the "To", "CC", "BCC" fields
        /// </summary>
        /// <param name="emailFieldVal"></param>
        /// <param name="emailSmtpFieldVal"></param>
        /// <returns></returns>
        public static string getValueForEmailField(string emailFieldVal, string emailSmtpFieldVal)
        {
            string fldValue = string.Empty;

            // The SMTP value is used only when the display value is empty. Original case is kept.
            if (string.IsNullOrEmpty(emailFieldVal))
                fldValue = getEmailFieldValue(emailSmtpFieldVal, true);
            else
                fldValue = getEmailFieldValue(emailFieldVal, true);

            return fldValue;
        }

        /// <summary>
        /// Returns a proper value for the "To", "CC", "BCC" fields
        /// </summary>
        /// <param name="emailFieldVal"></param>
        /// <param name="dontConvertToLower"></param>
        /// <returns></returns>
        public static String getEmailFieldValue(String emailFieldVal, Boolean dontConvertToLower)
        {
            String result = string.Empty;
            String delimiter = ";";

            if (!String.IsNullOrEmpty(emailFieldVal) && emailFieldVal.Trim().Length > 0)
            {
                String[] data = emailFieldVal.Trim().Split(delimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                List<String> retList = new List<string>();
                String tempTxt;

                foreach (String entry in data)
                {
                    // An entry that is just "." is treated as a placeholder and skipped.
                    if (string.Equals(entry, "."))
                        continue;

                    tempTxt = getOwnerName(entry, dontConvertToLower) ?? string.Empty;
                    if (tempTxt.Trim().Length > 0)
                        retList.Add(tempTxt);
                }

                if (retList.Count > 0)
                    result = String.Join(delimiter, retList.ToArray());
            }

            return result;
        }

    }

}
