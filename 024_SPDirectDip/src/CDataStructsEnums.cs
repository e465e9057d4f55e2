/*
 * Declares integer-valued enumerations for list base types, alert type, frequency and status, and
 * the default way an item opens. Every member has an explicit value, so converting to or from int
 * gives exactly these numbers.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace SPDirectDip
{
    /// <summary>
    /// Field Types that are used to Create Lists
    /// </summary>
    public enum CvSPBaseType
    {
        /// <summary>
        /// -1 marks a base type that has not been set; the named types use 0 to 5.
        /// </summary>
        UnspecifiedBaseType = -1,
        GenericList = 0,
        DocumentLibrary = 1,
        Unused = 2,
        DiscussionBoard = 3,
        Survey = 4,
        Issue = 5
    };
    public enum AlertType
    {
        List = 0,
        Item = 1
    };
    public enum AlertFrequency
    {
        Immediate = 0,
        Daily = 1,
        Weekly = 2
    };
    public enum AlertStatus
    {
        On = 0,
        Off = 1,
        Error = 2
    };
    public enum CvDefaultItemOpen
    {
        PreferClient = 0,
        Browser = 1
    };
}
