using System;
using System.Collections.Specialized;
using System.Xml;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Data.SqlClient;
using SPSQLConnection;

namespace SPDirectDip
{
	/// <summary>
	/// Holds one row of AllDocsView for a list view and the parts of its View XML that
	/// PopulateViewFields extracts.
	/// </summary>
	public class CvSPView
	{		
		// Main id uses in query are guid

		Guid m_gSiteGuid;
		Guid m_gListGuid;

		//--------------------
		// Part of row in [AllDocsView]

		string m_sContentDB;

		// ----
		// most of row of [AllDocsView] has been reformatted into readable data,
		// but there are still some field that has been left in integer or guid
		// only can get from row of [AllDocsView].
			
		public string m_sViewName;
		public Guid	  m_gViewGuid;
		string m_s_iType;						// only 0 has it's case for moment
		string m_s_nFlags;						// flag will be useful for view type : calendar, gantt, grid and pesonal
		string m_s_iBaseViewID;
		string m_s_nVersion;
		Guid   m_gPageUrlID;		            // 0 is unused
		string m_s_nPartOrder;
		string m_sZoneID;
		bool   m_bIsIncluded;

		short  m_iFrameState;

		public string m_sView;
		string m_s_gWebPartTypeId;
		string m_s_nUserID;
		string m_sSource;
		long   m_lSize;
		short  m_iLevel;
		bool   m_bHasFGP;

		public CvSPList m_ParentList;

		//--------------------

		public StringCollection m_ViewFieldsStringCollection;

		public string m_s_bIsPaged;

		// View Row Limit ---as limit of shown item

		public string m_s_nRowLimit;

		public bool m_bAggregationStatus;

		public StringCollection m_sAggregatioinStringCollection;

		public string m_sRowLimitExceeded;

		// query - hard-code

		public string m_sQuery;

		// hard-code

		public string m_sFormats;

		// hard-code

		public string m_sViewBody;	
		public string m_sViewHeader;	
		public string m_sViewFooter;
		public string m_sViewEmpty;
		public string m_sToolbar;

		public string m_s_nViewStyleID;

		public string m_sError;

		public CvSPView()
		{
			
		}

		// This constructor is for helping CvSPList rep View structure,
		// and the result will be used in PopulateViewFields

		public CvSPView(Guid gSiteGuid, 
						Guid gListGuid,
						string sContentDB,
						string sViewName,
						Guid gViewGuid,
						string s_iType,
						string s_nFlags,
						string s_iBaseViewID,
						string s_nVersion,
						Guid gPageUrlID,
						string s_nPartOrder,
						string sZoneID,
						bool bIsIncluded,
						short iFrameState,
						string sView,
						string s_gWebPartTypeId,
						string s_nUserID,
						string sSource,
						long lSize,
						short iLevel,
						bool bHasFGP
						)
		{
			m_sViewName = sViewName;
			m_gViewGuid = gViewGuid;
			m_gSiteGuid = gSiteGuid;
			m_gListGuid = gListGuid;
			m_sContentDB = sContentDB;
			m_s_iType    = s_iType;			
			m_s_nFlags   = s_nFlags;			
			m_s_iBaseViewID = s_iBaseViewID;
			m_s_nVersion = s_nVersion;
			m_gPageUrlID = gPageUrlID;
			m_s_nPartOrder = s_nPartOrder;
			m_sZoneID = sZoneID;
			m_bIsIncluded = bIsIncluded;
			m_iFrameState = iFrameState;
			m_sView = sView;
			m_s_gWebPartTypeId = s_gWebPartTypeId;
			m_s_nUserID	= s_nUserID;
			m_sSource = sSource;
			m_lSize = lSize;
			m_iLevel = iLevel;
			m_bHasFGP = bHasFGP;
		}
		
		// This function parses Xml string in column "View" of DB content [AllDocsView],
		// and puts field of view in format, some field has not been placed yet.

