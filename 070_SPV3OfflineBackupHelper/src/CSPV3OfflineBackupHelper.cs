/*
 * Turns counts of seconds since 1 January 1970 into date strings for calendar items, reports a
 * fixed version number, and fetches view markup and web part XML through two cached SOAP proxies.
 * Each date method builds its DateTime from the same 1970 base, writes the result into the shared
 * m_sDateTime field and returns that field. The two service methods create their proxy on first
 * use and keep it for later calls to the same site URL, replacing it when the URL changes.
 * Initialize clears the cached string and both proxies. Service failures come back as an error
 * string with a false or -1 result instead of an exception.
 */
using System;
using SPDirectDipInterfaces; 
using SPV3OfflineBackupHelper.WebParts;
using SPV3OfflineBackupHelper.Views;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace SPV3OfflineBackupHelper
{
    public class CSPV3OfflineBackupHelper : ISPOfflineBackupHelper
    {
        /// <summary>
        /// Overwritten by every date method on each call, so it only ever holds the most recent
        /// result.
        /// </summary>
        private string m_sDateTime;

        // General
        public int Initialize(ref string errExceptionMsg)
        {
            m_sDateTime = "";

            // Clearing the proxies makes the next service call build a fresh one with default
            // credentials for whatever URL it is given.
            m_ViewsService = null;
            m_webPartService = null;

            return 0;
        }

        public string GetCalendarEventDate(long value, bool bAllDayEvent)
        {
            // The base has Unspecified kind, and ToLocalTime treats an Unspecified value as UTC.
            // For example, value 86400 gives 1970-01-02 00:00; with a UTC-5 local zone the
            // non-all-day branch prints 1970-01-01 19:00.
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0); 
           
            // Get Date
            DateTime calDt = dt.AddSeconds(value);
            // All-day events print the stored wall-clock value unchanged, with no shift by the
            // local offset.
            if (bAllDayEvent == true)
            {
                m_sDateTime = calDt.ToString();
            }
            else
            {
                m_sDateTime = calDt.ToLocalTime().ToString();
            }

            return m_sDateTime;
        }

        public string GetCalendarEndDate(long StartInput, long EndInput, bool bRecurrence, bool bAllDayEvent, long duration)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);

            // Start Date seconds to GMT
            DateTime calStartInput = dt.AddSeconds(StartInput);
            // End Date seconds to GMT
            DateTime calEndInput = dt.AddSeconds(EndInput);
            if (bRecurrence == true)
            {    
                // For recurring items EndInput is ignored and the end is start plus duration
                // seconds. For example, start 3600 and duration 1800 give 1970-01-01 01:30. A
                // duration outside the int range makes Convert.ToInt32 throw OverflowException,
                // which this method does not catch.
                calEndInput = calStartInput + new TimeSpan(0,0, Convert.ToInt32(duration)); 
            }
            else
            {
                // Non-recurring items keep the end value computed from EndInput;
                // Convert.ToDateTime on a DateTime returns the same value.
                calEndInput = Convert.ToDateTime(calEndInput);
            }
            
            // The same all-day rule as GetCalendarEventDate applies, so only non-all-day end times
            // are converted to local time.
            if (bAllDayEvent == true)
            {
                m_sDateTime = calEndInput.ToString();
            }
            else
            {
                m_sDateTime = calEndInput.ToLocalTime().ToString();
            }
            return m_sDateTime;
        }

        public string GetShortDateString(long Input)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);

            // Get Date
            DateTime calDt = dt.AddSeconds(Input);

            // No local conversion is done here, and the short date pattern comes from the current
            // culture, so 86400 prints as 1/2/1970 under en-US.
            m_sDateTime = calDt.ToShortDateString();

            return m_sDateTime;
        }

        public string GetLocalDateTimeObject(long Input)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0); 

            // Get Date
            DateTime calDt = dt.AddSeconds(Input);
            // Always converts to local time, whatever kind of event the seconds came from.
            m_sDateTime = calDt.ToLocalTime().ToString();

            return m_sDateTime;
        }

        public int GetSPVersion()
        {
            return 12;  // V2 == 11 V3 == 12
        }

        /// <summary>
        /// Use WebRequests to get Views
        /// </summary>
        public bool GetViewPropertiesUsingWebRequest(string sWebURL, string sListName, string sViewGUID, out string sViewFields, out string sQuery, out string sRowLimit, out string sAggregations, out string sViewStyle, out string sGroupByHeader, out string sGroupByFooter, out string sViewHeader, out string sViewBody, out string sViewFooter, out string sViewEmpty, out string sScript, out string sPagedRowset, out string sPagedClientCallbackRowset, out string sPagedRecurrenceRowset, out string sToolbar, out string sError)
        {
            sViewFields = "";
            sQuery = "";
            sRowLimit = "";
            sAggregations = "";
            sViewStyle = "";
            sGroupByHeader = "";
            sGroupByFooter = "";
            sViewHeader = "";
            sViewBody = "";
            sViewFooter = "";
            sViewEmpty = "";
            sScript = "";
            sPagedRowset = "";
            sPagedClientCallbackRowset = "";
            sPagedRecurrenceRowset = "";
            sToolbar = "";

            sError = "";

            try
            {
                // The proxy is cached across calls and is only rebuilt when the target URL
                // differs. The URL check is an exact string comparison, so a trailing slash or
                // different casing in sWebURL forces a new proxy.
                if (m_ViewsService == null)
                {
                    m_ViewsService = new Views.Views();
                    m_ViewsService.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    m_ViewsService.Url = sWebURL + "/_vti_bin/Views.asmx";
                }
                else
                {
                    if (m_ViewsService.Url != sWebURL + "/_vti_bin/Views.asmx")
                    {
                        m_ViewsService.Dispose();
                        m_ViewsService = new Views.Views();
                        m_ViewsService.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        m_ViewsService.Url = sWebURL + "/_vti_bin/Views.asmx";
                    }
                }

                // Each known child element is captured as OuterXml, which includes its own tags.
                // Children with other names are ignored, outputs with no matching child stay
                // empty, and if a name repeats the last one wins. A null node throws inside the
                // try and ends up as a false return.
                System.Xml.XmlNode node = m_ViewsService.GetViewHtml(sListName, sViewGUID);
                foreach (System.Xml.XmlNode childNode in node.ChildNodes)
                {
                    switch (childNode.Name)
                    {
                        case "ViewFields":
                            sViewFields = childNode.OuterXml;
                            break;
                        case "Query":
                            sQuery = childNode.OuterXml;
                            break;
                        case "RowLimit":
                            sRowLimit = childNode.OuterXml;
                            break;
                        case "Aggregations":
                            sAggregations = childNode.OuterXml;
                            break;
                        case "ViewStyle":
                            sViewStyle = childNode.OuterXml;
                            break;
                        case "GroupByHeader":
                            sGroupByHeader = childNode.OuterXml;
                            break;
                        case "GroupByFooter":
                            sGroupByFooter = childNode.OuterXml;
                            break;
                        case "ViewHeader":
                            sViewHeader = childNode.OuterXml;
                            break;
                        case "ViewBody":
                            sViewBody = childNode.OuterXml;
                            break;
                        case "ViewFooter":
                            sViewFooter = childNode.OuterXml;
                            break;
                        case "ViewEmpty":
                            sViewEmpty = childNode.OuterXml;
                            break;
                        case "Script":
                            sScript = childNode.OuterXml;
                            break;
                        case "PagedRowset":
                            sPagedRowset = childNode.OuterXml;
                            break;
                        case "PagedClientCallbackRowset":
                            sPagedClientCallbackRowset = childNode.OuterXml;
                            break;
                        case "PagedRecurrenceRowset":
                            sPagedRecurrenceRowset = childNode.OuterXml;
                            break;
                        case "Toolbar":
                            sToolbar = childNode.OuterXml;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // When there is an inner exception, its full ToString text is added after a
                // newline. The outputs already set before the failure keep their values.
                sError = e.Message;
                if (e.InnerException != null)
                {
                    sError += "\n" + e.InnerException;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Use WebRequests to get WebPart
        /// </summary>
        public int BackupWebPart(string sWebURL, string sFileName, string sWebPartID, out string sXmlDataString, out string sError)
        {
            sXmlDataString = "";
            sError = "";
            
            try
            {
                // Uses the same create-or-replace caching as the views proxy, keyed on the
                // webpartpages.asmx URL built from sWebURL.
                if (m_webPartService == null)
                {
                    m_webPartService = new SPV3OfflineBackupHelper.WebParts.WebPartPagesWebService();
                    m_webPartService.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    m_webPartService.Url = sWebURL + "/_vti_bin/webpartpages.asmx";
                }
                else 
                {
                    if(m_webPartService.Url != sWebURL + "/_vti_bin/webpartpages.asmx")
                    {
                        m_webPartService.Dispose();
                        m_webPartService = new SPV3OfflineBackupHelper.WebParts.WebPartPagesWebService();
                        m_webPartService.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        m_webPartService.Url = sWebURL + "/_vti_bin/webpartpages.asmx";
                    }
                }

                // new Guid throws FormatException for a malformed sWebPartID, and the general
                // handler below turns that into -1. The request asks for shared storage with
                // Version3 behaviour.
                sXmlDataString = m_webPartService.GetWebPart2(sFileName, 
                    new Guid(sWebPartID), WebParts.Storage.Shared, 
                    SPWebServiceBehavior.Version3);
            }
            catch (SoapException se)
            {
                // SOAP faults put the server's detail text after a newline when a Detail element
                // is present. This handler runs before the general one because SoapException
                // derives from Exception.
                sError = se.Message;
                if ((se.Detail != null) && (se.Detail.InnerText != null))
                {
                    sError += "\n";
                    sError += se.Detail.InnerText;
                }
                return -1;
            }
            catch (Exception e)
            {
                sError = e.Message;
                if (e.InnerException != null)
                {
                    // Here the inner exception text is added directly after the message, with no
                    // separator.
                    sError += e.InnerException;
                }
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Proxies kept between calls; each one holds the URL it was last created for, which the
        /// service methods compare against.
        /// </summary>
        Views.Views m_ViewsService;
        WebParts.WebPartPagesWebService m_webPartService;
    }
}
