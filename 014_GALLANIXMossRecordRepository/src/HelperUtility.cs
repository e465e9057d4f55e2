using System;



using System.Configuration;



namespace GALLANIX.Moss.RecordRepository

{
    class HelperUtility

    {

        public HelperUtility()

        {

        }



        /// <summary>
        /// Returns the InstanceName setting, or an empty string when it is missing or unreadable.
        /// </summary>
        public static string getFocus()

        {

            string InstanceFocus = string.Empty;   



            try

            {

                object focusSetting = GetAppSetting("InstanceName");



                if (focusSetting != null)

                {

                    InstanceFocus = focusSetting.ToString();

                }

            }

            catch

            {

                return InstanceFocus;

            }



            return InstanceFocus;

        }



        /// <summary>
        /// Returns an empty string when the key is missing or reading fails. A null or empty name
        /// is returned as given.
        /// </summary>
        public static string GetAppSetting(string settingName)

        {

            string tmpStringData = string.Empty;



            if (string.IsNullOrEmpty(settingName))

            {

                return settingName;

            }



            try

            {

                AppSettingsReader backuprootReader = new AppSettingsReader();



                // AppSettingsReader throws for a missing key, and the catch turns that into an
                // empty string.
                object _repositoryRoot = backuprootReader.GetValue(settingName, typeof(string));



                if (_repositoryRoot != null)

                    tmpStringData = _repositoryRoot.ToString();

            }

            catch

            {

                return tmpStringData;

            }



            return tmpStringData;

        }



        /// <summary>

        /// Formats a string for XML so it does not cause problems

        /// getting written out to XML

        /// </summary>

        /// <param name="xml"></param>

        /// <returns></returns>

        public static string FormatXMLString(string xml)

        {

            if (xml == null)

                return xml;



            if (xml.Length < 1)

                return xml;



            // The ampersand must be replaced first, or the ampersands added by later replacements
            // would be escaped again.
            xml = xml.Replace("&", "&#38;");

            xml = xml.Replace("©", "&#169;");

            xml = xml.Replace("®", "&#174;");

            xml = xml.Replace("™", "&#153;");

            xml = xml.Replace("<", "&#60;");

            xml = xml.Replace(">", "&#62;");

            // Quotes use named entities while the other characters use numeric ones.
            xml = xml.Replace("\"", "&quot;");

            xml = xml.Replace("'", "&apos;");

            xml = xml.Replace("£", "&#163;");

            xml = xml.Replace("€", "&#128;");

            xml = xml.Replace("¥", "&#165;");

            return xml;

        }



        /// <summary>
        /// Replaces each forbidden character with "A" and shortens names longer than 120
        /// characters. A null input becomes an empty string.
        /// </summary>
        public static string GetSharePointSafeFileName(string inputName)

        {

            string safeString = (inputName == null) ? string.Empty : inputName;

            //remove forbidden characters for filename

            safeString = safeString.Replace("\\", "A").Replace("/", "A").Replace(":", "A");

            safeString = safeString.Replace("*", "A").Replace("\"", "A").Replace("<", "A");

            safeString = safeString.Replace(">", "A").Replace("|", "A").Replace("#", "A");

            safeString = safeString.Replace("{", "A").Replace("}", "A").Replace("%", "A");

            safeString = safeString.Replace("~", "A").Replace("&", "A");

            //sharepoint imposes a 128 character limit on file names- we add 8 extra in case we are adding the record identifier (eg: "(123)")

            if (safeString.Length > 120)

            {

                //we are going to preserve the file name since it has length- but we have to shorten it to under the limit

                //account for really long file names with long extensions

                int extLength = safeString.Length - safeString.LastIndexOf(".");



                // extLength counts the dot. With no dot, LastIndexOf is -1 and extLength is
                // Length+1, so the else branch trims instead.
                if (extLength > 0 && extLength < 10)

                {

                    string extension = safeString.Substring(safeString.Length - extLength);

                    // For a 150 character name ending ".docx", extLength is 5, giving 112
                    // characters, then "---", then ".docx", 120 in total.
                    safeString = safeString.Substring(0, 117 - extension.Length) + "---" + extension;

                }

                else

                {

                    //no extension- just trim it to length

                    safeString = safeString.Substring(0, 117) + "---";

                }

            }



            return safeString;

        }

    }

}
