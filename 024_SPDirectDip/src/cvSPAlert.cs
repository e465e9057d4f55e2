/*
 * Holds one alert's settings as a plain data object built from raw column values. The longer
 * constructor converts integer codes into enum fields and pulls the eventtypeindex and filterindex
 * numbers out of the properties text, keeping 0 when either parse fails. The shorter constructor
 * does the same parsing without that protection, takes the notify frequency from code 0 and leaves
 * the notify time at its default. m_sListTitle and m_sLoginName start empty in every constructor.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace SPDirectDip
{
    public class CvSPAlert
    {
        private Guid    m_alertId;
        private Guid    m_siteId;
        private Guid    m_listId;
        public string   m_sItemId;                  //The ID (integer) of the item/document to whom alerts are set
        public string   m_sListTitle;               //The title of the list
        public AlertFrequency   m_eNotifyFreq;      //How often the user wishes to be notified of the specific event
        public DateTime m_sNotifyTime;
        public EventType m_eEventType;              //New Items / Modified / Deleted / Relationship / All
        public int      m_nUserId;                  //that identifies users
        public string   m_sAlertTitle;
        public AlertType m_eAlertType;              //signifes whether the alert is set on a list/document or for a site/subsite
        public string   m_sAlertTemplateName;       //used to set the email template
        public string   m_sFilter;
        public string   m_sProperties;              
        public AlertStatus m_eAlertStatus;          //Enum to signify the status: On/Off
        public int      m_nEventTypeIndex;          //property name="eventtypeindex"
        public int      m_nFilterIndex;             //property name="filterindex"
        public string   m_sLoginName;               //Return the login/domain name for this UserId

        /// <summary>
        /// Every string starts empty rather than null, and each id is Guid.Empty.
        /// </summary>
        public CvSPAlert()
        {
            m_alertId = Guid.Empty;
            m_siteId = Guid.Empty;
            m_listId = Guid.Empty;
            m_sItemId = "";
            m_sListTitle = "";
            m_eNotifyFreq = AlertFrequency.Immediate;
            m_sNotifyTime = new DateTime();
            m_eEventType = EventType.Add;
            m_nUserId = 0;
            m_sAlertTitle = "";
            m_eAlertType = AlertType.List;
            m_sAlertTemplateName = "";
            m_sFilter = "";
            m_sProperties = "";
            m_eAlertStatus = AlertStatus.On;
            m_nEventTypeIndex = 0;
            m_nFilterIndex = 0;
            m_sLoginName = "";
        }


        /// <summary>
        /// Enum.ToObject does not check that a code is a defined member, so an unknown integer is
        /// stored as that raw value rather than raising an error.
        /// </summary>
        public CvSPAlert(Guid gAlertId, Guid gSiteId, Guid gListId, string sItemId, int nEventType, int nUserId, string sAlertTitle, int nAlertType, string sAlertTemplateName, string sFilter, string sProperties, byte nStatus, int nNotifyFreq, DateTime sNotifyTime)
        {
            m_alertId = gAlertId;
            m_siteId = gSiteId;
            m_listId = gListId;
            m_sItemId = sItemId;
            m_sListTitle = "";
            m_eEventType = (EventType)Enum.ToObject(typeof(EventType), nEventType);
            m_nUserId = nUserId;
            m_sAlertTitle = sAlertTitle;
            m_eAlertType = (AlertType)Enum.ToObject(typeof(AlertType), nAlertType);
            m_sAlertTemplateName = sAlertTemplateName;
            m_sFilter = sFilter;            
            m_sProperties = sProperties;
            m_eAlertStatus = (AlertStatus)Enum.ToObject(typeof(AlertStatus), nStatus);
            m_eNotifyFreq = (AlertFrequency)Enum.ToObject(typeof(AlertFrequency), nNotifyFreq);
            m_sNotifyTime = sNotifyTime;

            // Search for "property name="eventtypeindex" value="n"" in sProperties
            try
            {
                // Worked example: sName is 38 characters long. If it starts at index 10, the value
                // begins at 48 and runs up to the next quote, so value="2" gives Substring(48, 1)
                // = "2" and an index of 2. A null sProperties, a non-numeric value or an
                // out-of-range index throws, and the empty catch then leaves m_nEventTypeIndex at
                // its field default of 0.
                string sName = "property name=\"eventtypeindex\" value=\"";
                int nStartName = sProperties.IndexOf(sName, 0);
                int nStartValue = sName.Length + nStartName;
                int nEndValue = sProperties.IndexOf('"', nStartValue);
                m_nEventTypeIndex = Convert.ToInt32(sProperties.Substring(nStartValue, nEndValue - nStartValue)); 
            }
            catch (Exception)
            {
            }

            // 'filterindex'
            try
            {
                // Uses the same scheme with a 35-character prefix. A failure here leaves
                // m_nFilterIndex at 0 and keeps the event type index already parsed above.
                string sName = "property name=\"filterindex\" value=\"";
                int nStartName = sProperties.IndexOf(sName, 0);
                int nStartValue = sName.Length + nStartName;
                int nEndValue = sProperties.IndexOf('"', nStartValue);
                m_nFilterIndex = Convert.ToInt32(sProperties.Substring(nStartValue, nEndValue - nStartValue));
            }
            catch (Exception)
            {
            }
            m_sLoginName = ""; // Refreshed in tab "Add Alert"
        }

        /// <summary>
        /// Matches the longer constructor, except that m_sNotifyTime keeps DateTime's default value
        /// and the frequency is whichever member has the value 0.
        /// </summary>
        public CvSPAlert(Guid gAlertId, Guid gSiteId, Guid gListId, string sItemId, int nEventType, int nUserId, string sAlertTitle, int nAlertType, string sAlertTemplateName, string sFilter, string sProperties, byte nStatus)
        {
            m_alertId = gAlertId;
            m_siteId = gSiteId;
            m_listId = gListId;
            m_sItemId = sItemId;
            m_sListTitle = "";
            m_eEventType = (EventType)Enum.ToObject(typeof(EventType), nEventType);
            m_nUserId = nUserId;
            m_sAlertTitle = sAlertTitle;
            m_eAlertType = (AlertType)Enum.ToObject(typeof(AlertType), nAlertType);
            m_sAlertTemplateName = sAlertTemplateName;
            m_sFilter = sFilter;
            m_sProperties = sProperties;
            m_eAlertStatus = (AlertStatus)Enum.ToObject(typeof(AlertStatus), nStatus);
            m_eNotifyFreq = (AlertFrequency)Enum.ToObject(typeof(AlertFrequency), 0);

            
            // Search for "property name="eventtypeindex" value="n"" in sProperties
            string sName = "property name=\"eventtypeindex\" value=\"";
            // These parses have no try block. A null sProperties, or any exception from IndexOf,
            // Substring or Convert, propagates out of the constructor, so no object is created.
            int nStartName = sProperties.IndexOf(sName, 0);
            int nStartValue = sName.Length + nStartName;
            int nEndValue = sProperties.IndexOf('"', nStartValue);
            m_nEventTypeIndex = Convert.ToInt32(sProperties.Substring(nStartValue, nEndValue - nStartValue));

            // 'filterindex'
            sName = "property name=\"filterindex\" value=\"";
            // The filter index is parsed only after the event type index succeeds, because a throw
            // above ends the constructor.
            nStartName = sProperties.IndexOf(sName, 0);
            nStartValue = sName.Length + nStartName;
            nEndValue = sProperties.IndexOf('"', nStartValue);
            m_nFilterIndex = Convert.ToInt32(sProperties.Substring(nStartValue, nEndValue - nStartValue));

            m_sLoginName = ""; // Refreshed in tab "Add Alert"        
        }
    }
}
