/*
 * Carries an item's location as six path strings and an int objectType, all as XmlSerializer
 * attributes. Each property's setter stores the value and turns on its matching public bool, so
 * each flag records whether that property was ever assigned, either by code or by XmlSerializer
 * reading the attribute.
 */
using XmlManagedMsg;

namespace EVGuiMsg
{
    /// <summary>
    /// Where an item of the document server sits: its paths and its object type (a CVSPObjectType value).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("EVGui_SharePointItem", Namespace = "", IsNullable = false)]
    public class SharePointItem : ProcessingInfoBase
    {
        private string fullPathField;

        /// <summary>
        /// False on a new item; any set, null included, makes it true, and no member here turns it
        /// back off.
        /// </summary>
        public bool fullPathFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string fullPath
        {
            get
            {
                return this.fullPathField;
            }
            // A setter is the only place a flag turns on, so code inside the class that writes a
            // backing field directly leaves its flag false.
            set
            {
                this.fullPathField = value;
                this.fullPathFieldSpecified = true;
            }
        }

        private string relativePathField;

        public bool relativePathFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string relativePath
        {
            get
            {
                return this.relativePathField;
            }
            set
            {
                this.relativePathField = value;
                this.relativePathFieldSpecified = true;
            }
        }

        private string webAppPathField;

        public bool webAppPathFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string webAppPath
        {
            get
            {
                return this.webAppPathField;
            }
            set
            {
                this.webAppPathField = value;
                this.webAppPathFieldSpecified = true;
            }
        }

        /// <summary>
        /// Each path is stored as given; nothing here joins or trims these paths or checks that
        /// they agree with fullPath.
        /// </summary>
        private string siteCollectionPathField;

        public bool siteCollectionPathFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string siteCollectionPath
        {
            get
            {
                return this.siteCollectionPathField;
            }
            set
            {
                this.siteCollectionPathField = value;
                this.siteCollectionPathFieldSpecified = true;
            }
        }

        private string webPathField;

        public bool webPathFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string webPath
        {
            get
            {
                return this.webPathField;
            }
            set
            {
                this.webPathField = value;
                this.webPathFieldSpecified = true;
            }
        }

        private string contentPathField;

        public bool contentPathFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string contentPath
        {
            get
            {
                return this.contentPathField;
            }
            set
            {
                this.contentPathField = value;
                this.contentPathFieldSpecified = true;
            }
        }

        /// <summary>
        /// The backing int starts at 0, which is also a valid value to assign.
        /// </summary>
        private int objectTypeField;

        /// <summary>
        /// Only this flag tells an assigned 0 from the starting 0, since the getter returns the
        /// same 0 in both cases.
        /// </summary>
        public bool objectTypeFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int objectType
        {
            get
            {
                return this.objectTypeField;
            }
            set
            {
                this.objectTypeField = value;
                this.objectTypeFieldSpecified = true;
            }
        }
    }
}
