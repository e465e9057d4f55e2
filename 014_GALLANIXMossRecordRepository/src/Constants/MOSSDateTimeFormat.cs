/*
 * Text names for the two date display formats, plus an unknown marker.
 */
namespace GALLANIX.Moss.RecordRepository.Constants
{
    public struct MOSSDateTimeFormat
    {
        public const string DateTime = "DateTime";
        public const string DateOnly = "DateOnly";
        public const string UnknownDateFormat = "UnknownDateformat";
    }
}
