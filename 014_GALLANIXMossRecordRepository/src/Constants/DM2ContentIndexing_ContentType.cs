/*
 * Eleven field-kind identifiers. Each is the prefix "DM2ContentIndexing_CONTENT_TYPE_" followed by
 * the kind name. The member order matches DM2ContentIndexing_ContentTypeEnum values 0 to 10. No
 * string here corresponds to that struct's UNKNOWN value 11, so an unknown kind has no identifier
 * text.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct DM2ContentIndexing_ContentType
    {
        public const string CONTENT_TYPE_Choice = "DM2ContentIndexing_CONTENT_TYPE_Choice";
        public const string CONTENT_TYPE_Currency = "DM2ContentIndexing_CONTENT_TYPE_Currency";
        public const string CONTENT_TYPE_DateTime = "DM2ContentIndexing_CONTENT_TYPE_DateTime";
        public const string CONTENT_TYPE_Note = "DM2ContentIndexing_CONTENT_TYPE_Note";
        public const string CONTENT_TYPE_URL = "DM2ContentIndexing_CONTENT_TYPE_URL";
        public const string CONTENT_TYPE_MultiChoice = "DM2ContentIndexing_CONTENT_TYPE_MultiChoice";
        public const string CONTENT_TYPE_Boolean = "DM2ContentIndexing_CONTENT_TYPE_Boolean";
        public const string CONTENT_TYPE_LookupType = "DM2ContentIndexing_CONTENT_TYPE_LookupType";
        public const string CONTENT_TYPE_LookupMulti = "DM2ContentIndexing_CONTENT_TYPE_LookupMulti";
        public const string CONTENT_TYPE_Number = "DM2ContentIndexing_CONTENT_TYPE_Number";
        public const string CONTENT_TYPE_Text = "DM2ContentIndexing_CONTENT_TYPE_Text";
    }
}
