/*
 * Field type names as text, one per kind in DM2ContentIndexing_ContentType plus "Unknown". The
 * values are case-sensitive under ordinal comparison, and CHOICE here is "Choice" while
 * MOSSNodeNames.CHOICE is "CHOICE".
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct MOSSFieldType
    {
        public const string CHOICE = "Choice";
        public const string MULTI_CHOICE = "MultiChoice";
        public const string NOTE = "Note";
        public const string CURRENCY = "Currency";
        public const string DATETIME = "DateTime";
        public const string URL = "URL";
        public const string BOOLEAN = "Boolean";
        public const string LOOKUPTYPE = "LookupType";
        public const string LOOKUPMULTI = "LookupMulti";
        public const string TEXT = "Text";
        public const string Number = "Number";
        public const string Unknown = "Unknown";
    }
}