		public bool PopulateViewFields()
		{
            m_sError = "";

            // An empty View leaves every parsed field at its default and still counts as success.
            // A null m_sView throws here, outside the try.
            if (m_sView.Length == 0)
                return true;
			
			try
			{
				// The stored View text can hold several top-level elements, so it is wrapped in
				// one root for XmlDocument to accept it.
				string sView = "<CvXmlViewRoot>" + m_sView + "</CvXmlViewRoot>";

				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(sView);

				XmlNode xmlNode = xmlDoc.FirstChild;

                foreach (XmlNode xmlNodeChild in xmlNode.ChildNodes)
                {
                    switch (xmlNodeChild.Name)
                    {
                        case "ViewFields":
                            // ViewFields
                            m_ViewFieldsStringCollection = new StringCollection();

                            foreach (XmlNode xmlNodeChildOfViewFields in xmlNodeChild.ChildNodes) 
                            {
                                foreach (XmlAttribute xmlAttrField in xmlNodeChildOfViewFields.Attributes)
                                {
                                    switch (xmlAttrField.Name)
                                    {
                                        case "Name":
                                            m_ViewFieldsStringCollection.Add(xmlAttrField.Value);
                                            break;
                                    }
                                }
                            }
                            break;

                        case "RowLimit":

                            //---------------
                            // RowLimit
                            foreach (XmlAttribute xmlAttrRowLimit in xmlNodeChild.Attributes)
                            {
                                switch (xmlAttrRowLimit.Name)
                                {
                                    case "Paged":
                                        m_s_bIsPaged = xmlAttrRowLimit.Value;
                                        break;
                                }

                            }

                            // Kept as text. Non-numeric content is not checked here.
                            m_s_nRowLimit = xmlNodeChild.InnerText ;	// number in int32

                            break;

						case "Aggregations":	// Aggregations Value="Off"
							// Aggregations
							
							foreach (XmlAttribute xmlAttrAggregations in xmlNodeChild.Attributes)
							{
								switch (xmlAttrAggregations.Name)
								{
									case "Value":
										// Only "Off", "On" and "ON" are compared case-sensitively. Any
										// other value leaves m_bAggregationStatus unchanged.
										if (xmlAttrAggregations.Value == "Off")
											m_bAggregationStatus = false;
										else if (xmlAttrAggregations.Value == "On" || xmlAttrAggregations.Value == "ON")
											m_bAggregationStatus = true;

										break;
								}
								
							}

							m_sAggregatioinStringCollection = new StringCollection();

							foreach (XmlNode xmlNodeAggregation in xmlNodeChild.ChildNodes)
							{
								m_sAggregatioinStringCollection.Add(xmlNodeAggregation.InnerXml);
							}

							break;

                        case "Query":
                            m_sQuery = xmlNodeChild.InnerXml;
                            break;

						case "ViewStyle":

							foreach (XmlAttribute xmlAttrRowLimit in xmlNodeChild.Attributes)
							{
								switch (xmlAttrRowLimit.Name)
								{
									case "ID":
										m_s_nViewStyleID = xmlAttrRowLimit.Value;
										break;
								}
								
							}
							break;
                    }
                }
								
				return true;
			}
			catch (Exception Ex)
			{
				m_sError = Ex.Message;
				return false;
			}
		}

		// properties hard-coded in [AllDocsView] row content column "View"

		public bool	IsDefaultView()
		{
			if (m_s_iType != null)
			{
				if (Convert.ToInt16(m_s_iType) == 0)
					return true;
				else
					return false;
			}
			else
				return false;
		}

		public bool IsPersonalView() 
		{
			return ((m_s_nFlags != null)
					&& (Convert.ToBoolean(Convert.ToInt32(m_s_nFlags) & 262144)));///*view type, data-source, viewkind*/ 
		}
		public bool IsPublicView()	
		{
			return (!IsPersonalView());
		}	

		public CvSPViewtype GetViewType()
		{
			int n = 0;

			if (m_s_nFlags != null)
			{
				n = Convert.ToInt32(m_s_nFlags);

				// Order matters because the masks overlap. CALENDAR (2625537) and GANTT (67108865) both contain bit
				// 1, and CALENDAR contains GRID (2049), so calendar must be tested before grid. A flag
				// value with no matching mask falls through to HTML.
				if ((n & (int)CvSPViewtype.CALENDAR) == (int)CvSPViewtype.CALENDAR)						// & calendar
					return CvSPViewtype.CALENDAR;
				else if ((n & (int)CvSPViewtype.GRID) == (int)CvSPViewtype.GRID)						// & grid
					return CvSPViewtype.GRID;	
				else if ((n & (int)CvSPViewtype.GANTT) == (int)CvSPViewtype.GANTT)				// & gantt
					return CvSPViewtype.GANTT;	
				else																	// & html
					return CvSPViewtype.HTML;	
			}
			else
				return CvSPViewtype.Unknow;
		}
	}
}
