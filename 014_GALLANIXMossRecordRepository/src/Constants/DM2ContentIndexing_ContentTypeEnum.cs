/*
 * Integer codes 0 to 10 for the field kinds, in the same order as DM2ContentIndexing_ContentType,
 * with 11 as the unknown code. For example, Boolean is 6 in both listings.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct DM2ContentIndexing_ContentTypeEnum
    {
        public const int CONTENT_TYPE_ENUM_Choice = 0;
        public const int CONTENT_TYPE_ENUM_Currency = 1;
        public const int CONTENT_TYPE_ENUM_DateTime = 2;
        public const int CONTENT_TYPE_ENUM_Note = 3;
        public const int CONTENT_TYPE_ENUM_URL = 4;
        public const int CONTENT_TYPE_ENUM_MultiChoice = 5;
        public const int CONTENT_TYPE_ENUM_Boolean = 6;
        public const int CONTENT_TYPE_ENUM_LookupType = 7;
        public const int CONTENT_TYPE_ENUM_LookupMulti = 8;
        public const int CONTENT_TYPE_ENUM_Number = 9;
        public const int CONTENT_TYPE_ENUM_Text = 10;
        public const int CONTENT_TYPE_ENUM_UNKNOWN = 11;
    }
}
