/*
 * A serializable result carrying an integer error code and two text fields. The setters store text
 * unchanged, while each getter returns it escaped through HelperUtility.FormatXMLString. Both text
 * fields start empty.
 */
using System;

namespace GALLANIX.Moss.RecordRepository.Holder
{

    [Serializable]
    public class SubmitFileReturnType
    {

        public int errorCode;

        private string _errorMessage = string.Empty;

        public string errorMessage
        {
            get
            {
                // Escaping runs on every read; reading and setting again escapes twice, so "&"
                // becomes "&#38;#38;".
                return HelperUtility.FormatXMLString(_errorMessage);
            }
            set
            {
                _errorMessage = value;
            }
        }


        private string _moreInformation = string.Empty;
        public string moreInformation
        {
            // Uses the same escaping as errorMessage. Setting null makes this getter return null,
            // because FormatXMLString passes null through unchanged.
            get
            {
                return HelperUtility.FormatXMLString(_moreInformation);
            }
            set
            {
                _moreInformation = value;
            }
        }


    }
}
