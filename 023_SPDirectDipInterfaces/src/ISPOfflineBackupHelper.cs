/*
 * Declares a smaller helper contract: an Initialize taking a single argument, conversions from
 * long values to date strings, a version query, retrieval of view properties and web-part export.
 * Most members repeat ISPDirectDipBackup signatures exactly, so one class can serve both
 * interfaces with shared methods.
 */
namespace SPDirectDipInterfaces
{
    public interface ISPOfflineBackupHelper
    {
        /// <summary>
        /// Its only parameter is the ref string, so any configuration the helper needs must come
        /// from elsewhere in the implementing class.
        /// </summary>
        int Initialize(
            ref string errExceptionMsg);

        string GetCalendarEventDate(long value, bool bAllDayEvent);

        string GetCalendarEndDate(long StartInput, long EndInput, bool bRecurrence, bool bAllDayEvent, long duration);

        string GetShortDateString(long value);

        string GetLocalDateTimeObject(long value);

        int GetSPVersion();

        /// <summary>
        /// Unlike the ISPDirectDipBackup version, this one has no out string sScope. A class
        /// implementing both interfaces therefore needs two separate overloads, and each must
        /// assign all of its out parameters before returning.
        /// </summary>
        bool GetViewPropertiesUsingWebRequest(
                string sWebURL,
                string sListName,
                string sViewGUID,
                out string sViewFields,
                out string sQuery,
                out string sRowLimit,
                out string sAggregations,
                out string sViewStyle,
                out string sGroupByHeader,
                out string sGroupByFooter,
                out string sViewHeader,
                out string sViewBody,
                out string sViewFooter,
                out string sViewEmpty,
                out string sScript,
                out string sPagedRowset,
                out string sPagedClientCallbackRowset,
                out string sPagedRecurrenceRowset,
                out string sToolbar,
                out string sError);

        int BackupWebPart(
           string sWebURL,
           string sFileName,
           string sWebPartID,
           out string sXmlDataString,
           out string sError);
    }
}
