namespace SPDirectDip
{
    using System;
    using System.Collections.Specialized;
    using System.Xml;
    /// <summary>
    /// Holds one row of a list's view definition. The raw XML kept in m_sView is split into the
    /// public parsed fields only when PopulateViewFields is called.
    /// </summary>
    public class CvSPView
    {
        // private member variables used to populate the view
        private Guid m_gSiteGuid;
        private Guid m_gListGuid;
        private string m_sContentDB;
        public string m_sViewName;      // the name (title) of the view         
        public Guid m_gViewGuid;       // the Guid of the view 
        private string m_s_iType;      // the View Type 
        private string m_s_nFlags;     // the flags associated with the view object 
        private string m_s_iBaseViewID; // the base View ID from which this one is derived
        private string m_s_nVersion;    // the UIversion of the view
        private Guid m_gPageUrlID;     // guid of the .aspx page which has the webpart that has the view
        private string m_s_nPartOrder;  // Part order if this view exists in a webpart zone
        private string m_sZoneID;       // Zone identifier, if the view exists in a webpart zone
        private bool m_bIsIncluded;    // True if the web part is displayed or False otherwise
        private short m_iFrameState;    // The way in which the frame is rendered in the browsers
	        // 0 Undefined 1 Normal, not minimized 2 Minimized 3 Not shown
        public string m_sView;    // the XML of the view 
        private string m_s_gWebPartTypeId; // reference pointer to the webpart type that described this view
        private string m_s_nUserID;        // if the view  is personal, represents the privte view user
        private string m_sSource;          // the caller of the webpart page - only for the default view
        private long m_lSize;              // size of view XML
        public CvSPList m_ParentList;

        // for each view the following are possible
        // #2 all  view fields
        public StringCollection m_ViewFieldsStringCollection;
        // #4 s_QopPaged 
        public string m_s_bIsPaged;
        // #5 View Row Limit
        public string m_s_nRowLimit;
        // #6 if aggregation is on or off - value=ON/OFF
        public Boolean m_bAggregationStatus;
        // strings -  subtotal, count
        public StringCollection m_sAggregatioinStringCollection;
        // #7 RowLimitExceeded
        public string m_sRowLimitExceeded;
        // #8 Query
        public string m_sQuery;
        // #9 Formats
        public string m_sFormats;
        // #10 ViewBody
        public string m_sViewBody;
        // #11 ViewHeader
        public string m_sViewHeader;
        // #12 ViewFooter
        public string m_sViewFooter;
        // #13 ViewEmpty
        public string m_sViewEmpty;
        // #14 Toolbar
        public string m_sToolbar;
        // #15 Layout template ID
        public string m_s_nViewStyleID;
        // if any of the above could not be obtained, a null string is returned

        // #16 Error string if there is an execption during parsing or something
        public string m_sError;

        /// <summary>
        /// This leaves m_sView null, so PopulateViewFields throws for an object built this way
        /// until m_sView is set.
        /// </summary>
        public CvSPView()
        {
        }

        /// <summary>
        /// Only stores the values it is given. Nothing is parsed here, so the parsed fields stay
        /// null until PopulateViewFields runs.
        /// </summary>
        public CvSPView(
            Guid gSiteGuid ,    
            Guid gListGuid , 
            string sContentDB , 
            string sViewName ,
            Guid gViewGuid,
            string s_iType , 
            string s_nFlags ,
            string s_iBaseViewID ,
            string s_nVersion ,
            Guid gPageUrlID , 
            string s_nPartOrder , 
            string sZoneID ,  
            bool bIsIncluded , 
            short iFrameState ,
            string sView,
            string s_gWebPartTypeId ,
            string s_nUserID , 
            string sSource ,
            long lSize
            )
        {
            m_sViewName = sViewName;        // the name (title) of the view         
            m_gViewGuid = gViewGuid;        // the Guid of the view
            m_gSiteGuid = gSiteGuid;          // pointer to the site containing this view
            m_gListGuid = gListGuid;          // pointer to the list containing this view
            m_sContentDB = sContentDB;        // the Database containing the view.   
            m_s_iType = s_iType;           // the View Type 
            m_s_nFlags = s_nFlags;        // the flags associated with the view object 
            m_s_iBaseViewID = s_iBaseViewID;  // the base View ID from which this one is derived
            m_s_nVersion = s_nVersion;     // the UIversion of the view
            m_gPageUrlID = gPageUrlID;        // the guid of the .aspx page which has the webpart that has the view
            m_s_nPartOrder = s_nPartOrder;    // Part order if this view exists in a webpart zone
            m_sZoneID = sZoneID;          // Zone identifier, if the view exists in a webpart zone
            m_bIsIncluded = bIsIncluded;      // True if the web part is displayed or False otherwise
            m_iFrameState = iFrameState;      // The way in which the frame is rendered in the browsers
            m_sView = sView;                // the XML of the view 
            m_s_gWebPartTypeId = s_gWebPartTypeId; // reference pointer to the webpart type that described this view
            m_s_nUserID = s_nUserID;          // if the view  is personal, represents the privte view user
            m_sSource = sSource;            // the caller of the webpart page - only for the default view
            m_lSize = lSize;                  // size of the view XML
        }

