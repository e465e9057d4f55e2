using System;
using System.Collections.Generic;

namespace GALLANIX.Moss.RecordRepository.Holder
{
    /// <summary>
    /// This class is a holder for contnet type
    /// </summary>
    [Serializable]
    public class CVMOSSContentType
    {
        //Defines the Record Type for which this contnet type needs to be achieved
        private string recordRoutingName = "";

        public string RecordRoutingName
        {
            get { return recordRoutingName; }
            set { recordRoutingName = value; }
        }

        //Defie the library where the file needs to be stored
        private string docLibraryName = "";

        public string DocumentLibraryName
        {
            get { return docLibraryName; }
            set { docLibraryName = value; }
        }

        //Defines the name of the content type which needs to be created
        private string contentTypeName = "";

        public string ContentTypeName
        {
            set
            { contentTypeName = value; }
            get
            { return contentTypeName; }
        }

        //Stores the list of required fields which are required to content type
        //to achieved records process
        private List<Field> requiredProperties = new List<Field>();

        /// <summary>
        /// Replacing the list with null is allowed and is then returned as null.
        /// </summary>
        public List<Field> RequiredProperties
        {
            set
            { requiredProperties = value; }
            get
            { return requiredProperties; }
        }
    }
}
