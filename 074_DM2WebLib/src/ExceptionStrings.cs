/*
 * Message texts thrown or logged by structure building, LDAP binding, marshaling, and XML page,
 * navigation and push-error handling. The templates with placeholders are filled through
 * string.Format, which throws FormatException when fewer arguments are passed than the highest
 * index used.
 */
using System;

namespace DM2WebLib
{
    public struct ExceptionStrings
    {
        public const string STRUCTURAL_MUST_OVERRIDE_EXCEPTION = "Base Class implementation used";

        /// <summary>
        /// The first argument names the structure being added, and the second names the structure
        /// that refused it.
        /// </summary>
        public const string STRUCTURAL_INVALID_ADD_REQUEST = "Cannot add structure:{0} to structure:{1}";

        public const string STRUCTURAL_INCORRECT_PRIVATE_DATA = "This node {0} cannot be added to the parent {1}, as its private data validation failed";

		/// <summary>
		/// Takes three arguments: the parent, the node already present, and the node type that may
		/// occur only once.
		/// </summary>
		public const string STRUCTURAL_ADD_UNIQUE_NODE_ALREADY_PRESENT = "The parent node {0} already has the node {1}, and only one instance of this node {2} can be present in the parent";

		public const string STRUCTURAL_MODIFY_UNIQUE_NODE_ABSENT = "The parent node {0} does not contain child {1}, so modify request of {2} failed";
        
        public const string LDAP_ROOT_OBJECT_NULL = "Root search object not initiated, please authenticate using proper user name, password and domain name";

        public const string BIND_DEFAULT_NAMING_CONTEXT_ERROR = "Unable to bind to domain {0} using userName {1}";

        /// <summary>
        /// The argument is the Win32 error code returned when marshaling failed.
        /// </summary>
        public const string MARSHALING_ERROR = "Error marshaling data; Win32 Error ({0})";

        public const string ADSERVERNAME_NOT_SET = "Active Directory Server is not specified, Please set the server name";

        public const String INVALIDXMLPAGEREQUEST = "Invalid page request {1}";

        public const String INVALIDXMLNAVIGATIONREQUEST = "Invalid xml navigation request {0}";

        public const String INVALIDXMLPUSHERRORREQUEST = "Invalid push error request {1}";

        public const String UNKNOWNERROR = "Unknown error condition";

        public const String PUSHERRORQUERYERROR = "Unknown Error during push error query"; // Shoudl never hit

        public const String XMLBUILDERROR = "Error while building result xml";
        
        public const String INVALIDFUNCTIONARGUMENT = "Invalid argument [{0}]";
        
        public const string COULDNOTFINDGROUPDNFROMGROUPSID = "Could not retrieve group object for Object Sid [{0}]";
        
        /// <summary>
        /// The placeholder receives the rejected index value, for example Index[-1].
        /// </summary>
        public const string WRONG_RESULT_INDEX = "Please provide a valid search index; Index[{0}] is invalid";

        /// <summary>
        /// THis message will be catched and shown to user on Search window
        /// </summary>
        public const String GENERAL_SEARCH_EXCEPTION = "Failed to perform searching. Please check log file for more details.";
        
    }
}