        public bool PopulateViewFields()
        {
            // The error text is cleared on every call so that a failure from an earlier parse does
            // not linger after a later call succeeds.
            m_sError = "";
            // An empty view counts as success. Every parsed field then keeps its previous value,
            // which is null on a fresh object. m_sView must not be null, because this check runs
            // outside the try block.
            if (m_sView.Length == 0)
            {
                return true;
            }

            try
            {
            // The stored view XML can hold several sibling elements with no single root, and
            // LoadXml accepts only one root, so the text is wrapped in a made-up root element
            // before loading.
            string sXmlView = "<CvXmlViewRoot>" + this.m_sView + "</CvXmlViewRoot>";
            XmlDocument cvXmlView = new XmlDocument();
            cvXmlView.LoadXml(sXmlView);
            // No XML declaration is added, so FirstChild is always the wrapper element and its
            // children are the view's own top-level elements.
            XmlNode NodeChild = cvXmlView.FirstChild;

            XmlNodeList NodeChildrens;                      // the fieldrefs the subnodes

            XmlNodeList ChildrensNodes = NodeChild.ChildNodes;
            foreach (XmlNode node in ChildrensNodes)
            {
                switch (node.Name)
                {
                    case "ViewFields":
                        {
                            // A new collection is made each time a ViewFields element is met, so a
                            // later ViewFields element replaces the fields of an earlier one.
                            this.m_ViewFieldsStringCollection = new StringCollection();
                            NodeChildrens = node.ChildNodes;
                            foreach (XmlNode FieldRefNode in NodeChildrens)
                            {
                                foreach (XmlAttribute attr in FieldRefNode.Attributes)
                                {
                                    switch (attr.Name)
                                    {
                                        // Only the Name attribute is collected, and FieldRef
                                        // elements without a Name add nothing. Field order follows
                                        // the document order.
                                        case "Name":
                                            {
                                                this.m_ViewFieldsStringCollection.Add(attr.Value);
                                                break;
                                            }
                                    }
                                }
                            }
                            break;                            
                        }
                    case "RowLimit":
                        {
                            foreach (XmlAttribute attr in node.Attributes)
                            {
                                switch (attr.Name)
                                {
                                    case "Paged":
                                        {
                                            this.m_s_bIsPaged = attr.Value;
                                            break;
                                        }
                                }
                            }
                            // The row limit is kept as raw text. It is not checked to be numeric,
                            // so callers must convert it themselves.
                            this.m_s_nRowLimit = node.InnerText;
                            break;
                        }
                    case "Aggregations":
                        {
                            foreach (XmlAttribute attr in node.Attributes)
                            {
                                switch (attr.Name)
                                {
                                    case "Value":
                                        {
                                            // The comparisons are exact and case-sensitive. Any
                                            // other value leaves m_bAggregationStatus unchanged,
                                            // which is false on a fresh object.
                                            if (attr.Value == "Off")
                                            {
                                                this.m_bAggregationStatus = false;
                                            }
                                            if (attr.Value == "On" || attr.Value == "ON")
                                            {
                                                this.m_bAggregationStatus = true;
                                            }
                                            break;
                                        }
                                }
                            }

                            // Each child is stored as its inner XML, not as a field name, and an
                            // empty Aggregations element gives an empty collection.
                            this.m_sAggregatioinStringCollection = new StringCollection();
                            foreach (XmlNode FieldRefNode in node.ChildNodes)
                            {
                                this.m_sAggregatioinStringCollection.Add(FieldRefNode.InnerXml);
                            }

                            break;
                        }
                    case "Query":
                        {
                            // Only the inner XML is kept, so the stored text has no enclosing
                            // Query element.
                            this.m_sQuery = node.InnerXml;
                            break;
                        }
                    case "ViewStyle":
                        {
                            foreach (XmlAttribute attr in node.Attributes)
                            {
                                switch (attr.Name)
                                {
                                    case "ID":
                                        {
                                            this.m_s_nViewStyleID = attr.Value;
                                            break;
                                        }
                                }
                            }
                            break;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure during loading or parsing is reported through m_sError and a false
                // result. Fields filled before the failure keep their values.
                this.m_sError = e.Message;
                return false;
            }            
            
        }

        // ***************** function IsDefaultView ***********************

        public bool IsDefaultView()
        {
            // A null type means not default. A non-numeric type makes Convert.ToInt16 throw, and
            // nothing here catches it.
            if ( this.m_s_iType != null) 
            {
                if (Convert.ToInt16(this.m_s_iType) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            
            return false;
        }

        // ***************** function IsPersonalView ***********************
        public bool IsPersonalView()
        {
            if (this.m_s_nFlags != null)
            {
                // A view is personal when flag bit 0x40000 is set. For example, flags "262145"
                // (0x40001) gives true.
                if (Convert.ToBoolean(Convert.ToInt32(this.m_s_nFlags) & 0x40000))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        // ***************** function IsPublicView ***********************
        public bool IsPublicView()
        {
            // A view whose flags are null is not personal, so it counts as public.
            if (this.IsPersonalView())
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // ***************** function GetViewType ***********************
        public CvSPViewtype GetViewType()
        {
            int iFlags = 0;
            if (this.m_s_nFlags == null)
            {
                return CvSPViewtype.Unknow;
            }
            else
            {
                iFlags = Convert.ToInt32(this.m_s_nFlags);
                // The order of the tests matters because all the masks share bit 0x1. For example,
                // flags 0x281801 match both the calendar and grid masks and give CALENDAR, and
                // flags 0x4000801 match grid and Gantt and give GRID.
                if ((iFlags & (int)CvSPViewtype.CALENDAR) == (int)CvSPViewtype.CALENDAR)
                {
                    return CvSPViewtype.CALENDAR;
                }
                if ((iFlags & (int)CvSPViewtype.GRID) == (int)CvSPViewtype.GRID) // different to CAML documenttation
                {
                    return CvSPViewtype.GRID;
                }
                if ((iFlags & (int)CvSPViewtype.GANTT) == (int)CvSPViewtype.GANTT)
                {
                    return CvSPViewtype.GANTT;
                }
                // Every non-null flag value that matches none of the masks gives HTML, including
                // "0".
                return CvSPViewtype.HTML;

            }

        }
    }
}
