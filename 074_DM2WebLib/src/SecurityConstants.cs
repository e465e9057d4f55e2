/*
 * Holds a table of well-known Windows group and account names paired with their SID strings. At
 * type initialization it flattens every SID into one semicolon-separated string stored in
 * WELLKNOWNSIDSTRING. The array's field initializer runs before the static constructor body, so
 * the loop sees the full table. Hyphens in each SID are replaced with X before joining.
 */
using System;

namespace DM2WebLib
{
    ///////////////////////////////////////////////////////////////////////////////
    // class SecurityConstants
    //
    // class to keep track of constants used during security intialization related to 
    // internal/external users
    // 
    ///////////////////////////////////////////////////////////////////////////////
    public class SecurityConstants
    {
        /// <summary>
        /// Value type pairing a display name with its SID text; as a struct constructor, it must
        /// assign both fields before returning.
        /// </summary>
        public struct SIDMap
        {
            public string _wellKnownObjectName;
            public string _wellKnownObjectSID;
            public SIDMap(string name, string sid)
            {
                _wellKnownObjectName = name;
                _wellKnownObjectSID = sid;
            }
        };

        /// <summary>
        /// Set only by the static constructor, which runs before any static member of the class is
        /// first used.
        /// </summary>
        public static string WELLKNOWNSIDSTRING;

        /////////////////////////////////////////////////////////
        // array to well known group, user information
        // 
        /////////////////////////////////////////////////////////
        public static SIDMap[] WELLKNOWNSIDLIST1 = 
        {
            new SIDMap("Dialup", "S-1-5-1"),
            new SIDMap("Network",  "S-1-5-2"),
            new SIDMap("Batch",  "S-1-5-3"),
            new SIDMap("Interactive",  "S-1-5-4"),
            new SIDMap("Service",  "S-1-5-6"),
            new SIDMap("Anonymous",  "S-1-5-7"),
            new SIDMap("Enterprise Domain Controllers",  "S-1-5-9"),
            new SIDMap("Principal Self",  "S-1-5-10"),
            new SIDMap("Authenticated Users",  "S-1-5-11"),
            new SIDMap("Terminal Server Users",  "S-1-5-13"),
            new SIDMap("Administrators",  "S-1-5-32-544"),
            new SIDMap("Guests",  "S-1-5-32-546"),
            new SIDMap("Power Users",  "S-1-5-32-547"),
            new SIDMap("Account Operators",  "S-1-5-32-548"),
            new SIDMap("Server Operators",  "S-1-5-32-549"),
            new SIDMap("Print Operators",  "S-1-5-32-550"),
            new SIDMap("Backup Operators",  "S-1-5-32-551"),
            new SIDMap("Replicators",  "S-1-5-32-552"),
            new SIDMap("BUILTIN\\Pre-Windows 2000 Compatible Access",  "S-1-5-32-554"),
            new SIDMap("BUILTIN\\Remote Desktop Users",  "S-1-5-32-555"),
            new SIDMap("BUILTIN\\Network Configuration Operators", "S-1-5-32-556"),
            new SIDMap("BUILTIN\\Incoming Forest Trust Builders", "S-1-5-32-557"),
            new SIDMap("BUILTIN\\Performance Monitor Users", "S-1-5-32-558"),
            new SIDMap("BUILTIN\\Performance Log Users", "S-1-5-32-559"),
            new SIDMap("BUILTIN\\Windows Authorization Access Group", "S-1-5-32-560"),
            new SIDMap("BUILTIN\\Terminal Server License Servers", "S-1-5-32-561")
        };
        /// <summary>
        /// Worked example with the first two entries: the builder starts as ";", then becomes
        /// ";;SX1X5X1", then ";;SX1X5X1;SX1X5X2". The result therefore begins with two semicolons
        /// and has no trailing one.
        /// </summary>
        static SecurityConstants()
        {
            System.Text.StringBuilder B = new System.Text.StringBuilder(";");
            foreach (SIDMap E in WELLKNOWNSIDLIST1)
            {
                B.Append(";");
                // Replace swaps every hyphen, so "S-1-5-32-544" becomes "SX1X5X32X544".
                B.Append(E._wellKnownObjectSID.Replace('-', 'X'));
            }

            WELLKNOWNSIDSTRING = B.ToString();
        }

    };
};
