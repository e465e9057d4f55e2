using System;
using System.Collections.Generic;

namespace QualeRel
{
    class RALNEREXParseOptions
    {
        private Dictionary<string, string> m_options = new Dictionary<string, string>();

        /// <summary>
        /// Tokens starting with "-" or "/" are option names, stored in lower case without the
        /// prefix. The next token becomes the option's value unless it is also an option, in which
        /// case the value is empty.
        /// </summary>
        public bool ParseCommandLine(string[] args)
        {
            for (int i = 0; i < args.Length; ++i)
            {
                string name = "";
                string value = "";
                if (IsOption(args[i]))
                {
                    // The token is an option
                    name = args[i].Substring(1);

                    if (i + 1 < args.Length)
                    {
                        // Valid token for an option value
                        if (!IsOption(args[i + 1]))
                        {
                            // Token is an option value
                            value = args[i + 1];
                            ++i; // Skip it in future iterations
                        }
                    }
                }
                // A token that is not an option is stored under an empty name. A repeated
                // name keeps the last value.
                m_options[name.ToLower()] = value;
            }
            return true;
        }

        public bool CheckOption(string option)
        {
            string option_value;
            return GetOption(option, out option_value);
        }

        /// <summary>
        /// Lookup ignores case, because names are stored in lower case. The method returns false
        /// when the option was not given.
        /// </summary>
        public bool GetOption(string option, out string value)
        {
            value = "";
            return m_options.TryGetValue(option.ToLower(), out value);
        }

        private bool IsOption(string arg)
        {
            if (arg[0] == '-' || arg[0] == '/')
                return true;

            return false;
        }
    }
}
