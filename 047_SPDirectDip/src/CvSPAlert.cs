/*
 * Holds one alert subscription as a plain record: ids for the alert, site and list, an optional
 * item id, the event and user, a title, the alert type, the notification frequency and a login
 * name. The constructors copy values in and turn integer codes into enum values.
 */
using System;
using System.Collections.Generic;

namespace SPDirectDip
{
    /// <summary>
    /// Record for SPAlert
    /// </summary>
    public class CvSPAlert
    {
        private Guid m_alertId;  // Alert Id
        private Guid m_siteId;   // Site GUID
        private Guid m_listId;

        public string m_sItemId;
        public string m_sListTitle;    // List Title
        public AlertFrequency m_eNotifyFreq;
        public EventType m_eEventType; // EventType
        public int m_nUserId;          // User Id
        public string m_sAlertTitle;   // Alert Title
        public AlertType m_eAlertType; // AlertType
        public string m_sLoginName;

        public CvSPAlert()
        {
            m_alertId = Guid.Empty;
            m_siteId = Guid.Empty;
            m_listId = Guid.Empty;
            m_sItemId = "";
            m_sListTitle = "";
            m_eNotifyFreq = AlertFrequency.Immediate;
            // Assigns the enum's zero value, whatever member that is, since a literal 0 converts
            // implicitly to any enum type.
            m_eEventType = 0;
            m_nUserId = 0;
            m_sAlertTitle = "";
            m_eAlertType = AlertType.List;
            m_sLoginName = "";
        }

        /// <param name="gAlertId"></param>
        /// <param name="gSiteId"></param>
        /// <param name="gListId"></param>
        /// <param name="sItemId"></param>
        /// <param name="nEventType"></param>
        /// <param name="nUserId"></param>
        /// <param name="nNotifyFreq"></param>
        /// <param name="sAlertTitle"></param>
        public CvSPAlert(Guid gAlertId, Guid gSiteId, Guid gListId, string sItemId, int nEventType, int nUserId, int nNotifyFreq, string sAlertTitle)
        {
            m_alertId = gAlertId;
            m_siteId = gSiteId;
            m_listId = gListId;
            m_sItemId = sItemId;
            m_sListTitle = "";
            // Enum.ToObject does not check that nEventType names a defined member, so any integer
            // is stored as it is; for example 999 gives an EventType holding 999 rather than an
            // error.
            m_eEventType = (EventType)Enum.ToObject(typeof(EventType), nEventType);
            m_nUserId = nUserId;
            m_sAlertTitle = sAlertTitle;
            // A non-empty item id selects the alert type whose numeric value is 1, and so does a
            // null id, since null is not equal to "". An empty id leaves m_eAlertType at its field
            // default of zero, because this constructor assigns it nowhere else.
            if (sItemId != "")
            {
                m_eAlertType = (AlertType)Enum.ToObject(typeof(AlertType), 1);
            }

            // As with the event type, an undefined frequency code is kept without error.
            m_eNotifyFreq = (AlertFrequency)Enum.ToObject(typeof(AlertFrequency), nNotifyFreq);
            m_sLoginName = "";
        }

        /// <summary>
        /// CvSPAlert
        /// </summary>
        /// <param name="gAlertId"></param>
        /// <param name="gSiteId"></param>
        /// <param name="gListId"></param>
        /// <param name="sItemId"></param>
        /// <param name="nEventType"></param>
        /// <param name="nUserId"></param>
        /// <param name="sAlertTitle"></param>
        public CvSPAlert(Guid gAlertId, Guid gSiteId, Guid gListId, string sItemId, int nEventType, int nUserId, string sAlertTitle)
        {
            m_alertId = gAlertId;
            m_siteId = gSiteId;
            m_listId = gListId;
            m_sItemId = sItemId;
            m_sListTitle = "";
            m_eEventType = (EventType)Enum.ToObject(typeof(EventType), nEventType);
            m_nUserId = nUserId;
            m_sAlertTitle = sAlertTitle;
            // Same item-id rule as the overload above: any id other than "" sets the alert type to
            // the value 1.
            if (sItemId != "")
            {
                m_eAlertType = (AlertType)Enum.ToObject(typeof(AlertType), 1);
            }
            // This overload takes no frequency argument and fixes the frequency to the enum value
            // 0.
            m_eNotifyFreq = (AlertFrequency)Enum.ToObject(typeof(AlertFrequency), 0);
            m_sLoginName = "";
        }
    }
}
